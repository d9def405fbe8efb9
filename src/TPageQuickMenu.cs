/*
 * Runs a quick menu page that slides its panel in on show and out on hide. GoBackFromQuickMenu
 * clears GE.Game.Pause and shows the page stored in LastPage.
 */
using UnityEngine;

public class TPageQuickMenu : TBasePage
{
	public UITweener MainPanelTween;
	public GameObject RootHideableObjs;
	public TGuiPageType LastPage;

	public override void HidePage()
	{
		MainPanelTween.PlayReverse();
		RootHideableObjs.SetActive(false);
	}

	public override void ShowPage()
	{
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		Prepare();

		MainPanelTween.gameObject.SetActive(true);
		MainPanelTween.PlayForward();

		RootHideableObjs.SetActive(true);
	}
	
	public void GoBackFromQuickMenu()
	{
		GE.Game.Pause = false;
		GE.GUI.ShowPage(LastPage);
	}
}
