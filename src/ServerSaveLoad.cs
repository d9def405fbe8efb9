/*
 * Copies a JsonGameSave record into the shared GE game state and back. LoadGameFromJson writes
 * each saved field into GE. It rebuilds factories from their grade exemplars and recomputes
 * derived values such as bought-cell counts, experience thresholds and bonuses. It then redraws
 * the map, saves, and refreshes the top panel. SaveGameToJson does the reverse. Both walk the cell
 * grid row by row, i outer and j inner, and use one running index k for the cell arrays and the
 * factory arrays alike. Factory data therefore sits at the slot of its cell, not at a packed
 * factory number, and both methods must keep the same walk order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ServerSaveLoad
{
    #region IN/OUT PROCS

    /// <summary>
    /// Restores the full game state from data. Buffs, cells and factories are rebuilt before the
    /// player, because the player counts use the final cell states and factory flags. Renders are
    /// rebuilt only after every cell and factory is set. The method ends by calling SaveGame, which
    /// writes the freshly loaded state back.
    /// </summary>
    public static void LoadGameFromJson(JsonGameSave data)
    {
        GE.Game.IsFirstRun = data.IsFirstRun;
        GE.Game.TutorialCompleted = data.TutorialCompleted;
        GE.Game.FreeLicenseDidShare = data.FreeLicenseDidShare;
        GE.Game.FreeLicenseFriends = data.FreeLicenseFriends;
        GE.Game.UseLuckCount = data.UseLuckCount;
        GE.Game.m_SubBotsCount = data.SubBotsCount;

        GE.Game.m_QuestCompletedCount = data.QuestCompletedCount;
        GE.Game.GiveAllTicketsForInvitedFriends = data.GiveAllTicketsForInvitedFriends;

        GE.Game.AdsCompendation = data.AdsCompendation;
        GE.Game.PurchaseCount = data.PurchaseCount;

        //Load Buffs
        for (int i = 0; i < GE.Buffs.m_Buffs.Length; i++)
        {
            // Each buff is first disabled with FTime -1, so a buff missing from a shorter or
            // absent BuffTimes array stays off. For example, with three buffs and BuffTimes {30,
            // -1}, buff 0 is enabled with 30, buff 1 is disabled because -1 is not above 0, and
            // buff 2 stays at -1.
            Buff buff = GE.Buffs.m_Buffs[i];
            buff.m_Enable = false;
            buff.FTime = -1;
            if (data.BuffTimes != null && data.BuffTimes.Length > 0)
            {
                if (i < data.BuffTimes.Length)
                {
                    GE.Buffs.m_Buffs[i].FTime = data.BuffTimes[i];
                    GE.Buffs.m_Buffs[i].m_Enable = GE.Buffs.m_Buffs[i].FTime > 0;
                }
            }
        }
        GE.Buffs.RefreshBuffValues();

        //Load Cells and Factories
        int k = 0;
        for (int i = 0; i < GE.Map.Cells.GetLength(0); i++)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); j++)
            {
                // CellsState must hold at least rows × columns entries. A code other than n, b, f
                // or t leaves the cell's current state unchanged.
                string sstate = data.CellsState[k];

                switch (sstate)
                {
                    case "n":
                        GE.Map.Cells[i, j].State = TCellState.NotBuyed;
                        break;
                    case "b":
                        GE.Map.Cells[i, j].State = TCellState.Base;
                        break;
                    case "f":
                        GE.Map.Cells[i, j].State = TCellState.Factory;
                        break;
                    case "t":
                        GE.Map.Cells[i, j].State = TCellState.ReadyToBuild;
                        break;
                }
                k++;
            }
        }

        // k restarts at 0 and advances for every cell, factory or not, so it matches the slot
        // SaveGameToJson wrote for the same cell.
        k = 0;
        for (int i = 0; i < GE.Map.Cells.GetLength(0); i++)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); j++)
            {
                if (GE.Map.Cells[i, j].State == TCellState.Factory)
                {
                    // A new TFactory replaces whatever factory object the cell held, so no runtime
                    // state from before the load carries over.
                    TFactory fac = new TFactory(GE.Map.Cells[i, j].ID);
                    GE.Map.Cells[i, j].Factory = fac;
                    fac.AutoCharge = data.FacsAutoCharge[k];
                    fac.AutoSendRes = data.FacsAutoSendRes[k];
                    fac.GradeFactory = data.FacsGrade[k];
                    fac.GradeRes = fac.GradeFactory;
                    fac.Level = data.FacsLevel[k];

                    fac.FeatureNeedEnergy.Level = data.FacsFeatureNeedEnergyLevel[k];
                    // Older saves without step arrays, null or empty, fall back to 80% of the
                    // formula's step count, truncated by the int cast. If FeatureFactorySteps
                    // returns 9, then 0.8 × 9 = 7.2 and CurStep becomes 7.
                    if (data.FacsFeatureNeedEnergySteps != null && data.FacsFeatureNeedEnergySteps.Length > 0)
                    {
                        fac.FeatureNeedEnergy.CurStep = data.FacsFeatureNeedEnergySteps[k];
                    }
                    else
                    {
                        fac.FeatureNeedEnergy.CurStep = (int)(0.8f * GE.Formulas.FeatureFactorySteps(fac.FeatureNeedEnergy.Level, fac.FeatureNeedEnergy.Type));
                        
                    }
                    fac.FeatureNeedEnergy.UpdateValues();
                    fac.FeatureProduceTime.Level = data.FacsFeatureProduceTimeLevel[k];
                    if (data.FacsFeatureProduceTimeSteps != null && data.FacsFeatureProduceTimeSteps.Length > 0)
                    {
                        fac.FeatureProduceTime.CurStep = data.FacsFeatureProduceTimeSteps[k];
                    }
                    else
                    {
                        fac.FeatureProduceTime.CurStep = (int)(0.8f * GE.Formulas.FeatureFactorySteps(fac.FeatureProduceTime.Level, fac.FeatureProduceTime.Type));
                    }
                    fac.FeatureProduceTime.UpdateValues();
                    fac.FeatureProduceAmount.Level = data.FacsFeatureProduceAmount[k];
                    if (data.FacsFeatureProduceAmountSteps != null && data.FacsFeatureProduceAmountSteps.Length > 0)
                    {
                        fac.FeatureProduceAmount.CurStep = data.FacsFeatureProduceAmountSteps[k];
                    }
                    else
                    {
                        fac.FeatureProduceAmount.CurStep = (int)(0.8f * GE.Formulas.FeatureFactorySteps(fac.FeatureProduceAmount.Level, fac.FeatureProduceAmount.Type));
                    }
                    fac.FeatureProduceAmount.UpdateValues();

                    // These two arrays may be absent in older records. In that case the fields
                    // keep the values the new TFactory gave them.
                    if (data.FacsIsIncProduction != null)
                    {
                        fac.IsIncProduction = data.FacsIsIncProduction[k] == 1;
                    }
                    if (data.FacsSpecUpgradeVolume != null)
                    {
                        fac.SpecUpgradeVolume = data.FacsSpecUpgradeVolume[k];
                    }

                    // A factory flagged for increased production always ends with a volume of at
                    // least 1, so it counts toward BuyedIncProduction below.
                    if (fac.SpecUpgradeVolume == 0 && fac.IsIncProduction)
                    {
                        fac.SpecUpgradeVolume = 1;
                    }


                    // Every loaded factory restarts in NeedEnergy. Build time, cost, energy and
                    // production defaults come from the exemplar for its grade, not from the
                    // record.
                    fac.State = TFactoryState.NeedEnergy;
                    TFactoryGradeExemplar exemplar = GE.ExemplarList.List[fac.GradeFactory];
                    fac.BuildTime = exemplar.BuildTime;
                    fac.Cost = exemplar.Cost;
                    fac.EnergyNeedDef = exemplar.Energy;
                    fac.ProduceAmountDef = exemplar.ProduceAmount;
                    fac.ProduceTimeDef = exemplar.ProduceTime;
                }
                k++;
            }
        }

        //Load Base
        GE.Map.Base.Level = data.BaseLevel;
        GE.Map.Base.SpecUpgradeVolume = data.SpecUpgradeVolume;
        // The loop runs over the saved array's length, so Base.Bonuses must be at least as long as
        // data.BaseBonuses.
        for (int i = 0; i < data.BaseBonuses.Length; i++)
        {
            GE.Map.Base.Bonuses[i] = data.BaseBonuses[i];
        }
        GE.Map.Base.RecalculateCapacityBonus();
        GE.Map.Base.RecalculateStore();

        //Load Generator
        GE.Map.Generator.IsBusy = false;
        GE.Map.Generator.Level = data.GeneratorLevel;
        for (int i = 0; i < data.GeneratorBonuses.Length; i++)
        {
            GE.Map.Generator.Bonuses[i] = data.GeneratorBonuses[i];
        }
        GE.Map.Generator.RecalculateChargeBonus();

        //Load Player
        TPlayer p = GE.Player;
        p.LastRunDate = DateTime.Now;
        p.BoostValue = data.PlayerBoostValue;

        // The count is rebuilt from the cell states rather than read from the record. For example,
        // the base plus three factories and one ready cell gives 5 owned cells, minus 1 for the
        // base, so BuyedCells is 4.
        p.BuyedCells = 0;
        for (int i = 0; i < GE.Map.Cells.GetLength(0); i++)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); j++)
            {
                if (GE.Map.Cells[i, j].State != TCellState.NotBuyed)
                {
                    p.BuyedCells++;
                }
            }
        }
        p.BuyedCells -= 1; //base

        p.CurExp = data.PlayerCurExp;
        p.Level = data.PlayerLevel;
        // The experience threshold is derived from the next level, Level + 1, rather than stored.
        p.ExpToLvlUp = GE.Formulas.NeedExpToLevelUp(p.Level + 1);
        p.LicenseAutoSend = data.PlayerLicense;
        // A negative or zero saved balance loads as 0.
        if (data.PlayerMoney > 0)
        {
            p.Money = data.PlayerMoney;
        }
        else
        {
            p.Money = 0;
        }
        p.Rank = data.PlayerRank;
        // The loop uses the player's own array length, so data.PlayerRankCreations must have at
        // least that many entries.
        for (int i = 0; i < p.FRankCreations.Length; i++)
        {
            p.SetRankCreations(i, data.PlayerRankCreations[i]);
        }
        p.Rating = data.PlayerRating;
        p.Tickets = data.PlayerTickets;
        p.NetReklami = data.PlayerNetReklami;
        p.SpeedUpPoints = data.PlayerSpeedUpPoints;

        GE.Soc.UserName = data.PlayerUserName;

        p.DigReses = data.PlayerDigReses;
        p.Digs = data.PlayerDigs;

        // Only the level of each award and skill is saved, so its step restarts at 0 and
        // UpdateValues recomputes its values from the level.
        p.Award2048Money.Level = data.PlayerAward2048MoneyLevel;
        p.Award2048Money.CurStep = 0;
        p.Award2048Money.UpdateValues();

        p.AwardLvlUpMoney.Level = data.PlayerAwardLvlUpMoneyLevel;
        p.AwardLvlUpMoney.CurStep = 0;
        p.AwardLvlUpMoney.UpdateValues();

        p.AwardLvlUpResAmount.Level = data.PlayerAwardLvlUpResAmountLevel;
        p.AwardLvlUpResAmount.CurStep = 0;
        p.AwardLvlUpResAmount.UpdateValues();

        p.AwardLvlUpResGrade.Level = data.PlayerAwardLvlUpResGradeLevel;
        p.AwardLvlUpResGrade.CurStep = 0;
        p.AwardLvlUpResGrade.UpdateValues();

        p.SkillNeedEnergy.Level = data.PlayerSkillNeedEnergyLevel;
        p.SkillNeedEnergy.CurStep = 0;
        p.SkillNeedEnergy.UpdateValues();

        p.SkillProduceTime.Level = data.PlayerSkillProduceTimeLevel;
        p.SkillProduceTime.CurStep = 0;
        p.SkillProduceTime.UpdateValues();

        p.SkillProduceAmount.Level = data.PlayerSkillProduceAmountLevel;
        p.SkillProduceAmount.CurStep = 0;
        p.SkillProduceAmount.UpdateValues();


        // UpdateFactoryCache runs before the loop over p.Factorys that recounts the bought
        // upgrades.
        p.UpdateFactoryCache();

        //clear buyed Cnahnes
        p.BuyedAutoCharge = 0;
        p.BuyedAutoSend = 0;
        p.BuyedIncProduction = 0;
        for (int i =0;i < p.Factorys.Length; i++)
        {
            p.Factorys[i].RecalculateFeatureBonuses();
            if (p.Factorys[i].AutoCharge)
                p.BuyedAutoCharge++;
            if (p.Factorys[i].AutoSendRes)
                p.BuyedAutoSend++;
            p.BuyedIncProduction += p.Factorys[i].SpecUpgradeVolume;
        }


        //Load Game2048
        GE.Game2048.ScoreBest = data.Game2048ScoreBest;
        GE.Game2048.WasAward = 0;


        //Load GameSnake
        GE.GameSnake.ScoreBest = data.GameSnakeScoreBest;


        GE.Renders.FullRecreateRendersCells();
        GE.Renders.UpdateAll();


        //FriendsInterplay
        string friendsInterplay_Frends = data.FriendsInterplay_Frends;
        // An empty or null list clears the in-memory list, as the record holds no friends.
        GE.FriendsInterplay.m_SpeedUpPointsFrendsList.Clear();
        if (!string.IsNullOrEmpty(friendsInterplay_Frends))
        {
            // Splitting reverses the ';' join done in SaveGameToJson, so a friend entry that
            // itself contains ';' would come back as several entries.
            string[] slist = friendsInterplay_Frends.Split(';');
            foreach (string friend in slist)
                GE.FriendsInterplay.m_SpeedUpPointsFrendsList.Add(friend);
        }

        GE.FriendsInterplay.m_Counts = data.FriendsInterplay_Count;

        //FriendsInterplay
        GE.FriendsInterplay.IsNewDay = data.FriendsInterplay_IsNewDay;
        // The friend interplay state is reset only when IsNewDay is 0 and today's day of the month
        // differs from LastRunDay. Only the day number is compared, not the month or year.
        if (GE.FriendsInterplay.IsNewDay == 0)
        {
            if (DateTime.Now.Day != GE.Game.LastRunDay)
            {
                GE.FriendsInterplay.Reset();
            }
        }


        //Achievments
        if (data.AchievLevels != null)
        {
            // Entries whose achievement slot is null are skipped. AchievValues must be at least as
            // long as AchievLevels.
            for (int i = 0; i < data.AchievLevels.Length; i++)
            {
                Achiev a = GE.Achievs.m_Achievs[i];
                
                if (a != null)
                {
                    a.m_Level = data.AchievLevels[i];
                    a.SetValue(data.AchievValues[i]);
                }
            }
        }
        GE.Achievs.UpdateCache();


        GE.Game.SaveGame();
        GE.GUI.PanelTop.UpdateAll(false);
    }


    /// <summary>
    /// Fills data from the current GE state. Arrays in data are replaced with new ones sized here,
    /// and anything already in them is discarded.
    /// </summary>
    public static void SaveGameToJson(JsonGameSave data)
    {
        data.IsFirstRun = GE.Game.IsFirstRun;
        data.TutorialCompleted = GE.Game.TutorialCompleted;
        data.FreeLicenseDidShare = GE.Game.FreeLicenseDidShare;
        data.FreeLicenseFriends = GE.Game.FreeLicenseFriends;
        data.UseLuckCount = GE.Game.UseLuckCount;
        data.SubBotsCount = GE.Game.m_SubBotsCount;

        data.QuestCompletedCount = GE.Game.m_QuestCompletedCount;
        data.GiveAllTicketsForInvitedFriends = GE.Game.GiveAllTicketsForInvitedFriends;

        data.AdsCompendation = GE.Game.AdsCompendation;
        data.PurchaseCount = GE.Game.PurchaseCount;

        //SaveBuffs
        data.BuffTimes = new int[GE.Buffs.m_Buffs.Length];
        for (int i = 0; i < data.BuffTimes.Length; i++)
        {
            // Disabled buffs are written as -1, so LoadGameFromJson loads them as disabled.
            // Enabled times are truncated to int by the cast.
            if (GE.Buffs.m_Buffs[i].m_Enable)
            {
                data.BuffTimes[i] = (int)GE.Buffs.m_Buffs[i].FTime;
            }
            else
            {
                data.BuffTimes[i] = -1;
            }
        }
        
        //SaveCellsAndFactorys
        data.CellsState = new string[25];
        int k = 0;
        for (int i = 0; i < GE.Map.Cells.GetLength(0); i++)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); j++)
            {
                switch (GE.Map.Cells[i, j].State)
                {
                    case TCellState.NotBuyed:
                        data.CellsState[k] = "n";
                        break;
                    case TCellState.Base:
                        data.CellsState[k] = "b";
                        break;
                    case TCellState.Factory:
                        data.CellsState[k] = "f";
                        break;
                    case TCellState.ReadyToBuild:
                        data.CellsState[k] = "t";
                        break;
                }
                k++;
            }
        }

        // Slots for cells that are not factories keep the array defaults, false or 0. The loader
        // reads only the slots whose cell state is "f".
        k = 0;
        data.FacsAutoCharge = new bool[24+1];
        data.FacsAutoSendRes = new bool[24+1];
        data.FacsGrade = new int[24+1];
        data.FacsLevel = new int[24+1];
        data.FacsFeatureNeedEnergyLevel = new int[24+1];
        data.FacsFeatureNeedEnergySteps = new int[24+1];
        data.FacsFeatureProduceTimeLevel = new int[24+1];
        data.FacsFeatureProduceTimeSteps = new int[24+1];
        data.FacsFeatureProduceAmount = new int[24+1];
        data.FacsFeatureProduceAmountSteps = new int[24+1];
        data.FacsSpecUpgradeVolume = new int[24+1];
        data.FacsIsIncProduction = new int[24+1];
        for (int i = 0; i < GE.Map.Cells.GetLength(0); i++)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); j++)
            {
                if (GE.Map.Cells[i, j].State == TCellState.Factory)
                {
                    TFactory fac = GE.Map.Cells[i, j].Factory;
                    data.FacsAutoCharge[k] = fac.AutoCharge;
                    data.FacsAutoSendRes[k] = fac.AutoSendRes;
                    data.FacsGrade[k] = fac.GradeFactory;
                    data.FacsLevel[k] = fac.Level;
                    data.FacsFeatureNeedEnergyLevel[k] = fac.FeatureNeedEnergy.Level;
                    data.FacsFeatureNeedEnergySteps[k] = fac.FeatureNeedEnergy.CurStep;
                    data.FacsFeatureProduceTimeLevel[k] = fac.FeatureProduceTime.Level;
                    data.FacsFeatureProduceTimeSteps[k] = fac.FeatureProduceTime.CurStep;
                    data.FacsFeatureProduceAmount[k] = fac.FeatureProduceAmount.Level;
                    data.FacsFeatureProduceAmountSteps[k] = fac.FeatureProduceAmount.CurStep;
                    data.FacsSpecUpgradeVolume[k] = fac.SpecUpgradeVolume;
                    data.FacsIsIncProduction[k] = fac.IsIncProduction ? 1 : 0;
                }
                k++;
            }
        }

        //SaveBase
        data.BaseLevel = GE.Map.Base.Level;
        data.SpecUpgradeVolume = GE.Map.Base.SpecUpgradeVolume;
        // The array is sized by BonusesCount but filled over Bonuses.Length, so the two must agree
        // for every slot to be written.
        data.BaseBonuses = new int[GE.Map.Base.BonusesCount];
        for (int i = 0; i < GE.Map.Base.Bonuses.Length; i++)
        {
            data.BaseBonuses[i] = GE.Map.Base.Bonuses[i];
        }

        //SaveGenerator
        data.GeneratorLevel = GE.Map.Generator.Level;
        data.GeneratorBonuses = new int[GE.Map.Generator.BonusesCount];
        for (int i = 0; i < GE.Map.Generator.Bonuses.Length; i++)
        {
            data.GeneratorBonuses[i] = GE.Map.Generator.Bonuses[i];
        }

        //SavePlayer
        TPlayer p = GE.Player;
        data.PlayerBoostValue = p.BoostValue;
        data.PlayerCurExp = p.CurExp;
        data.PlayerLevel = p.Level;
        data.PlayerLicense = p.LicenseAutoSend;
        data.PlayerMoney = p.Money;
        data.PlayerRank = p.Rank;
        data.PlayerRankCreations = new int[p.FRankCreations.Length];
        for (int i = 0; i < p.FRankCreations.Length; i++)
        {
            data.PlayerRankCreations[i] = p.GetRankCreations(i);
        }
        data.PlayerRating = p.Rating;
        data.PlayerTickets = p.Tickets;
        data.PlayerNetReklami = p.NetReklami;
        data.PlayerSpeedUpPoints = p.SpeedUpPoints;

        data.PlayerUserName = GE.Soc.UserName;

        data.PlayerDigReses = p.DigReses;
        data.PlayerDigs = p.Digs;

        
        data.PlayerAward2048MoneyLevel = p.Award2048Money.Level;
        data.PlayerAwardLvlUpMoneyLevel = p.AwardLvlUpMoney.Level;
        data.PlayerAwardLvlUpResAmountLevel = p.AwardLvlUpResAmount.Level;
        data.PlayerAwardLvlUpResGradeLevel = p.AwardLvlUpResGrade.Level;
        data.PlayerSkillNeedEnergyLevel = p.SkillNeedEnergy.Level;
        data.PlayerSkillProduceTimeLevel = p.SkillProduceTime.Level;
        data.PlayerSkillProduceAmountLevel = p.SkillProduceAmount.Level;


        //SaveGame2048
        data.Game2048ScoreBest = GE.Game2048.ScoreBest;


        //SaveGameSnake
        data.GameSnakeScoreBest = GE.GameSnake.ScoreBest;

        //SaveFriendsInterplay
        data.FriendsInterplay_IsNewDay = GE.FriendsInterplay.IsNewDay;

        // The friend list is joined with ';' into one string. An empty list gives an empty string,
        // which the loader reads back as an empty list.
        string[] strings = new string[GE.FriendsInterplay.m_SpeedUpPointsFrendsList.Count];
        for (int i = 0; i < GE.FriendsInterplay.m_SpeedUpPointsFrendsList.Count; i++)
            strings[i] = GE.FriendsInterplay.m_SpeedUpPointsFrendsList[i];
        data.FriendsInterplay_Frends = String.Join(";", strings);

        data.FriendsInterplay_Count = GE.FriendsInterplay.m_Counts;


        //SaveAchievments
        data.AchievLevels = new int[GE.Achievs.m_Achievs.Length];
        data.AchievValues = new int[GE.Achievs.m_Achievs.Length];
        for (int i = 0; i < data.AchievLevels.Length; i++)
        {
            data.AchievLevels[i] = GE.Achievs.m_Achievs[i].m_Level;
            data.AchievValues[i] = GE.Achievs.m_Achievs[i].GetValue();
        }

    }
    #endregion
}
