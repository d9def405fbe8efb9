/*
 * Defines special orders that ask the player to deliver up to three resource grades from the base
 * store for a money and experience reward. An order moves through its Status values: GenerateOrder
 * sets it Enabled and sizes the requirements, AcceptOrder moves it to InProgres, BringRes fills
 * requirements until all are met and it becomes Complete, and GetReward pays out and starts a
 * cooldown. Tick, called once per second by the manager, counts that cooldown down and then
 * generates a fresh order. CancelOrder jumps straight to cooldown. Each change refreshes the
 * current GUI page and asks the manager for a deferred save.
 */
using System;
using UnityEngine;
 



/// <summary>
/// One requirement of an order: resource Grade, the target AmountNeed, and Amount delivered so far.
/// </summary>
[System.Serializable()]
public class SpecorderResItem : TBaseGameObject
{
	public int AmountNeed = 0;
	public int Amount = 0;
	public int Grade = 0;
} // end class SpecorderResItem



[Serializable]
public class Specorder : TBaseGameObject
{
	public int NeedLevel = 10;
	public SpecorderStatus Status;
	public int CooldownSecs = 600;
	/// <summary>
	/// Set by the manager to the order's array position; it picks the reward factor and the extra
	/// units in GenerateOrder and which list item gets the exclamation mark.
	/// </summary>
	public int Index = 0;
	/// <summary>
	/// Seconds left in cooldown; CancelOrder and GetReward reset it to CooldownSecs, and Tick
	/// counts it down.
	/// </summary>
	public int FCooldownSecs = 0;

	public long RewardMoney = 0;
	public SpecorderResItem[] Reses;  // 0 - curent level resourse; 1 - prev level resourse; 2 - prev level - 1 resourse 
	
	public void AcceptOrder()
	{
		if (Status != SpecorderStatus.Enabled)
		{
			return;
		}
		Status = SpecorderStatus.InProgres;
		GE.GUI.RefreshCurPage();	
		GE.GA.LogEvent("Player", "Spec orders", "AcseptOrder",1);
	}

	public void BringRes(int resIndex)
	{
		// A filled requirement takes nothing more from the store.
		if (Reses[resIndex].Amount >= Reses[resIndex].AmountNeed)
		{
			return; 
		}
		int PlayerAmount = GE.Map.Base.GetResAmount(Reses[resIndex].Grade);
		if (PlayerAmount < 1)
		{
			GE.GameMsg.AddMsg(TMessage.NoThisResOnStore);
			return; 
		}
		int needToBring = Reses[resIndex].AmountNeed - Reses[resIndex].Amount;
		// Example: AmountNeed 10 and Amount 4 give needToBring 6; with 8 in store, 6 are taken and
		// 2 stay; with 6 or fewer, the else branch moves the whole stock and empties that grade.
		if (PlayerAmount > needToBring)  
		{
			GE.Map.Base.AddResAmount(Reses[resIndex].Grade, -needToBring);
			Reses[resIndex].Amount += needToBring;
		}
		else
		{
			Reses[resIndex].Amount += PlayerAmount;
			GE.Map.Base.SetResAmount(Reses[resIndex].Grade, 0);
		}	
		GE.Map.Base.RecalculateStore();

		// Slots with AmountNeed 0 always count as met, so only sized slots decide completion.
		bool ok = true;
		foreach(SpecorderResItem sor in Reses)
		{
			if (sor.Amount < sor.AmountNeed)
			{
				ok = false;
			}
		}

		if (ok)
		{
			Status = SpecorderStatus.Complete;
		}
		GE.GUI.RefreshCurPage();	 

		GE.Map.Base.Save(false);
		GE.Orders.Save(false);
	}

	/// <summary>
	/// Works from any status. Brought resources are not returned, and GenerateOrder later zeroes
	/// Amount.
	/// </summary>
	public void CancelOrder()
	{
		Status = SpecorderStatus.Cooldown;
		FCooldownSecs = CooldownSecs;
		GE.GUI.RefreshCurPage();
		GE.Orders.Save(false);	
		GE.GA.LogEvent("Player", "Spec orders", "CancelOrder",1);
	}

	public void GenerateOrder()
	{
		Status = SpecorderStatus.Enabled;
		SpecorderResItem sr;
		int i;
		for (i = 0; i < Reses.Length; i++)
		{
			sr = Reses[i];
			sr.Amount = 0;
			// Slot i asks for the grade i steps below the player's highest factory grade, e.g. max
			// 5 gives grades 5, 4, 3.
			sr.Grade = GE.Player.FactorysMaxGrade - i;
		}
		long MoneyAward = GE.Formulas.QuestAwardMoney(EQuestType.Charge, 1, 1);
		float factor = 1f;
		switch (Index)
		{
			case 0:	factor = 0.9f; break;
			case 1:	factor = 1.2f; break;
			case 2:	factor = 1.5f; break; 
		}

		// Example: a base award of 1000 with Index 1 gives 1000 * 1.2 / 5 = 240.
		MoneyAward = (long) (MoneyAward * factor / 5);
		
		// With ResPrice 20 this gives 12 units; int Random.Range excludes its max, so
		// Range(ceil(10.8)=11, 12) returns 11, and Index 1 then adds 2 or 3.
		int curResAmount = (int) (MoneyAward / GE.Formulas.ResPrice(Reses[0].Grade));
		curResAmount = UnityEngine.Random.Range(Mathf.CeilToInt(0.9f * curResAmount), curResAmount);
		switch (Index)
		{
			case 0:	curResAmount += UnityEngine.Random.Range(1, 3); break;
			case 1:	curResAmount += UnityEngine.Random.Range(2, 4); break;
			case 2: curResAmount += UnityEngine.Random.Range(3, 5); break; 
		}
		Reses[0].AmountNeed = curResAmount;
		Reses[1].AmountNeed = 0;
		// The second slot is asked for only when the player has a factory of that grade and a 50%
		// roll passes; its amount is curResAmount divided by 2 to 7, e.g. 13 / 3 = 4.
		if (GE.Player.HaveFactoryWithActiveGrade(Reses[1].Grade) && ( UnityEngine.Random.Range(0, 100) < 50))
		{
			Reses[1].AmountNeed = curResAmount / UnityEngine.Random.Range(2, 8);
		}
		Reses[2].AmountNeed = 0;
		// calc reward money 
		MoneyAward = Reses[0].AmountNeed * GE.Formulas.ResPrice(Reses[0].Grade) + Reses[1].AmountNeed * GE.Formulas.ResPrice(Reses[1].Grade) + 
					Reses[2].AmountNeed * GE.Formulas.ResPrice(Reses[2].Grade);
		// The reward is recomputed from the final requirements, so it is always five times their
		// market value.
		RewardMoney = 5 * MoneyAward;
		if (GE.GUI.CurPage == TGuiPageType.SpecOrders)
		{			
			GE.GUI.RefreshCurPage();			
		}
		GE.Orders.ShowExcPoint(Index);
		GE.Orders.Save(false);		
	}

	public void GetReward()
	{
		if (Status != SpecorderStatus.Complete)
		{
			return; 
		}
		Status = SpecorderStatus.Cooldown;
		FCooldownSecs = CooldownSecs;
		
		// The stored reward is scaled by the current special-order buff when collected, not when
		// generated.
		long MoneyAward = RewardMoney * GE.Buffs.m_SpecOrderCoef;
		GE.Player.Money += MoneyAward;
		long ExpAward = 0;
		foreach (SpecorderResItem sr in Reses)
		{
			ExpAward += GE.Formulas.ExpForSellRes(sr.Grade, sr.AmountNeed);
		}
		GE.Player.AddExp(ExpAward);
		GE.GUI.PanelTop.UpdateMoney(MoneyAward);
		GE.GUI.RefreshCurPage();
		// The payout also counts as resource-selling progress for quests.
		GE.QM.AddProgress(EQuestType.SellRes, MoneyAward, 0);
		GE.Player.Save(false);
		GE.Orders.Save(false);

		GE.GA.LogEvent("Player", "Spec orders", "CompleteOrder",1);
	}

	/// <summary>
	/// Because the check is below zero, a 600-second cooldown regenerates on the 601st tick.
	/// </summary>
	public void Tick()
	{
		if (Status == SpecorderStatus.Cooldown)
		{
			FCooldownSecs--;
			if (FCooldownSecs < 0)
			{
				GenerateOrder();
			}
		}
	}
} // end class Specorder
