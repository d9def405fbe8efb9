/*
 * Runs the first-run tutorial as a chain of UI pages. TTutorial keeps the current page number in
 * steps of ten; ShowCurPage opens the matching page with its tween and logs the step, and number
 * 90 instead marks the tutorial done and saves the game, map, player and QM data. Each page
 * derives from TTutBasePage and tracks its step in CurText: OnEnable shows Step01 and hides the
 * rest, handlers act only when CurText matches their step, and the last step calls
 * GoToNextTutorialPage. Init must run first, as it sets GE.Tutorial, which the pages use to move
 * on.
 */
using UnityEngine;

public class TTutorial: MonoBehaviour
{
	/// <summary>
	/// Starts at 10, the welcome page; a number with no case in ShowCurPage does nothing.
	/// </summary>
	public int CurPage = 10;

	public TTutBasePage Page010Welcome;
	public TTutBasePage Page020ShowUnicsAndBase;
	public TTutBasePage Page030BuildAmnekon;
	public TTutBasePage Page040SellRes;
	public TTutBasePage Page050Upgrades;
	public TTutBasePage Page060UpgradeAmnekon;
	public TTutBasePage Page070PlayerPage;
	public TTutBasePage Page080ForceAmnekon;


	public void Init()
	{
		GE.Tutorial = this;

		HideAllPages();
	}

	public void HideAllPages()
	{
		Page010Welcome.HidePage();
		Page020ShowUnicsAndBase.HidePage();
		Page030BuildAmnekon.HidePage();
		Page040SellRes.HidePage();
		Page050Upgrades.HidePage();
		Page060UpgradeAmnekon.HidePage();
		Page070PlayerPage.HidePage();
		Page080ForceAmnekon.HidePage();
	}

	/// <summary>
	/// Opens only the page for CurPage; the page being left closes itself in GoToNextTutorialPage
	/// by reversing its own tween.
	/// </summary>
	public void ShowCurPage()
	{
		switch (CurPage)
		{
		case 10:
			Page010Welcome.ShowPage();
			Page010Welcome.gameObject.GetComponent<UITweener>().PlayForward();
			
			GE.GA.LogEvent("Tutorial", "Steps", "Start step 1", 1);
			break;
		case 20:
			Page020ShowUnicsAndBase.ShowPage();
			Page020ShowUnicsAndBase.gameObject.GetComponent<UITweener>().PlayForward();
			
			GE.GA.LogEvent("Tutorial", "Steps", "Start step 2", 1);
			break;
		case 30:
			Page030BuildAmnekon.ShowPage();
			Page030BuildAmnekon.gameObject.GetComponent<UITweener>().PlayForward();
			
			GE.GA.LogEvent("Tutorial", "Steps", "Start step 3", 1);
			break;
		case 40:
			Page040SellRes.ShowPage();
			Page040SellRes.gameObject.GetComponent<UITweener>().PlayForward();
			
			GE.GA.LogEvent("Tutorial", "Steps", "Start step 4", 1);
			break;
		case 50:
			Page050Upgrades.ShowPage();
			Page050Upgrades.gameObject.GetComponent<UITweener>().PlayForward();
			
			GE.GA.LogEvent("Tutorial", "Steps", "Start step 5", 1);
			break;
		case 60:
			Page060UpgradeAmnekon.ShowPage();
			Page060UpgradeAmnekon.gameObject.GetComponent<UITweener>().PlayForward();
			
			GE.GA.LogEvent("Tutorial", "Steps", "Start step 6", 1);
			break;
		case 70:
			Page070PlayerPage.ShowPage();
			Page070PlayerPage.gameObject.GetComponent<UITweener>().PlayForward();
			
			GE.GA.LogEvent("Tutorial", "Steps", "Start step 7", 1);
			break;
		case 80:
			Page080ForceAmnekon.ShowPage();
			Page080ForceAmnekon.gameObject.GetComponent<UITweener>().PlayForward();
			
			GE.GA.LogEvent("Tutorial", "Steps", "Start step 8", 1);
			break;
		case 90:
			// Both flags are set before GE.Game.Save, so the saved game data already records the
			// tutorial as finished.
			GE.Game.IsFirstRun = false;
			GE.Game.TutorialCompleted = true;
			GE.Game.Save();
			GE.Map.Save(false);
			GE.Player.Save(false);
			GE.QM.Save(false);
			
			GE.GA.LogEvent("Tutorial", "End tutorial", "End", 1);
			break;
		}

	}

}

public class TTutBasePage: TBasePage
{
	/// <summary>
	/// Fades the current step out by reversing its tween without deactivating it, then activates
	/// the next step and plays its tween forward.
	/// </summary>
	public void HideOneStepAndShowNext(GameObject StepObj, GameObject NextStepObj)
	{
		StepObj.GetComponent<UITweener>().PlayReverse();
		
		NextStepObj.SetActive(true);
		NextStepObj.GetComponent<UITweener>().PlayForward();
	}
	
	/// <summary>
	/// CurPage is set before ShowCurPage reads it, and the next page is opened before this page's
	/// tween reverses.
	/// </summary>
	public void GoToNextTutorialPage(int TutorialPageIndex)
	{
		GE.Tutorial.CurPage = TutorialPageIndex;
		GE.Tutorial.ShowCurPage();

		gameObject.GetComponent<UITweener>().PlayReverse();
	}
}

public class TTutPage010Welcome: TTutBasePage
{
	public GameObject Map;
	
	
	/// <summary>
	/// Counts the visible step from 1; OnEnable does not reset it, so a re-enabled page keeps its
	/// last step number.
	/// </summary>
	public int CurText = 1;

	private GameObject Step01;
	private GameObject Step02;
	private GameObject Step03;
	
	
	/// <summary>
	/// Runs each time the page is activated: finds the step objects by path under Content and shows
	/// only Step01.
	/// </summary>
	void OnEnable()
	{
		Transform t = gameObject.transform;

		Step01 = t.FindChild("Content/Step01").gameObject;
		Step01.SetActive(true);
		Step01.GetComponent<UITweener>().PlayForward();

		Step02 = t.FindChild("Content/Step02").gameObject;
		Step02.SetActive(false);

		Step03 = t.FindChild("Content/Step03").gameObject;
		Step03.SetActive(false);
	}
	
	public override void Prepare()
	{
		Map.SetActive(false);
	}

	/// <summary>
	/// Step 1 shows Step02, step 2 shows Step03 and step 3 opens page 20; CurText rises on every
	/// call, so calls after the third match no case and do nothing.
	/// </summary>
	public void GoToNextStep()
	{
		switch(CurText)
		{
		case 1:
			HideOneStepAndShowNext(Step01, Step02);
			break;
		case 2:
			HideOneStepAndShowNext(Step02, Step03);
			break;
		case 3:
			GoToNextTutorialPage(20);
			break;
		}

		CurText++;
	}
}

public class TTutPage020ShowUnicsAndBase: TTutBasePage
{
	public GameObject Map;
	public GameObject PlayerBut, GeneratorBut, RankBut, MenuBut, HelpBut;

	public int CurText = 1;

	private GameObject Step01;
	private GameObject Step02;

	void OnEnable()
	{
		Transform t = gameObject.transform;

		Step01 = t.FindChild("Content/Step01").gameObject;
		Step01.SetActive(true);
		Step01.GetComponent<UITweener>().PlayForward();

		Step02 = t.FindChild("Content/Step02").gameObject;
		Step02.SetActive(false);
	}
	
	/// <summary>
	/// Shows the top panel with a money figure of 0 and hides the five navigation buttons.
	/// </summary>
	public override void Prepare()
	{
		GE.GUI.PanelTop.ShowPage();
		GE.GUI.PanelTop.UpdateMoney(0, false);
		
		PlayerBut.SetActive(false);
		GeneratorBut.SetActive(false);
		RankBut.SetActive(false);
		MenuBut.SetActive(false);
		HelpBut.SetActive(false);
	}

	public void GoToNextStep()
	{
		switch(CurText)
		{
		case 1:
			// The map appears only at the second step, with the selection effect hidden.
			Map.SetActive(true);
			GE.Renders.SelCellEff.gameObject.SetActive(false);

			HideOneStepAndShowNext(Step01, Step02);
			break;
		case 2:
			GoToNextTutorialPage(30);
			break;
		}

		CurText++;
	}
}

public class TTutPage030BuildAmnekon: TTutBasePage
{
	public GameObject Map;
	public Transform ButsRoot;

	
	public int CurText = 1;

	private GameObject Step01;
	private GameObject Step02;
	private GameObject Step03;
	private GameObject Step04;

	void OnEnable()
	{
		Transform t = gameObject.transform;
		
		Step01 = t.FindChild("Content/Step01").gameObject;
		Step01.SetActive(true);
		Step01.GetComponent<UITweener>().PlayForward();
		
		Step02 = t.FindChild("Content/Step02").gameObject;
		Step02.SetActive(false);
		
		Step03 = t.FindChild("Content/Step03").gameObject;
		Step03.SetActive(false);

		Step04 = t.FindChild("Content/Step04").gameObject;
		Step04.SetActive(false);
	}
	
	public override void Prepare()
	{
		GE.Renders.SelCellEff.gameObject.SetActive(false);
		Map.SetActive(true);
	}

	/// <summary>
	/// The handlers replay the build flow in order: select cell (3, 2), buy it, choose build button
	/// 0, build factory 0 there and open page 40. Each acts only when CurText equals its step, so
	/// repeated or out-of-order clicks are ignored. After each gameplay call the quest and right
	/// panels are switched off again.
	/// </summary>
	public void ClickStep01()
	{
		if (CurText == 1)
		{
			GE.Gameplay.CellClick(new Vector2Int(3, 2));
			GE.GUI.PanelQuests.gameObject.SetActive(false);
			
			GE.GUI.PanelRight.gameObject.SetActive(false);

			HideOneStepAndShowNext(Step01, Step02);

			CurText++;
		}
	}

	public void ClickStep02()
	{
		if (CurText == 2)
		{
			GE.GUI.PageSelCellToBuy.BuyCell();
			GE.GUI.PanelQuests.gameObject.SetActive(false);
			
			GE.GUI.PanelRight.gameObject.SetActive(false);
			GE.Audio.PlayClick();

			HideOneStepAndShowNext(Step02, Step03);

			CurText++;
		}
	}

	public void ClickStep03()
	{
		if (CurText == 3)
		{
			GameObject go = ButsRoot.FindChild("But0/Container/Background/Sel bg").gameObject;
			// The button's "Sel bg" object is passed with index 0 as the chosen build option.
			GE.GUI.PageSelCellToBuild.ButOnClick(0, go);

			GE.Audio.PlayClick();
			HideOneStepAndShowNext(Step03, Step04);
			
			CurText++;
		}
	}

	public void ClickStep04()
	{
		if (CurText == 4)
		{
			GE.Gameplay.BuildFactoryOnSelCell(0);
			GE.GUI.PanelQuests.gameObject.SetActive(false);
			
			GE.GUI.PanelRight.gameObject.SetActive(false);
			GE.Audio.PlayClick();
			
			// CurText is raised after the page change, so it ends at 5 and no handler here matches
			// again.
			GoToNextTutorialPage(40);

			CurText++;
		}
	}
}

public class TTutPage040SellRes: TTutBasePage
{
	public Transform ButsRoot;



	/// <summary>
	/// Steps 1, 2 and 5 to 8 advance through the ClickStep handlers; step 3 has none, and the moves
	/// out of steps 3 and 4 and the jump from 2 to 5 come from Update polling Factorys[0].State.
	/// </summary>
	public int CurText = 1;
	
	private GameObject Step01;
	private GameObject Step02;
	private GameObject Step03;
	private GameObject Step04;
	private GameObject Step05;
	private GameObject Step06;
	private GameObject Step07;
	private GameObject Step08;
	
	void OnEnable()
	{
		Transform t = gameObject.transform;
		
		Step01 = t.FindChild("Content/Step01").gameObject;
		Step01.SetActive(true);
		Step01.GetComponent<UITweener>().PlayForward();
		
		Step02 = t.FindChild("Content/Step02").gameObject;
		Step02.SetActive(false);
		
		Step03 = t.FindChild("Content/Step03").gameObject;
		Step03.SetActive(false);
		
		Step04 = t.FindChild("Content/Step04").gameObject;
		Step04.SetActive(false);
		
		Step05 = t.FindChild("Content/Step05").gameObject;
		Step05.SetActive(false);
		
		Step06 = t.FindChild("Content/Step06").gameObject;
		Step06.SetActive(false);
		
		Step07 = t.FindChild("Content/Step07").gameObject;
		Step07.SetActive(false);
		
		Step08 = t.FindChild("Content/Step08").gameObject;
		Step08.SetActive(false);
	}

	public void ClickStep01()
	{
		if (CurText == 1)
		{
			// Charging can start only once the first factory has left InBuilding; until then the
			// click is ignored and the step stays at 1.
			if (GE.Player.Factorys[0].State == TFactoryState.InBuilding)
				return;
			
			GE.Gameplay.StartChargeSelFactory();
			GE.GUI.PanelQuests.gameObject.SetActive(false);

			GE.GUI.PanelRight.gameObject.SetActive(false);
			GE.Audio.PlayClick();

			HideOneStepAndShowNext(Step01, Step02);
			
			CurText++;
		}
	}
	
	public void ClickStep02()
	{
		if (CurText == 2)
		{
			HideOneStepAndShowNext(Step02, Step03);
			
			CurText++;
		}
	}
	
	public void ClickStep04()
	{
		if (CurText == 4)
		{
			// Spends the maximum points while the factory is not charging; this handler never
			// raises CurText, which Update does once the factory is no longer Working.
			if (GE.Player.Factorys[0].State == TFactoryState.Charging)
				return;

			GE.GUI.PageSelCellFactory.ButUseMaxPoint();
			GE.GUI.PanelQuests.gameObject.SetActive(false);

			GE.GUI.PanelRight.gameObject.SetActive(false);
			GE.Audio.PlayClick();
		}
	}

	public void ClickStep05()
	{
		if (CurText == 5)
		{
			GE.Player.Factorys[0].SendRes(false);
			GE.GUI.PanelQuests.gameObject.SetActive(false);
			
			GE.GUI.PanelRight.gameObject.SetActive(false);

			HideOneStepAndShowNext(Step05, Step06);

			CurText++;
		}
	}

	public void ClickStep06()
	{
		if (CurText == 6)
		{
			// Selects cell (2, 2), whose page button 0 is pressed in step 7.
			GE.Gameplay.CellClick(new Vector2Int(2, 2));
			GE.GUI.PanelQuests.gameObject.SetActive(false);
			
			GE.GUI.PanelRight.gameObject.SetActive(false);
			
			HideOneStepAndShowNext(Step06, Step07);
			
			CurText++;
		}

	}

	public void ClickStep07()
	{
		if (CurText == 7)
		{
			GameObject go = ButsRoot.FindChild("But0").gameObject;
			GE.GUI.PageSelCellBase.ButOnClick(0, go);
			
			HideOneStepAndShowNext(Step07, Step08);
			
			CurText++;
		}
	}

	public void ClickStep08()
	{
		if (CurText == 8)
		{
			GoToNextTutorialPage(50);
			
			CurText++;
		}
	}
	
	/// <summary>
	/// Alternative step driver: cases 1 and 2 fade Step01 or Step02 and show the next step, cases 3
	/// to 5 only raise CurText, and case 6 opens page 50 and raises it twice in all, from 6 to 8.
	/// </summary>
	public void GoToNextPage()
	{
		switch(CurText)
		{
		case 1:
			Step01.GetComponent<UITweener>().PlayReverse();
			
			Step02.SetActive(true);
			Step02.GetComponent<UITweener>().PlayForward();
			break;
		case 2:
			Step02.GetComponent<UITweener>().PlayReverse();
			
			Step03.SetActive(true);
			Step03.GetComponent<UITweener>().PlayForward();
			
			break;
		case 3:
			break;
		case 4:
			break;
		case 5:
			break;
		case 6:
			GoToNextTutorialPage(50);
			CurText++;
			break;
		}
		
		CurText++;
	}

	/// <summary>
	/// Polls the first factory each frame: at step 2 a Complete factory jumps straight to step 5
	/// and shows Step05, at step 3 leaving Charging shows Step04, and at step 4 any state but
	/// Working shows Step05. Each branch refreshes the current page before hiding the quest and
	/// right panels.
	/// </summary>
	void Update()
	{
		switch(CurText)
		{
		case 2:
			if (GE.Player.Factorys[0].State == TFactoryState.Complete)
			{
				GE.GUI.RefreshCurPage();
				GE.GUI.PanelQuests.gameObject.SetActive(false);
				GE.GUI.PanelRight.gameObject.SetActive(false);
				
				CurText = 5;
				
				Step04.GetComponent<UITweener>().PlayReverse();
				
				Step05.SetActive(true);
				Step05.GetComponent<UITweener>().PlayForward();
				
				Step02.GetComponent<UITweener>().PlayReverse();
			}

			break;
		case 3:
			if (GE.Player.Factorys[0].State != TFactoryState.Charging)
			{
				GE.GUI.RefreshCurPage();
				GE.GUI.PanelQuests.gameObject.SetActive(false);
				GE.GUI.PanelRight.gameObject.SetActive(false);
				
				CurText++;
				
				Step03.GetComponent<UITweener>().PlayReverse();
				
				Step04.SetActive(true);
				Step04.GetComponent<UITweener>().PlayForward();
			}
			
			break;

		case 4:
			if (GE.Player.Factorys[0].State != TFactoryState.Working)
			{
				GE.GUI.RefreshCurPage();
				GE.GUI.PanelQuests.gameObject.SetActive(false);
				GE.GUI.PanelRight.gameObject.SetActive(false);
				
				CurText++;
				
				Step04.GetComponent<UITweener>().PlayReverse();
				
				Step05.SetActive(true);
				Step05.GetComponent<UITweener>().PlayForward();
			
				Step02.GetComponent<UITweener>().PlayReverse();
			}
			break;
		}
	}
}
