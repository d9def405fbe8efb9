/*
 * Init registers this component as GE.Navigation. The methods are handlers that switch GUI pages
 * through GE.GUI.ShowPage and log many of those pages as screens to GE.GA. Several page buttons
 * act as toggles and return to the map when their page is already current. Going back to the map
 * reopens the selected cell's page through TGameplay.CellClick when a cell is selected. Sub-page
 * shortcuts open the Player or Social page first and then pick a tab. StartPlay enters play,
 * choosing between the tutorial and the map and running start-of-session checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TNavigation : MonoBehaviour
{
    public TNavigation()
    {
    }

    public void Init()
    {
        GE.Navigation = this;
    }


    public void Exit()
    {
        // The game is saved before Application.Quit so that progress is kept on exit.
        GE.Game.SaveGame();
        Application.Quit();
    }

    public void ExitTry()
    {
        // Until the game is rated, exit opens the rate window with m_DoExit set instead of
        // quitting here.
        if (!GE.Game.IsRate)
        {
            GE.GUI.WindowRateGame.ShowPage();
            GE.GUI.WindowRateGame.m_DoExit = true;
        }
        else
        {
            Exit();
        }
    }

    public void GoBack()
    {
        GE.GUI.ShowPageLast();
    }

    public void GoToSelCell()
    {
        // SelCell is cleared before CellClick so the click is not taken as a second click on the
        // same cell, which would deselect it; the cell's page is reopened instead.
        Vector2Int vec = GE.Map.SelCell.ID;
        GE.Map.SelCell = null;
        GE.Gameplay.CellClick(vec);
    }

    public void GoBackFriendsInterplay()
    {
        // Toggle: if this page is already showing when the button is pressed, it returns to the
        // map.
        if (GE.GUI.CurPage == TGuiPageType.FriendsInterplay)
            GoBackToMap();
        else
        {
            GE.GUI.ShowPage(TGuiPageType.FriendsInterplay);
            GE.GA.LogScreen("FriendsInterplay");
        }

    }


    public void GoBackFromGame2048Page()
    {
        // Minigame state is saved before leaving the page.
        GE.Game2048.Save();
        GoBackToMap();
    }

    public void GoBackFromGameSnakePage()
    {
        GE.GameSnake.Save();
        GoBackToMap();
    }

    public void GoBackFromGeneratorPage()
    {
        GoBackToMap();
        // The top-panel generator button is hidden while the generator page is open and shown
        // again here.
        GE.GUI.PanelTop.RootGeneratorBut.SetActive(true);
    }

    public void GoBackFromPlayerPage()
    {
        GoBackToMap();
    }

    public void GoBackFromSelCell()
    {
        GE.Map.SelCell = null;
        GE.Renders.SelCellEff.gameObject.SetActive(false);
        GE.GUI.ShowPage(TGuiPageType.Game);
    }

    public void GoToGame2048Page()
    {
        GE.GUI.PageGame2048.IsHaveFactory = true;
        GE.GUI.ShowPage(TGuiPageType.Game2048);
        GE.GA.LogScreen("2048");
    }

    public void GoToGameSnakePage()
    {
        GE.GUI.PageGameSnake.IsHaveFactory = true;
        GE.GUI.ShowPage(TGuiPageType.GameSnake);
        GE.GA.LogScreen("Snake");
    }

    public void GoToGeneratorPage()
    {
        GE.GUI.ShowPage(TGuiPageType.Generator);
        GE.GUI.PanelTop.RootGeneratorBut.SetActive(false);
    }

    public void GoToLuckPage()
    {
        if (GE.GUI.CurPage == TGuiPageType.Luck)
            GoBackToMap();
        else
        {
            // A selected-cell base or build page that is still open is hidden at once before the
            // Luck page is shown.
            if (GE.GUI.CurPage == TGuiPageType.SelCellBase)
                GE.GUI.PageSelCellBase.HidePageImmediately();
            else if (GE.GUI.CurPage == TGuiPageType.SelCellToBuild)
                GE.GUI.PageSelCellToBuild.HidePageImmediately();

            GE.GUI.ShowPage(TGuiPageType.Luck);
            GE.GA.LogScreen("Luck");
        }
       
    }

    public void GoToMainMenuPage()
    {
        GE.Map.SelCell = null;
        // The GUI root is reset to the origin and the isometric camera turned on before the main
        // menu shows.
        GE.GUI.GUIMainRoot.position = new Vector3(0, 0, 0);
        GE.GUI.IsometricCam.SetActive(true);
        GE.GUI.ShowPage(TGuiPageType.MainMenu);

        GE.GA.LogScreen("MainMenu");
    }

    public void GoBackToMap()
    {
        // A SelCell whose x is -1 or below counts as no selection, and the plain game page is
        // shown.
        if (GE.Map.SelCell != null && GE.Map.SelCell.ID.x > -1)
        {
            GoToSelCell();
        }
        else
        {
            GE.GUI.ShowPage(TGuiPageType.Game);
        }

        GE.GA.LogScreen("Game");
    }

    public void GoBackToMapAndUnselect()
    {
        // Unlike GoBackToMap, this clears the selection and its effect instead of reopening the
        // cell's page.
        GoBackFromSelCell();

        GE.GA.LogScreen("Game");
    }

    public void GoToNewsWindow()
    {
        GE.GUI.WindowNews.ShowPage();
    }

    public void GoToOptionsPage()
    {
        GE.GUI.ShowPage(TGuiPageType.Options);
    }

    /// <summary>
    /// Pressed again while the Player page is open, it returns to the map through
    /// GoBackFromPlayerPage.
    /// </summary>
    public void GoToPlayerPage()
    {
        if (GE.GUI.CurPage == TGuiPageType.Player)
            GoBackFromPlayerPage();
        else
            GE.GUI.ShowPage(TGuiPageType.Player);
    }

    public void GoToPlayerPageSubLicence()
    {
        GE.GUI.ShowPage(TGuiPageType.Player);
        GE.GUI.PagePlayer.SubPageImprovesBut.value = true;
        // The Improves tab is switched on now, and the coroutine switches on the specific sub-page
        // button half a second later; the same pattern repeats for the other sub-pages below.
        StartCoroutine(GoToPlayerPageSubLicenceCoroutine());
    }

    IEnumerator GoToPlayerPageSubLicenceCoroutine()
    {
        // WaitForSeconds uses scaled time, so the sub-page switch keeps waiting while
        // Time.timeScale is 0.
        yield return new WaitForSeconds(0.5f);

        GE.GUI.PagePlayer.SubPageImproves.ButLicenceOpenThisSubPage.value = true;
    }

    public void GoToPlayerPageSubNoAd()
    {
        GE.GUI.ShowPage(TGuiPageType.Player);
        GE.GUI.PagePlayer.SubPageImprovesBut.value = true;
        StartCoroutine(GoToPlayerPageSubNoAdCoroutine());
    }

    IEnumerator GoToPlayerPageSubNoAdCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        GE.GUI.PagePlayer.SubPageImproves.ButNoAdOpenThisSubPage.value = true;
    }

    public void GoToPlayerPageSubPatronage()
    {
        GE.GUI.ShowPage(TGuiPageType.Player);
        GE.GUI.PagePlayer.SubPageImprovesBut.value = true;
        StartCoroutine(GoToPlayerPageSubPatronageCoroutine());
    }

    IEnumerator GoToPlayerPageSubPatronageCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        GE.GUI.PagePlayer.SubPageImproves.ButPatronageOpenThisSubPage.value = true;
    }

    public void GoToPlayerPageSubSkills()
    {
        GE.GUI.ShowPage(TGuiPageType.Player);
        GE.GUI.PagePlayer.SubPageImprovesBut.value = true;
        StartCoroutine(GoToPlayerPageSubSkillsCoroutine());
    }

    IEnumerator GoToPlayerPageSubSkillsCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        GE.GUI.PagePlayer.SubPageImproves.ButSkillsOpenThisSubPage.value = true;
    }

    public void GoToRangPage()
    {
        if (GE.GUI.CurPage == TGuiPageType.Rank)
            GoBackToMap();
        else
            GE.GUI.ShowPage(TGuiPageType.Rank);
    }

    public void GoToRatingPage()
    {
        if (GE.GUI.CurPage == TGuiPageType.Rating)
            GoBackToMap();
        else
        {
            GE.GUI.ShowPage(TGuiPageType.Rating);
            GE.GA.LogScreen("Rating");
        }

    }

    public void GoToRatingToSendPage()
    {
        GE.GUI.ShowPage(TGuiPageType.RatingToSend);
    }

    public void GoToSocPage()
    {
        if (GE.GUI.CurPage == TGuiPageType.Social)
            GoBackToMap();
        else
        {
            GE.GUI.ShowPage(TGuiPageType.Social);
            GE.GA.LogScreen("Social");
        }
    }

    public void GoToSocPageSubSocials()
    {
        GE.GUI.ShowPage(TGuiPageType.Social);
        GE.GUI.PageSocial.ButSocLogins.value = true;
        GE.GUI.PageSocial.SocSubSocials.Prepare();
        GE.GA.LogScreen("Social_SubSocials");
    }

    public void GoToSocPageSubInvite()
    {
        GE.GUI.ShowPage(TGuiPageType.Social);
        GE.GUI.PageSocial.ButSocInvite.value = true;
        GE.GUI.PageSocial.SubPageInvite.Prepare();
        GE.GA.LogScreen("Social_Invite");
    }

    public void GoToStarterKitsPage()
    {
        if (GE.GUI.CurPage == TGuiPageType.StarterKits)
            GoBackToMap();
        else
        {
            GE.GUI.ShowPage(TGuiPageType.StarterKits);
            GE.GA.LogScreen("StarterKits");
        }
    }

    public void GoToSpecordersPage()
    {
        if (GE.GUI.CurPage == TGuiPageType.SpecOrders)
            GoBackToMap();
        else
        {
            if (GE.GUI.CurPage == TGuiPageType.SelCellBase)
                GE.GUI.PageSelCellBase.HidePageImmediately();
            else if (GE.GUI.CurPage == TGuiPageType.SelCellToBuild)
                GE.GUI.PageSelCellToBuild.HidePageImmediately();
            GE.GUI.ShowPage(TGuiPageType.SpecOrders);
            GE.GA.LogScreen("SpecOrders");
        }
    }

    public void GoToDigPage()
    {
        if (GE.GUI.CurPage == TGuiPageType.Dig)
            GoBackToMap();
        else
        {
            GE.GUI.ShowPage(TGuiPageType.Dig);
            GE.GA.LogScreen("Dig");
        }
    }

    public void GoToQuickMenu()
    {
        // The current page is stored as LastPage before the quick menu replaces it.
        GE.GUI.PageQuickMenu.LastPage = GE.GUI.CurPage;
        GE.GUI.ShowPage(TGuiPageType.QuickMenu);
    }

    /// <summary>
    /// Thin wrappers that run the generator page transitions directly.
    /// </summary>
    public void StartMoveBackFromGenerator()
    {
        GoBackFromGeneratorPage();
    }

    public void StartMoveToGenerator()
    {
        GoToGeneratorPage();
    }

    public void StartPlay()
    {
        // Until the tutorial is completed, play opens the tutorial at its current page; otherwise
        // the map opens with no cell selected.
        if (!GE.Game.TutorialCompleted)
        {
            GE.GUI.ShowPage(TGuiPageType.Tutorial);
            GE.Tutorial.ShowCurPage();
            GE.Game.Pause = false;
            GE.GA.LogEvent("Tutorial", "Start tutorial", "Start", 1);
            GE.GA.LogScreen("Tutorial");
        }
        else
        {
            GE.GUI.ShowPage(TGuiPageType.Game);
            GE.Renders.SelCellEff.gameObject.SetActive(false);
            GE.Map.SelCell = null;
            GE.Game.Pause = false;
            GE.GUI.PanelTop.UpdateAll();

            // BuyCell quest progress is added once 24 or more cells have been bought.
            if ((GE.QM.HaveThisQuest(EQuestType.BuyCell) != null) && (GE.Player.BuyedCells >= 24))
                GE.QM.AddProgress(EQuestType.BuyCell, 1, 0);

            bool NotAllUpgraded = false;
            // NotAllUpgraded ends up true when any factory is below LevelFireCount, so progress is
            // added only when every factory has reached it.
            for (int i = 0; i < GE.Player.Factorys.Length; i++)
            {
                if (GE.Player.Factorys[i].Level < GE.Const.Factory.LevelFireCount)
                {
                    NotAllUpgraded = true;
                    break;
                }
            }

            // With an empty factory list NotAllUpgraded stays false, so progress is still added.
            if ((GE.QM.HaveThisQuest(EQuestType.UpgradeFactory) != null) && !NotAllUpgraded)
                GE.QM.AddProgress(EQuestType.UpgradeFactory, 2, 0); //макс 2 уровень

            // Completion is checked after both progress updates above so that they count.
            GE.QM.CheckForCompleted();

            // The Luck button's exclamation mark shows only when CanGetFreeTicket equals exactly
            // 1.
            GE.GUI.PanelRight.ExclPointForButLuck.SetActive(GE.Game.CanGetFreeTicket == 1);

            // Experience already at the level-up threshold opens the level-up window.
            if (GE.Player.CurExp >= GE.Player.ExpToLvlUp)
                GE.GUI.WindowLvlUp.ShowPage();

            GE.Orders.UpdateAccess();

            // Store inventory is queried only while prices have not yet been updated.
            if (!TIAP.PriceUpdated)
                GE.IAP.QueryInventory(BillingHelper.SKU_ARRAY);

            GE.GA.LogScreen("Game");
        }
    }

}
