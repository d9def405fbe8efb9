/*
 * Switches the game's UI between full-screen pages, four side panels and overlay windows. Init
 * stores this instance in GE.GUI and hides the windows, so it has to run before code that reaches
 * the GUI through GE.GUI. ShowPage hides every page, remembers the previous page in LastPage, sets
 * CurPage and calls RefreshCurPage, which decides for that page which panels appear and then shows
 * the page. Update maps the Escape key to closing the first open window or to a page-specific back
 * step. UpdateButtonVisibleByLevel shows feature buttons by player level.
 */
using UnityEngine;

public class TGUI : MonoBehaviour 
{
	public TPageGame PageGame;
	public TPageGame2048 PageGame2048;
	public TPageGameSnake PageGameSnake;
	public TPageGenerator PageGenerator;
	public TPageLuck PageLuck;
	public TPageMainMenu PageMainMenu;
	public TPageOptions PageOptions;
	public TPagePlayer PagePlayer;
	public TPageRank PageRank;
	public TPageRating PageRating;
	public TPageRatingToSend PageRatingToSend;
	public TPageQuickMenu PageQuickMenu;
	public TPageSelCellBase PageSelCellBase;
	public TPageSelCellFactory PageSelCellFactory;
	public TPageSelCellToBuild PageSelCellToBuild;
	public TPageSelCellToBuy PageSelCellToBuy;
	public TPageSocial PageSocial;
	public TPageStarterKits PageStarterKits;
	public TPageSpecOrders PageSpecOrders;
	public TPageFriendsInterplay PageFriendsInterplay;
	
	public PageDig m_PageDig;
	
	public TPanelFactoryInfo PanelFactory;
	public TPanelQuest PanelQuests;
	public TPanelRight PanelRight;
	public TPanelTop PanelTop;
	
	public TWindowAward2048 WindowAward2048;
	public TWindowRateGame WindowRateGame;
	public TWindowLvlUp WindowLvlUp;
	public TWindowShortMsg WindowShortMsg;
	public TWindowQuestComplete WindowQuestComplete;
	public TWindowQuestDescr WindowQuestDescr;
	public TWindowNews WindowNews;
	public TWindowCustomAward WindowCustomAward;
	
	/// <summary>
	/// CurPage drives RefreshCurPage, UnfocusedCurPage and the Escape handling. ShowPageLast
	/// returns to LastPage. ShowPage keeps both up to date.
	/// </summary>
	public TGuiPageType CurPage = TGuiPageType.MainMenu;
	public TGuiPageType LastPage = TGuiPageType.MainMenu;
	public Transform GUIMainRoot;
	public GameObject GUIRoot;
	public GameObject IsometricCam;
	public Transform IsometricCamRoot;	
	public GameObject WidgetSizedRoot;
	
	public int Scrs;
	
	/// <summary>
	/// Cameras switched on or off together by SetCamsVisible.
	/// </summary>
	public GameObject[] CamsHide;
	public UIWidget ContentWidget;
	
	/// <summary>
	/// Feature buttons that UpdateButtonVisibleByLevel shows or hides against each feature's
	/// NEED_LEVEL.
	/// </summary>
	public GameObject m_ButtonInterplay;
	public GameObject m_ButtonRating;
	public GameObject m_ButtonSpecOrders;
	//    Methods
	
	//	Init
	public void Init() 
	{
		// Assigned first so that CorrectForSquareScreen and Update, which reach this object
		// through GE.GUI, find it.
		GE.GUI = this;
		// Only the windows are hidden here. Pages are hidden by ShowPage, and panels are set by
		// RefreshCurPage.
		WindowAward2048.HidePage();
		WindowCustomAward.HidePage();
		WindowLvlUp.HidePage();
		WindowRateGame.HidePage();
		WindowShortMsg.HidePage();
		WindowQuestComplete.HidePage();
		WindowQuestDescr.HidePage();
		WindowNews.HidePage();
		// These four pages need their own setup before they are first shown.
		PageRank.Init();
		PageLuck.Init();
		PageSpecOrders.Init();
		m_PageDig.Init();
	}

	public void CorrectForSquareScreen()
	{
		// Narrow screens get a 0.9 scale. For example, 1024x768 gives 1.33 < 1.4, so it shrinks,
		// while 1920x1080 gives 1.78 and stays unchanged. Nothing here sets the scale back to 1.
		if ((float)ContentWidget.width / (float)ContentWidget.height < 1.4f)
		{
			GE.GUI.PageGame2048.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			GE.GUI.PageGameSnake.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			GE.GUI.PageSelCellFactory.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			GE.GUI.PanelFactory.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}
	}

	/// <summary>
	/// True shows the listed cameras and false hides them.
	/// </summary>
	public void SetCamsVisible(bool Vis)
	{
		// An empty array makes this a no-op.
		for (int i=0; i<CamsHide.Length; i++)
		{
			CamsHide[i].SetActive(Vis);
		}

	}

	/// <summary>
	/// Hides each page field, but none of the panels or windows. RefreshCurPage sets the panels
	/// explicitly for each page.
	/// </summary>
	private void HidePages()
	{
		PageGame.HidePage();
		PageGame2048.HidePage();
		PageGameSnake.HidePage();
		PageGenerator.HidePage();
		PageLuck.HidePage();
		PageMainMenu.HidePage();
		PageOptions.HidePage();
		PagePlayer.HidePage();
		PageRank.HidePage();
		PageRating.HidePage();
		PageRatingToSend.HidePage();
		PageQuickMenu.HidePage();
		PageSelCellBase.HidePage();
		PageSelCellFactory.HidePage();
		PageSelCellToBuild.HidePage();
		PageSelCellToBuy.HidePage();
		PageSocial.HidePage();
		PageStarterKits.HidePage();
		PageSpecOrders.HidePage();
		PageFriendsInterplay.HidePage();
		m_PageDig.HidePage();
	}

	/// <summary>
	/// Shows CurPage without hiding other pages. Every case sets all four panels, so the result
	/// does not depend on what was visible before. Callers such as the award window use it on its
	/// own to redisplay the current page.
	/// </summary>
	public void RefreshCurPage()
	{
		switch (CurPage)
		{
		case TGuiPageType.Game:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageGame.ShowPage();
			break;
			
		case TGuiPageType.Game2048:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.ShowPage();
			PageGame2048.ShowPage();
			break;
		case TGuiPageType.GameSnake:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.ShowPage();
			PageGameSnake.ShowPage();
			break;
		case TGuiPageType.Generator:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.ShowPage();
			PageGenerator.ShowPage();
			break;
		case TGuiPageType.Luck:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.ShowPage();
			PageLuck.ShowPage();
			break;
		case TGuiPageType.MainMenu:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.HidePage();
			PageMainMenu.ShowPage();
			break;
		case TGuiPageType.Options:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.HidePage();
			PageOptions.ShowPage();
			break;
			
		case TGuiPageType.Player:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.ShowPage();
			PagePlayer.ShowPage();
			break;
		case TGuiPageType.Rank:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageRank.ShowPage();
			break;
		case TGuiPageType.Rating:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageRating.ShowPage();
			break;
		case TGuiPageType.RatingToSend:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.ShowPage();
			PageRatingToSend.ShowPage();
			break;
		case TGuiPageType.QuickMenu:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.HidePage();
			PageQuickMenu.ShowPage();
			break;
		case TGuiPageType.SelCellBase:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageSelCellBase.ShowPage();
			break;
		case TGuiPageType.SelCellFactory:
			PanelFactory.ShowPage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageSelCellFactory.ShowPage();
			break;
		case TGuiPageType.SelCellToBuild:
			PanelFactory.ShowPage();
			PanelQuests.HidePage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageSelCellToBuild.ShowPage();
			break;
		case TGuiPageType.SelCellToBuy:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageSelCellToBuy.ShowPage();
			break;
		case TGuiPageType.Social:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageSocial.ShowPage();
			break;
		case TGuiPageType.StarterKits:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageStarterKits.ShowPage();
			break;
		case TGuiPageType.SpecOrders:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageSpecOrders.ShowPage();
			break;
		// The tutorial hides all four panels and shows no page of its own.
		case TGuiPageType.Tutorial:
			PanelFactory.HidePage();
			PanelQuests.HidePage();
			PanelRight.HidePage();
			PanelTop.HidePage();
			break;
		case TGuiPageType.FriendsInterplay:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			PageFriendsInterplay.ShowPage();
			break;
		case TGuiPageType.Dig:
			PanelFactory.HidePage();
			PanelQuests.ShowPage();
			PanelRight.ShowPage();
			PanelTop.ShowPage();
			m_PageDig.ShowPage();
			break;
		}
	}

	/// <summary>
	/// All pages are hidden first, so only the page chosen by RefreshCurPage ends up visible.
	/// </summary>
	public void ShowPage(TGuiPageType Page)
	{
		HidePages();
	
		// LastPage changes only when the page actually changes. For example, MainMenu → Options →
		// Options still leaves LastPage as MainMenu.
		if (CurPage != Page) 
		{
			LastPage = CurPage;
		}
		CurPage = Page;
		RefreshCurPage();
	}
	
	/// <summary>
	/// Because ShowPage records the page being left, two calls in a row toggle between two pages.
	/// For example, from Options with LastPage MainMenu, the first call shows MainMenu and sets
	/// LastPage to Options.
	/// </summary>
	public void ShowPageLast()
	{
		ShowPage(LastPage);
	}

	/// <summary>
	/// Only the snake game reacts to losing focus. PauseResume toggles the pause, so the IsPause
	/// check stops an already paused game from being resumed.
	/// </summary>
	public void UnfocusedCurPage()
	{
		switch (CurPage)
		{
		case TGuiPageType.GameSnake:
			if (false == GE.GameSnake.IsPause)
			{
				GE.GameSnake.PauseResume();
			}
			break;
		}
	}
	
	/// <summary>
	/// Escape is handled in priority order: Options, then the tutorial gate, then help, then
	/// overlay windows, then page navigation. Only one step happens per key press.
	/// </summary>
	private void Update() 
	{
		// Back by pressing ESc
		if (Input.GetKeyDown(KeyCode.Escape))
		{

			// This runs even before the tutorial is done.
			if (CurPage == TGuiPageType.Options)
			{
				// Options saves and goes back even during the tutorial, because this check comes
				// before the tutorial gate.
				GE.Game.Save();
	            GE.Navigation.GoBack();
				return;
			}
            // Until the tutorial is completed, Escape does nothing on any page other than Options.
            if (false == GE.Game.TutorialCompleted)
            {
                return;
            }

            // An open help overlay takes precedence over windows and pages.
            if (GE.Help.IsShowed)
            {
                GE.Help.HideAll();
                return;
            }

			// The first active window in this chain is handled. The level-up and quest-complete
			// windows absorb Escape without closing, so other windows behind them stay untouched.
			if (WindowLvlUp.gameObject.activeSelf == true)
			{
				return;
			}
			else if (WindowRateGame.gameObject.activeSelf == true)
			{
				WindowRateGame.HidePage();
			}
			else if (WindowShortMsg.gameObject.activeSelf == true)
			{
				WindowShortMsg.HidePage();
			}
			else if (WindowQuestComplete.gameObject.activeSelf == true)
			{
				return;
			}
			else if (WindowQuestDescr.gameObject.activeSelf == true)
			{
				WindowQuestDescr.HidePage();
				// Closing the quest description also switches the listed cameras back on.
				GE.GUI.SetCamsVisible(true);
			}
            else if (GE.GUI.WindowAward2048.gameObject.activeSelf == true)
            {
                GE.GUI.WindowAward2048.HidePage();
            }
			else if (GE.GUI.WindowCustomAward.gameObject.activeSelf == true)
			{
				GE.GUI.WindowCustomAward.HidePage();
			}
			else if (GE.GUI.WindowNews.gameObject.activeSelf == true)
			{
				GE.GUI.WindowNews.HidePage();
			}
			else
			{
				// No window is open, so Escape becomes a back step chosen by the current page.
				switch (CurPage)
				{
				case TGuiPageType.MainMenu:
					GE.Navigation.ExitTry();
					break;
				case TGuiPageType.QuickMenu:
					GE.GUI.PageQuickMenu.GoBackFromQuickMenu();
					break;
				case TGuiPageType.Generator:
					GE.Navigation.GoToQuickMenu();
					break;
				case TGuiPageType.Player:
					GE.Navigation.GoBackFromPlayerPage();
					break;
				case TGuiPageType.Rank:
					GE.Navigation.GoBackToMap();
					break;
				case TGuiPageType.Rating:
					GE.Navigation.GoBackToMap();
					break;
				case TGuiPageType.Game:
					GE.Navigation.GoToQuickMenu();
					break;
				case TGuiPageType.SelCellFactory:
				{
					// Nested windows close innermost first. A second press leaves the page.
					if (PageSelCellFactory.RootResChangeWindow.gameObject.activeSelf == true)
					{
						PageSelCellFactory.RootResChangeWindow.gameObject.SetActive(false);
					}
					else if (PageSelCellFactory.RootUpgradeWindow.gameObject.activeSelf == true)
					{
						PageSelCellFactory.ButBackFromUpdateWindowClick();
					}
					else
					{
						GE.Navigation.GoBackFromSelCell();
					}
					break;
				}
				case TGuiPageType.Game2048:
				{
					// Same layering as the factory page: the awards window first, then the
					// get-award window, then back to the map.
					if (PageGame2048.AwardsWindowRoot.gameObject.activeSelf == true)
					{
						PageGame2048.AwardsWindowRoot.gameObject.SetActive(false);
					}
					else if (PageGame2048.GetAwardWindowRoot.gameObject.activeSelf == true)
					{
						PageGame2048.GetAwardWindowRoot.gameObject.SetActive(false);
					}
					else
					{
						GE.Navigation.GoBackToMap();
					}
					break;
				}
				case TGuiPageType.GameSnake:
					GE.Navigation.GoBackToMap();
					break;
				case TGuiPageType.Social:
					GE.Navigation.GoBackToMap();
					break;
				// Every page without its own case, such as SelCellBase or SpecOrders, goes back
				// through GoBackFromSelCell.
				default:
					GE.Navigation.GoBackFromSelCell();
					break;
				}
			}
		}
	}

	public void UpdateButtonVisibleByLevel()
	{
		// Each button appears once the player's level reaches that feature's threshold. With a
		// threshold of 10, level 9 hides the button and level 10 shows it.
		m_ButtonSpecOrders.SetActive(GE.Player.Level >= SpecorderManager.NEED_LEVEL);
		SetDigButtonVisibility(GE.Player.Level >= DigManager.NEED_LEVEL);
		m_ButtonInterplay.SetActive(GE.Player.Level >= FriendsInterplay.NEED_LEVEL);
		m_ButtonRating.SetActive(GE.Player.Level >= TPageRating.NEED_LEVEL);
	}

	/// <summary>
	/// The dig button belongs to the dig page, and its bar is refreshed only when the button
	/// becomes visible.
	/// </summary>
	private void SetDigButtonVisibility(bool isVisible)
	{
		m_PageDig.m_ToPageButton.SetActive(isVisible);
		if (isVisible)
			m_PageDig.UpdateButtonBar();
	}
}
