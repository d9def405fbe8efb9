/*
 * Runs a lottery page where each ticket use yields a random reward. ButUseLuckClick checks the
 * ticket balance and starts a coroutine that hides the use button, waits a random delay, deducts
 * the cost, rolls a reward in GenerateGain, applies it and saves. Prepare runs on every show and
 * after some rewards. It grants pending free tickets, refreshes the labels and calls
 * PreparePossibleGains, which sets m_CanGetBot and m_CanGetLicense for GenerateGain. Until Prepare
 * first runs both flags are false, so neither a bot nor a license can be rolled.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

/// <summary>
/// These are the reward kinds a ticket use can yield; GenerateGain never produces Nothing.
/// </summary>
public enum GainType
{
	Reses, License, Bot, Tickets,
	Exp, Credits, SpeedUpPoits,
	Nothing
}

public class TPageLuck : TBasePage
{
	/// <summary>
	/// Makes Prepare reset the mystery icon and the reward display only on its first run.
	/// </summary>
	public bool IsFirstShow = true;
	public GameObject m_Background;

	/// <summary>
	/// These hold the amount, kind and resource grade of the last reward. CurGainResGrade is set
	/// only when the roll lands in the resource range, and it indexes GetedGainReses.
	/// </summary>
	public long CurGainCount;
	public GainType CurGainType = GainType.Reses;
	public int CurGainResGrade = 0;

	// gain objects
	public GameObject GetedGainExp;
	public GameObject GetedGainLecence;
	public GameObject GetedGainBot;
	public GameObject GetedGainMoney;
	public GameObject GetedGainSpeedUpPoint;
	public GameObject GetedGainTicket;
	public GameObject[] GetedGainReses;

	public GameObject[] PossibleGainReses;
	public GameObject PossibleGainBot;
	public GameObject PossibleGainLicense;
	public UILabel[] PossibleGainsResesValues;
	public UILabel[] PossibleGainsOtherValues;

	public UIGrid PossibleGainLeftGrid;
	public UIGrid PossibleGainRightGrid;

	public UILabel LabTickets;
	public UITweener WinFreeTicket;
	public GameObject PaneMain;
	public GameObject ContentBuy;
	public GameObject ContentUse;
	public GameObject ButUseTicketLock;
	public GameObject ButUseTicket;

	public UITweener UnkmowIconAnim;
	public GameObject EffectPref;
	public Transform EffectRoot;
	public UILabel GainAmount; // show amount of gain after animation
	
	/// <summary>
	/// The delay between a tap and the reveal is drawn uniformly from this range, in seconds.
	/// </summary>
	public float WaitSecondsMin = 0.5f; // min duration of become gain after push button
	public float WaitSecondsMax = 2.8f; // max duration of become gain after push button

	/// <summary>
	/// This is the number of tickets spent per use. Invite tickets and the shown ticket range are
	/// multiples of it.
	/// </summary>
	public int LabLuckUseTickets = 1;

	// buy tickets
	public TGUIItemBuyLuck[] BuyItems;
	public Transform BuyRoot;

	/// <summary>
	/// Expects BuyRoot to have at least eight children, each with a TGUIItemBuyLuck. Child i gets
	/// Index i, matching the product that ButBuyTicketsClick picks for that index.
	/// </summary>
	public void Init()
	{
		BuyItems = new TGUIItemBuyLuck[8];

		for (int i = 0; i < BuyItems.Length; i++)
		{
			BuyItems[i] = BuyRoot.GetChild(i).GetComponent<TGUIItemBuyLuck>();
			BuyItems[i].Index = i;
		}
	}

	/// <summary>
	/// PreparePossibleGains sets these flags. When one is false, GenerateGain skips that range and
	/// low rolls fall through to the next type.
	/// </summary>
	bool m_CanGetBot = false;
	bool m_CanGetLicense = false;

	void GenerateGain()
	{
		// The integer Random.Range excludes 1000, so gain runs from 0.0 to 99.9 in steps of 0.1.
		// Each range's chance is therefore its width in percent.
		float gain = Random.Range(0, 1000)/10.0f;

		// The thresholds are cumulative: license 0.5%, bot 4%, tickets 4%, exp 6.5%, credits 8%,
		// speed-up points 17% and resources 60%. If neither a license nor a bot is available,
		// tickets cover 0.0 to 8.4.
		if (m_CanGetLicense && gain < 0.5f)
			CurGainType = GainType.License;
		else if (m_CanGetBot && gain < 4.5f)
			CurGainType = GainType.Bot;
		else if (gain < 8.5f)
			CurGainType = GainType.Tickets;
		else if (gain < 15.0f)
			CurGainType = GainType.Exp;
		else if (gain < 23.0f)
			CurGainType = GainType.Credits;
		else if (gain < 40.0f)
			CurGainType = GainType.SpeedUpPoits;
		else {

			
			// The 60-point resource range is split into FactorysMaxGrade + 2 equal bands; with max
			// grade 2, each band is 15 wide.
			var startGain = (60.0f / (GE.Player.FactorysMaxGrade + 2));

			var curStartGain = 40.0f;

			CurGainType = GainType.Reses;
			curStartGain += startGain;

			// The first band gives the grade above the best factory, capped at the best grade when
			// no further resource type exists. With max grade 2, rolls from 40 to 54.9 give grade
			// 3.
			if (gain < curStartGain) {

				CurGainResGrade = GE.Player.FactorysMaxGrade + 1;

				if (CurGainResGrade >= GE.Const.Factory.ResTypeCount)
					CurGainResGrade = GE.Player.FactorysMaxGrade;
			} else {
				// The remaining bands map to grades 0 up to the max grade. With max grade 2, rolls
				// from 55 to 69.9 give grade 0, 70 to 84.9 give 1, and 85 to 99.9 give 2.
				for (int i = 0; i <= GE.Player.FactorysMaxGrade; i++) {
					if (gain < curStartGain + startGain * (i+1))
					{
						CurGainResGrade = i;
						break;
					}
				}
			}
		}

		// The very first use pays tickets whatever was rolled, because the counter is checked
		// before it is incremented below.
		if (GE.Game.UseLuckCount == 0)
			CurGainType = GainType.Tickets;

		// The amount comes from GainAmountOnLuck for the chosen type; the grade is passed even for
		// non-resource types.
		CurGainCount = GE.Formulas.GainAmountOnLuck(CurGainType, CurGainResGrade);
		GE.Game.UseLuckCount++;
		GE.Achievs.CheckProgress(AchievType.Luck);
	}

	void HideAllGains()
	{
		GetedGainExp.SetActive(false);
		GetedGainLecence.SetActive(false);
		GetedGainBot.SetActive(false);
		GetedGainMoney.SetActive(false);
		GetedGainSpeedUpPoint.SetActive(false);
		GetedGainTicket.SetActive(false);

		for (int i = 0; i < GetedGainReses.Length; i++)
			GetedGainReses[i].SetActive(false);
	}

	IEnumerator ButUseLuckClickCoroutine()
	{
		// Hiding ButUseTicket below keeps further taps from starting a second run until the reward
		// is applied.
		HideAllGains();

		GainAmount.gameObject.SetActive(false);
		UnkmowIconAnim.gameObject.SetActive(true);
		UnkmowIconAnim.enabled = true;
		UnkmowIconAnim.ResetToBeginning();
		ButUseTicket.SetActive(false);

		// Shows the balance after this use right away, although the actual deduction happens only
		// after the wait.
		int tickets = GE.Player.Tickets - LabLuckUseTickets;
		LabTickets.text = tickets.ToString();

		yield return new WaitForSeconds(Random.Range(WaitSecondsMin, WaitSecondsMax));

		UnkmowIconAnim.ResetToBeginning();
		UnkmowIconAnim.gameObject.SetActive(false);
		
		// Each use adds a new effect instance under EffectRoot, at scale 240 and at the root's
		// origin.
		Transform tempEffect = (Instantiate(EffectPref) as GameObject).transform;
		tempEffect.parent = EffectRoot;
		tempEffect.localScale = new Vector3(240.0f, 240.0f, 240.0f);
		tempEffect.localPosition = new Vector3(0, 0, 0);;

		// WAS USED TICKETS NOW


		GE.Player.Tickets -= LabLuckUseTickets;

			LabTickets.text = GE.Player.Tickets.ToString();

		// Because the roll comes after the deduction, a ticket reward is added to the already
		// reduced balance.
		GenerateGain();

		GainAmount.gameObject.SetActive(true);

		// Each case applies the reward, shows its icon and sets GainAmount. Some cases also call
		// Prepare to refresh the flags and the shown ranges.
		switch (CurGainType)
		{
		case GainType.License :
			GE.Player.LicenseAutoSend += (int)CurGainCount;
			GetedGainLecence.SetActive(true);
			GainAmount.text = "+" + CurGainCount;

			// When no more licenses can be bought, license rolls are turned off and the page is
			// refreshed.
			if (GE.Player.CanByLicensesCount() < 1)
			{
				m_CanGetLicense = false;
				Prepare();
			}

			break;

		case GainType.Bot:

			GE.Game.m_SubBotsCount++;
			GetedGainBot.SetActive(true);
			// Reuses the level text that PreparePossibleGains wrote before this bot was added, so
			// it shows this bot's level.
			GainAmount.text = PossibleGainsOtherValues[0].text;

			if (GE.GUI.PageSocial.ListGenerated)
				GE.GUI.PageSocial.AddLastBotToFriendsList();

			Prepare();

			break;
		
		case GainType.Tickets :

			GE.Player.Tickets += (int)CurGainCount;
			GetedGainTicket.SetActive(true);
			GainAmount.text = "+" + CurGainCount;

			LabTickets.text = GE.Player.Tickets.ToString();

			break;

		case GainType.Exp :

			GE.Player.AddExp(CurGainCount);
			GetedGainExp.SetActive(true);
			GainAmount.text = "+" + GE.Misc.ShortMoneyText(CurGainCount);

			Prepare();

			break;
		
		case GainType.Credits :

			GE.Player.Money += CurGainCount;
			GetedGainMoney.SetActive(true);
			GainAmount.text = "+" + GE.Misc.ShortMoneyText(CurGainCount);
			GE.GUI.PanelTop.UpdateMoney(CurGainCount, false);

			Prepare();

			break;

		case GainType.SpeedUpPoits :

			GE.Player.SpeedUpPoints += (int)CurGainCount;
			GetedGainSpeedUpPoint.SetActive(true);
			GainAmount.text = "+" + CurGainCount;

			break;

		case GainType.Reses :

			GE.Map.Base.AddRes(CurGainResGrade, (int)CurGainCount);
			// The grade indexes GetedGainReses directly, so the array needs an entry for every
			// grade GenerateGain can return.
			GetedGainReses[CurGainResGrade].SetActive(true);
			GainAmount.text = "+" + CurGainCount;

			break;
		}

		GE.Game.SaveGame();
		
		ButUseTicket.SetActive(true);
		// The lock shows when the remaining balance cannot pay for another use.
		ButUseTicketLock.SetActive(GE.Player.Tickets < LabLuckUseTickets);

		GE.GA.LogEvent("Player", "UseLuck", GE.Game.UseLuckCount.ToString());
	}

	void PreparePossibleGains()
	{
		long factoryIncome = GE.Player.FactoryIncome(1);
		int factLastGrade = GE.Player.FactorysMaxGrade + 1;

		// Resource rows are shown for grades up to one beyond the best factory; the rows above
		// that are hidden.
		for (int i = 0; i < PossibleGainReses.Length; i++)
		{
			PossibleGainReses[i].SetActive(i <= factLastGrade);

			long min = 0;
			long max = 0;

			// Uses integer math: income 9000 and price 100 give 30, so an owned grade shows "40 -
			// 45" and the next grade "30 - 33". Both ends are capped near a third of
			// StoreCapacity; with capacity 60, an owned grade shows "30 - 40".
			if (i > GE.Player.FactorysMaxGrade)
			{
				min = factoryIncome / 3 / GE.Formulas.ResPrice(i);
				max = factoryIncome / 3 / GE.Formulas.ResPrice(i) + 3;
			
				if (min > GE.Map.Base.StoreCapacity / 3)
					min = GE.Map.Base.StoreCapacity / 3 + 1; 
			
				if (max > GE.Map.Base.StoreCapacity / 3)
					max = GE.Map.Base.StoreCapacity / 3 + 3; 
			}
			else
			{
				min = factoryIncome / 3 / GE.Formulas.ResPrice(i) + 10;
				max = factoryIncome / 3 / GE.Formulas.ResPrice(i) + 15;

				if (min > GE.Map.Base.StoreCapacity / 3)
					min = GE.Map.Base.StoreCapacity / 3 + 10; 
				
				if (max > GE.Map.Base.StoreCapacity / 3)
					max = GE.Map.Base.StoreCapacity / 3 + 20; 
			}

			PossibleGainsResesValues[i].text = min + " - " + max;
		}

		if (GE.Game.m_SubBotsCount < GE.Game.m_maxSubBotsCount)
		{
			m_CanGetBot = true;
			PossibleGainBot.SetActive(true);
			// The shown level is 100 plus 50 per bot, counting the next one; for example, 150 lvl
			// when there are none yet.
			var lvl = 100 + 50 * (GE.Game.m_SubBotsCount + 1);
			PossibleGainsOtherValues[0].text = lvl + " lvl";
		}
		else
		{
			m_CanGetBot = false;
			PossibleGainBot.SetActive(false);
		}

		int licensesCount = GE.Player.CanByLicensesCount();

		if (licensesCount > 0)
		{
			m_CanGetLicense = true;
			PossibleGainLicense.SetActive(true);
			PossibleGainsOtherValues[1].text = "1 - 2";
		}
		else
		{
			m_CanGetLicense = false;
			PossibleGainLicense.SetActive(false);
		}

		// PossibleGainsOtherValues slots are 0 bot, 1 license, 2 tickets, 3 exp, 4 credits and 5
		// speed-up points. Exp shows half of ExpToLvlUp, credits five times LvlUpMoney for the
		// next level, and speed-up points 3600 to 4800.
		int tickets = 3 * GE.GUI.PageLuck.LabLuckUseTickets;
		PossibleGainsOtherValues[2].text = tickets.ToString();

		long exp = GE.Player.ExpToLvlUp / 2;
		PossibleGainsOtherValues[3].text = GE.Misc.ShortMoneyText(exp);

		long credits = 5 * GE.Formulas.LvlUpMoney(GE.Player.Level + 1);
		PossibleGainsOtherValues[4].text = GE.Misc.ShortMoneyText(credits);
		
		int sup = 1200;
		int supMin = sup * 3;
		int supMax = sup * 4;

		PossibleGainsOtherValues[5].text = supMin + " - " + supMax;
		
		// Rows were toggled above, so both grids must lay out again.
		PossibleGainLeftGrid.repositionNow = true;
		PossibleGainRightGrid.repositionNow = true;
	}

	public void ButBackFromBuyPanelClick()
	{
		ContentBuy.SetActive(false);
		ContentUse.SetActive(true);

		Prepare();
	}

	public void ButBuyTicketsClick(int index)
	{
		switch (index)
		{
			// Indexes 0 to 7 each buy one product; any other index does nothing.
			case 0 : GE.IAP.PurchaseProduct("sku_luck_bank_1"); break;
			case 1 : GE.IAP.PurchaseProduct("sku_luck_bank_2"); break;
			case 2 : GE.IAP.PurchaseProduct("sku_luck_bank_3"); break;
			case 3 : GE.IAP.PurchaseProduct("sku_luck_bank_4"); break;
			case 4 : GE.IAP.PurchaseProduct("sku_luck_bank_5"); break;
			case 5 : GE.IAP.PurchaseProduct("sku_luck_bank_6"); break;
			case 6 : GE.IAP.PurchaseProduct("sku_luck_bank_7"); break;
			case 7 : GE.IAP.PurchaseProduct("sku_luck_bank_8"); break;
		}
	}

	public void ButShowBuyPanelClick()
	{
		ContentBuy.SetActive(true);
		ContentUse.SetActive(false);

		for (int i = 0; i < BuyItems.Length; i++)
			BuyItems[i].UpdateInfo();
	}

	public void ButShowMainPanelClick()
	{
		WinFreeTicket.PlayReverse();
		PaneMain.SetActive(true);
	}

	public void ButUseLuckClick()
	{
		// Taps without enough tickets for one use are ignored.
		if (GE.Player.Tickets < LabLuckUseTickets)
			return;

		StartCoroutine(ButUseLuckClickCoroutine());
	}

	public override void HidePage()
	{
		PaneMain.SetActive(false);
		WinFreeTicket.PlayReverse();

		m_Background.SetActive(false);
	}

	void NeedGetFreeTicketsForInvited()
	{
		// This is a one-shot grant: the flag is cleared first, so it is used up even when
		// FreeLicenseFriends is 0. The friend count maps to uses as 1→1, 2→2, 3–4→3, 5–7→4, 8–10→5
		// and 11 or more→6. For example, 6 friends at a cost of 1 ticket give 4 tickets.
		if (GE.Game.GiveAllTicketsForInvitedFriends)
		{
			GE.Game.GiveAllTicketsForInvitedFriends = false;

			var ticketsQ = 0;

			if (GE.Game.FreeLicenseFriends == 0)
				return;
			else
			if (GE.Game.FreeLicenseFriends == 1)
				ticketsQ = 1;
			else
			if (GE.Game.FreeLicenseFriends == 2)
				ticketsQ = 2;
			else
			if (GE.Game.FreeLicenseFriends < 5)
				ticketsQ = 3;
			else
			if (GE.Game.FreeLicenseFriends < 8)
				ticketsQ = 4;
			else
			if (GE.Game.FreeLicenseFriends < 11)
				ticketsQ = 5;
			else
				ticketsQ = 6;

			print("tickets: " + ticketsQ);

			GE.Player.Tickets += ticketsQ * GE.GUI.PageLuck.LabLuckUseTickets;
			GE.Game.Save();
			GE.Player.Save(false);
		}
	}

	public override void ShowPage()
	{
		// Toggling the page off and on reruns its components' OnDisable and OnEnable even when the
		// page is already shown.
		gameObject.SetActive(false);
		gameObject.SetActive(true);

		m_Background.SetActive(true);
		Prepare();
	}

	public override void Prepare()
	{
		GE.GUI.PanelRight.ExclPointForButLuck.SetActive(false);

		// On first show only, the reward icons are hidden and the mystery icon is put at rest,
		// with its tween disabled and its rotation reset to identity.
		if (IsFirstShow)
		{
			IsFirstShow = false;

			HideAllGains();

			GainAmount.gameObject.SetActive(false);
			UnkmowIconAnim.gameObject.SetActive(true);
			UnkmowIconAnim.ResetToBeginning();
			UnkmowIconAnim.enabled = false;
			UnkmowIconAnim.transform.localRotation = new Quaternion(0, 0, 0, 1);
		}

		ContentBuy.SetActive(false);
		ContentUse.SetActive(true);

		// A pending free ticket is granted once, saved, and announced in the win panel in place of
		// the main pane.
		if (GE.Game.CanGetFreeTicket == 1)
		{
			GE.Game.CanGetFreeTicket = 0;
			GE.Player.Tickets++;
			GE.Game.Save();
			
			PaneMain.SetActive(false);
			WinFreeTicket.gameObject.SetActive(true);
			WinFreeTicket.PlayForward();
		}
		else
		{
			WinFreeTicket.gameObject.SetActive(false);
			PaneMain.SetActive(true);
		}



		// Runs before the lock update, so tickets granted here unlock the button at once.
		NeedGetFreeTicketsForInvited();
		ButUseTicketLock.SetActive(GE.Player.Tickets < LabLuckUseTickets);

		LabTickets.text = GE.Player.Tickets.ToString();

		// Runs last so the flags that GenerateGain reads match the current state.
		PreparePossibleGains();
	}
}
