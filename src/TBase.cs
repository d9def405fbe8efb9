/*
 * Keeps the player's base: level, storage capacity, free space, per-grade resource amounts and
 * bonus flags. Level, capacity, free space, spec-upgrade count and resource amounts are held as
 * strings made by B64X.Encode and read back through B64X.Decode and int.Parse. Actions such as
 * AddRes, SellRes, Upgrade and BuySpecUpgrade change amounts, then call RecalculateStore (after
 * RecalculateCapacityBonus where capacity can change) and then Save. Save writes a JSON dictionary
 * to PlayerPrefs at once, or, while the FSaveTime delay runs, only sets FDoSave so Update writes
 * when the delay ends. Init must run before Load, because loading fills the FResAmount and Bonuses
 * arrays that Init allocates.
 */
using System;
using System.Collections.Generic;
using JsonFx.IO;
using JsonFx.Json;
using UnityEngine;

[Serializable]
public class TBase : TBaseGameObject
{
	/// <summary>
	/// Set when a save is asked for during the delay window; Update checks it when the timer runs
	/// out.
	/// </summary>
	private bool FDoSave;

	/// <summary>
	/// Seconds left before another immediate write is allowed; it starts at -1, so the first Save
	/// writes at once.
	/// </summary>
	private float FSaveTime = -1;

	/// <summary>
	/// Length Init gives Bonuses; RecalculateCapacityBonus loops up to this count rather than
	/// Bonuses.Length.
	/// </summary>
	public int BonusesCount = 8;

	public string FLevel;

	public string FStoreCapacity;
	public int StoreCapacityBonus;
	public string FStoreFreeSpace;
	public int StoreResesAmount;
	public Vector3 StorePos;

	/// <summary>
	/// One encoded amount per resource grade, sized in Init by GE.Const.Factory.ResTypeCount; the
	/// Grade arguments elsewhere index it.
	/// </summary>
	public string[] FResAmount;
	/// <summary>
	/// An entry equal to 1 adds that index's amount to StoreCapacityBonus.
	/// </summary>
	public int[] Bonuses;

	public string FSpecUpgradeVolume;
	/// <summary>
	/// Upper bound on SpecUpgradeVolume, checked by BuySpecUpgrade and
	/// GetSpecUpgradeVolumeNextLevel.
	/// </summary>
	public static int SpecUpgradeVolumeMax = 10;

	#region Properties

	/// <summary>
	/// Every read decodes and parses FLevel, so it must be assigned first, as Init and the loaders
	/// do; the other encoded properties below work the same way.
	/// </summary>
	public int Level
	{
		get
		{
			return int.Parse(B64X.Decode (FLevel));
		}
		set { FLevel = B64X.Encode (value.ToString ()); }
	}

	public int StoreCapacity
	{
		get
		{
			return int.Parse (B64X.Decode (FStoreCapacity));
		}
		set { FStoreCapacity = B64X.Encode (value.ToString ()); }
	}

	public int StoreFreeSpace
	{
		get
		{
			return int.Parse (B64X.Decode (FStoreFreeSpace));
		}
		set { FStoreFreeSpace = B64X.Encode (value.ToString ()); }
	}

	/// <summary>
	/// Увеличение объема склада за счет системы покупки улучшений объема (у аккаунтов)
	/// </summary>
	/// <value>Количество увеличений объема. По умолчанию 10 - максимум.</value>
	public int SpecUpgradeVolume
	{
		get
		{
			return int.Parse (B64X.Decode (FSpecUpgradeVolume));
		}
		set { FSpecUpgradeVolume = B64X.Encode (value.ToString()); }
	}

	#endregion

	#region AddResAmount

	/// <summary>
	/// Adds value, which may be negative, to the stored amount and clamps at zero: amount 5 with
	/// value -8 gives -3, stored as "0". Free space is not updated here.
	/// </summary>
	public void AddResAmount (int index, int value)
	{
		int NewValue = GetResAmount(index) + value;

		FResAmount[index] = B64X.Encode (NewValue < 0 ? "0" : NewValue.ToString());
	}

	#endregion

	#region GetResAmount

	public int GetResAmount(int index)
	{
		return int.Parse (B64X.Decode(FResAmount[index]));
	}

	#endregion

	#region SetResAmount

	/// <summary>
	/// Negative values are stored as 0.
	/// </summary>
	public void SetResAmount (int index, int value)
	{
		FResAmount [index] = B64X.Encode ((value < 0) ? "0" : value.ToString());
	}

	#endregion

	#region AddRes

	/// <summary>
	/// The amount changes first so RecalculateStore counts it; the save is deferred if a write
	/// happened recently. Nothing here checks free space.
	/// </summary>
	public void AddRes (int Grade, int Amount)
	{
		AddResAmount (Grade, Amount);
		RecalculateStore ();
		Save (false);
	}

	#endregion

	#region BuySpecUpgrade

	/// <summary>
	/// Returns silently at the maximum or when tickets fall short of the price of the next level
	/// (20 from GetSpecUpgradeVolumeCost). Capacity is recomputed before RecalculateStore so free
	/// space uses the new capacity; the base is saved locally and the game to the server.
	/// </summary>
	public void BuySpecUpgrade()
	{
		if (SpecUpgradeVolume >= SpecUpgradeVolumeMax) { return;}
		
		if (GE.Player.Tickets < GetSpecUpgradeVolumeCost (SpecUpgradeVolume + 1)) { return;}
		
		GE.Player.Tickets -= GetSpecUpgradeVolumeCost (SpecUpgradeVolume + 1);
		SpecUpgradeVolume++;
		RecalculateCapacityBonus();
		RecalculateStore ();
		Save (false);
		GE.Game.SaveGameToServer ();
		GE.GA.LogEvent ("Player", "Base.BuySpecUpgrade", SpecUpgradeVolume.ToString(), 1);
	}

	#endregion

	#region Init

	public void Init()
	{
		FResAmount = new string[GE.Const.Factory.ResTypeCount];

		// Level must be set before BaseCapacity(Level) reads it below; the capacity of 0 assigned
		// here is replaced by that formula.
		Level = 0;
		StoreCapacity = 0;
		SpecUpgradeVolume = 0;
		for (int i = 0; i < FResAmount.Length; i++)
		{
			SetResAmount (i, 0);
		}
		StoreCapacity = GE.Formulas.BaseCapacity (Level);
		// All amounts are zero, so free space equals capacity.
		StoreFreeSpace = StoreCapacity;
		
		Bonuses = new int[BonusesCount];
	}

	#endregion

	#region Load

	/// <summary>
	/// Reads the older INI file format; if the file cannot be loaded, current values stay as they
	/// are. Missing keys read as 0. Unlike FLoad3, it does not call RecalculateStore.
	/// </summary>
	private void FLoad2 (string FileName)
	{
		Dictionary<string, string> FS = new Dictionary<string, string>();
		if (!INI.LoadFromFile (FS, FileName, true)) { return; }

		Level = INI.GetValueInt (FS, "Level", 0);
		SpecUpgradeVolume = INI.GetValueInt (FS, "SpecUpgradeVolume", 0);
		StoreCapacity = INI.GetValueInt (FS, "StoreCapacity", 0);
		StoreCapacityBonus = INI.GetValueInt (FS, "StoreCapacityBonus", 0);
		StoreFreeSpace = INI.GetValueInt (FS, "StoreFreeSpace", 0);
		StoreResesAmount = INI.GetValueInt (FS, "StoreResesAmount", 0);
		for (int i = 0; i < FResAmount.Length; i++)
		{
			SetResAmount (i, INI.GetValueInt (FS, "ResAmount_" + i, 0));
		}
		for (int i = 0; i < Bonuses.Length; i++)
		{
			Bonuses [i] = INI.GetValueInt (FS, "Bonuses_" + i, 0);
		}
	}

	private void FLoad3(string FileName)
	{
		// An empty string means nothing has been stored under this key, and current values stay as
		// they are.
		string s = PlayerPrefs.GetString(FileName);
		if (s == string.Empty) { return;}
		JsonReader reader = new JsonReader();
		Dictionary<string, string> data = reader.Read<Dictionary<string, string>>(s);
		// A null result from the reader also leaves the current values untouched.
		if (data == null) { return;}
		
		Level = INI.GetValueInt (data, "Level", 0);
		SpecUpgradeVolume = INI.GetValueInt (data, "SpecUpgradeVolume", 0);
		StoreCapacity = INI.GetValueInt (data, "StoreCapacity", 0);
		StoreCapacityBonus = INI.GetValueInt (data, "StoreCapacityBonus", 0);
		StoreFreeSpace = INI.GetValueInt (data, "StoreFreeSpace", 0);
		StoreResesAmount = INI.GetValueInt (data, "StoreResesAmount", 0);
		for (int i = 0; i < FResAmount.Length; i++) {
			SetResAmount (i, INI.GetValueInt (data, "ResAmount_" + i, 0));
		}
		for (int i = 0; i < Bonuses.Length; i++) {
			Bonuses [i] = INI.GetValueInt (data, "Bonuses_" + i, 0);
		}
		// Free space and total are recomputed from the loaded amounts, through GE.Map.Base.
		GE.Map.Base.RecalculateStore();
	}

	public void Load()
	{
		// The save format follows GE.Game.Version; both formats use the name "Base.save".
		if (GE.Game.Version < TGame.NewVersion) {
			FLoad2("Base.save");
		} else {
			FLoad3("Base.save");
		}
	}

	#endregion

	#region Save

	private void FSave(string FileName)
	{
		// With no delay running the write happens now; otherwise only FDoSave is set. So a second
		// Save shortly after a write only sets the flag, and Update writes once the timer reaches
		// zero.
		if (FSaveTime <= 0.0f) {
			SaveImmediately3(FileName);
		} 
		else { FDoSave = true; }
	}

	public void Save (bool DoSaveImmediately = false)
	{
		// True skips the delay check, but the write still restarts the delay.
		if (DoSaveImmediately) {
			SaveImmediately3 ("Base.save");
		} else {
			FSave ("Base.save");
		}
	}

	// NOT USED
	private void SaveImmediately2 (string FileName)
	{
		Dictionary<string, string> FS = new Dictionary<string, string>();

		INI.SetValueInt (FS, "Level", Level);
		INI.SetValueInt (FS, "SpecUpgradeVolume", SpecUpgradeVolume);
		INI.SetValueInt (FS, "StoreCapacity", StoreCapacity);
		INI.SetValueInt (FS, "StoreCapacityBonus", StoreCapacityBonus);
		INI.SetValueInt (FS, "StoreFreeSpace", StoreFreeSpace);
		INI.SetValueInt (FS, "StoreResesAmount", StoreResesAmount);
		for (int i = 0; i < FResAmount.Length; i++)
		{
			INI.SetValueInt (FS, "ResAmount_" + i, GetResAmount (i));
		}
		for (int i = 0; i < Bonuses.Length; i++)
		{
			INI.SetValueInt (FS, "Bonuses_" + i, Bonuses [i]);
		}
		INI.SaveToFile (FS, FileName, true);
		
		FDoSave = false;
		FSaveTime = GE.Const.SaveDelay;
	}

	/// <summary>
	/// Builds the key set that FLoad3 reads and stores it as JSON in PlayerPrefs under FileName.
	/// </summary>
	private void SaveImmediately3 (string FileName)
	{
		Dictionary<string, string> FS = new Dictionary<string, string>();
		
		INI.SetValueInt (FS, "Level", Level);
		INI.SetValueInt (FS, "SpecUpgradeVolume", SpecUpgradeVolume);
		INI.SetValueInt (FS, "StoreCapacity", StoreCapacity);
		INI.SetValueInt (FS, "StoreCapacityBonus", StoreCapacityBonus);
		INI.SetValueInt (FS, "StoreFreeSpace", StoreFreeSpace);
		INI.SetValueInt (FS, "StoreResesAmount", StoreResesAmount);
		for (int i = 0; i < FResAmount.Length; i++)
		{
			INI.SetValueInt (FS, "ResAmount_" + i, GetResAmount (i));
		}
		for (int i = 0; i < Bonuses.Length; i++)
		{
			INI.SetValueInt (FS, "Bonuses_" + i, Bonuses [i]);
		}
		
		JsonWriter writer = new JsonWriter();
		string s = writer.Write(FS);
		PlayerPrefs.SetString(FileName, s);
		
		// Clears any pending request and restarts the delay, so later Save calls are deferred.
		FDoSave = false;
		FSaveTime = GE.Const.SaveDelay;
	}

	#endregion

	/// <summary>
	/// Per set bonus index: 3 adds 10, 4 adds 20, 5 to 7 add 40 each, every other index adds 5;
	/// with indices 0 and 4 set the bonus is 25. Capacity becomes BaseCapacity(Level) plus that
	/// bonus, plus 50 per spec upgrade, plus GE.Buffs.m_AddStorageVolume. Free space is not
	/// updated; call RecalculateStore afterwards.
	/// </summary>
	public void RecalculateCapacityBonus()
	{
		StoreCapacityBonus = 0;
		for (int i = 0; i < BonusesCount; i++)
		{
			if (Bonuses[i] == 1)
			{
				switch (i)
				{
					case 3:
						StoreCapacityBonus += 10;
						break;
					case 4:
						StoreCapacityBonus += 20;
						break;
					case 5:
						StoreCapacityBonus += 40;
						break;
					case 6:
						StoreCapacityBonus += 40;
						break;
					case 7:
						StoreCapacityBonus += 40;
						break;
					default:
						StoreCapacityBonus += 5;
						break;
				}
			}
		}
		int Extra = GetSpecUpgradeVolumeValue(SpecUpgradeVolume);
		Extra += GE.Buffs.m_AddStorageVolume;
		StoreCapacity = GE.Formulas.BaseCapacity (Level) + StoreCapacityBonus + Extra;
	}

	#region GetSpecUpgradeVolumeCost

	public int GetSpecUpgradeVolumeCost(int upgradeLevel)
	{
		// The price is 20 whatever upgradeLevel is passed.
		return 20;
	}

	#endregion

	#region GetSpecUpgradeVolumeNextLevel

	/// <summary>
	/// Returns next level of spec upgrade
	/// </summary>
	/// <returns>Next level of storage volume spec upgrade</returns>
	public int GetSpecUpgradeVolumeNextLevel()
	{
		// Stays at the maximum instead of going past it.
		if (SpecUpgradeVolume >= SpecUpgradeVolumeMax) {return SpecUpgradeVolumeMax;}
		return SpecUpgradeVolume + 1;
	}

	#endregion

	#region GetSpecUpgradeVolumeValue

	/// <summary>
	/// Returns volume that user get with upgradeLevel spec upgrade
	/// </summary>
	/// <returns>Volume value increasing with upgradeLevel aupgrage</returns>
	public int GetSpecUpgradeVolumeValue(int upgradeLevel)
	{
		// Levels below 1 give 0; otherwise 50 per level, so level 3 gives 150.
		if (upgradeLevel < 1) {return 0;}
		int UpLevel = upgradeLevel;
		if (UpLevel > SpecUpgradeVolumeMax) {UpLevel = SpecUpgradeVolume;}
		return 50 * UpLevel;
	}

	#endregion

	#region RecalculateStore

	/// <summary>
	/// Sums every grade and sets free space to capacity minus that sum; nothing clamps it, so it is
	/// negative when the stored total exceeds capacity.
	/// </summary>
	public void RecalculateStore()
	{
		StoreResesAmount = 0;
		for (int i = 0; i < FResAmount.Length; i++) 
		{
			StoreResesAmount += GetResAmount (i);
		}
		StoreFreeSpace = StoreCapacity - StoreResesAmount;
	}

	#endregion

	#region SellRes

	public void SellRes (int Grade, int Amount)
	{
		// Проверяем, можно ли продать это количество
		if (Amount > GetResAmount (Grade)) { Amount = GetResAmount (Grade);}
		
		// Формируем деньги
		long Money = Amount * GE.Formulas.ResPrice (Grade);
		GE.Player.Money = GE.Player.Money + Money;
		
		// Уменьшаем количество на складе
		GE.GUI.PanelTop.UpdateMoney (Money, false);
		// The stock falls by the clamped amount, the same amount that was paid for.
		AddResAmount (Grade, -Amount);
		
		RecalculateStore ();
		Save (false);
		
		// Experience is granted and the player saved after the base has been saved.
		GE.Player.AddExp (GE.Formulas.ExpForSellRes (Grade, Amount));
		GE.Player.Save (false);

		// Quest progress counts the money earned, not the amount sold.
		GE.QM.AddProgress (EQuestType.SellRes, Money, 0);
	}

	#endregion

	#region Update

	public void Update ()
	{
		// Counts the delay down by frame time; when it crosses zero it is pinned at 0 so the next
		// Save writes at once, and any pending request is written now.
		if (FSaveTime > 0.0f)
		{
			FSaveTime -= Time.deltaTime;
			if (FSaveTime <= 0.0f)
			{
				FSaveTime = 0.0f;
				if (FDoSave)
				{ SaveImmediately3 ("Base.save"); }
			}
		}
	}

	#endregion

	#region Upgrade

	public bool Upgrade ()
	{
		// The check and the deduction both use the cost of Level + 1; with too little money the
		// method returns false and changes nothing.
		bool R = (GE.Player.Money >= GE.Formulas.BaseUpgradeCost (Level + 1));
		if (R)
		{
			GE.Player.Money = GE.Player.Money - GE.Formulas.BaseUpgradeCost (Level + 1);
			// The experience formula is given GE.Map.Base.Level + 1.
			GE.Player.AddExp (GE.Formulas.ExpForUpgradeBase (GE.Map.Base.Level + 1));
			GE.Player.Save (false);
			Level++;
			// Level is raised first so base capacity uses the new level; RecalculateCapacityBonus
			// then replaces this value with the full sum including bonuses.
			StoreCapacity = GE.Formulas.BaseCapacity (Level);
			RecalculateCapacityBonus();
			RecalculateStore ();
			Save (false);

			GE.QM.AddProgress(EQuestType.UpgradeBase, 1, 0);
			GE.Achievs.CheckProgress( AchievType.Amnekaza );
		}
		return R;
	}

	#endregion
}
