/*
 * Generates, tracks and saves the player's active quests, held in a fixed array of nine slots that
 * is packed from index 0, with QuestsCount slots in use. AddNewQuest picks a type: either a
 * one-off limited task chosen by FAddLimitedQuest, or a repeatable unlimited task rolled at
 * random. FAddQuest then sizes the quest's target from the player's factories, level and money,
 * and the quest gets a panel button. AddProgress forwards progress to every quest, requests a
 * throttled save and shows at most one completed quest. Init must run before any other call,
 * because it allocates the array and publishes the instance as GE.QM.
 */
using System;
using UnityEngine;

public class TQuestManager : MonoBehaviour
{
	/// <summary>
	/// Also the array length set in Init, so AddNewQuest refuses a new quest once all nine slots
	/// are filled.
	/// </summary>
	private const int MaxQuestsCountOverflow = 9;

	/// <summary>
	/// Seconds left before another write is allowed; the value -1 makes the first Save write at
	/// once, and Update counts it down.
	/// </summary>
	private float FSaveTime = -1f;
	/// <summary>
	/// Set when a Save arrives while FSaveTime is still running, so Update writes once the delay
	/// expires.
	/// </summary>
	private bool FDoSave;
	public int MaxQuestsCount = 5;
	/// <summary>
	/// Active quests of the limited kinds; AddNewQuest compares it with 2 to decide how often to
	/// offer another one.
	/// </summary>
	public int LimitedQuests;
	public int UnlimitedQuests;
	public TQuest[] Quests;
	public int QuestsCount;
	/// <summary>
	/// Type of the most recently added unlimited quest, so the random pick avoids giving the same
	/// kind twice in a row.
	/// </summary>
	public EQuestType LastUnlimitedQuest;
	/// <summary>
	/// These round flags mark which limited types FAddLimitedQuest has already considered; each
	/// type gets one look per round, and the flags are cleared together once every type has had its
	/// turn.
	/// </summary>
	public bool WasQuestBuyCell;
	public bool WasQuestBuildTransfFactory;
	public bool WasQuestUpgradeGenerator;
	public bool WasQuestUpgradeBase;
	public bool WasQuestUpgradeFactory;
	public bool WasQuestLernSkill;

	public void TestAddNewQuest()
	{
		AddNewQuest();
	}

	public void TestDelFirstQuest()
	{
		// Checking after the deletion lets the next already-finished quest show its completion
		// window.
		DeleteQuest(0);
		GE.QM.CheckForCompleted();
	}

	public TQuest AddNewQuest()
	{
		TQuest result = null;
		// QuestsCount never exceeds the array length, so this equality is the "array full" test.
		if (QuestsCount == MaxQuestsCountOverflow)
			return null;
		// BuyAutoCharge takes priority over every other type: it is added whenever it is not
		// already active and either FactoryNoneAutoCharge reports true or a BuyCell quest is open.
		if (HaveThisQuest(EQuestType.BuyAutoCharge) == null &&
			(GE.Player.FactoryNoneAutoCharge() || HaveThisQuest(EQuestType.BuyCell) != null))
		{
			LimitedQuests++;
			result = FAddQuest(EQuestType.BuyAutoCharge);
		}
		if (result == null)
		{
			// With fewer than 2 limited quests, a limited quest is tried 75% of the time; with
			// exactly 2, 50%; with more, only unlimited quests are offered. A failed limited pick
			// falls back to an unlimited one, so a quest is always produced here.
			if (LimitedQuests < 2)
			{
				if (UnityEngine.Random.Range(0, 100) < 75)
				{
					result = FAddLimitedQuest();
					if (result == null)
						result = FAddRandomUnlimitedQuest();
				}
				else
				{
					result = FAddRandomUnlimitedQuest();
				}
			}
			else if (LimitedQuests == 2)
			{
				if (UnityEngine.Random.Range(0, 100) < 50)
				{
					result = FAddLimitedQuest();
					if (result == null)
						result = FAddRandomUnlimitedQuest();
				}
				else
				{
					result = FAddRandomUnlimitedQuest();
				}
			}
			else
			{
				result = FAddRandomUnlimitedQuest();
			}
		}
		if (result != null)
		{
			// The button is keyed by the quest's slot index, which DeleteQuest later keeps in step
			// when it shifts slots.
			GE.GUI.PanelQuests.AddBut(result.Index, true, true);
		}
		return result;
	}

	public void AddProgress(EQuestType QuestType, long Value1, int Value2 = 0)
	{
		bool changed = false;
		for (int i = 0; i < QuestsCount; i++)
		{
			// Every quest is offered the event, and each decides whether the type matches; one
			// match is enough to save and check.
			if (Quests[i].AddProgress(QuestType, Value1, Value2))
				changed = true;
		}
		if (changed)
		{
			Save();
			// Skipped while the completion or level-up window is open, so only one popup shows at
			// a time.
			if (!GE.GUI.WindowQuestComplete.gameObject.activeSelf && !GE.GUI.WindowLvlUp.gameObject.activeSelf)
			{
				CheckForCompleted();
			}
		}
	}

	public void CheckForCompleted()
	{
		// Only the first quest at 100 percent is announced, because of the break; further finished
		// quests wait for the next check.
		for (int i = 0; i < QuestsCount; i++)
		{
			if (Quests[i].Percents == 100)
			{
				GE.Audio.PlaySound(GE.Audio.GUI_QuestComplete);
				GE.GUI.WindowQuestComplete.ShowQuestComplete(Quests[i]);
				// The completed-quest total is saved before achievements are rechecked, so the
				// check sees the new count.
				GE.Game.m_QuestCompletedCount++;
				GE.Game.Save();
				GE.Achievs.CheckProgress(AchievType.Quests);
				break;
			}
		}
	}

	public TQuest FindQuest(EQuestType questType)
	{
		// Returns the first active quest of the given type, or null; this matches HaveThisQuest.
		for (int i = 0; i < QuestsCount; i++)
		{
			if (Quests[i].Type == questType)
				return Quests[i];
		}
		return null;
	}

	private TQuest FAddQuest(EQuestType QuestType)
	{
		// The quest is placed in the next free slot and counted before its target is computed;
		// callers adjust the LimitedQuests or UnlimitedQuests counters themselves.
		TQuest result = new TQuest();
		result.Index = QuestsCount;
		result.Type = QuestType;
		Quests[QuestsCount] = result;
		QuestsCount++;
		switch (QuestType)
		{
		// These limited types take their target from the quest's own defaults here;
		// FAddLimitedQuest may override ValueNeed after creation.
		case EQuestType.BuyCell:
			break;
		case EQuestType.BuildTransfFactory:
			break;
		case EQuestType.UpgradeFactory:
			break;
		case EQuestType.UpgradeBase:
			break;
		case EQuestType.UpgradeGenerator:
			break;
		case EQuestType.LernSkill:
			break;
		case EQuestType.BuyAutoCharge:
			break;
		case EQuestType.Charge:
			// Target grows with factory count and level. Example: level 10, 6 factories, rolls 5
			// and 0.5 give 5 + (long)3.0 + 2 + (int)0.5 = 10, plus one per factory that is
			// Complete or NeedEnergy. The integer Random.Range excludes its maximum, so the first
			// roll is 2 to 7 (1 to 2 below level 5).
			result.ValueNeed = UnityEngine.Random.Range(2, 8) + (long)(UnityEngine.Random.Range(0.4f, 0.7f) * GE.Player.Factorys.Length)+2+(int)(GE.Player.Level * 0.05f);
			if (GE.Player.Level < 5)
				result.ValueNeed = UnityEngine.Random.Range(1, 3) + (long)(UnityEngine.Random.Range(0.4f, 0.7f) * GE.Player.Factorys.Length)+2+(int)(GE.Player.Level*0.05f);

			foreach (TFactory factory in GE.Player.Factorys)
			{
				if (factory.State == TFactoryState.Complete || factory.State == TFactoryState.NeedEnergy)
				{
					result.ValueNeed += 1L;
				}
			}
			break;
		case EQuestType.ForceFactoryWork:
			// Integer rolls give 1–2 and 1–3; below level 4 the target is fixed at a single
			// action.
			result.ValueNeed = UnityEngine.Random.Range(1, 3) + (long)(UnityEngine.Random.Range(0.2f, 0.4f) * GE.Player.Factorys.Length)+UnityEngine.Random.Range(1, 4)+(int)(GE.Player.Level * 0.05f);
			if (GE.Player.Level < 4)
				result.ValueNeed = 1L;
			break;
		case EQuestType.SellRes:
		{
			long income = GE.Player.FactoryIncome(1, true);
			// The float range shifts up 0.005 per level; at level 20 it spans 0.35 to 0.75 of the
			// income reported by FactoryIncome.
			result.ValueNeed = (long)(UnityEngine.Random.Range(0.25f+0.005f*GE.Player.Level, 0.65f+0.005f*GE.Player.Level) * income);
			foreach (TFactory factory in GE.Player.Factorys)
			{
				if (factory.State == TFactoryState.Complete)
				{
					// Each completed factory adds the value of its produced batch at the current
					// resource price.
					result.ValueNeed += (long)factory.ProduceAmount * GE.Formulas.ResPrice(factory.GradeRes);
				}
			}
			result.ValueNeed += GE.Player.Factorys.Length * 4 * GE.Formulas.ResPrice(GE.Player.FactorysMaxGrade);
			// The value of every resource type stored at the base is added on top, so stock on
			// hand raises the target.
			for (int i = 0; i < GE.Map.Base.FResAmount.Length; i++)
			{
				result.ValueNeed += GE.Map.Base.GetResAmount(i) * GE.Formulas.ResPrice(i);
			}
			break;
		}
		case EQuestType.SendXCountYGrade:
		{
			Vector2Int minMaxGrade = GE.Player.MinMaxGrade();
			// The +1 makes the maximum grade reachable, since integer Random.Range excludes its
			// upper bound.
			result.ValueSub = UnityEngine.Random.Range(minMaxGrade.x, minMaxGrade.y + 1);
			bool gradeReached = false;
			foreach (TFactory factory in GE.Player.Factorys)
			{
				if (factory.GradeFactory >= result.ValueSub)
				{
					gradeReached = true;
				}
			}
			// If no factory has reached the rolled grade, the minimum grade is used instead, so a
			// suitable factory should exist.
			if (!gradeReached)
				result.ValueSub = minMaxGrade.x;
			// Only factories at or above the chosen grade count toward the output used for the
			// target.
			int produceAmount = 0;
			foreach (TFactory factory in GE.Player.Factorys)
			{
				if (factory.GradeFactory >= result.ValueSub)
				{
					produceAmount += factory.ProduceAmount;
				}
			}
			// Example at level 10 with 4 factories producing 20 units and a roll of 0.5: 10 + 20 +
			// (long)10.0 = 40. Below level 5 the fixed 10 is dropped and the per-factory term
			// falls to 3.
			result.ValueNeed = 10 + GE.Player.Factorys.Length * 5 + (long)(UnityEngine.Random.Range(0.25f+0.005f*GE.Player.Level, 0.65f+0.005f*GE.Player.Level) * produceAmount);
			if (GE.Player.Level < 5)
				result.ValueNeed = GE.Player.Factorys.Length * 3 + (long)(UnityEngine.Random.Range(0.25f+0.005f*GE.Player.Level, 0.65f+0.005f*GE.Player.Level) * produceAmount);
			foreach (TFactory factory in GE.Player.Factorys)
			{
				// Completed factories whose resource grade equals the chosen grade add one more
				// batch each.
				if (factory.State == TFactoryState.Complete && factory.GradeRes == result.ValueSub)
				{
					result.ValueNeed += (long)factory.ProduceAmount;
				}
			}
			break;
		}
		case EQuestType.SendRes:
		{
			int produceAmount = 0;
			foreach (TFactory factory in GE.Player.Factorys)
			{
				produceAmount += factory.ProduceAmount;
			}
			// Same shape as the grade quest, but it counts every factory's output and adds a 15–24
			// roll instead of a fixed 10.
			result.ValueNeed = GE.Player.Factorys.Length * 5 + (long)UnityEngine.Random.Range(15, 25) +(long)( UnityEngine.Random.Range(0.25f+0.005f*GE.Player.Level, 0.65f+0.005f*GE.Player.Level) * produceAmount);
			if (GE.Player.Level < 5)
				result.ValueNeed = GE.Player.Factorys.Length * 5 + (long)(UnityEngine.Random.Range(0.25f+0.005f*GE.Player.Level, 0.65f+0.005f*GE.Player.Level) * produceAmount);
			foreach (TFactory factory in GE.Player.Factorys)
			{
				if (factory.State == TFactoryState.Complete)
				{
					result.ValueNeed += factory.ProduceAmount;
				}
			}
			break;
		}
		}
		// Rewards are computed after the type-specific values are set; later edits to ValueNeed by
		// FAddLimitedQuest happen after this.
		result.AwardExp = GE.Formulas.QuestAwardExp(result.Type, result.Value, result.ValueSub);
		result.AwardMoney = GE.Formulas.QuestAwardMoney(result.Type, result.Value, result.ValueSub);
		return result;
	}

	private TQuest FAddLimitedQuest()
	{
		// Money and FactoryIncome are read once and reused as the affordability tests for every
		// limited type below.
		long money = GE.Player.Money;
		long factoryIncome = GE.Player.FactoryIncome(2, true);
		// The types are tried in a fixed order: cell, transformer factory, generator, base,
		// factory upgrade, skill. Each flag is set whether or not a quest results, so a type that
		// is not affordable now waits for the next round.
		if (!WasQuestBuyCell && HaveThisQuest(EQuestType.BuyCell) == null && GE.Player.BuyedCells < 24)
		{
			WasQuestBuyCell = true;
			long cost = GE.Formulas.CellPrice();
			// Offered when money covers 75% of the price; for example, a price of 1000 with 800 in
			// money qualifies.
			if ((double)money > (double)cost * 0.75)
			{
				LimitedQuests++;
				return FAddQuest(EQuestType.BuyCell);
			}
			if (factoryIncome > cost)
			{
				LimitedQuests++;
				return FAddQuest(EQuestType.BuyCell);
			}
		}
		else
		{
			WasQuestBuyCell = true;
		}
		if (!WasQuestBuildTransfFactory && HaveThisQuest(EQuestType.BuildTransfFactory) == null)
		{
			WasQuestBuildTransfFactory = true;
			// An open cell quest implies a free cell, so building a factory is offered right away.
			if (HaveThisQuest(EQuestType.BuyCell) != null)
			{
				LimitedQuests++;
				return FAddQuest(EQuestType.BuildTransfFactory);
			}
			foreach (TFactory factory in GE.Player.Factorys)
			{
				// A factory at the top level that is below the highest resource grade qualifies
				// for this quest.
				if (factory.Level == GE.Const.Factory.LevelFireCount && factory.GradeFactory < GE.Const.Factory.ResTypeCount - 1)
				{
					LimitedQuests++;
					return FAddQuest(EQuestType.BuildTransfFactory);
				}
			}
			// More bought cells than factories means at least one cell is empty.
			if (GE.Player.BuyedCells > GE.Player.Factorys.Length)
			{
				LimitedQuests++;
				return FAddQuest(EQuestType.BuildTransfFactory);
			}
		}
		else
		{
			WasQuestBuildTransfFactory = true;
		}
		if (!WasQuestUpgradeGenerator && HaveThisQuest(EQuestType.UpgradeGenerator) == null)
		{
			WasQuestUpgradeGenerator = true;
			long cost = GE.Formulas.GeneratorUpgradeCost(GE.Map.Generator.Level + 1);
			if ((double)money > (double)cost * 0.8)
			{
				LimitedQuests++;
				TQuest quest = FAddQuest(EQuestType.UpgradeGenerator);
				// Money of five or more times the cost asks for two upgrades; for example, 5200
				// against a cost of 1000 gives 5.
				if ((int)(money / cost) >= 5)
				{
					quest.ValueNeed = 2;
				}
				return quest;
			}
			if (factoryIncome > cost)
			{
				LimitedQuests++;
				TQuest quest = FAddQuest(EQuestType.UpgradeGenerator);
				if ((int)(factoryIncome / cost) >= 5)
				{
					quest.ValueNeed = 2;
				}
				return quest;
			}
		}
		else
		{
			WasQuestUpgradeGenerator = true;
		}
		if (!WasQuestUpgradeBase && HaveThisQuest(EQuestType.UpgradeBase) == null)
		{
			WasQuestUpgradeBase = true;
			long cost = GE.Formulas.BaseUpgradeCost(GE.Map.Base.Level + 1);
			// The base and factory upgrades use a lower 50% affordability threshold than the
			// generator's 80%.
			if ((double)money > (double)cost * 0.5)
			{
				LimitedQuests++;
				TQuest quest = FAddQuest(EQuestType.UpgradeBase);
				if ((int)(money / cost) >= 5)
				{
					quest.ValueNeed = UnityEngine.Random.Range(2, 3);
				}
				return quest;
			}
			if (factoryIncome > cost)
			{
				LimitedQuests++;
				TQuest quest = FAddQuest(EQuestType.UpgradeBase);
				if ((int)(factoryIncome / cost) >= 5)
				{
					quest.ValueNeed = UnityEngine.Random.Range(2, 3);
				}
				return quest;
			}
		}
		else
		{
			WasQuestUpgradeBase = true;
		}
		if (!WasQuestUpgradeFactory && HaveThisQuest(EQuestType.UpgradeFactory) == null)
		{
			WasQuestUpgradeFactory = true;
			bool canUpgrade = false;
			// A factory upgrade is offered only if some factory is below the level cap; the cost
			// uses the grade and next level from MinFactoryGrade.
			for (int i = 0; i < GE.Player.Factorys.Length; i++)
			{
				if (GE.Player.Factorys[i].Level < GE.Const.Factory.LevelFireCount)
				{
					canUpgrade = true;
					break;
				}
			}
			if (canUpgrade)
			{
				Vector2Int gradeAndLevel = GE.Player.MinFactoryGrade();
				long cost = GE.Formulas.FactoryUpgradeCost(gradeAndLevel.x, gradeAndLevel.y + 1);
				if ((double)money > (double)cost * 0.5)
				{
					LimitedQuests++;
					TQuest quest = FAddQuest(EQuestType.UpgradeFactory);
					if ((int)(money / cost) >= 5)
					{
						quest.ValueNeed = UnityEngine.Random.Range(2, 3);
					}
					return quest;
				}
				if (factoryIncome > cost)
				{
					LimitedQuests++;
					TQuest quest = FAddQuest(EQuestType.UpgradeFactory);
					if ((int)(factoryIncome / cost) >= 5)
					{
						quest.ValueNeed = UnityEngine.Random.Range(2, 3);
					}
					return quest;
				}
			}
		}
		else
		{
			WasQuestUpgradeFactory = true;
		}
		if (!WasQuestLernSkill && HaveThisQuest(EQuestType.LernSkill) == null)
		{
			// The skill quest needs no affordability test and always asks for one skill.
			WasQuestLernSkill = true;
			LimitedQuests++;
			TQuest quest = FAddQuest(EQuestType.LernSkill);
			quest.ValueNeed = 1L;
			return quest;
		}
		WasQuestLernSkill = true;
		// Every branch above has set its flag by now, so reaching this point ends the round: the
		// flags clear and null sends AddNewQuest to an unlimited quest.
		if (WasQuestUpgradeGenerator && WasQuestUpgradeBase && WasQuestUpgradeFactory && WasQuestLernSkill)
		{
			WasQuestBuyCell = false;
			WasQuestBuildTransfFactory = false;
			WasQuestUpgradeGenerator = false;
			WasQuestUpgradeBase = false;
			WasQuestUpgradeFactory = false;
			WasQuestLernSkill = false;
			return null;
		}
		return null;
	}

	private TQuest FAddRandomLimitedQuest()
	{
		EQuestType questType = EQuestType.ForceFactoryWork;
		// Up to three rolls are tried to find a type that is not already active; if all three
		// fail, the last roll is used anyway.
		for (int i = 0; i < 3; i++)
		{
			switch (UnityEngine.Random.Range(10, 16))
			{
			case 10:
				questType = EQuestType.BuyCell;
				break;
			case 11:
				questType = EQuestType.BuildTransfFactory;
				break;
			case 12:
				questType = EQuestType.UpgradeFactory;
				break;
			case 13:
				questType = EQuestType.UpgradeBase;
				break;
			case 14:
				questType = EQuestType.UpgradeGenerator;
				break;
			case 15:
				questType = EQuestType.LernSkill;
				break;
			case 16:
				questType = EQuestType.BuyAutoCharge;
				break;
			}
			if (GE.QM.HaveThisQuest(questType) == null)
				break;
		}
		LimitedQuests++;
		return FAddQuest(questType);
	}

	private TQuest FAddRandomUnlimitedQuest()
	{
		EQuestType questType = EQuestType.ForceFactoryWork;
		// Up to five rolls look for a type that is not the previous unlimited type and not already
		// active; otherwise the fifth roll is kept, even if it is a repeat.
		for (int i = 0; i < 5; i++)
		{
			switch (UnityEngine.Random.Range(0, 5))
			{
			case 0:
				questType = EQuestType.Charge;
				break;
			case 1:
				questType = EQuestType.ForceFactoryWork;
				break;
			case 2:
				questType = EQuestType.SellRes;
				break;
			case 3:
				questType = EQuestType.SendRes;
				break;
			case 4:
				questType = EQuestType.SendXCountYGrade;
				break;
			}
			if (LastUnlimitedQuest != questType && GE.QM.HaveThisQuest(questType) == null)
				break;
		}
		LastUnlimitedQuest = questType;
		UnlimitedQuests++;
		return FAddQuest(questType);
	}

	public TQuest HaveThisQuest(EQuestType QuestType)
	{
		for (int i = 0; i < QuestsCount; i++)
		{
			if (Quests[i].Type == QuestType)
				return Quests[i];
		}
		return null;
	}

	public void DeleteQuest(int Index)
	{
		// The button is removed using the old index, before the slots shift.
		GE.GUI.PanelQuests.DelBut(Index);
		// Counters drop by category, mirroring the increments made when the quest was created.
		switch (Quests[Index].Type)
		{
		case EQuestType.BuyCell:
			LimitedQuests--;
			break;
		case EQuestType.BuildTransfFactory:
			LimitedQuests--;
			break;
		case EQuestType.UpgradeFactory:
			LimitedQuests--;
			break;
		case EQuestType.UpgradeBase:
			LimitedQuests--;
			break;
		case EQuestType.UpgradeGenerator:
			LimitedQuests--;
			break;
		case EQuestType.LernSkill:
			LimitedQuests--;
			break;
		case EQuestType.BuyAutoCharge:
			LimitedQuests--;
			break;
		case EQuestType.Charge:
			UnlimitedQuests--;
			break;
		case EQuestType.ForceFactoryWork:
			UnlimitedQuests--;
			break;
		case EQuestType.SellRes:
			UnlimitedQuests--;
			break;
		case EQuestType.SendRes:
			UnlimitedQuests--;
			break;
		case EQuestType.SendXCountYGrade:
			UnlimitedQuests--;
			break;
		}
		Quests[Index] = null;
		// Later quests shift down one slot and take their new slot number as Index, keeping the
		// array packed and each Index equal to its slot.
		for (int i = Index + 1; i < QuestsCount; i++)
		{
			Quests[i - 1] = Quests[i];
			Quests[i - 1].Index = i - 1;
		}
		QuestsCount--;
	}

	public void Init()
	{
		GE.QM = this;
		Quests = new TQuest[MaxQuestsCountOverflow];
	}

	/// <summary>
	/// Reads the older file-based format; a missing or unreadable file leaves all fields as they
	/// were.
	/// </summary>
	private void FLoad2(string FileName)
	{
		var keyValues = new System.Collections.Generic.Dictionary<string, string>();
		if (!INI.LoadFromFile(keyValues, FileName)) return;

		LastUnlimitedQuest = StrToQuestType(INI.GetValue(keyValues, "LastUnlimitedQuest", string.Empty));
		LimitedQuests = INI.GetValueInt(keyValues, "LimitedQuests", 0);
		UnlimitedQuests = INI.GetValueInt(keyValues, "UnlimitedQuests", 0);
		// Any stored value except "Y", including a missing key, loads as false.
		WasQuestBuyCell = INI.GetValue(keyValues, "WasQuestBuyCell", string.Empty) == "Y";
		WasQuestBuildTransfFactory = INI.GetValue(keyValues, "WasQuestBuildTransfFactory", string.Empty) == "Y";
		WasQuestUpgradeGenerator = INI.GetValue(keyValues, "WasQuestUpgradeGenerator", string.Empty) == "Y";
		WasQuestUpgradeBase = INI.GetValue(keyValues, "WasQuestUpgradeBase", string.Empty) == "Y";
		WasQuestUpgradeFactory = INI.GetValue(keyValues, "WasQuestUpgradeFactory", string.Empty) == "Y";
		WasQuestLernSkill = INI.GetValue(keyValues, "WasQuestLernSkill", string.Empty) == "Y";
		QuestsCount = INI.GetValueInt(keyValues, "QuestsCount", 0);
		// Each quest reads its own entries from the shared dictionary; Index is set first, which
		// Load may need.
		for (int i = 0; i < QuestsCount; i++)
		{
			Quests[i] = new TQuest();
			Quests[i].Index = i;
			Quests[i].Load(keyValues);
		}
	}

	private void FLoad3(string FileName)
	{
		// Reads the newer format: a JSON dictionary stored in PlayerPrefs under FileName, with the
		// same keys as the file format.
		string data = PlayerPrefs.GetString(FileName);
		if (data == string.Empty) return;
		var reader = new JsonFx.Json.JsonReader();
		var keyValues = reader.Read<System.Collections.Generic.Dictionary<string, string>>(data);
		if (keyValues == null) return;

		LastUnlimitedQuest = StrToQuestType(INI.GetValue(keyValues, "LastUnlimitedQuest", string.Empty));
		LimitedQuests = INI.GetValueInt(keyValues, "LimitedQuests", 0);
		UnlimitedQuests = INI.GetValueInt(keyValues, "UnlimitedQuests", 0);
		WasQuestBuyCell = INI.GetValue(keyValues, "WasQuestBuyCell", string.Empty) == "Y";
		WasQuestBuildTransfFactory = INI.GetValue(keyValues, "WasQuestBuildTransfFactory", string.Empty) == "Y";
		WasQuestUpgradeGenerator = INI.GetValue(keyValues, "WasQuestUpgradeGenerator", string.Empty) == "Y";
		WasQuestUpgradeBase = INI.GetValue(keyValues, "WasQuestUpgradeBase", string.Empty) == "Y";
		WasQuestUpgradeFactory = INI.GetValue(keyValues, "WasQuestUpgradeFactory", string.Empty) == "Y";
		WasQuestLernSkill = INI.GetValue(keyValues, "WasQuestLernSkill", string.Empty) == "Y";
		QuestsCount = INI.GetValueInt(keyValues, "QuestsCount", 0);
		for (int i = 0; i < QuestsCount; i++)
		{
			Quests[i] = new TQuest();
			Quests[i].Index = i;
			Quests[i].Load(keyValues);
		}
	}

	public void Load()
	{
		// The saved game version selects the format; saving always uses the PlayerPrefs format.
		if (GE.Game.Version < TGame.NewVersion)
			FLoad2("Quests.save");
		else
			FLoad3("Quests.save");
	}

	public string QuestTypeToStr(EQuestType QuestType)
	{
		// Types without a case, such as Nothing, are written as "BuyCell".
		string result = "BuyCell";
		switch (QuestType)
		{
		case EQuestType.BuyCell:
			result = "BuyCell";
			break;
		case EQuestType.BuildTransfFactory:
			result = "BuildTransfFactory";
			break;
		case EQuestType.UpgradeFactory:
			result = "UpgradeFactory";
			break;
		case EQuestType.UpgradeBase:
			result = "UpgradeBase";
			break;
		case EQuestType.UpgradeGenerator:
			result = "UpgradeGenerator";
			break;
		case EQuestType.LernSkill:
			result = "LernSkill";
			break;
		case EQuestType.BuyAutoCharge:
			result = "BuyAutoCharge";
			break;
		case EQuestType.Charge:
			result = "Charge";
			break;
		case EQuestType.ForceFactoryWork:
			result = "ForceFactoryWork";
			break;
		case EQuestType.SellRes:
			result = "SellRes";
			break;
		case EQuestType.SendRes:
			result = "SendRes";
			break;
		case EQuestType.SendXCountYGrade:
			result = "SendXCountYGrade";
			break;
		}
		return result;
	}

	private void FSave(string FileName)
	{
		// A negative or zero timer writes at once; while the timer runs, the write is deferred to
		// Update.
		if (FSaveTime <= 0f)
			SaveImmediately3("Quests.save");
		else
			FDoSave = true;
	}

	public void Save(bool DoSaveImmediately=false)
	{
		if (DoSaveImmediately)
			SaveImmediately3("Quests.save");
		else
			FSave("Quests.save");
	}

	/// <summary>
	/// Writes the older file format; like SaveImmediately3, it clears the pending flag and restarts
	/// the delay.
	/// </summary>
	public void SaveImmediately2(string FileName)
	{
		var keyValues = new System.Collections.Generic.Dictionary<string, string>();
		keyValues["LastUnlimitedQuest"] = QuestTypeToStr(LastUnlimitedQuest);
		INI.SetValueInt(keyValues, "LimitedQuests",LimitedQuests);
		INI.SetValueInt(keyValues, "UnlimitedQuests", UnlimitedQuests);
		if (WasQuestBuyCell)
			keyValues["WasQuestBuyCell"] = "Y";
		else
			keyValues["WasQuestBuyCell"] = "N";
		if (WasQuestBuildTransfFactory)
			keyValues["WasQuestBuildTransfFactory"] = "Y";
		else
			keyValues["WasQuestBuildTransfFactory"] = "N";
		if (WasQuestUpgradeGenerator)
			keyValues["WasQuestUpgradeGenerator"] = "Y";
		else
			keyValues["WasQuestUpgradeGenerator"] = "N";
		if (WasQuestUpgradeBase)
			keyValues["WasQuestUpgradeBase"] = "Y";
		else
			keyValues["WasQuestUpgradeBase"] = "N";
		if (WasQuestUpgradeFactory)
			keyValues["WasQuestUpgradeFactory"] = "Y";
		else
			keyValues["WasQuestUpgradeFactory"] = "N";
		if (WasQuestLernSkill)
			keyValues["WasQuestLernSkill"] = "Y";
		else
			keyValues["WasQuestLernSkill"] = "N";
		INI.SetValueInt(keyValues, "QuestsCount", QuestsCount);
		for (int i = 0; i < QuestsCount; i++)
		{
			Quests[i].Save(keyValues);
		}
		INI.SaveToFile(keyValues, FileName);
		FDoSave = false;
		FSaveTime = GE.Const.SaveDelay;
	}

	public void SaveImmediately3(string FileName)
	{
		var keyValues = new System.Collections.Generic.Dictionary<string, string>();
		keyValues["LastUnlimitedQuest"] = QuestTypeToStr(LastUnlimitedQuest);
		INI.SetValueInt(keyValues, "LimitedQuests", LimitedQuests);
		INI.SetValueInt(keyValues, "UnlimitedQuests", UnlimitedQuests);
		if (WasQuestBuyCell)
			keyValues["WasQuestBuyCell"] = "Y";
		else
			keyValues["WasQuestBuyCell"] = "N";
		if (WasQuestBuildTransfFactory)
			keyValues["WasQuestBuildTransfFactory"] = "Y";
		else
			keyValues["WasQuestBuildTransfFactory"] = "N";
		if (WasQuestUpgradeGenerator)
			keyValues["WasQuestUpgradeGenerator"] = "Y";
		else
			keyValues["WasQuestUpgradeGenerator"] = "N";
		if (WasQuestUpgradeBase)
			keyValues["WasQuestUpgradeBase"] = "Y";
		else
			keyValues["WasQuestUpgradeBase"] = "N";
		if (WasQuestUpgradeFactory)
			keyValues["WasQuestUpgradeFactory"] = "Y";
		else
			keyValues["WasQuestUpgradeFactory"] = "N";
		if (WasQuestLernSkill)
			keyValues["WasQuestLernSkill"] = "Y";
		else
			keyValues["WasQuestLernSkill"] = "N";
		INI.SetValueInt(keyValues, "QuestsCount", QuestsCount);
		for (int i = 0; i < QuestsCount; i++)
		{
			Quests[i].Save(keyValues);
		}
		var writer = new JsonFx.Json.JsonWriter();
		var data = writer.Write(keyValues);
		PlayerPrefs.SetString(FileName, data);

		FDoSave = false;
		// Restarting the delay throttles writes: with a 2-second delay, a save at 0 s writes, a
		// save at 0.5 s is deferred, and Update writes at 2 s.
		FSaveTime = GE.Const.SaveDelay;
	}

	public EQuestType StrToQuestType(string QuestType)
	{
		// Empty or unrecognised text maps to Nothing, so a save without LastUnlimitedQuest places
		// no limit on the first unlimited pick.
		if (QuestType == string.Empty)
			return EQuestType.Nothing;
		if (QuestType == "BuyCell")
			return EQuestType.BuyCell;
		if (QuestType == "BuildTransfFactory")
			return EQuestType.BuildTransfFactory;
		if (QuestType == "UpgradeFactory")
			return EQuestType.UpgradeFactory;
		if (QuestType == "UpgradeBase")
			return EQuestType.UpgradeBase;
		if (QuestType == "UpgradeGenerator")
			return EQuestType.UpgradeGenerator;
		if (QuestType == "LernSkill")
			return EQuestType.LernSkill;
		if (QuestType == "BuyAutoCharge")
			return EQuestType.BuyAutoCharge;
		if (QuestType == "Charge")
			return EQuestType.Charge;
		if (QuestType == "ForceFactoryWork")
			return EQuestType.ForceFactoryWork;
		if (QuestType == "SellRes")
			return EQuestType.SellRes;
		if (QuestType == "SendRes")
			return EQuestType.SendRes;
		if (QuestType == "SendXCountYGrade")
			return EQuestType.SendXCountYGrade;
		return EQuestType.Nothing;
	}

	private void Update()
	{
		if (FSaveTime > 0f)
		{
			FSaveTime -= Time.deltaTime;
			// The timer is clamped to 0 rather than left negative, so the next Save writes
			// immediately instead of waiting.
			if (FSaveTime <= 0f)
			{
				FSaveTime = 0f;
				if (FDoSave) SaveImmediately3("Quests.save");
			}
		}
	}
}
