/*
 * Runs the player page and its common, improvements and achievements subpages. Prepare hides the
 * factory panel, refreshes the first two subpages and hides the remove-ad UI. It also queries
 * product inventory while TIAP.PriceUpdated is false and refreshes the money label. ShowPage
 * highlights the navigation button before activating and preparing the page.
 */
using UnityEngine;

public class TPagePlayer : TBasePage
{
	public GameObject NavButHighlight;
	public TPlayerSubPageCommon SubPageCommon;
	public TPlayerSubPageImproves SubPageImproves;
	public TPlayerSubPageAchievs SubPageAchievs;
	public UIToggle SubPageImprovesBut;
	public GameObject ButBack1;
	public GameObject ButBack2;

	public GameObject ButRemoveAd;
	public GameObject RemoveAdContent;
	
	public GameObject m_AchievExcPoint;

	public UILabel m_TopMoney;

	public override void HidePage()
	{
		NavButHighlight.SetActive(false);
		gameObject.SetActive(false);
	}

	public override void Prepare()
	{
		GE.GUI.PanelFactory.HidePage();
		
		SubPageCommon.UpdateAll();
		SubPageImproves.UpdateAll();

		ButRemoveAd.SetActive(false);
		RemoveAdContent.SetActive(false);

		if (!GE.Game.TutorialCompleted)
		{
			ButBack1.SetActive(true);
			ButBack2.SetActive(false);
		}
		else
		{
			ButBack1.SetActive(true);
			ButBack2.SetActive(false);
		}

		if (!TIAP.PriceUpdated)
			GE.IAP.QueryInventory(BillingHelper.SKU_ARRAY);

		UpdateMoney();
	}

	public override void ShowPage()
	{
		NavButHighlight.SetActive(true);
		
		gameObject.SetActive(true);
		Prepare();
	}

	public void UpdateMoney()
	{
		m_TopMoney.text = GE.Misc.ShortMoneyText(GE.Player.Money);
	}
}
