/*
 * Shows a money and experience reward and pays it out when the player confirms. Prepare fills the
 * list each time the window is shown, which sets Money and Exp. ButOkClick then credits those
 * amounts, saves the player and refreshes the current page.
 */
using UnityEngine;

public class TWindowAward2048 : TBasePage 
{
	public GameObject ItemPrefExp;
	public GameObject ItemPrefMoney;
	public GameObject ItemsRoot;
	public long Money = 0;
	public int Exp = 0;
	//    Methods
	
	public void ButOkClick()
	{
		// These amounts come from the last GenerateRewardsList call, so the window must have been
		// shown first.
		GE.Player.Money += Money;
		GE.GUI.PanelTop.UpdateMoney(Money, false);
		GE.Player.AddExp(Exp);
		GE.Player.Save(false);
		
		HidePage();

		// On the factory page only its info is updated, without re-running the whole page refresh.
		if (GE.GUI.CurPage == TGuiPageType.SelCellFactory)
		{
			GE.GUI.PageSelCellFactory.UpdateInfoNotUpgradeWindow();
		}
		else
		{
			GE.GUI.RefreshCurPage();
		}
		GE.Game.FreezMoveTime = GE.Game.FreezMoveTimeConst;
	}

	public void GenerateRewardsList()
	{
		// Unity defers Destroy to the end of the frame, so the old items still exist while the new
		// ones are added.
		foreach (Transform child in ItemsRoot.transform) 
		{
			GameObject.Destroy(child.gameObject);
		}

		Transform tempItem1 = NGUITools.AddChild(ItemsRoot, ItemPrefMoney).transform;
		tempItem1.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		long tempLvlUpMoney = 3 * GE.Formulas.LvlUpMoney(GE.Player.Level);
		tempItem1.FindChild("1 Value Def").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(tempLvlUpMoney);
		// Each bonus is a percentage of the base, rounded up on its own. For example, a base of
		// 300 with 10% player and 5% boost gives 300 + 30 + 15 = 345.
		long tempMoneyPlusPlayer = Mathf.CeilToInt(tempLvlUpMoney * GE.Player.AwardLvlUpMoney.CurValue / 100.0f);
		tempItem1.FindChild("2 Value player").GetComponent<UILabel>().text = "+" + GE.Misc.ShortMoneyText(tempMoneyPlusPlayer);
		long tempMoneyPlusBoost = Mathf.CeilToInt(tempLvlUpMoney * GE.Player.BoostValue / 100.0f);
		tempItem1.FindChild("3 Value boost").GetComponent<UILabel>().text = "+" + GE.Misc.ShortMoneyText(tempMoneyPlusBoost);
		Money = tempLvlUpMoney + Mathf.CeilToInt(tempLvlUpMoney * GE.Player.AwardLvlUpMoney.CurValue / 100.0f) + Mathf.CeilToInt(tempLvlUpMoney * GE.Player.BoostValue / 100.0f);
		tempItem1.FindChild("Value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Money) + " ";
		
		Transform tempItem2 = NGUITools.AddChild(ItemsRoot, ItemPrefExp).transform;
		tempItem2.localPosition = new Vector3(0.0f, -80.0f, 0.0f);
		// Experience comes from the quest formula with fixed arguments, so it does not depend on
		// the player's level here.
		Exp = GE.Formulas.QuestAwardExp(EQuestType.Nothing, 1, 1);
		tempItem2.FindChild("Value").GetComponent<UILabel>().text = Exp + " ";
	}

	public override void Prepare()
	{
		GenerateRewardsList();
	}
}
