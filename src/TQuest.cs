/*
 * Tracks one quest's progress toward a target and stores it in a string dictionary under keys
 * prefixed with the quest's Index. AddProgress counts only events of the quest's own type, caps
 * Value at ValueNeed and recomputes Percents. Load and Save map Type to and from fixed strings, so
 * Index must be set before either is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class TQuest : TBaseGameObject
{
	public int AwardExp;
	public long AwardMoney;
	public int Index;
	public int Percents;
	public EQuestType Type;
	public long Value;
	public long ValueNeed = 1; // перестраховка
	public int ValueSub;

	/// <summary>
	/// Returns true whenever progress was added, even if the quest was already full. For
	/// SendXCountYGrade, Value2 must equal ValueSub; otherwise nothing changes and the method
	/// returns false.
	/// </summary>
	public bool AddProgress(EQuestType QuestType, long Value1, int Value2 = 0)
	{
		var Result = false;
		if (Type == QuestType)
		{
			if (QuestType == EQuestType.SendXCountYGrade)
			{
				if (ValueSub == Value2)
				{
					Value += Value1;
					Result = true;
				}
			}
			else
			{
				Value += Value1;
				Result = true;
			}
			// Value is capped at ValueNeed. Otherwise Percents is rounded up: Value 3 of ValueNeed
			// 7 gives 300/7 = 42.86, stored as 43, and Value equal to ValueNeed gives exactly 100.
			if (Value > ValueNeed)
			{
				Value = ValueNeed;
				Percents = 100;
			}
			else
				Percents = Mathf.CeilToInt(100f * Value / ValueNeed);
		}
		return Result;
	}

	public void Load(Dictionary<string, string> Data)
	{
		// For Index 2, keys look like Quest2_Value; Save builds the same prefix.
		var Temp2 = "Quest" + Index + "_";
		AwardExp = INI.GetValueInt(Data, Temp2 + "AwardExp", 0);
		AwardMoney = INI.GetValueLong(Data, Temp2 + "AwardMoney", 0);
		Percents = INI.GetValueInt(Data, Temp2 + "Percents", 0);
		Value = INI.GetValueLong(Data, Temp2 + "Value", 0);
		ValueNeed = INI.GetValueLong(Data, Temp2 + "ValueNeed", 0);
		ValueSub = INI.GetValueInt(Data, Temp2 + "ValueSub", 0);
		// A missing or unrecognized string leaves Type as it was. The string SelRes maps to
		// SellRes, which matches what Save writes.
		var Temp = INI.GetValue(Data, Temp2 + "Type", string.Empty);
		switch (Temp)
		{
			case "BuildTransfFactory":
				Type = EQuestType.BuildTransfFactory;
				break;
			case "BuyAutoCharge":
				Type = EQuestType.BuyAutoCharge;
				break;
			case "BuyCell":
				Type = EQuestType.BuyCell;
				break;
			case "Charge":
				Type = EQuestType.Charge;
				break;
			case "ForceFactoryWork":
				Type = EQuestType.ForceFactoryWork;
				break;
			case "LernSkill":
				Type = EQuestType.LernSkill;
				break;
			case "SelRes":
				Type = EQuestType.SellRes;
				break;
			case "SendRes":
				Type = EQuestType.SendRes;
				break;
			case "SendXCountYGrade":
				Type = EQuestType.SendXCountYGrade;
				break;
			case "UpgradeBase":
				Type = EQuestType.UpgradeBase;
				break;
			case "UpgradeFactory":
				Type = EQuestType.UpgradeFactory;
				break;
			case "UpgradeGenerator":
				Type = EQuestType.UpgradeGenerator;
				break;
		}
	}

	public void Save(Dictionary<string, string> Data)
	{
		var Temp2 = "Quest" + Index + "_";
		INI.SetValueInt(Data, Temp2 + "AwardExp", AwardExp);
		INI.SetValueLong(Data, Temp2 + "AwardMoney", AwardMoney);
		INI.SetValueInt(Data, Temp2 + "Percents", Percents);
		INI.SetValueLong(Data, Temp2 + "Value", Value);
		INI.SetValueLong(Data, Temp2 + "ValueNeed", ValueNeed);
		INI.SetValueInt(Data, Temp2 + "ValueSub", ValueSub);
		// A Type with no case below is saved as an empty string, which Load skips.
		string Temp = string.Empty;
		switch (Type)
		{
			case EQuestType.BuildTransfFactory:
				Temp = "BuildTransfFactory";
				break;
			case EQuestType.BuyAutoCharge:
				Temp = "BuyAutoCharge";
				break;
			case EQuestType.BuyCell:
				Temp = "BuyCell";
				break;
			case EQuestType.Charge:
				Temp = "Charge";
				break;
			case EQuestType.ForceFactoryWork:
				Temp = "ForceFactoryWork";
				break;
			case EQuestType.LernSkill:
				Temp = "LernSkill";
				break;
			case EQuestType.SellRes:
				Temp = "SelRes";
				break;
			case EQuestType.SendRes:
				Temp = "SendRes";
				break;
			case EQuestType.SendXCountYGrade:
				Temp = "SendXCountYGrade";
				break;
			case EQuestType.UpgradeBase:
				Temp = "UpgradeBase";
				break;
			case EQuestType.UpgradeFactory:
				Temp = "UpgradeFactory";
				break;
			case EQuestType.UpgradeGenerator:
				Temp = "UpgradeGenerator";
				break;
		}
		Data[Temp2 + "Type"] = Temp;
	}
}
