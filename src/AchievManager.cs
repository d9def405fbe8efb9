/*
 * Keeps leveled achievement progress, works out the value each next level needs, shows or hides
 * the "ready to claim" markers and stores the state in PlayerPrefs. Init builds one runtime Achiev
 * per configured AchievData, and the two dictionaries let the other methods look both up by type.
 * Progress calls (AddProgress, SetProgress, CheckProgress) only turn the markers on. ConsumeReward
 * is the single place that raises a level, pays tickets and hides the markers before
 * CheckAllProgress rechecks everything. Saves go through a countdown in Update, so frequent
 * changes are written at most once per SaveDelay window.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class AchievManager : MonoBehaviour
{
    public static int MAX_LEVEL = 5;
    public AchievData[] m_AchievsData;
    public Achiev[] m_Achievs;
    private Dictionary<AchievType, AchievData> m_CachedData = new Dictionary<AchievType, AchievData>();
    private Dictionary<AchievType, Achiev> m_CachedAchievs = new Dictionary<AchievType, Achiev>();

    /// <summary>
    /// Must run before Load, because Load writes into the m_Achievs array built here, and a later
    /// Init would replace it with fresh zeroed entries. Dictionary.Add throws on a repeated m_Type,
    /// so every AchievData needs a distinct type.
    /// </summary>
    public void Init()
    {
        GE.Achievs = this;

        // Просто делаем просто Achiev из AchievData
        this.m_Achievs = new Achiev[this.m_AchievsData.Length];

        for (int i = 0; i < this.m_AchievsData.Length; i++)
        {
            AchievData achievData = m_AchievsData[i];

            this.m_CachedData.Add(achievData.m_Type, achievData);

            Achiev achiev = new Achiev();
            achiev.m_Type = achievData.m_Type;

            this.m_Achievs[i] = achiev;
        }

        UpdateCache();
    }

    /// <summary>
    /// Добавляет к существующему значению достигнутого.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="addingValue"></param>
    public void AddProgress(AchievType type, int addingValue)
    {
        // An unknown type is logged and ignored, so callers never get an exception here.
        if (!this.m_CachedAchievs.ContainsKey(type))
        {
            Debug.LogError("m_CachedAchievs not contain " + type);
            return;
        }

        Achiev achiev = this.m_CachedAchievs[type];
        int prevValue = achiev.GetValue();

        achiev.SetValue(prevValue + addingValue);

        if (achiev.m_Level == MAX_LEVEL)
        {
            return;
        }

        int needValue = this.GetNeedValue(achiev);

        // The markers turn on only when this call crosses the threshold. For example, with a need
        // of 100, going from 90 to 105 shows them, while going from 105 to 110 does not.
        if (achiev.GetValue() >= needValue && prevValue < needValue)
        {
            ShowExcPoints();
        }

        Save();
    }

    /// <summary>
    /// Задает значения достигнутого.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="newValue"></param>
    public void SetProgress(AchievType type, int newValue)
    {
        if (!this.m_CachedAchievs.ContainsKey(type))
        {
            Debug.LogError("m_CachedAchievs not contain " + type);
            return;
        }

        Achiev achiev = this.m_CachedAchievs[type];

        // Values are kept as a running maximum, so a lower or equal newValue changes nothing.
        if (newValue <= achiev.GetValue())
        {
            return;
        }

        int prevValue = achiev.GetValue();
        achiev.SetValue(newValue);

        if (achiev.m_Level == MAX_LEVEL)
        {
            return;
        }

        int needValue = this.GetNeedValue(achiev);

        if (achiev.GetValue() >= needValue && prevValue < needValue)
        {
            ShowExcPoints();
        }
    }

    /// <summary>
    /// Проверяет, не достигнуто ли следующей цели.
    /// </summary>
    public void CheckProgress(AchievType achievType)
    {
        if (!this.m_CachedAchievs.ContainsKey(achievType))
        {
            Debug.LogError("m_CachedAchievs not contain " + achievType);
            return;
        }

        Achiev achiev = this.m_CachedAchievs[achievType];

        if (achiev.m_Level == MAX_LEVEL)
        {
            return;
        }

        // Unlike the progress setters, this looks only at the current value, so it shows the
        // markers again for any achievement that is still claimable.
        if (achiev.GetValue() >= this.GetNeedValue(achiev))
        {
            ShowExcPoints();
        }
    }

    /// <summary>
    /// Rebuilds the by-type lookup from m_Achievs; it has to be called again whenever that array is
    /// replaced.
    /// </summary>
    public void UpdateCache()
    {
        this.m_CachedAchievs.Clear();

        for (int i = 0; i < this.m_Achievs.Length; i++)
        {

            this.m_CachedAchievs.Add(this.m_Achievs[i].m_Type, m_Achievs[i]);
        }
    }
    /// <summary>
    /// Входное значение for запуска этой ачивки на следующий уровень.
    /// </summary>    
    /// <param name="achiev"></param>
    /// <returns></returns>
    public int GetNeedValue(Achiev achiev)
    {
        // The target is for the level after the current one, capped at MAX_LEVEL by GetNextLevel.
        return GetNeedValue(this.GetNextLevel(achiev), achiev.m_Type);
    }
    private int GetNeedValue(int level, AchievType type)
    {
        // int.MaxValue acts as an unreachable target, so achievements with no usable data never
        // count as complete.
        if (level < 1)
        {
            return int.MaxValue;
        }

        // The indexer throws KeyNotFoundException if no AchievData was registered for this type in
        // Init.
        AchievData achievData = m_CachedData[type];

        if (achievData == null || achievData.m_Values.Length == 0)
        {
            return int.MaxValue;
        }
        if (!achievData.m_IsFilled)
        {
            return int.MaxValue;
        }

        // Levels beyond the configured list reuse its last entry. With three values, level 1 reads
        // index 0 and level 2 reads index 1, while levels 3 to 5 all read index 2.
        if (level - 1 < achievData.m_Values.Length - 1)
        {
            return achievData.m_Values[level - 1];
        }
        else
        {
            return achievData.m_Values[achievData.m_Values.Length - 1];
        }
    }
    public int GetNextLevel(Achiev achiev)
    {
        if (achiev.m_Level >= MAX_LEVEL)
        {
            return MAX_LEVEL;
        }
        return achiev.m_Level + 1;
    }

    /// <summary>
    /// Данные ачивки по типу.
    /// </summary>
    /// <param name="achievType"></param>
    /// <returns></returns>
    public AchievData GetAchievData(AchievType achievType)
    {
        if (m_CachedData.ContainsKey(achievType))
        {
            return m_CachedData[achievType];
        }
        return null;
    }
    /// <summary>
    /// The reward grows in a straight line with the level, so reaching level 3 pays 15 tickets.
    /// </summary>
    public int GetLevelRewardValue(int level)
    {
        return level * 5;
    }

    private void HideExcPoints()
    {
        GE.GUI.PagePlayer.m_AchievExcPoint.SetActive(false);
        GE.GUI.PanelTop.m_ButPlayerExcPoint.SetActive(false);
    }
    private void ShowExcPoints()
    {
        GE.GUI.PagePlayer.m_AchievExcPoint.SetActive(true);
        GE.GUI.PanelTop.m_ButPlayerExcPoint.SetActive(true);
    }

    public void ConsumeReward(AchievType achievType)
    {
        if (!this.m_CachedAchievs.ContainsKey(achievType))
        {
            Debug.LogError("m_CachedAchievs not contain " + achievType);
            return;
        }

        Achiev achiev = this.m_CachedAchievs[achievType];

        // A level is granted only once the value has reached the next target and the achievement
        // is below MAX_LEVEL.
        if (achiev.GetValue() < this.GetNeedValue(achiev))
        {
            return;
        }

        if (achiev.m_Level >= MAX_LEVEL)
        {
            return;
        }

        achiev.m_Level++;       

        int reward = GetLevelRewardValue(achiev.m_Level);
        GE.Player.Tickets += reward;
        Save();

        GE.GA.LogEvent("Player", "Achiev consumed", achievType + " level " + achiev.m_Level, 1);
        GE.GUI.WindowCustomAward.AwardList.Add(1, reward);
        GE.GUI.WindowCustomAward.ShowPage();


        // The markers are hidden first so that CheckAllProgress can turn them back on if another
        // achievement is still claimable.
        HideExcPoints();
        CheckAllProgress();
    }
    public void Load()
    {
        // PlayerPrefs.GetString returns an empty string for a missing key, which leaves the fresh
        // state from Init untouched.
        string json = PlayerPrefs.GetString("Achievs.save");
        if (json == string.Empty)
            return;

        JsonReader reader = new JsonReader();
        Dictionary<string, string> data = reader.Read<Dictionary<string, string>>(json);
        if (data == null)
            return;

        // Save entries are matched by array index, not by type, so reordering m_AchievsData shifts
        // saved progress onto other achievements. A missing key loads as 0, as for a new game.
        for (int i = 0; i < this.m_Achievs.Length; i++)
        {
            this.m_Achievs[i].m_Level = INI.GetValueInt(data, "Achiev_" + i + "_Level", 0);
            this.m_Achievs[i].SetValue(INI.GetValueInt(data, "Achiev_" + i + "_Value", 0));
        }
    }

    /// <summary>
    /// Set when a save is requested during the cooldown, so that Update writes it once the
    /// countdown ends.
    /// </summary>
    private bool FDoSave;
    /// <summary>
    /// -1 means no save has happened yet, so the first request writes at once. A positive value is
    /// the time left in the cooldown, and 0 means the cooldown is over.
    /// </summary>
    private float FSaveTime = -1;

    public void Save(bool DoSaveImmediately = false)
    {
        if(DoSaveImmediately)
            SaveImmediately("Achievs.save");
        else
            FSave("Achievs.save");
    }

    private void FSave(string FileName)
    {
        // Requests during the cooldown only set the pending flag. This merges several changes into
        // one write.
        if (FSaveTime <= 0)
            SaveImmediately(FileName);
        else
            FDoSave = true;
    }

    private void SaveImmediately(string FileName)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        for (int i = 0; i < this.m_Achievs.Length; i++)
        {
            INI.SetValueInt(data, "Achiev_" + i + "_Level", this.m_Achievs[i].m_Level);
            INI.SetValueInt(data, "Achiev_" + i + "_Value", this.m_Achievs[i].GetValue());
        }

        var jsonMapWriter = new JsonWriter();
        var jsonMap = jsonMapWriter.Write(data);
        PlayerPrefs.SetString(FileName, jsonMap);
        FDoSave = false;
        // Starts the cooldown in which later non-immediate saves are deferred.
        FSaveTime = GE.Const.SaveDelay;
    }

    void Update()
    {
        if (FSaveTime > 0)
        {
            FSaveTime -= Time.deltaTime;
            if (FSaveTime <= 0)
            {
                // The countdown is clamped to 0 so that the next FSave writes at once, instead of
                // waiting for a new cooldown.
                FSaveTime = 0;
                if (FDoSave)
                    SaveImmediately("Achievs.save");
            }
        }
    }

    /// <summary>
    /// Проверяет все ациввки. Если есть достижения, показывает жетоны.
    /// </summary>
    public void CheckAllProgress()
    {
        foreach (Achiev achiev in m_Achievs)
        {
            CheckProgress(achiev.m_Type);
        }
        // These two corrections run after the per-achievement checks, and Correct2048Value can
        // raise progress, and with it the markers, through AddProgress.
        Correct2048Value();
        CorrectSponsor();
    }

    private void Correct2048Value()
    {
        if (!this.m_CachedAchievs.ContainsKey(AchievType.Game2048))
        {
            return;
        }

        Achiev achiev = this.m_CachedAchievs[AchievType.Game2048];
        int factValue = 0;

        // The loop does not stop early, so the last ON slot decides the value, which is 256
        // shifted left by its index. With slots 0 and 2 both ON, factValue ends as 1024.
        for (int i = 0; i < GE.Map.Base.Bonuses.Length; i++)
        {
            int bonus = GE.Map.Base.Bonuses[i];

            if (bonus == (int)TBuffState.ON)
            {
                switch (i)
                {
                    case 0:
                        factValue = 256;
                        break;
                    case 1:
                        factValue = 512;
                        break;
                    case 2:
                        factValue = 1024;
                        break;
                    case 3:
                        factValue = 2048;
                        break;
                    case 4:
                        factValue = 4096;
                        break;
                    case 5:
                        factValue = 8192;
                        break;
                    case 6:
                        factValue = 16384;
                        break;
                    case 7:
                        factValue = 32768;
                        break;
                }
            }
        }

        // Only moves progress upward; AddProgress gets the difference, so the stored value ends
        // equal to factValue.
        if (factValue > achiev.GetValue())
        {
            this.AddProgress(AchievType.Game2048, factValue - achiev.GetValue());
        }
    }

    private void CorrectSponsor()
    {
        // Runs only while PurchaseCount is still 0. Each of the two conditions adds 1, so a single
        // call can raise the count to at most 2.
        if (GE.Game.PurchaseCount == 0)
        {
            if (GE.Player.NetReklami == 13)
            {
                GE.Game.PurchaseCount += 1;
            }
            if (GE.Player.BoostValue > 0)
            {
                GE.Game.PurchaseCount += 1;
            }
        }
    }
}
