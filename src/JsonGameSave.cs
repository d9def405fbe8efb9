/// <summary>
/// Holds a whole game state as plain public fields for serialization. It covers one-off flags and
/// counters, the Facs arrays, base and generator data, player stats, mini-game best scores, the
/// friends daily state and achievement progress. There is no logic; field initializers supply
/// defaults for values left unset.
/// </summary>
[System.Serializable]
public class JsonGameSave
{
    public bool IsFirstRun;
    public bool TutorialCompleted;
    public bool FreeLicenseDidShare;
    public int FreeLicenseFriends;
    public int UseLuckCount=0;
    public int SubBotsCount;
    public int QuestCompletedCount;
    public bool GiveAllTicketsForInvitedFriends;
    public bool AdsCompendation;
    public int PurchaseCount;

    public int[] BuffTimes;
 
    public string[] CellsState;
 
    public bool[] FacsAutoCharge;
    public bool[] FacsAutoSendRes;
    public int[] FacsGrade;
    public int[] FacsLevel;
    public int[] FacsFeatureNeedEnergyLevel;
    public int[] FacsFeatureNeedEnergySteps;
    public int[] FacsFeatureProduceTimeLevel;
    public int[] FacsFeatureProduceTimeSteps;
    public int[] FacsFeatureProduceAmount;
    public int[] FacsFeatureProduceAmountSteps;
    public int[] FacsIsIncProduction;
    public int[] FacsSpecUpgradeVolume;

    public int BaseLevel;
    public int[] BaseBonuses;
    public int SpecUpgradeVolume;

    public int GeneratorLevel;
    public int[] GeneratorBonuses;
    public int PlayerBoostValue;
    public int PlayerCurExp;
    public int PlayerLevel;
    public int PlayerLicense;
    /// <summary>
    /// PlayerMoney is a long, unlike the other player counters, matching the long money amounts
    /// DigManager adds to the player.
    /// </summary>
    public long PlayerMoney;
    public int PlayerRank;
    public int[] PlayerRankCreations;
    public int PlayerRating;
    public int PlayerTickets;
    public int PlayerNetReklami;
    public int PlayerSpeedUpPoints;
    public string PlayerUserName;
    public int PlayerDigReses;
    public int PlayerDigs;
    public int PlayerAward2048MoneyLevel;
    public int PlayerAwardLvlUpMoneyLevel;
    public int PlayerAwardLvlUpResAmountLevel;
    public int PlayerAwardLvlUpResGradeLevel;
    public int PlayerSkillNeedEnergyLevel;
    public int PlayerSkillProduceTimeLevel;
    public int PlayerSkillProduceAmountLevel;

    public int Game2048ScoreBest = 0;
    public int GameSnakeScoreBest = 0;

    public float FriendsInterplay_Timer;
    public string FriendsInterplay_Frends;
    /// <summary>
    /// These defaults, 1 and 5, match the ones FriendsInterplay.Load uses when its PlayerPrefs keys
    /// are missing.
    /// </summary>
    public int FriendsInterplay_IsNewDay = 1;
    public int FriendsInterplay_Count = 5;

    public int[] AchievLevels;
    public int[] AchievValues;
}
