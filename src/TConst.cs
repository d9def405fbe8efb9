/*
 * Holds the game's tuning values in one MonoBehaviour set in the Inspector, with factory and map
 * values grouped in two serializable nested objects. Init builds fresh TFactoryConst and TMapConst
 * instances and then publishes this component as GE.Const, which the formula, exemplar and
 * map-mover code read. Init therefore has to run before any of them touch GE.Const.
 */
using UnityEngine;

public class TConst : MonoBehaviour
{
	public TFactoryConst Factory;
	public TMapConst Map;
	
	public Material[] ResMaterials;
	
	[Space]
	[Space]
	public int CellsArrayLength = 5;
	
	public float CellHeight = 0.2f;
	
	public int CellCenter = 2;
	public int CellWidth = 4;
	
	[Space]
	public float FactorySpeedUpSecInPoint = 1.0f;
	public float FactorySpeedUpLvlCoef = 0.01f;
	public float FactorySpeedUpPatronCoef = 1.3f;
	
	[Space]
	public int PlayerStartMoney = 190;
	public int PlayerBoostDef = 30;
	
	[Space]
	public Color ColorGreen = new Color(0, 1, 0, 1);
	public Color ColorRed = new Color(1, 0, 0, 1);
	
	[Space]
	public int SaveDelay = 5;
	
	[Space]
	public int Luck_1 = 2;
	public int Luck_2 = 4;
	public int Luck_5 = 10;
	public int Luck_12 = 24;
	public int Luck_25 = 50;
	public int Luck_65 = 130;
	public int Luck_135 = 280;
	public int Luck_250 = 600;
	
	[Space]
	public int Luck_Bank_1 = 5;
	public int Luck_Bank_2 = 12;
	public int Luck_Bank_3 = 26;
	public int Luck_Bank_4 = 55;
	public int Luck_Bank_5 = 110;
	public int Luck_Bank_6 = 230;
	public int Luck_Bank_7 = 480;
	public int Luck_Bank_8 = 1000;
	
	public int Luck_Bank_5_Points = 5000;
	public int Luck_Bank_6_Points = 10000;
	public int Luck_Bank_7_Points = 20000;
	public int Luck_Bank_8_Points = 50000;		
	
	public void Init()
	{
		// Replacing both objects with new instances resets them to the field initializers below,
		// so any values serialized into Factory or Map in the Inspector are discarded here.
		Factory = new TFactoryConst();
		Map = new TMapConst();
		
		GE.Const = this;
	}
}
[System.Serializable]
public class TFactoryConst
{
	[Space]
	public int LevelFireCount = 12;
	public int MinEnergyNeed = 1;
	public int MinProduceTime = 9;

	public int ResAnimMoveSpeed = 20;
	
	// ResTypeCount is config eqal to ResMaterials length
	public int ResTypeCount = 9;
	
	public int WorkProgressMinValue = 2;
	public int WorkProgressMaxValue = 20;
	
	/// <summary>
	/// Holds nine entries, the same count as Colors below and the default ResTypeCount.
	/// </summary>
	public string[] ColorsText = 
	{
		"Colors/White",
		"Colors/Purple",
		"Colors/Blue",
		"Colors/Light blue",
		"Colors/Green",
		"Colors/Yellow",
		"Colors/Orange",
		"Colors/Red",
		"Colors/Pink"
	};
	
	/// <summary>
	/// Each channel is written as a 0–255 value divided by 255 because Unity's Color takes floats
	/// in the 0–1 range; alpha is 1 in every entry.
	/// </summary>
	public Color[] Colors = 
	{
		new Color(255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f),
		new Color(200.0f/255.0f,   0.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f),
		new Color(  0.0f/255.0f,   0.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f),
		new Color(  0.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f),
		new Color(  0.0f/255.0f, 255.0f/255.0f,   0.0f/255.0f, 255.0f/255.0f),
		new Color(255.0f/255.0f, 255.0f/255.0f,   0.0f/255.0f, 255.0f/255.0f),
		new Color(255.0f/255.0f, 170.0f/255.0f,   0.0f/255.0f, 255.0f/255.0f),
		new Color(255.0f/255.0f,   0.0f/255.0f,   0.0f/255.0f, 255.0f/255.0f),
		new Color(255.0f/255.0f,   0.0f/255.0f, 110.0f/255.0f, 255.0f/255.0f)
	};
}
[System.Serializable]
public class TMapConst
{
	[Space]
	public float CamFOVMin = 35.0f;
	public float CamFOVMax = 90.0f;
	
	public float CamZoomSpeedMouseWell = 20.0f;
	public float CamZoomSpeedPinch = 0.4f;
	
	/// <summary>
	/// TMapMover clamps the camera root's local x and z to these ranges, with the x component as
	/// the lower bound and y as the upper.
	/// </summary>
	public Vector2 RangeMoveX = new Vector2(-12, 12);
	public Vector2 RangeMoveZ = new Vector2(-12, 12);
	
	public float SpeedKoef = 2.2f;
	
	public float StarsLayer1PosKoef = 0.05f;
	public float StarsLayer2PosKoef = 0.02f;	
}
