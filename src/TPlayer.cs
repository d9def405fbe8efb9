/*
 * Holds the player's counters and skill objects, loads and saves them, and keeps a cached array of
 * the map's factories that every frame's Update drives. Most counters live in public string fields
 * as B64X-encoded decimal text, and typed properties encode on set and parse on get, so Init must
 * run before any getter to give each field a valid value. Load picks the key-value reader by game
 * version, and both readers fill the same keys that SaveImmediately3 writes as JSON into
 * PlayerPrefs. Save requests are throttled: after a write, further requests only set a flag until
 * Update counts the delay down.
 */
using System.Collections.Generic;
using System;
using JsonFx.Json;
using UnityEngine;

// Для версиии 1 -> 2:
// Сохранение делаем в виде ключ -> значение (строки)
// LastRunDate -> Дата запуска игры
// BoostValue -> Значение бонуса
// BuyedAutoCharge -> Куплена ли возможность автозарядки
// BuyedAutoSend -> Куплена ли возможность автоотправки
// BuyedIncProduction -> Куплено ли повышение дохода
// CurExp -> Текущий опыт
// Level -> Текущий уровень
// LicenseAutoSend -> Количество купленных ячеек автоотправки для игрока.
// Money -> Количество денег
// Rating -> Рейтинг
// Tickets -> Количество билетов для игрока
// SpeedUpPoints -> Количество разгонов
// Rank -> Текущий ранг игрока
// RankCreations_0 - RankCreations_4 -> Создания для ранга игрока
// BuyedCells -> Количество купленных ячеек игрока
// DigReses -> Количество добытых "раздаорешек" игроком
// Digs -> Счётчик раз за которые игрок "Раскопал"
// NetReklami -> Количество "сеток рекламы" которые собрал игрок
// Award2048Money -> Награда за победу в мини игре 2048
// AwardLvlUpMoney -> Награда за то, что игрок повысил свой уровень
// AwardLvlUpResAmount -> Качество ресурсов при повышении уровня игрока
// AwardLvlUpResGrade -> Грейд ресурсов при повышении уровня игрока
// Для версиии 2 -> 3:
// Для сохранения и загрузке будетзадействована библиотека JsonFx
// Параметры те же
// A так же разделяем Award2048Money на Skill типа навыка

public class TPlayer : MonoBehaviour
{
    /// <summary>
    /// Seconds left before a throttled save may be written; -1 at start and 0 after a countdown
    /// both let FSave write at once, while a positive value makes it defer.
    /// </summary>
    float FSaveTime = -1.0f;
    /// <summary>
    /// Set when a save was asked for during the delay; Update writes it once FSaveTime reaches 0,
    /// and every immediate save clears it.
    /// </summary>
    bool FDoSave = false;
    /// <summary>
    /// Each F-string below holds B64X-encoded text of a number and is read and written through the
    /// matching property, which parses it with int.Parse or long.Parse.
    /// </summary>
    public string FBoostValue;
    public string FMoney;
    public string FLicenseAutoSend;
    public string FLevel;
    public string FCurExp;
    public string FExpToLvlUp;
    public string FRating = "0";
    public string FTickets = "0";
    public string FSpeedUpPoints; // Количество скоростей которое имеет игрок в инвентаре
    public string FRank; // Ранг игрока
    public string[] FRankCreations;
    public int BuyedAutoCharge; // Будет хранить куплена ли опция автозарядки
    public int BuyedAutoSend; // Будет хранить куплена ли опция автоотправки
    public int BuyedIncProduction; // Будет хранить куплен ли доход
    public int BuyedCells; // Количество купленных ячеек
    /// <summary>
    /// Rebuilt by UpdateFactoryCache from the map cells in the Factory state; the income, grade and
    /// auto-send helpers below loop over it.
    /// </summary>
    public TFactory[] Factorys; // Массив кэшированных(выгружаем только те у которых состояние factory)
    public Transform RootGeneratorEffects; // Корневой объект для генерации эффектов ("Разгоним завод", ...)
    										// Сохранение по раскопкам
    public string FDigReses; // Количество раз когда игрок получал жидкость хаоса. При раскопке
    public string FDigs; // Раз за которые игрок закапывался в песок
    public TPlayerSkill Award2048Money;
    public TPlayerSkill AwardLvlUpMoney;
    public TPlayerSkill AwardLvlUpResAmount;
    public TPlayerSkill AwardLvlUpResGrade;

    /// <summary>
    /// Количество сеток рекламы которые собрал игрок
    /// </summary>
    public int NetReklami;
    public TPlayerSkill SkillNeedEnergy;
    public TPlayerSkill SkillProduceTime;
    public TPlayerSkill SkillProduceAmount;
    /// <summary>
    /// Highest GradeFactory among the non-null cached factories, recomputed on every cache rebuild;
    /// 0 when there are none.
    /// </summary>
    public int FactorysMaxGrade;
    /// <summary>
    /// Overwritten with DateTime.Now on every save and read back by the loaders when the key is
    /// present.
    /// </summary>
    public DateTime LastRunDate; // Дата последнего запуска игрока

    /// <summary>
    /// Each property of this form encodes value.ToString() on set and decodes and parses on get, so
    /// it never caches a number and a get throws if the field holds text that does not decode to an
    /// integer.
    /// </summary>
    public int BoostValue { get { return int.Parse(B64X.Decode(this.FBoostValue)); } set { this.FBoostValue = B64X.Encode(value.ToString()); } }
    public int CurExp { get { return int.Parse(B64X.Decode(this.FCurExp)); } set { this.FCurExp = B64X.Encode(value.ToString()); } }
    public int ExpToLvlUp { get { return int.Parse(B64X.Decode(this.FExpToLvlUp)); } set { this.FExpToLvlUp = B64X.Encode(value.ToString()); } }
    public int Level { get { return int.Parse(B64X.Decode(this.FLevel)); } set { this.FLevel = B64X.Encode(value.ToString()); } }
    public int LicenseAutoSend { get { return int.Parse(B64X.Decode(this.FLicenseAutoSend)); } set { this.FLicenseAutoSend = B64X.Encode(value.ToString()); } }
    /// <summary>
    /// Unlike the other setters, Money stores "0" for any negative value, so subtracting more than
    /// the balance leaves 0 rather than a debt.
    /// </summary>
    public long Money { get { return long.Parse(B64X.Decode(this.FMoney)); } set { this.FMoney = B64X.Encode(value < 0 ? "0" : value.ToString()); } }
    public int Rating { get { return int.Parse(B64X.Decode(this.FRating)); } set { this.FRating = B64X.Encode(value.ToString()); } }
    public int Tickets { get { return int.Parse(B64X.Decode(this.FTickets)); } set { this.FTickets = B64X.Encode(value.ToString()); } }
    public int SpeedUpPoints { get { return int.Parse(B64X.Decode(this.FSpeedUpPoints)); } set { this.FSpeedUpPoints = B64X.Encode(value.ToString()); } }
    public int DigReses { get { return int.Parse(B64X.Decode(this.FDigReses)); } set { this.FDigReses = B64X.Encode(value.ToString()); } }
    public int Digs { get { return int.Parse(B64X.Decode(this.FDigs)); } set { this.FDigs = B64X.Encode(value.ToString()); } }

    public int Rank { get { return int.Parse(B64X.Decode(this.FRank)); } set { this.FRank = B64X.Encode(value.ToString()); } }

    /// <summary>
    /// Reads, adds and stores with a floor of 0; for example a stored 3 plus -5 gives -2, which is
    /// saved as "0". The index must be below the length set in Init.
    /// </summary>
    public void AddRankCreations(int index, int value) {
        int result = this.GetRankCreations(index);
        result += value;
        this.FRankCreations[index] = B64X.Encode(result < 0 ? "0" : result.ToString());
    }

    public int GetRankCreations(int index) {
        return int.Parse(B64X.Decode(this.FRankCreations[index]));
    }

    /// <summary>
    /// Clamps negatives to 0 just as AddRankCreations does.
    /// </summary>
    public void SetRankCreations(int index, int value) {
        this.FRankCreations[index] = B64X.Encode(value < 0 ? "0" : value.ToString());
    }

    /// <summary>
    /// Must run before Load, before any property get and before saving, because it creates the
    /// skill objects and the RankCreations array that the loaders and savers use and gives every
    /// encoded field a parseable value.
    /// </summary>
    public void Init()
    {
        GE.Player = this;
        this.Award2048Money = new TPlayerSkill(PlayerSkillType.Award2048Money);
        this.AwardLvlUpMoney = new TPlayerSkill(PlayerSkillType.AwardLvlUpMoney);
        this.AwardLvlUpResAmount = new TPlayerSkill(PlayerSkillType.AwardLvlUpResAmount);
        // Only the two level-up resource skills start at level 1 and need UpdateValues to refresh
        // from that level; the others keep whatever TPlayerSkill's constructor sets.
        this.AwardLvlUpResAmount.Level = 1;
        this.AwardLvlUpResAmount.UpdateValues();
        this.AwardLvlUpResGrade = new TPlayerSkill(PlayerSkillType.AwardLvlUpResGrade);
        this.AwardLvlUpResGrade.Level = 1;
        this.AwardLvlUpResGrade.UpdateValues();
        this.SkillNeedEnergy = new TPlayerSkill(PlayerSkillType.EnergyNeed);
        this.SkillProduceTime = new TPlayerSkill(PlayerSkillType.ProductTime);
        this.SkillProduceAmount = new TPlayerSkill(PlayerSkillType.ProductAmount);
        BoostValue = 0;
        CurExp = 0;
        ExpToLvlUp = 0;
        Level = 0;
        LicenseAutoSend = 0;
        Rank = 0;
        Rating = 0;
        SpeedUpPoints = 0;
        DigReses = 0;
        Digs = 0;
        Tickets = 0;
        // This length decides how many RankCreations_N keys are saved and loaded.
        FRankCreations = new string[GE.Const.Factory.ResTypeCount];
        for (int i = 0; i < FRankCreations.Length; ++i) {
            SetRankCreations(i, 0);
        }

        // Comes after Level is set to 0, so it asks for the experience to reach level 1.
        this.ExpToLvlUp = GE.Formulas.NeedExpToLevelUp(Level + 1);
        // Written straight into the field, so the starting money is 5 without passing through the
        // Money setter.
        this.FMoney = B64X.Encode("5");
    }
    /// <summary>
    /// Negative stored experience is first reset to 0, then NewExp is added after a cast to int.
    /// Reaching ExpToLvlUp only opens the level-up window and plays its sound, and only while the
    /// quest-complete window is hidden; Level and ExpToLvlUp are not changed here. The top-panel
    /// effect runs in every case.
    /// </summary>
    public void AddExp(long NewExp)
    {
        if (this.CurExp < 0)
        {
            this.CurExp = 0;
        }
        this.CurExp += (int)NewExp;
        // Если нужно, то повышаем уровень
        if (this.CurExp >= this.ExpToLvlUp && !GE.GUI.WindowQuestComplete.gameObject.activeSelf)
        {
            GE.GUI.WindowLvlUp.ShowPage();
            GE.Audio.PlaySound(GE.Audio.GUI_LvlUp);
        }
        // Отображаем эффект
        GE.GUI.PanelTop.LaunchAddExp(NewExp);
    }
    /// <summary>
    /// Sums the resource price for each factory's grade, scaled by ProduceAmount when UseAmount is
    /// true, and multiplies the total by Times. For example, amounts 3 and 2 at prices 10 and 20
    /// with Times 2 give (30 + 40) × 2 = 140, or (10 + 20) × 2 = 60 without amounts. An empty cache
    /// gives 0.
    /// </summary>
    public long FactoryIncome(int Times, bool UseAmount = true)
    {
        long Result = 0;
        for (int i = 0; i < this.Factorys.Length; ++i)
        {
            if (UseAmount)
            {
                Result += this.Factorys[i].ProduceAmount * GE.Formulas.ResPrice(Factorys[i].GradeFactory);
            } else
            {
                Result += GE.Formulas.ResPrice(Factorys[i].GradeFactory);
            }
        }
        return Result * Times;
    }
    /// <summary>
    /// True as soon as one cached factory has AutoCharge off; false when all have it on or the
    /// cache is empty.
    /// </summary>
    public bool FactoryNoneAutoCharge() {
        for (int i = 0; i < this.Factorys.Length; ++i) {
            if (!this.Factorys[i].AutoCharge) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Compares the factories' GradeRes, not GradeFactory, with the requested grade.
    /// </summary>
    public bool HaveFactoryWithActiveGrade(int grade) {
        for (int i = 0; i < this.Factorys.Length; ++i) {
            if (this.Factorys[i].GradeRes == grade) {
                return true;
            }
        }
        return false;
    }
    // Загрузка и сохранение ini файлов
    private void FLoad2(string FileName)
    {
        Dictionary<string, string> myData = new Dictionary<string, string>();

        // A failed file load returns without touching any value, so the Init defaults stay in
        // place.
        if (!INI.LoadFromFile(myData, FileName, true))
        {
            return;
        }
        // Загружаем всё.
        string tmp = INI.GetValue(myData, "LastRunDate", string.Empty);
        // Saves write the date in the round-trip format, which DateTime.Parse reads the same in
        // every culture; an older save's date is read in the current culture's format.
        if (tmp != string.Empty)
        {
            this.LastRunDate = DateTime.Parse(tmp);
        }
        this.BoostValue = INI.GetValueInt(myData, "BoostValue", 0);
        this.BuyedAutoCharge = INI.GetValueInt(myData, "BuyedAutoCharge", 0);
        this.BuyedAutoSend = INI.GetValueInt(myData, "BuyedAutoSend", 0);
        this.BuyedIncProduction = INI.GetValueInt(myData, "BuyedIncProduction", 0);
        this.BuyedCells = 0;
        // The bought-cell count is not read from the save but rebuilt from the map, so the map
        // cells must already be loaded.
        for (int i = 0; i < GE.Map.Cells.GetLength(0); i++)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); j++)
            {
                if (GE.Map.Cells[i, j].State != TCellState.NotBuyed)
                {
                    this.BuyedCells += 1;
                }
            }
        }
        // The count is one less than the number of cells that are not NotBuyed. For example, 5
        // such cells give 4.
        this.BuyedCells -= 1;
        this.CurExp = INI.GetValueInt(myData, "CurExp", 0);
        this.Level = INI.GetValueInt(myData, "Level", 0);
        // The threshold is recomputed from the loaded level rather than read back.
        this.ExpToLvlUp = GE.Formulas.NeedExpToLevelUp(Level + 1);
        this.LicenseAutoSend = INI.GetValueInt(myData, "LicenseAutoSend", 0);
        // Going through the setter means a negative saved balance loads as 0.
        this.Money = INI.GetValueLong(myData, "Money", 0);
        this.Rating = INI.GetValueInt(myData, "Rating", 0);
        this.Tickets = INI.GetValueInt(myData, "Tickets", 0);
        this.Rank = INI.GetValueInt(myData, "Rank", 0);
        for (int i = 0; i < FRankCreations.Length; ++i) {
            this.SetRankCreations(i, INI.GetValueInt(myData, "RankCreations_" + i, 0));
        }
        this.SpeedUpPoints = INI.GetValueInt(myData, "SpeedUpPoints", 0);
        this.DigReses = INI.GetValueInt(myData, "DigReses", 0);
        this.Digs = INI.GetValueInt(myData, "Digs", 0);
        // Each skill object reads its own keys from the same dictionary, so all of them must have
        // been created by Init.
        this.Award2048Money.Load(myData);
        this.AwardLvlUpMoney.Load(myData);
        this.AwardLvlUpResAmount.Load(myData);
        this.AwardLvlUpResGrade.Load(myData);
        this.NetReklami = INI.GetValueInt(myData, "NetReklami", 0);
        this.SkillNeedEnergy.Load(myData);
        this.SkillProduceTime.Load(myData);
        this.SkillProduceAmount.Load(myData);
        // Runs last so the factory array matches the map as it stands after loading.
        this.UpdateFactoryCache();
    }

    private void FLoad3(string FileName)
    {
        // PlayerPrefs returns an empty string for a missing key, so a first run keeps the Init
        // values.
        string data = PlayerPrefs.GetString(FileName);
        if (data == string.Empty)
        {
            return;
        }
        JsonReader reader = new JsonReader();
        // JsonFx parses the saved JSON object into string keys and values; a null result leaves
        // the Init values, as an empty string does.
        Dictionary<string, string> myData = reader.Read<Dictionary<string, string>>(data);
        if (myData == null)
        {
            return;
        }
        // Загружаем всё.
        string tmp = INI.GetValue(myData, "LastRunDate", string.Empty);
        if (tmp != string.Empty)
        {
            this.LastRunDate = DateTime.Parse(tmp);
        }
        this.BoostValue = INI.GetValueInt(myData, "BoostValue", 0);
        this.BuyedAutoCharge = INI.GetValueInt(myData, "BuyedAutoCharge", 0);
        this.BuyedAutoSend = INI.GetValueInt(myData, "BuyedAutoSend", 0);
        this.BuyedIncProduction = INI.GetValueInt(myData, "BuyedIncProduction", 0);
        this.BuyedCells = 0;
        for (int i = 0; i < GE.Map.Cells.GetLength(0); i++)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); j++)
            {
                if (GE.Map.Cells[i, j].State != TCellState.NotBuyed)
                {
                    this.BuyedCells += 1;
                }
            }
        }
        // Same one-less adjustment as the INI loader makes.
        this.BuyedCells -= 1;
        this.CurExp = INI.GetValueInt(myData, "CurExp", 0);
        this.Level = INI.GetValueInt(myData, "Level", 0);
        this.ExpToLvlUp = GE.Formulas.NeedExpToLevelUp(Level + 1);
        this.LicenseAutoSend = INI.GetValueInt(myData, "LicenseAutoSend", 0);
        this.Money = INI.GetValueLong(myData, "Money", 0);
        this.Rating = INI.GetValueInt(myData, "Rating", 0);
        this.Tickets = INI.GetValueInt(myData, "Tickets", 0);
        this.Rank = INI.GetValueInt(myData, "Rank", 0);
        for (int i = 0; i < FRankCreations.Length; ++i) {
            this.SetRankCreations(i, INI.GetValueInt(myData, "RankCreations_" + i, 0));
        }
        this.SpeedUpPoints = INI.GetValueInt(myData, "SpeedUpPoints", 0);
        this.DigReses = INI.GetValueInt(myData, "DigReses", 0);
        this.Digs = INI.GetValueInt(myData, "Digs", 0);
        this.Award2048Money.Load(myData);
        this.AwardLvlUpMoney.Load(myData);
        this.AwardLvlUpResAmount.Load(myData);
        this.AwardLvlUpResGrade.Load(myData);
        this.NetReklami = INI.GetValueInt(myData, "NetReklami", 0);
        this.SkillNeedEnergy.Load(myData);
        this.SkillProduceTime.Load(myData);
        this.SkillProduceAmount.Load(myData);
        this.UpdateFactoryCache();
    }

    /// <summary>
    /// Versions below TGame.NewVersion read the INI file; later ones read the JSON string from
    /// PlayerPrefs. Both use the same keys, and saving always goes through SaveImmediately3.
    /// </summary>
    public void Load()
    {
        if (GE.Game.Version < TGame.NewVersion)
        {
            this.FLoad2("Player.save");
        } else
        {
            this.FLoad3("Player.save");
        }
    }

    /// <summary>
    /// Returns the lowest GradeFactory with the Level of the first factory that has it, since only
    /// a strictly lower grade replaces the pair. An empty cache gives (int.MaxValue, 0).
    /// </summary>
    public Vector2Int MinFactoryGrade()
    {
        int level = 0;
        int grade = int.MaxValue;
        for (int i = 0; i < Factorys.Length; ++i) {
            if (Factorys[i].GradeFactory < grade)
            {
                grade = Factorys[i].GradeFactory;
                level = Factorys[i].Level;
            }
        }
        return new Vector2Int(grade, level);
    }

    /// <summary>
    /// Both bounds come from GradeFactory; MaxGrade starts at 0, so an empty cache gives
    /// (int.MaxValue, 0).
    /// </summary>
    public Vector2Int MinMaxGrade()
    {
        int MinGrade = int.MaxValue;
        int MaxGrade = 0;
        for (int i = 0; i < this.Factorys.GetLength(0); ++i)
        {
            if (Factorys[i].GradeFactory < MinGrade)
            {
                MinGrade = Factorys[i].GradeFactory;
            }
            if (Factorys[i].GradeFactory > MaxGrade)
            {
                MaxGrade = Factorys[i].GradeFactory;
            }
        }
        return new Vector2Int(MinGrade, MaxGrade);
    }

    /// <summary>
    /// Writes at once when no delay is running; otherwise only marks a pending save for Update, so
    /// requests within one delay collapse into one write.
    /// </summary>
    private void FSave(string FileName)
    {
        if (this.FSaveTime <= 0)
        {
            this.SaveImmediately3("Player.save");
        } else
        {
            this.FDoSave = true;
        }
    }

    /// <summary>
    /// Passing true skips the throttle, but the write still restarts the delay.
    /// </summary>
    public void Save(bool DoSaveImmediately = false)
    {
        if (DoSaveImmediately)
        {
            this.SaveImmediately3("Player.save");
        } else
        {
            this.FSave("Player.save");
        }
    }

    /// <summary>
    /// Writes the same keys as SaveImmediately3 but to an INI file, and restarts the throttle in
    /// the same way.
    /// </summary>
    private void SaveImmediately2(string FileName)
    {
        Dictionary<string, string> myData = new Dictionary<string, string>();
        // Сохранение данных.
        LastRunDate = DateTime.Now;
        // Each save stamps the current local time before writing it.
        myData["LastRunDate"] = LastRunDate.ToString("o");
        INI.SetValueInt(myData, "BoostValue", BoostValue);
        INI.SetValueInt(myData, "BuyedAutoCharge", BuyedAutoCharge);
        INI.SetValueInt(myData, "BuyedAutoSend", BuyedAutoSend);
        INI.SetValueInt(myData, "BuyedIncProduction", BuyedIncProduction);
        // BuyedCells is written, but the loaders recount it from the map instead of reading this
        // key.
        INI.SetValueInt(myData, "BuyedCells", BuyedCells);
        INI.SetValueInt(myData, "CurExp", CurExp);
        INI.SetValueInt(myData, "Level", Level);
        INI.SetValueInt(myData, "LicenseAutoSend", LicenseAutoSend);
        INI.SetValueLong(myData, "Money", Money);
        INI.SetValueInt(myData, "Rating", Rating);
        INI.SetValueInt(myData, "Tickets", Tickets);
        INI.SetValueInt(myData, "Rank", Rank);
        for (int i = 0; i < FRankCreations.Length; ++i) {
            INI.SetValueInt(myData, "RankCreations_" + i, this.GetRankCreations(i));
        }
        INI.SetValueInt(myData, "SpeedUpPoints", SpeedUpPoints);
        INI.SetValueInt(myData, "DigReses", DigReses);
        INI.SetValueInt(myData, "Digs", Digs);
        this.Award2048Money.Save(myData);
        this.AwardLvlUpMoney.Save(myData);
        this.AwardLvlUpResAmount.Save(myData);
        this.AwardLvlUpResGrade.Save(myData);
        INI.SetValueInt(myData, "NetReklami", this.NetReklami);
        this.SkillNeedEnergy.Save(myData);
        this.SkillProduceTime.Save(myData);
        this.SkillProduceAmount.Save(myData);
        // Сохранение всё
        INI.SaveToFile(myData, FileName, true);
        this.FDoSave = false;
        // Every finished write restarts the delay, during which further FSave calls only set
        // FDoSave.
        this.FSaveTime = GE.Const.SaveDelay;
    }

    private void SaveImmediately3(string FileName)
    {
        Dictionary<string, string> myData = new Dictionary<string, string>();
        // Сохранение данных.
        LastRunDate = DateTime.Now;
        myData["LastRunDate"] = LastRunDate.ToString("o");
        INI.SetValueInt(myData, "BoostValue", BoostValue);
        INI.SetValueInt(myData, "BuyedAutoCharge", BuyedAutoCharge);
        INI.SetValueInt(myData, "BuyedAutoSend", BuyedAutoSend);
        INI.SetValueInt(myData, "BuyedIncProduction", BuyedIncProduction);
        INI.SetValueInt(myData, "BuyedCells", BuyedCells);
        INI.SetValueInt(myData, "CurExp", CurExp);
        INI.SetValueInt(myData, "Level", Level);
        INI.SetValueInt(myData, "LicenseAutoSend", LicenseAutoSend);
        INI.SetValueLong(myData, "Money", Money);
        INI.SetValueInt(myData, "Rating", Rating);
        INI.SetValueInt(myData, "Tickets", Tickets);
        INI.SetValueInt(myData, "Rank", Rank);
        for (int i = 0; i < FRankCreations.Length; ++i) {
            INI.SetValueInt(myData, "RankCreations_" + i, this.GetRankCreations(i));
        }
        INI.SetValueInt(myData, "SpeedUpPoints", SpeedUpPoints);
        INI.SetValueInt(myData, "DigReses", DigReses);
        INI.SetValueInt(myData, "Digs", Digs);
        this.Award2048Money.Save(myData);
        this.AwardLvlUpMoney.Save(myData);
        this.AwardLvlUpResAmount.Save(myData);
        this.AwardLvlUpResGrade.Save(myData);
        INI.SetValueInt(myData, "NetReklami", this.NetReklami);
        this.SkillNeedEnergy.Save(myData);
        this.SkillProduceTime.Save(myData);
        this.SkillProduceAmount.Save(myData);
        // Сохранение всё
        JsonWriter writer = new JsonWriter();
        // JsonFx turns the flat string dictionary into one JSON object, which FLoad3 reads back
        // under the same key.
        string data = writer.Write(myData);

        PlayerPrefs.SetString(FileName, data);
        this.FDoSave = false;
        this.FSaveTime = GE.Const.SaveDelay;
    }

    /// <summary>
    /// Эта процедура запихивает в каждый завод параметры бонусов, а так же просчитывает их
    /// </summary>
    public void RecalculateFactorysParam()
    {
        // Для всех заводов просчитаем бонусы по фиче
        for (int i = 0; i < Factorys.GetLength(0); ++i)
        {
            Factorys[i].RecalculateFeatureBonuses();
        }
    }

    /// <summary>
    /// The save countdown runs even while paused, so a pending save is still written; only factory
    /// processing stops during a pause.
    /// </summary>
    private void Update()
    {
        // Обновление времени сохранения
        if (this.FSaveTime > 0)
        {
            FSaveTime -= Time.deltaTime;
            if (this.FSaveTime <= 0)
            {
                // Clamping to 0 stops the countdown from running again and lets the next FSave
                // write at once.
                this.FSaveTime = 0;
                if (this.FDoSave)
                {
                    this.SaveImmediately3("Player.save");
                }
            }
        }
        if (GE.Game.Pause)
        {
            return;
        }
        // Завод
        for (int i = 0; i < this.Factorys.Length; ++i)
        {
            this.Factorys[i].Process();
        }
    }

    /// <summary>
    /// Обновляем кэш с заводами.
    /// </summary>
    public void UpdateFactoryCache()
    {
        // A first pass counts Factory cells so the array can be sized exactly, and a second pass
        // fills it in the same row and column order.
        int Count = 0;
        for (int i = 0; i < GE.Map.Cells.GetLength(0); ++i)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); ++j)
            {
                if (GE.Map.Cells[i, j].State == TCellState.Factory)
                {
                    Count += 1;
                }
            }
        }
        this.FactorysMaxGrade = 0;
        this.Factorys = new TFactory[Count];
        Count = 0;
        for (int i = 0; i < GE.Map.Cells.GetLength(0); ++i)
        {
            for (int j = 0; j < GE.Map.Cells.GetLength(1); ++j)
            {
                if (GE.Map.Cells[i, j].State == TCellState.Factory)
                {
                    // The cell's Factory reference is stored even when it is null; only the
                    // max-grade check skips null entries.
                    this.Factorys[Count] = GE.Map.Cells[i, j].Factory;
                    Count += 1;
                    if ((GE.Map.Cells[i, j].Factory != null) && (this.FactorysMaxGrade < GE.Map.Cells[i, j].Factory.GradeFactory))
                    {
                        this.FactorysMaxGrade = GE.Map.Cells[i, j].Factory.GradeFactory;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Сколько игрок может потратить сетов в данный момент
    /// </summary>
    /// <returns></returns>
    public int CanByLicensesCount()
    {
        // Adds the factories that already auto-send resources to the bought auto-send licenses and
        // subtracts the sum from 24. For example, 3 such factories and 5 licenses give 24 − 8 =
        // 16; the result goes negative when the sum exceeds 24.
        int CanBy = 0;
        for (int i = 0; i < this.Factorys.Length; ++i)
        {
            if (this.Factorys[i].AutoSendRes)
            {
                CanBy += 1;
            }
        }
        CanBy += GE.Player.LicenseAutoSend;
        CanBy = 24 - CanBy;
        return CanBy;
    }
}
