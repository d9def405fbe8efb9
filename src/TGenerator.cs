/*
 * Holds the generator's level, bonus slots, bought volume upgrades, the resulting ChargeSpeed and
 * the factory it charges. While IsBusy, Process adds ChargeSpeed energy to Factory once per second
 * of game time until the factory is full or leaves Charging, then Stop frees it. Saves are
 * throttled: a write starts a GE.Const.SaveDelay countdown, Save calls during it only set FDoSave,
 * and Update writes the pending save when the countdown ends. Load reads either the INI file
 * format or JSON in PlayerPrefs depending on the game version; saving writes the JSON form.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

[Serializable]
public class TGenerator : TBaseGameObject
{
    /// <summary>
    /// Kept only as the encoded string FSpecUpgradeVolume. Each read decodes and parses it, and
    /// each write encodes the number's text.
    /// </summary>
    public int SpecUpgradeVolume {
        get{
            return Int32.Parse(B64X.Decode(FSpecUpgradeVolume));
        }
        set {
            FSpecUpgradeVolume = B64X.Encode(value.ToString());
        }
    }
    
    public static int SpecUpgradeVolumeMax = 10;
    
    private bool FDoSave;
    
    /// <summary>
    /// A value of -1 means no countdown is running, so the first Save writes at once.
    /// </summary>
    private float FSaveTime = -1;

    public bool IsBusy;

    public int ChargeSpeed = 1;

    public int ChargeBonus;

    public TFactory Factory;

    private float FTime;

    public int Level;

    public int BonusesCount = 8;

    public int[] Bonuses;

    public string FSpecUpgradeVolume;

    /// <summary>
    /// Allocates one bonus slot per BonusesCount and gives the encoded volume field a value before
    /// anything reads it.
    /// </summary>
    public void Init()
    {
        Bonuses = new int[BonusesCount];
        SpecUpgradeVolume = 0;
    }
    
    /// <summary>
    /// Does nothing at SpecUpgradeVolumeMax or when tickets are short of the cost. Otherwise it
    /// pays, raises the level, rebuilds ChargeSpeed and saves both locally and to the server.
    /// </summary>
    public void BuySpecUpgrade()
    {
        if (SpecUpgradeVolume >= SpecUpgradeVolumeMax) return;
        if (GE.Player.Tickets < GetSpecUpgradeVolumeCost(SpecUpgradeVolume+1)) return;
        GE.Player.Tickets -= GetSpecUpgradeVolumeCost(SpecUpgradeVolume+1);
        ++SpecUpgradeVolume;
        RecalculateChargeBonus();
        Save();
        GE.Game.SaveGameToServer();
        GE.GA.LogEvent("Player", "Generator.BuySpecUpgrade", SpecUpgradeVolume.ToString(), 1);
    }

    /// <summary>
    /// Reads the INI format, where ChargeSpeed and ChargeBonus are taken as stored rather than
    /// recomputed. If INI.LoadFromFile fails, every field stays unchanged.
    /// </summary>
    private void FLoad2(string FileName)
    {
        Dictionary<string, string> LINIHash = new Dictionary<string, string>();
        if (!INI.LoadFromFile(LINIHash, FileName)) return;

        IsBusy = INI.GetValue(LINIHash, "IsBusy", string.Empty) == "Y";
        ChargeSpeed = INI.GetValueInt(LINIHash, "ChargeSpeed", 0);
        FTime = INI.GetValueFloat(LINIHash, "FTime", 0);
        Level = INI.GetValueInt(LINIHash, "Level",0);
        SpecUpgradeVolume = INI.GetValueInt(LINIHash, "SpecUpgradeVolume", 0);

        ChargeBonus = INI.GetValueInt(LINIHash, "ChargeBonus", 0);
        for (int i = 0; i < Bonuses.Length; i++ )
        {
            Bonuses[i] = INI.GetValueInt(LINIHash, "Bonuses_" + i, 0);
        }

        // Stop saves at once, so it runs after the bonuses are loaded.
        // The charged factory is found by its cell, so the map cells and their factories must
        // already be loaded; Map.Load calls this after loading factories.
        if (IsBusy)
        {
            int FIDX = INI.GetValueInt(LINIHash, "FacIDX", 0);
            int FIDY = INI.GetValueInt(LINIHash, "FacIDY", 0);

            Factory = GE.Map.GetCell(FIDX, FIDY).Factory;

            if (Factory.State != TFactoryState.Charging)
            {
                Stop();
            }
        }
    }

    /// <summary>
    /// Reads JSON kept in PlayerPrefs; an empty entry or a null dictionary leaves the fields
    /// unchanged. ChargeSpeed and ChargeBonus are not read here but rebuilt by
    /// RecalculateChargeBonus from level, bonuses and volume upgrades.
    /// </summary>
    private void FLoad3(string FileName)
    {
        string content = PlayerPrefs.GetString(FileName);
        if(content == String.Empty) return;

        JsonReader reader = new JsonReader();
        var LINIHash = reader.Read< Dictionary<string, string> >(content);
        if(LINIHash == null) return;

        IsBusy = INI.GetValue(LINIHash, "IsBusy", string.Empty) == "Y";
        FTime = INI.GetValueFloat(LINIHash, "FTime", 0);
        Level = INI.GetValueInt(LINIHash, "Level",0);
        SpecUpgradeVolume = INI.GetValueInt(LINIHash, "SpecUpgradeVolume", 0);

        for (int i = 0; i < Bonuses.Length; i++ )
        {
            Bonuses[i] = INI.GetValueInt(LINIHash, "Bonuses_" + i, 0);
        }
        
        RecalculateChargeBonus();

        // Stop saves at once, so it runs after the bonuses and the speed are loaded.
        if (IsBusy)
        {
            int FIDX = INI.GetValueInt(LINIHash, "FacIDX", 0);
            int FIDY = INI.GetValueInt(LINIHash, "FacIDY", 0);

            Factory = GE.Map.GetCell(FIDX, FIDY).Factory;

            if (Factory.State != TFactoryState.Charging)
            {
                Stop();
            }
        }
    }
    
    /// <summary>
    /// Older saves come from the INI file and newer ones from PlayerPrefs, both under the name
    /// Generator.save.
    /// </summary>
    public void Load()
    {
        if(GE.Game.Version < TGame.NewVersion)
        {
            FLoad2("Generator.save");
        }
        else
        {
            FLoad3("Generator.save");
        }
    }

    /// <summary>
    /// Writes at once when no countdown runs; during a countdown it only marks a save as pending
    /// for Update.
    /// </summary>
    private void FSave(string FileName)
    {
        if (FSaveTime <= 0) SaveImmediately3("Generator.save");
        else FDoSave = true;
    }

    /// <summary>
    /// DoSaveImmediately skips the countdown check, but the write still restarts the countdown.
    /// </summary>
    public void Save(bool DoSaveImmediately = false)
    {
        if (DoSaveImmediately) SaveImmediately3("Generator.save");
        else FSave("Generator.save");
    }

    private void SaveImmediately2(string FileName)
    {
        Dictionary<string, string> LINIHash = new Dictionary<string, string>();

        if (IsBusy) LINIHash["IsBusy"] = "Y";
        else LINIHash["IsBusy"] = "N";
        INI.SetValueInt(LINIHash, "ChargeSpeed", ChargeSpeed);
        LINIHash["FTime"] = FTime.ToString();
        INI.SetValueInt(LINIHash, "Level", Level);
        INI.SetValueInt(LINIHash, "SpecUpgradeVolume", SpecUpgradeVolume);
        if (IsBusy)
        {
            INI.SetValueInt(LINIHash, "FacIDX", Factory.IDCell.x);
            INI.SetValueInt(LINIHash, "FacIDY", Factory.IDCell.y);
        }
        for (int i = 0; i < Bonuses.Length; i++)
        {
            INI.SetValueInt(LINIHash, "Bonuses_" + i, Bonuses[i]);
        }
        INI.SetValueInt(LINIHash, "ChargeBonus", ChargeBonus);

        INI.SaveToFile(LINIHash, FileName);

        FDoSave = false;
        FSaveTime = GE.Const.SaveDelay;
    }

    /// <summary>
    /// Stores the same keys as the INI format as a JSON string, with FacIDX and FacIDY only while
    /// busy. Reading Factory.IDCell needs Factory to be set whenever IsBusy is.
    /// </summary>
    private void SaveImmediately3(string FileName)
    {
        Dictionary<string, string> LINIHash = new Dictionary<string, string>();

        if (IsBusy) LINIHash["IsBusy"] = "Y";
        else LINIHash["IsBusy"] = "N";
        INI.SetValueInt(LINIHash, "ChargeSpeed", ChargeSpeed);
        LINIHash["FTime"] = FTime.ToString();
        INI.SetValueInt(LINIHash, "Level", Level);
        INI.SetValueInt(LINIHash, "SpecUpgradeVolume", SpecUpgradeVolume);
        if (IsBusy)
        {
            INI.SetValueInt(LINIHash, "FacIDX", Factory.IDCell.x);
            INI.SetValueInt(LINIHash, "FacIDY", Factory.IDCell.y);
        }
        for (int i = 0; i < Bonuses.Length; i++)
        {
            INI.SetValueInt(LINIHash, "Bonuses_" + i, Bonuses[i]);
        }
        INI.SetValueInt(LINIHash, "ChargeBonus", ChargeBonus);

        JsonWriter writer = new JsonWriter();
        string result = writer.Write(LINIHash);

        PlayerPrefs.SetString(FileName, result);

        FDoSave = false;
        FSaveTime = GE.Const.SaveDelay;
    }

    /// <summary>
    /// FTime collects frame time and resets to 0 after passing one second, dropping the excess.
    /// Each tick either stops or adds ChargeSpeed, so energy can pass EnergyNeed: with Need 30,
    /// Energy 28 and speed 5 it reaches 33, and the next tick stops.
    /// </summary>
    public void Process()
    {
        if (IsBusy)
        {
            FTime += Time.deltaTime;
            if (FTime > 1)
            {
                FTime = 0;
                if (Factory.State != TFactoryState.Charging)
                {
                    Stop();
                    return;
                }

                if (Factory.Energy >= Factory.EnergyNeed)
                {
                    Stop();
                }
                else
                {
                    Factory.Energy += ChargeSpeed;
                }
            }
        }
    }

    /// <summary>
    /// Adds a fixed amount per ON bonus slot (1, 2, 5, 10, 20, 40, 40, 40, at most 158) and treats
    /// a zero buff coefficient as 1. ChargeSpeed becomes coefficient × (base + bonus + volume). For
    /// example, slots 0 and 2 on, volume level 3 and coefficient 2 give 2 × (base + 6 + 60).
    /// </summary>
    public void RecalculateChargeBonus()
    {
        ChargeBonus = 0;
        for (int i = 0; i < BonusesCount; i++)
        {
            if (Bonuses[i] == (int) TBuffState.ON)
            {
                switch (i)
                {
                    case 0:
                        ChargeBonus++;
                        break;
                    case 1:
                        ChargeBonus += 2;
                        break;
                    case 2:
                        ChargeBonus += 5;
                        break;
                    case 3:
                        ChargeBonus += 10;
                        break;
                    case 4:
                        ChargeBonus += 20;
                        break;
                    case 5:
                        ChargeBonus += 40;
                        break;
                    case 6:
                        ChargeBonus += 40;
                        break;
                    case 7:
                        ChargeBonus += 40;
                        break;
                }
            }
        }
        int ChargeSpeedCoef = GE.Buffs.m_GeneratorChargeCoef == 0 ? 1 : GE.Buffs.m_GeneratorChargeCoef;
        int ChargeSpeedDefault = GE.Formulas.GeneratorChargeSpeed(Level);
        int ChargeSpecVolumeSpeed = GetSpecUpgradeVolumeValue(SpecUpgradeVolume);
        ChargeSpeed = ChargeSpeedCoef * (ChargeSpeedDefault + ChargeBonus + ChargeSpecVolumeSpeed);
    }
    
    /// <summary>
    /// Flat cost of 20 tickets at any level.
    /// </summary>
    public int GetSpecUpgradeVolumeCost(int upgradeLevel)
    {
        return 20;
    }

    public int GetSpecUpgradeVolumeNextLevel()
    {
        if (SpecUpgradeVolume >= SpecUpgradeVolumeMax) return SpecUpgradeVolumeMax;
        return SpecUpgradeVolume + 1;
    }
    
    /// <summary>
    /// Each volume level adds 20 to charge speed, so level 3 gives 60; levels below 1 give 0.
    /// </summary>
    public int GetSpecUpgradeVolumeValue(int upgradeLevel)
    {
        if(upgradeLevel < 1) return 0;
        int lvlValue = upgradeLevel;
        if (lvlValue > SpecUpgradeVolumeMax) lvlValue = SpecUpgradeVolume;
        return 20 * lvlValue;
    }
    
    /// <summary>
    /// IsBusy is cleared before saving so the save records the generator as idle; then both charge
    /// beams are hidden and the generator sound stops.
    /// </summary>
    public void Stop()
    {
        IsBusy = false;
        Save();
        GE.Renders.ChargeBeam.gameObject.SetActive(false);
        GE.Renders.ChargeBeamGenerator.gameObject.SetActive(false);
        GE.Audio.Gererator.Stop();
    }

    /// <summary>
    /// Runs the save countdown and writes a pending save when it reaches zero. Leaving FSaveTime at
    /// 0 lets the next Save write at once.
    /// </summary>
    public void Update()
    {
        if (FSaveTime > 0)
        {
            FSaveTime -= Time.deltaTime;
            if (FSaveTime <= 0)
            {
                FSaveTime = 0;
                if (FDoSave) SaveImmediately3("Generator.save");
            }
        }
    }

    /// <summary>
    /// Returns false and changes nothing when money is short of the next level's cost. Otherwise it
    /// pays, grants experience, raises the level and rebuilds ChargeSpeed before saving and
    /// reporting quest and achievement progress.
    /// </summary>
    public bool Upgrade()
    {
        bool Result = GE.Player.Money >= GE.Formulas.GeneratorUpgradeCost(Level + 1);
        if (Result)
        {
            GE.Player.Money -= GE.Formulas.GeneratorUpgradeCost(Level + 1);
            GE.Player.AddExp(GE.Formulas.ExpForUpgradeGenerator(GE.Map.Generator.Level + 1));
            GE.Player.Save();
            ++Level;
            ChargeSpeed = GE.Formulas.GeneratorChargeSpeed(Level);
            RecalculateChargeBonus();
            Save();
            GE.QM.AddProgress(EQuestType.UpgradeGenerator, 1);
            GE.Achievs.CheckProgress(AchievType.Generator);
        }
        return Result;
    }
}
