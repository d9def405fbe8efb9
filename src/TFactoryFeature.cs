/*
 * One upgradable feature of the factory at FactoryCellID. Each IncStep advances progress; after
 * StepsCount steps the level rises, StepsCount and both values are refreshed from GE.Formulas, and
 * the owning factory recomputes its bonuses. Load and Save keep CurStep and Level in a shared
 * dictionary under keys prefixed by the feature type.
 */
using System;
using System.Collections.Generic;
using JsonFx.IO;
using JsonFx.Json;
using UnityEngine;

[Serializable]
public class TFactoryFeature : TBaseGameObject
{
	public Vector2Int FactoryCellID;
	public int StepsCount;
	public int CurStep;
	public int CurValue;
	public int NextValue;
	public int Level;
	public FactoryFeatureType Type;
	
	public TFactoryFeature(FactoryFeatureType FeatureType, Vector2Int OwnFactoryCellID)
	{
		Type = FeatureType;
		FactoryCellID = OwnFactoryCellID;
		Level = 0;
		// UpdateValues reads the factory through GE.Map.GetCell(FactoryCellID), so that cell's
		// Factory must already exist.
		UpdateValues();
		CurStep = 0;
	}

	#region IncStep

	/// <summary>
	/// With StepsCount 3 and CurStep 2, the next call reaches 3, raises Level by one and resets
	/// CurStep to 0.
	/// </summary>
	public void IncStep()
	{
		CurStep++;
		if (CurStep >= StepsCount)
		{
			Level++;
			UpdateValues();
			CurStep = 0;
			GE.Map.GetCell(FactoryCellID).Factory.RecalculateFeatureBonuses();
		}
	}

	#endregion

	#region Load

	public void Load(Dictionary<string, string> Data)
	{
		string fs = string.Empty;
		switch (Type)
		{
		case FactoryFeatureType.EnergyNeed:
			fs = "EnergyNeed";
			break;
		case FactoryFeatureType.ProductAmount:
			fs = "ProductAmount";
			break;
		case FactoryFeatureType.ProductTime:
			fs = "ProductTime";
			break;
		}
		
		// Keys look like "EnergyNeed_CurStep"; a type outside the three cases gives keys such as
		// "_CurStep". Missing keys read as 0.
		CurStep = INI.GetValueInt(Data, fs + "_CurStep", 0);
		Level = INI.GetValueInt(Data, fs + "_Level", 0);

		// StepsCount and both values depend on Level, so they are refreshed after it is read.
		UpdateValues();
	}

	#endregion

	#region Save

	public void Save(Dictionary<string, string> Data)
	{
		string fs = string.Empty;
		switch (Type)
		{
		case FactoryFeatureType.EnergyNeed:
			fs = "EnergyNeed";
			break;
		case FactoryFeatureType.ProductAmount:
			fs = "ProductAmount";
			break;
		case FactoryFeatureType.ProductTime:
			fs = "ProductTime";
			break;
		}
		
		INI.SetValueInt(Data, fs + "_CurStep", CurStep);
		INI.SetValueInt(Data, fs + "_Level", Level);
	}

	#endregion

	#region UpdateValues

	public void UpdateValues()
	{
		StepsCount = GE.Formulas.FeatureFactorySteps(Level, Type);
		CurValue = GE.Formulas.FeatureFactoryCurValue(Level, Type, GE.Map.GetCell(FactoryCellID).Factory.GradeFactory);
		// NextValue is the value the feature will have at Level + 1.
		NextValue = GE.Formulas.FeatureFactoryCurValue(Level + 1, Type, GE.Map.GetCell(FactoryCellID).Factory.GradeFactory);
	}

	#endregion
}
