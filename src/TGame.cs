/*
 * Keeps the game-wide flags, counters and timers, loads and saves them through PlayerPrefs, and
 * drives startup, pause, resume and quit. StartGame reads the settings, then either starts a new
 * game or loads each subsystem. It saves, then runs CalculateAmnekons, which replays the
 * factories' state machine over the seconds elapsed since the saved LastRunDate. It does this in
 * steps that each jump to the next factory state change. Pause and quit save at once and schedule
 * Android notifications; resume replays elapsed time again and refreshes renders and GUI.
 * TPlayerSkill is a levelled skill bought step by step with money, with its numbers taken from
 * GE.Formulas and persisted into a key/value dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

//##############################################################################

public class TGame : MonoBehaviour
{
    /// <summary>
    /// Save always stores this as Version. CalculateAmnekons reads the legacy INI file
    /// "Player.save" only while Version is below it; otherwise it reads JSON from PlayerPrefs.
    /// </summary>
    public const int NewVersion = 3;

    /// <summary>
    /// Starts true. Load replaces it with the PlayerPrefs value, and forces it back to true when
    /// the tutorial is not completed. While true, CalculateAmnekons and OnApplicationPause do
    /// nothing.
    /// </summary>
    public bool IsFirstRun = true;
    public bool IsRate;

    /// <summary>
    /// Counted down by Update toward zero and clamped there, so it never stays negative.
    /// </summary>
    public float FreezMoveTime;
    public float FreezMoveTimeConst = 0.2f;

    /// <summary>
    /// Raised by one on every StartGame, saved right after, and reported to analytics.
    /// </summary>
    public int LunchCount;
    public bool Pause;
    public int PurchaseCount;
    public int PurchaseStartCount;
    public int UseLuckCount;
    public int Version;
    public bool TutorialCompleted;

    public bool FreeLicenseDidShare;
    public int FreeLicenseFriends;
    /// <summary>
    /// Holds only DateTime.Now.Day (1 to 31), not a full date. The 5th of one month and the 5th of
    /// the next therefore compare equal.
    /// </summary>
    public int LastRunDay;
    /// <summary>
    /// 1 or 0. Load and Save set it back to 1 whenever the current day of month differs from
    /// LastRunDay.
    /// </summary>
    public int CanGetFreeTicket = 1;
    /// <summary>
    /// One day in seconds (86400). Update counts it down every frame while it is at least zero.
    /// CalculateAmnekons treats the exact starting value as a countdown that has not begun.
    /// </summary>
    public float StarterKitsSeconds = 1 * 24*60*60;

    public int FbSendInviteButClick;
    public int FbSendInviteSuccess;
    public int FbPostWallSuccess;
    public int FbShare;

    public int CodeSendInviteButClick;
    public int CodeSendInviteSuccess;

    public int VkSendInviteButClick;
    public int VkSendInviteSuccess;
    public int VkPostWallSuccess;
    public int VkShare;

    public int ConfirmInvites;
    public int DelOutRequests;

    /// <summary>
    /// Stored as 1/0 and defaults to true when the key is missing.
    /// </summary>
    public bool GiveAllTicketsForInvitedFriends = true;

	/// <summary>
	/// Set once by AdsCompensationIfNeed so that grant is given only one time; stored as "Y"/"N".
	/// </summary>
	public bool AdsCompendation;

    /// <summary>
    /// Award kind mapped to amount, read by UseServerRewards. Keys 0 to 4 change player values; any
    /// other key is only passed on to the award window.
    /// </summary>
    public Dictionary<int, long> m_AwardsFromServer;

    /// <summary>
    /// Persisted under "SubBotsCount"; the max below is not saved and keeps its inspector or
    /// default value.
    /// </summary>
    public int m_SubBotsCount;
    public int m_maxSubBotsCount = 6;
    public int m_QuestCompletedCount;

    public List<String> m_DeveloperUIDs;

    /// <summary>
    /// Used only on pause and quit to reset and schedule notifications, and on start to clear them.
    /// </summary>
    public NotificationAndroid NotifiAndroid;
    //--------------------------------------------------------------------------
    public void Init()
    {
        // Registers this instance globally; other methods here, such as CalculateAmnekons and
        // SaveGameToServer, read state back through GE.Game.
        GE.Game = this;

        m_DeveloperUIDs = new List<string>{"1","3","663"};

        // Caps rendering at 60 fps and keeps the screen from dimming; Update reapplies the sleep
        // setting every frame.
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    //--------------------------------------------------------------------------
    public void CalculateAmnekons()
    {
        // Offline progress is only replayed for a finished tutorial, so factory state set up
        // during the tutorial is left alone.
        if (IsFirstRun)
        {
            return;
        }
        if (!TutorialCompleted)
        {
            return;
        }
        // Throttle: after a run, further calls are ignored for 5 seconds of game time. Update
        // counts the timer down. Its initial -1 lets the very first call through.
        if (FCalculateAmnekonsTime > 0)
        {
            return;
        }
        FCalculateAmnekonsTime = 5;

        // "Now" is taken before loading, so all elapsed-time math uses one fixed moment.
        DateTime Date = DateTime.Now;
        var Data = new Dictionary<string, string>();
        // Legacy saves (Version below NewVersion) keep player data in an INI file; newer ones keep
        // it as a JSON string dictionary in PlayerPrefs under the same name.
        if (GE.Game.Version < NewVersion)
        {//old
            if (!INI.LoadFromFile(Data, "Player.save", true))
            {
                return;
            }
        }
        else
        {//new
            // PlayerPrefs.GetString returns an empty string for a missing key, which means there
            // is no saved progress and nothing to replay.
            var strGameProgress = PlayerPrefs.GetString("Player.save");
            if (strGameProgress == String.Empty)
            {
                return;
            }
            var reader = new JsonReader();
            Data = reader.Read<Dictionary<string,string>>(strGameProgress);
            if (Data == null)
            {
                return;
            }
        }

        // LastRunDate is read from the player save, not written here. A missing value aborts the
        // whole replay.
        string StrDate = INI.GetValue(Data, "LastRunDate", String.Empty);
        DateTime DateLastRun;
        if (StrDate != String.Empty)
        {
            DateLastRun = DateTime.Parse(StrDate);
        }
        else
        {
            return;
        }

        // If the stored date lies in the future (clock moved back), no time is replayed.
        if (DateLastRun > Date)
        {
            return;
        }
        // Total offline seconds. AmnekonsSeconds is consumed step by step, while
        // AmnekonsSecondsAll keeps the full amount for the order, resource, starter-kit and buff
        // adjustments after the loop.
        float AmnekonsSeconds = (float)Date.Subtract(DateLastRun).TotalSeconds;
        float AmnekonsSecondsAll = AmnekonsSeconds;
        // Event-driven replay. Each pass finds the shortest time until any factory changes state
        // and advances every factory by that much plus one second. It stops once less than a
        // second is left. Example: 100 s elapsed and one Working factory with ProduceTime 30 and
        // FTime 10. The step is 20+1=21, FTime reaches 31 and the factory completes, leaving 79 s
        // for later passes.
        while (true)
        {
            //calc min time
            float MinTime = AmnekonsSeconds;
            foreach (TFactory Fac in GE.Player.Factorys)
            {
                // Defaults to the remaining time, so Complete, NeedEnergy and factories not on the
                // generator never shorten the step.
                float tmpMinTime = AmnekonsSeconds;
                switch (Fac.State)
                {
                    case TFactoryState.Charging:
                        // A Charging factory is only valid while the generator is busy. Otherwise
                        // it drops back to NeedEnergy so the stepping pass below can reattach it.
                        if (GE.Map.Generator.IsBusy)
                        {
                            if ((GE.Map.Generator.Factory.IDCell.x == Fac.IDCell.x) && (GE.Map.Generator.Factory.IDCell.y == Fac.IDCell.y))
                            {
                                if (GE.Map.Generator.ChargeSpeed > 0)
                                {
                                    // Seconds needed to fill the missing energy. Example:
                                    // EnergyNeed 100, Energy 40, ChargeSpeed 10 gives 6 s.
                                    tmpMinTime = (Fac.EnergyNeed - Fac.Energy) / (float)GE.Map.Generator.ChargeSpeed;
                                }
                            }
                        }
                        else
                        {
                            Fac.State = TFactoryState.NeedEnergy;
                        }
                        break;
                    case TFactoryState.Complete:
                        break;
                    case TFactoryState.InBuilding:
                        tmpMinTime = (Fac.BuildTime - Fac.FTime);
                        break;
                    case TFactoryState.NeedEnergy:
                        break;
                    case TFactoryState.Working:
                        tmpMinTime = (Fac.ProduceTime - Fac.FTime);
                        break;
                }
                if (tmpMinTime < MinTime)
                {
                    MinTime = tmpMinTime;
                }
            }
            // The extra second makes the step cross the event threshold rather than stop just
            // short of it. Example: charging needs 6 s at speed 10, so 7 s adds (int)(7*10)=70
            // energy against 60 missing.
            MinTime = MinTime + 1;

            //calc frame with MinTime
            foreach (TFactory Fac in GE.Player.Factorys)
            {
                switch (Fac.State)
                {
                    case TFactoryState.Charging:
                        CalculateAmnekonsStepCharging(Fac, MinTime);
                        break;
                    case TFactoryState.Complete:
                        CalculateAmnekonsStepComplete(Fac);
						// Transitions chain within one pass: an auto-sent Complete factory becomes
						// NeedEnergy and may at once claim a free generator and start Charging.
						if (Fac.State == TFactoryState.NeedEnergy)
						{
							CalculateAmnekonsStepNeedEnergy(Fac);
						}
                        
                        break;
                    case TFactoryState.InBuilding:
                        CalculateAmnekonsStepInBuilding(Fac, MinTime);
                        break;
                    case TFactoryState.NeedEnergy:
                        CalculateAmnekonsStepNeedEnergy(Fac);
                        break;
                    case TFactoryState.Working:
                        CalculateAmnekonsStepWorking(Fac, MinTime);
						// A factory that finishes producing in this step can, in the same pass,
						// auto-send its output and then request charging.
						if (Fac.State == TFactoryState.Complete)
						{
							CalculateAmnekonsStepComplete(Fac);
							if (Fac.State == TFactoryState.NeedEnergy)
							{
								CalculateAmnekonsStepNeedEnergy(Fac);
							}
						}
                        break;
                }
            }

            AmnekonsSeconds -= MinTime;
            // Ends once under a second remains. The last step may overshoot by the added second,
            // leaving about -1 s.
            if (AmnekonsSeconds < 1)
            {
                break;
            }
        }

        // Order cooldowns are reduced by the whole elapsed time in whole seconds (fraction
        // truncated) and clamped at zero.
        for (int I = 0; I < GE.Orders.Orders.Length; ++I)
        {
            var O = GE.Orders.Orders[I];
            if (O.Status == SpecorderStatus.Cooldown)
            {
                O.FCooldownSecs -= (int)AmnekonsSecondsAll;
                if (O.FCooldownSecs < 0)
                {
                    O.FCooldownSecs = 0;
                }
            }
        }
        
        //add spec res
        foreach (var F in GE.Player.Factorys)
        {
            // Special resource is granted per full m_ProduceSpecResDelta seconds of absence, using
            // integer division; leftover seconds are lost. If the delta were 600, then 1500 s
            // gives 2. The total is capped at m_SpecResAmountMax.
            int add = (int)AmnekonsSecondsAll / TFactory.m_ProduceSpecResDelta;
            if (add == 0)
            {
                continue;
            }
            add += F.SpecResAmount;
            if (add > TFactory.m_SpecResAmountMax)
            {
                add = TFactory.m_SpecResAmountMax;
            }
            F.SpecResAmount = add;
        }

        // The exact full-day value means the countdown never ran, so it is not reduced. Otherwise
        // offline time comes off the remaining starter-kit time, possibly driving it below zero.
        if (StarterKitsSeconds > 0 && StarterKitsSeconds != 1 * 24*60*60)
        {
            StarterKitsSeconds -= AmnekonsSecondsAll;
        }

        GE.Buffs.SpendTime(AmnekonsSecondsAll);
    }
    //--------------------------------------------------------------------------
    public void CalculateAmnekonsStepCharging(TFactory Fac, float MinTime)
    {
        // Only the factory the generator is bound to gains energy. When full, energy is clamped,
        // FTime is zeroed for production, and the generator is freed. A NeedEnergy factory later
        // in the same foreach can then claim it in this pass, while earlier ones wait for the next
        // pass.
        if (GE.Map.Generator.IsBusy)
        {
            if ((GE.Map.Generator.Factory.IDCell.x == Fac.IDCell.x) && (GE.Map.Generator.Factory.IDCell.y == Fac.IDCell.y))
            {
                Fac.Energy += (int)(MinTime * GE.Map.Generator.ChargeSpeed);
                if (Fac.Energy >= Fac.EnergyNeed)
                {
                    Fac.Energy = Fac.EnergyNeed;
                    Fac.FTime = 0;
                    Fac.State = TFactoryState.Working;
                    GE.Map.Generator.IsBusy = false;
                }
            }
        }
    }
    //--------------------------------------------------------------------------
    public void CalculateAmnekonsStepComplete(TFactory Fac)
    {
        // Output leaves only with AutoSendRes and any free store space. Otherwise the factory
        // stays Complete for the rest of the replay.
        if (Fac.AutoSendRes)
        {
            if (GE.Map.Base.StoreFreeSpace > 0)
            {
                GE.Map.Base.AddResAmount(Fac.GradeRes, Fac.ProduceAmount);
                GE.Map.Base.RecalculateStore();
                Fac.State = TFactoryState.NeedEnergy;
				Fac.FeatureProduceTime.IncStep();
				Fac.FeatureProduceAmount.IncStep();
				GE.QM.AddProgress(EQuestType.SendXCountYGrade, Fac.ProduceAmount, Fac.GradeRes);
				GE.QM.AddProgress(EQuestType.SendRes, Fac.ProduceAmount, 0);
            }
        }
    }
    //--------------------------------------------------------------------------
    public void CalculateAmnekonsStepInBuilding(TFactory Fac, float MinTime)
    {
        // On finishing construction, leftover time past BuildTime is discarded, and the factory
        // starts unpowered in NeedEnergy.
        Fac.FTime += MinTime;
        if (Fac.FTime >= Fac.BuildTime)
        {
            Fac.FTime = 0;
            Fac.Energy = 0;
            Fac.State = TFactoryState.NeedEnergy;
        }
    }
    //--------------------------------------------------------------------------
    public void CalculateAmnekonsStepNeedEnergy(TFactory Fac)
    {
        // With a single generator, at most one factory is in Charging at a time; others with
        // AutoCharge wait until it is freed.
        if (Fac.AutoCharge)
        {
            if (!GE.Map.Generator.IsBusy)
            {
                GE.Map.Generator.IsBusy = true;
                GE.Map.Generator.Factory = Fac;
                Fac.State = TFactoryState.Charging;
				Fac.FeatureNeedEnergy.IncStep();
				GE.QM.AddProgress(EQuestType.Charge, 1);
            }
        }
    }
    //--------------------------------------------------------------------------
    public void CalculateAmnekonsStepWorking(TFactory Fac, float MinTime)
    {
        // As with building, any time beyond ProduceTime is dropped when the factory switches to
        // Complete.
        Fac.FTime += MinTime;
        if (Fac.FTime >= Fac.ProduceTime)
        {
            Fac.FTime = 0;
            Fac.Energy = 0;
            Fac.State = TFactoryState.Complete;
        }
    }
    //--------------------------------------------------------------------------
    void OnApplicationPause(bool Paused)
    {
        // Unity calls this with true when the app goes to the background and false when it
        // returns.
        if (IsFirstRun)
        {
            return;
        }
        if (!TutorialCompleted)
        {
            return;
        }

        if (Paused)
        {
            if (GE.Game.TutorialCompleted)
            {
                // Going to background: pause the snake game, flush all saves, and schedule
                // notifications only while the store is not yet full (positive seconds to full).
                GE.GameSnake.IsPause = true;
                SaveImmediately();
                var nextFullTime = FactoriesHelper.CalculateSecondsToFullStorage();
                if (nextFullTime > 0)
                {
                    NotifiAndroid.ClearNotifications();
                    NotifiAndroid.SetFullStoreNotify(nextFullTime);
                    // 604800 seconds; reminders are queued at one, two and four weeks.
                    var Week = 7 * 24 * 60 * 60;
                    NotifiAndroid.SetRandomNotify(Week);
                    NotifiAndroid.SetRandomNotify(2 * Week);
                    NotifiAndroid.SetRandomNotify(4 * Week);
                }
            }
        }
        else
        {
            // Returning: replay the time away, rebuild cell renders, then match the charge beam
            // and generator sound to whether the replay left the generator busy.
            CalculateAmnekons();
            GE.Renders.FullRecreateRendersCells();
            if (GE.Map.Generator.IsBusy)
            {
                GE.Renders.ChargeBeam.parent = GE.Map.GetCell(GE.Map.Generator.Factory.IDCell).Collider.transform;
                GE.Renders.ChargeBeam.localPosition = new Vector3(0, 0, 0);
                GE.Renders.ChargeBeam.gameObject.SetActive(true);
                GE.Renders.ChargeBeam.gameObject.SetActive(true);
                GE.Renders.ChargeBeamGenerator.SetActive(true);
                GE.Audio.Gererator.Play();
            }
            else
            {
                GE.Renders.ChargeBeam.gameObject.SetActive(false);
                GE.Renders.ChargeBeamGenerator.SetActive(false);
                GE.Audio.Gererator.Stop();
            }
            // Cell selection pages may refer to cells whose state the replay changed, so the game
            // backs out of them.
            if (
                (GE.GUI.CurPage == TGuiPageType.Game2048) ||
                (GE.GUI.CurPage == TGuiPageType.SelCellBase) ||
                (GE.GUI.CurPage == TGuiPageType.SelCellFactory) ||
                (GE.GUI.CurPage == TGuiPageType.SelCellToBuild)
                )
            {
                GE.Navigation.GoBackFromSelCell();
            }

            // Turning the GUI root off and on triggers OnDisable/OnEnable on its children so pages
            // refresh.
            GE.GUI.GUIRoot.SetActive(false);
            GE.GUI.GUIRoot.SetActive(true);
        }
    }
    //--------------------------------------------------------------------------
    void OnApplicationQuit()
    {
        // Same save and notification scheduling as on pause, but without the tutorial guards.
        SaveImmediately();

        var nextFullTime = FactoriesHelper.CalculateSecondsToFullStorage();
        if (nextFullTime > 0)
        {
            NotifiAndroid.ClearNotifications();
            NotifiAndroid.SetFullStoreNotify(nextFullTime);
            var Week = 7 * 24 * 60 * 60;
            NotifiAndroid.SetRandomNotify(Week);
            NotifiAndroid.SetRandomNotify(2 * Week);
            NotifiAndroid.SetRandomNotify(4 * Week);
        }
    }
    //--------------------------------------------------------------------------
    public void FLoadVersion1()
    {
        // Reads the legacy INI "Game.save" for Version 1 or below. Flags are "Y"/"N" strings:
        // IsFirstRun is true unless the value is exactly "N", so a missing key counts as first
        // run.
        if (Version <= 1)
        {
            var Data = new Dictionary<string, string>();
            INI.LoadFromFile(Data, "Game.save", true);

            IsFirstRun = (INI.GetValue(Data, "IsFirstRun", String.Empty) != "N");
            IsRate = (INI.GetValue(Data, "IsRate", String.Empty) == "Y");
            TutorialCompleted = (INI.GetValue(Data, "TutorialCompleted", String.Empty) == "Y");
            if (!TutorialCompleted)
            {
                IsFirstRun = true;
            }
            string Lang = INI.GetValue(Data, "Language", String.Empty);

            // A language change is applied and the GUI root toggled so texts rebuild.
            if (Lang != I2.Loc.LocalizationManager.CurrentLanguage)
            {
                I2.Loc.LocalizationManager.CurrentLanguage = Lang;
                GE.GUI.GUIRoot.SetActive(false);
                GE.GUI.GUIRoot.SetActive(true);
            }

            LunchCount = INI.GetValueInt(Data, "LunchCount", LunchCount);
            PurchaseCount = INI.GetValueInt(Data, "PurchaseCount", PurchaseCount);
            PurchaseStartCount = INI.GetValueInt(Data, "PurchaseStartCount", PurchaseStartCount);
            // Version comes from the legacy file, keeping the current field value when the key is
            // missing.
            Version = INI.GetValueInt(Data, "Version", Version);
            GE.Audio.Music.volume = INI.GetValueFloat(Data, "MusicVolume", GE.Audio.Music.volume);
            GE.Audio.Sounds.volume = INI.GetValueFloat(Data, "SoundsVolume", GE.Audio.Sounds.volume);
            GE.Audio.Gererator.volume = GE.Audio.Sounds.volume;
        }
        
    }
    //--------------------------------------------------------------------------
    public void Load()
    {
        // A missing key reads as 1, so a fresh install is a first run. That branch picks the
        // system language and imports legacy settings if "Game.save" loads. The file is loaded
        // here only as an existence check; FLoadVersion1 loads it again.
        IsFirstRun = PlayerPrefs.GetInt("IsFirstRun", 1) == 1;
        if (IsFirstRun)
        {
            I2.Loc.LocalizationManager.CurrentLanguage = Application.systemLanguage.ToString();
            GE.GA.LogEvent("Language", "Start language", I2.Loc.LocalizationManager.CurrentLanguage, 1);
            
            {//check version 1
                var Data = new Dictionary<string, string>();
                if(INI.LoadFromFile(Data, "Game.save", true))
                {
                    FLoadVersion1();
                }
            }
        }
        else
        {
            IsRate = (PlayerPrefs.GetInt("IsRate", 0) == 1);
            // A missing key counts as tutorial completed; a stored 0 turns the launch back into a
            // first run.
            TutorialCompleted = (PlayerPrefs.GetInt("TutorialCompleted", 1) == 1);
            if (!TutorialCompleted)
            {
                IsFirstRun = true;
            }
            string Lang = PlayerPrefs.GetString("Language", Application.systemLanguage.ToString());

            if (Lang != I2.Loc.LocalizationManager.CurrentLanguage)
            {
                I2.Loc.LocalizationManager.CurrentLanguage = Lang;
                GE.GUI.GUIRoot.SetActive(false);
                GE.GUI.GUIRoot.SetActive(true);
            }

            LunchCount = PlayerPrefs.GetInt("LunchCount", 0);
            PurchaseCount = PlayerPrefs.GetInt("PurchaseCount", 0);
            PurchaseStartCount = PlayerPrefs.GetInt("PurchaseStartCount", 0);
            UseLuckCount = PlayerPrefs.GetInt("UseLuckCount", 0);
            
            m_SubBotsCount = PlayerPrefs.GetInt("SubBotsCount", 0);
            m_QuestCompletedCount = PlayerPrefs.GetInt("m_QuestCompletedCount", 0);

            // Missing Version means the current format.
            Version = PlayerPrefs.GetInt("Version", TGame.NewVersion);
            
            GE.Audio.Music.volume = PlayerPrefs.GetFloat("MusicVolume", GE.Audio.Music.volume);
            GE.Audio.Sounds.volume = PlayerPrefs.GetFloat("SoundsVolume", GE.Audio.Sounds.volume);
            GE.Audio.Gererator.volume = GE.Audio.Sounds.volume;

            FreeLicenseDidShare = PlayerPrefs.GetInt("FreeLicenseDidShare", 0) == 1;
            FreeLicenseFriends = PlayerPrefs.GetInt("FreeLicenseFriends", 0);
            LastRunDay = PlayerPrefs.GetInt("LastRunDay", 0);
            // The ticket flag is turned back on when the saved day of month differs from today.
            CanGetFreeTicket = PlayerPrefs.GetInt("CanGetFreeTicket", 1);
            if (CanGetFreeTicket == 0)
            {
                var DayNow = DateTime.Now.Day;
                if (DayNow != LastRunDay)
                {
                    CanGetFreeTicket = 1;
                }
            }
            // Missing value restarts the one-day starter-kit countdown.
            StarterKitsSeconds = PlayerPrefs.GetFloat("StarterKitsSeconds", 1 * 24 * 60 * 60);

            FbSendInviteButClick = PlayerPrefs.GetInt("FbSendInviteButClick", 0);
            FbSendInviteSuccess = PlayerPrefs.GetInt("FbSendInviteSuccess", 0);
            FbPostWallSuccess = PlayerPrefs.GetInt("FbPostWallSuccess", 0);
            FbShare = PlayerPrefs.GetInt("FbShare", 0);

            CodeSendInviteButClick = PlayerPrefs.GetInt("CodeSendInviteButClick", 0);
            CodeSendInviteSuccess = PlayerPrefs.GetInt("CodeSendInviteSuccess", 0);

            VkSendInviteButClick = PlayerPrefs.GetInt("VkSendInviteButClick", 0);
            VkSendInviteSuccess = PlayerPrefs.GetInt("VkSendInviteSuccess", 0);
            VkPostWallSuccess = PlayerPrefs.GetInt("VkPostWallSuccess", 0);
            VkShare = PlayerPrefs.GetInt("VkShare", 0);

            ConfirmInvites = PlayerPrefs.GetInt("ConfirmInvites", 0);
            DelOutRequests = PlayerPrefs.GetInt("DelOutRequests", 0);

            GiveAllTicketsForInvitedFriends = PlayerPrefs.GetInt("GiveAllTicketsForInvitedFriends", 1) == 1;

            AdsCompendation = (PlayerPrefs.GetString("AdsCompendation", "N") == "Y");
        }
    }
    //--------------------------------------------------------------------------
    void Update()
    {
        // Per-frame timers: each counts down by frame time only while at or above zero, so -1
        // keeps a timer idle.
        if (FreezMoveTime > 0)
        {
            FreezMoveTime -= Time.deltaTime;
            if (FreezMoveTime < 0)
            {
                FreezMoveTime = 0;
            }
        }

        if (FSaveGameTime >= 0)
        {
            FSaveGameTime -= Time.deltaTime;
        }
        if (FCalculateAmnekonsTime >= 0)
        {
            FCalculateAmnekonsTime -= Time.deltaTime;
        }

        // Runs once the countdown reaches zero or below: the starter-kit button is hidden and the
        // game leaves that page. After that the value is negative and the countdown stops.
        if (StarterKitsSeconds >= 0)
        {
            StarterKitsSeconds -= Time.deltaTime;

            if (StarterKitsSeconds <= 0)
            {
                GE.GUI.PageStarterKits.ButNav.SetActive(false);
                if (GE.GUI.CurPage == TGuiPageType.StarterKits)
                {
                    GE.Navigation.GoBackToMap();
                }
            }
        }

        Screen.sleepTimeout = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    //--------------------------------------------------------------------------
    public void Save()
    {
		// Writes settings to PlayerPrefs without flushing; SaveGame and SaveImmediately call
		// PlayerPrefs.Save afterward. Key names must match those in Load.
		GE.Soc.SaveUID();

        Version = NewVersion;
        PlayerPrefs.SetInt("IsFirstRun", (IsFirstRun ? 1:0));
        PlayerPrefs.SetInt("IsRate", (IsRate ? 1 : 0));
        PlayerPrefs.SetInt("TutorialCompleted",  (TutorialCompleted ? 1 : 0));
        PlayerPrefs.SetString("Language", I2.Loc.LocalizationManager.CurrentLanguage);
        PlayerPrefs.SetInt("LunchCount", LunchCount);
        PlayerPrefs.SetInt("PurchaseCount", PurchaseCount);
        PlayerPrefs.SetInt("PurchaseStartCount", PurchaseStartCount);
        PlayerPrefs.SetInt("UseLuckCount", UseLuckCount);
        PlayerPrefs.SetInt("SubBotsCount", m_SubBotsCount);
        PlayerPrefs.SetInt("m_QuestCompletedCount", m_QuestCompletedCount);
        PlayerPrefs.SetInt("Version", TGame.NewVersion);
        PlayerPrefs.SetFloat("MusicVolume", GE.Audio.Music.volume);
        PlayerPrefs.SetFloat("SoundsVolume", GE.Audio.Sounds.volume);

        PlayerPrefs.SetInt("FreeLicenseDidShare", FreeLicenseDidShare?1:0);
        PlayerPrefs.SetInt("FreeLicenseFriends", FreeLicenseFriends);
        PlayerPrefs.SetInt("DelOutRequests", DelOutRequests);

        // The day rollover check also happens here, so saving on a new day re-enables the free
        // ticket and records the day.
        var Day = DateTime.Now.Day;
        if (Day != LastRunDay)
        {
            CanGetFreeTicket = 1;
            LastRunDay = Day;
        }
        PlayerPrefs.SetInt("LastRunDay", LastRunDay);
        PlayerPrefs.SetInt("CanGetFreeTicket", CanGetFreeTicket);
        PlayerPrefs.SetFloat("StarterKitsSeconds", StarterKitsSeconds);
        PlayerPrefs.SetInt("GiveAllTicketsForInvitedFriends", GiveAllTicketsForInvitedFriends ? 1:0);
        PlayerPrefs.SetInt("FbSendInviteButClick", FbSendInviteButClick);
        PlayerPrefs.SetInt("FbSendInviteSuccess", FbSendInviteSuccess);
        PlayerPrefs.SetInt("FbPostWallSuccess", FbPostWallSuccess);
        PlayerPrefs.SetInt("FbShare", FbShare);
        PlayerPrefs.SetInt("CodeSendInviteButClick", CodeSendInviteButClick);
        PlayerPrefs.SetInt("CodeSendInviteSuccess", CodeSendInviteSuccess);
        PlayerPrefs.SetInt("VkSendInviteButClick", VkSendInviteButClick);
        PlayerPrefs.SetInt("VkSendInviteSuccess", VkSendInviteSuccess);
        PlayerPrefs.SetInt("VkPostWallSuccess", VkPostWallSuccess);
        PlayerPrefs.SetInt("VkShare", VkShare);
        PlayerPrefs.SetInt("ConfirmInvites", ConfirmInvites);

        PlayerPrefs.SetString("AdsCompendation", AdsCompendation?"Y":"N");
    }
    //--------------------------------------------------------------------------
    public void StartGame()
    {
        // Order matters: settings load first, then either new-game defaults or all subsystem
        // loads. Then the launch is counted and saved. The offline replay runs only after the
        // factories exist, followed by renders, server sync and the main menu.
        GE.GUI.PageSocial.ExcPoint.SetActive(false);
        GE.FriendsInterplay.ExclPointForButLuck.SetActive(false);
        
        GE.GUI.CurPage = TGuiPageType.Unknown;
        GE.GUI.LastPage = TGuiPageType.Unknown;
        GE.GUI.PanelFactory.gameObject.SetActive(false);

        GE.GUI.PageMainMenu.ButsPanelTween.ResetToBeginning();

        Load();

        if (IsFirstRun)
        {
            StartNewGame();
        }
        else
        {
            LoadGame();
        }
        
        LunchCount += 1;
        Save();

        GE.GA.LogEvent("Common statistic", "LunchCount", LunchCount.ToString(),1);

        CalculateAmnekons();

        GE.Renders.UpdateAll();

        LoadGameFromServerIfNeed();

        GE.GUI.ShowPage(TGuiPageType.MainMenu);
        GE.GA.LogScreen("MainMenu");
        GE.Audio.Music.Play();

        GE.Server.GetLastNewsDate();
        // When the vk object reports a logged-in user, Login is run again to restore the session.
        if(GE.Soc.vk.isUserLoggedIn)
        {
            GE.Soc.vk.Login();
        }

        GE.Soc.fb.Init();

        // Starter-kit button visibility follows the loaded countdown.
        if (StarterKitsSeconds > 0)
        {
            GE.GUI.PageStarterKits.ButNav.SetActive(true);
            GE.GUI.PageStarterKits.ExclPointForButLuck.SetActive(true);
        }
        else
        {
			GE.GUI.PageStarterKits.ButNav.SetActive(false);
        }

        // Pending notifications are cleared on start while the store still has room.
        var nextFullTime = FactoriesHelper.CalculateSecondsToFullStorage();
        if (nextFullTime > 0)
        {
            NotifiAndroid.ClearNotifications();
        }
    }
    //--------------------------------------------------------------------------
    public void LoadGame()
    {
		// Restores every subsystem from its own saved data, in a fixed order.
		GE.Buffs.Load();
        GE.Map.Load();
        GE.Player.Load();
        GE.Game2048.Load();
        GE.GameSnake.Load();
        GE.QM.Load();
        GE.Orders.Load();
        GE.FriendsInterplay.Load();
        GE.DigManager.Load();
        GE.Achievs.Load();
    }
    //--------------------------------------------------------------------------
    public void LoadGameFromServerIfNeed()
    {
        if (!TutorialCompleted)
        {
            return;
        }
		// A UID of "0" means no server id yet, so one is requested. Otherwise the level and
		// pending request count are fetched.
		if (GE.Soc.UID == "0")
		{
			GE.Soc.GetUIDFromServer();
		}
		else
		{
			GE.Server.GetLevel();
			GE.GUI.PageSocial.ExcPoint.SetActive(false);

			GE.Server.GetRequestsCount();
		}
    }
    //--------------------------------------------------------------------------
    public bool IsCanSave()
    {
        // The factory cache is refreshed first; saving is skipped while the player has no
        // factories.
        GE.Player.UpdateFactoryCache();
        return GE.Player.Factorys.Length > 0;
    }
    //--------------------------------------------------------------------------
    public void SaveGame()
    {
        if (!IsCanSave())
        {
            return;
        }
        // Resets the save timer, writes settings, saves each subsystem with false, and flushes
        // PlayerPrefs to disk.
        FSaveGameTime = GE.Const.SaveDelay;
        Save();
		GE.Buffs.Save(false);
        GE.Map.Save(false);
        GE.Player.Save(false);
        GE.Game2048.Save();
        GE.GameSnake.Save();
        GE.QM.Save(false);
        GE.Orders.Save(false);
        GE.FriendsInterplay.Save();
		GE.DigManager.Save(false);
        GE.Achievs.Save(false);

        PlayerPrefs.Save();
    }
    //--------------------------------------------------------------------------
    public void SaveImmediately()
    {
        if (!IsCanSave())
        {
            return;
        }
        // Same sequence as SaveGame but passes true to subsystems that take a flag; used on pause,
        // quit and after server rewards.
        FSaveGameTime = GE.Const.SaveDelay;
        Save();
        GE.Buffs.Save(true);
        GE.Map.Save(true);
        GE.Player.Save(true);
        GE.Game2048.Save();
        GE.GameSnake.Save();
        GE.QM.Save(true);
        GE.Orders.Save(true);
        GE.FriendsInterplay.Save();
		GE.DigManager.Save(true);
        GE.Achievs.Save(true);

        PlayerPrefs.Save();
    }
    //--------------------------------------------------------------------------
	public void SaveGameToServer()
	{
        if (!GE.Game.TutorialCompleted)
        {
            return;
        }
        if (!IsCanSave())
		{
			return;
		}
        // Builds the full JSON snapshot and sends it; nothing is sent before the tutorial ends or
        // without factories.
        var dataJS = new JsonGameSave();
        ServerSaveLoad.SaveGameToJson(dataJS);
        GE.Server.SaveGame(dataJS);
	}
    //--------------------------------------------------------------------------
    public void StartNewGame()
    {
        // IsFirstRun is cleared and saved first so the next launch loads instead of restarting.
        // Then the starting money, licenses, tickets, speed-up points and full starter-kit time
        // are set and the player saved.
        IsFirstRun = false;
        Save();
        GE.Player.Money = GE.Const.PlayerStartMoney;
        GE.Player.LicenseAutoSend = 1;
        GE.Player.Tickets = 3;
        GE.Player.SpeedUpPoints = 380;
        StarterKitsSeconds = 1 * 24 * 60 * 60;
        GE.Player.Save(false);
        GE.GA.LogEvent("Common statistic","Lunch game", "First run",1);
    }
    //-------------------------------------------------------------------------
    public void UseServerRewards()
    {
        if(m_AwardsFromServer == null)
        {
            return;
        }
        foreach (KeyValuePair<int, long> kvp in m_AwardsFromServer)
        {                         
            // Key 0 adds auto-send licenses, 1 tickets, 2 experience, 3 money (also animated in
            // the top panel), 4 speed-up points. Counters take the value cast to int.
            switch(kvp.Key)
            {
                case 0:
                    GE.Player.LicenseAutoSend += (int)kvp.Value;
                break;

                case 1:
                    GE.Player.Tickets += (int)kvp.Value;
                break;

                case 2:
                    GE.Player.AddExp(kvp.Value);
                break;

                case 3:
                    GE.Player.Money += kvp.Value;
                    GE.GUI.PanelTop.UpdateMoney(kvp.Value, false);
                break;

                case 4:
                    GE.Player.SpeedUpPoints += (int)kvp.Value;
                break;
            }
        }
        // Rewards are saved locally and to the server before the award window shows the same
        // dictionary.
        GE.Game.SaveImmediately();
        GE.Game.SaveGameToServer();
        
        GE.GUI.WindowCustomAward.AwardList = m_AwardsFromServer;     
        GE.GUI.WindowCustomAward.ShowPage();
    }
    //-------------------------------------------------------------------------
	public void AdsCompensationIfNeed()
	{
			// One-time grant gated by a player value equal to 13 and the AdsCompendation flag.
			if(GE.Player.NetReklami == 13 && !AdsCompendation)
			{
				GE.Player.LicenseAutoSend++;
				GE.Player.Tickets+=2;
				GE.Player.SpeedUpPoints+=1000;
                // The flag is set before SaveGame so the grant is stored together with it.
                AdsCompendation = true;
				SaveGame();

				// Keys follow UseServerRewards: 0 licenses, 1 tickets, 4 speed-up points, matching
				// the amounts just added.
				var awards = new Dictionary<int, long>();
				awards.Add(0, 1);
				awards.Add(1, 2);
				awards.Add(4, 1000);
				GE.GUI.WindowCustomAward.AwardList = awards;     
				GE.GUI.WindowCustomAward.ShowPage();
			}
	}
    //-------------------------------------------------------------------------
    private float FSaveGameTime = -1;
    private float FCalculateAmnekonsTime = -1;
}
//##############################################################################
[Serializable]
public class TPlayerSkill:TBaseGameObject
{
    /// <summary>
    /// Steps needed to finish the current level; CurStep counts steps bought so far and returns to
    /// 0 on level-up.
    /// </summary>
    public int StepsCount;
    public int CurStep;

    public int CurValue;
    /// <summary>
    /// Money per step toward Level+1, set by UpdateValues.
    /// </summary>
    public Int64 Price;
    
    /// <summary>
    /// Value at Level+1, shown next to CurValue at Level.
    /// </summary>
    public int NextValue;

    public int Level;//this is level of skill. 0 is zero level.

    public PlayerSkillType Type;
    //--------------------------------------------------------------------------
    public TPlayerSkill(PlayerSkillType SkillType)
    {
        // Values are computed at once, so a new skill at level 0 already has the price and steps
        // for level 1.
        Type = SkillType;
        Level = 0;
        UpdateValues();
    }
    //--------------------------------------------------------------------------
    public void IncStep()
    {
        // Charges one step. When the steps reach StepsCount the level rises, step resets, prices
        // and values recompute, and factories recalc. Example: StepsCount 5, CurStep 4 becomes 5,
        // so the level goes up and CurStep becomes 0.
        GE.Player.Money -= Price;
        CurStep += 1;
        if (CurStep >= StepsCount)
        {
            Level += 1;
            CurStep = 0;
            UpdateValues();
            GE.Player.RecalculateFactorysParam();
            GE.QM.AddProgress(EQuestType.LernSkill, 1);
        }
        GE.Player.Save(false);
    }
    //--------------------------------------------------------------------------
    public bool IncStepMax()
    {
        // Buys all remaining steps, or as many as money allows. Example: StepsCount 10, CurStep 3,
        // Price 100, Money 450. Seven steps would cost 700, so floor(450/100)=4 steps are bought
        // for 400, giving CurStep 7 and no level-up. Returns false when not even one step is
        // affordable.
        int steps = StepsCount - CurStep;
        Int64 price = Price * steps;
        if (GE.Player.Money < price)
        {
            steps = Mathf.FloorToInt(GE.Player.Money / Price);
            if (steps > 0)
            {
                price = steps * Price;
            }
        }
        if (steps == 0)
        {
            return false;
        }
        GE.Player.Money -= price;
        CurStep += steps;

        if (CurStep >= StepsCount)
        {
            Level += 1;
            CurStep = 0;
            UpdateValues();
            GE.Player.RecalculateFactorysParam();
            GE.QM.AddProgress(EQuestType.LernSkill, 1);
        }
        GE.Player.Save(false);
        return true;
    }
    //--------------------------------------------------------------------------
	public void Load(Dictionary<string, string> Data)
	{
		// Keys are "<section>_CurStep" and "<section>_Level", with the current values as defaults.
		// Types not listed leave the section empty, giving keys "_CurStep" and "_Level".
		string NameSection = string.Empty;
		switch(Type)
		{
			case PlayerSkillType.AwardLvlUpMoney:
				NameSection = "AwardLvlUpMoney";
				break;
			case PlayerSkillType.Award2048Money:
				NameSection = "Award2048Money";
				break;
			case PlayerSkillType.AwardLvlUpResAmount:
				NameSection = "AwardLvlUpResAmount";
				break;
			case PlayerSkillType.AwardLvlUpResGrade:
				NameSection = "AwardLvlUpResGrade";
				break;
			case PlayerSkillType.EnergyNeed:
				NameSection = "EnergyNeed";
				break;
			case PlayerSkillType.ProductAmount:
				NameSection = "ProductAmount";
				break;
			case PlayerSkillType.ProductTime:
				NameSection = "ProductTime";
				break;
		}
		CurStep	= INI.GetValueInt(Data, NameSection+"_CurStep", CurStep);
		Level	= INI.GetValueInt(Data, NameSection+"_Level", Level);
		// Derived price, steps and values are recomputed so they follow the loaded Level.
		UpdateValues();
	}
    //--------------------------------------------------------------------------
    public void Save(Dictionary<string, string> Data)
    {
        // Uses the same section names as Load so the keys round-trip.
        string NameSection = string.Empty;
        switch (Type)
        {
			case PlayerSkillType.Award2048Money:
                NameSection = "Award2048Money";
				break;
            case PlayerSkillType.AwardLvlUpMoney:
                NameSection = "AwardLvlUpMoney";
                break;
            case PlayerSkillType.AwardLvlUpResAmount:
                NameSection = "AwardLvlUpResAmount";
                break;
            case PlayerSkillType.AwardLvlUpResGrade:
                NameSection = "AwardLvlUpResGrade";
                break;
            case PlayerSkillType.EnergyNeed:
                NameSection = "EnergyNeed";
                break;
            case PlayerSkillType.ProductAmount:
                NameSection = "ProductAmount";
                break;
            case PlayerSkillType.ProductTime:
                NameSection = "ProductTime";
                break;
        }
        INI.SetValueInt(Data, NameSection+"_CurStep", CurStep);
        INI.SetValueInt(Data, NameSection+"_Level", Level);
    }
    //--------------------------------------------------------------------------
    public void UpdateValues()
    {
        // Price and StepsCount describe buying level Level+1; CurValue is the effect at Level and
        // NextValue at Level+1.
        Price = GE.Formulas.PlayerSkillPrice(Level + 1, Type);
        StepsCount = GE.Formulas.PlayerSkillSteps(Level + 1, Type);
        CurValue = GE.Formulas.PlayerSkillCurValue(Level, Type);
        NextValue = GE.Formulas.PlayerSkillCurValue(Level + 1, Type);
    }
    //--------------------------------------------------------------------------
}
