/*
 * Shows the main menu and the player's stats. Prepare fills the rank, level, experience, reward
 * progress, best score, count and money labels. ShowPage activates the page, fills it and slides
 * the button panel in. ButtonToGame_Click starts play and runs follow-up checks. Two buttons open
 * external pages through Application.OpenURL.
 */
using UnityEngine;
using I2.Loc;
using System.Linq;

public class TPageMainMenu : TBasePage
{
	public TweenPosition ButsPanelTween;
	public GameObject RootHideableObjs;
	public Localize RankLab;
	public UILabel LevelLab;
	public UILabel ExpLab;
	public UILabel Rewards2048Lab;
	public UILabel Score2048Lab;

	public UILabel AmnekonsLab;
	public UILabel MoneyLab;

	public GameObject ButTestNews;

	public void ButClickOpenFBLink()
	{
		Application.OpenURL("https://www.facebook.com/examplegame/");
	}

	public void ButClickOpenVKLink()
	{
		Application.OpenURL("https://vk.com/examplegame");
	}


	public override void HidePage()
	{
		ButsPanelTween.PlayReverse();
		RootHideableObjs.SetActive(false);
	}

	public override void ShowPage()
	{
		gameObject.SetActive(true);
		Prepare();

		ButsPanelTween.gameObject.SetActive(true);
		ButsPanelTween.PlayForward();

		RootHideableObjs.SetActive(true);
	}

	public override void Prepare()
	{
		// player info

		switch (GE.Player.Rank)
		{
			// Ranks 0 to 8 each select a term; any other rank leaves RankLab's previous term in
			// place.
			case 0: RankLab.SetTerm("Rank/Emptiness"); break;
			case 1: RankLab.SetTerm("Rank/Stardust"); break;
			case 2: RankLab.SetTerm("Rank/Asteroid"); break;
			case 3: RankLab.SetTerm("Rank/Asteroid field"); break;
			case 4: RankLab.SetTerm("Rank/Small planet"); break;
			case 5: RankLab.SetTerm("Rank/Major planet"); break;
			case 6: RankLab.SetTerm("Rank/Star"); break;
			case 7: RankLab.SetTerm("Rank/Star system"); break;
			case 8: RankLab.SetTerm("Rank/Star cluster"); break;
		}

		LevelLab.text = "" + GE.Player.Level;
		ExpLab.text = GE.Misc.ShortMoneyText(GE.Player.CurExp) + " / " + GE.Misc.ShortMoneyText(GE.Player.ExpToLvlUp);

		// Progress counts the entries equal to 1 in both bonus arrays against their combined
		// length. For example, 3 of 5 plus 1 of 4 shows "4 / 9".
		var levelsCount = GE.Map.Base.Bonuses.Length + GE.Map.Generator.Bonuses.Length;
		var receivedCount = 0;

		for (int i = 0; i < GE.Map.Base.Bonuses.Length; i++)
		{
			if (GE.Map.Base.Bonuses[i] == 1)
				receivedCount++;
		}

		for (int i = 0; i < GE.Map.Generator.Bonuses.Length; i++) {
			if (GE.Map.Generator.Bonuses[i] == 1)
				receivedCount++;
		}

		Rewards2048Lab.text = receivedCount + " / " + levelsCount;
		Score2048Lab.text = GE.Game2048.ScoreBest.ToString();

		AmnekonsLab.text = GE.Player.Factorys.Length.ToString();
		MoneyLab.text = GE.Misc.ShortMoneyText(GE.Player.Money);

		// The test button starts hidden and is shown only when the UID is in m_DeveloperUIDs.
		ButTestNews.SetActive(false);

		if (GE.Game.m_DeveloperUIDs.Contains(GE.Soc.UID)) {
			ButTestNews.SetActive(true);
		}
	}

	public void ButtonToGame_Click()
	{
		GE.Navigation.StartPlay();
		GE.Game.AdsCompensationIfNeed();

		// Server awards are requested only when the UID is not "0".
		if (GE.Soc.UID != "0")
			GE.Server.GetServerAwards();

		GE.GUI.UpdateButtonVisibleByLevel();
		GE.Achievs.CheckAllProgress();
	}
}
