/*
 * Runs the quest-complete reward window for one TQuest. ShowQuestComplete stores the quest, and
 * Prepare fills in the quest name, picture and target, then builds the money and experience rows
 * through GenerateRewardsList. FixedUpdate then reveals each reward and counts it up step by step,
 * and CancelAnim jumps to the end. ButOkClick pays the rewards, removes the quest, may add new
 * ones, and decides whether the level-up window or another completed quest comes next. Every step
 * reads SelQuest, so the window has to be opened through ShowQuestComplete.
 */
using System;
using UnityEngine;
using I2.Loc;

public class TWindowQuestComplete: TBasePage 
{
    /// <summary>
    /// Pause in seconds that reveal and count steps arm before the next step.
    /// </summary>
    private const float AnimTimeConst = 0.2f;
    public Localize Name;
    public UISprite Pic;
    public UILabel ValueNeed;
    public UILabel ValueSub;
    public GameObject ValueSubText;
    public GameObject ItemPrefExp;
    public GameObject ItemPrefMoney;
    public GameObject ItemsRoot;

    // Quest information
    TQuest SelQuest;

    // Rewards data
    private long VarMoneyDef;
    private long VarMoneyPlayer;
    /// <summary>
    /// Running money target after the player bonus; step 6 sets it and step 7 counts toward it.
    /// </summary>
    private long VarMoneyWithPlayer;
    private long VarMoneyBoost;
    private long VarMoneyTotal;

    // Window animation
    public GameObject AnimPanelCancelAnim;
    public GameObject AnimButOK;
    /// <summary>
    /// Current step of the reward animation; -1 means idle because no case matches it.
    /// </summary>
    private int AnimStep = -1;
    private float AnimTime;
    private long AnimSpeed;
    private long AnimCurValue;
    private UILabel AnimMoneyTotal;
    private GameObject AnimMoneyDef;
    private GameObject AnimMoneyPlayer;
    private GameObject AnimMoneyPatron;
    /// <summary>
    /// Experience label; the experience row is always built, so it needs no null check.
    /// </summary>
    private UILabel AnimExpAmount;






    /// <summary>
    /// Applies the quest reward and closes the window, then chooses what opens next. SelQuest must
    /// still hold the quest set by ShowQuestComplete.
    /// </summary>
    public void ButOkClick()
    {
        // Add money
        long RewardMoneyDef = SelQuest.AwardMoney;
        // Mathf.CeilToInt rounds each bonus part up, matching what GenerateRewardsList showed: a
        // base of 10 at 15 gives 2, not 1.
        long RewardMoneyAward = Mathf.CeilToInt(RewardMoneyDef * GE.Player.AwardLvlUpMoney.CurValue/100.0f) + Mathf.CeilToInt(RewardMoneyDef*GE.Player.BoostValue/100.0f);            
        GE.Player.Money += RewardMoneyDef + RewardMoneyAward;
        GE.GUI.PanelTop.UpdateMoney(RewardMoneyDef + RewardMoneyAward);

        // Add exp
        GE.Player.AddExp(SelQuest.AwardExp);        
        // Experience is added before the level check below, which reads CurExp.
        GE.Player.Save();

        // Delete quest
        GE.QM.DeleteQuest(SelQuest.Index);
        // The quest is removed and saved before any new ones are added.
        GE.QM.Save();

        HidePage();
        GE.GUI.SetCamsVisible(true);

        // Add new quest 
        if (GE.QM.QuestsCount < 3)
        {
            // Only when fewer than 3 quests remain: a 75 in 100 chance of two new quests,
            // otherwise one.
            int v = UnityEngine.Random.Range(0, 100);
            if (v < 75)
            {
                GE.QM.AddNewQuest();
                GE.QM.AddNewQuest();
            }
            else
            {
                GE.QM.AddNewQuest();
            }
        }

        // The factory page redraws both info panels; other pages get a generic refresh.
        if (GE.GUI.CurPage == TGuiPageType.SelCellFactory)
        {
            GE.GUI.PageSelCellFactory.UpdateInfoNotUpgradeWindow();
            GE.GUI.PageSelCellFactory.UpdateInfoUpgradeWindow();
        }
        else
        {
            GE.GUI.RefreshCurPage();
        }

        // Ох уж эта хитрая логика - Производим проверку выполненных заданий, если их есть - то покажется сначала именно окно с заданиями а потом уже откроется окно левелапа.
        if ((!GE.GUI.WindowLvlUp.gameObject.activeSelf))
        {
            // Show Lvl up page or Check for complete
	        if (GE.Player.CurExp >= GE.Player.ExpToLvlUp)
	        {
                // Show Lvl up quest
                if (!GE.GUI.WindowQuestComplete.gameObject.activeSelf)
                {
                    // The level-up window opens only if it is closed, experience has reached the
                    // threshold, and this window reads as inactive at this point. A pending
                    // level-up takes priority over checking for more completed quests.
                    GE.GUI.WindowLvlUp.ShowPage();
                    GE.Audio.PlaySound(GE.Audio.GUI_LvlUp);
                }
	        }
	        else
	        {
                // If no Lvl up, but have more completed quest - show them.
                GE.QM.CheckForCompleted();
        	}
        }

        // Freez move
        GE.Game.FreezMoveTime = GE.Game.FreezMoveTimeConst;
    }




    /// <summary>
    // Cancel anim of show rewards
    /// </summary>
    public void CancelAnim()
    {
        // Skips the animation to its final state: all money rows and the OK button are shown, and
        // the total money and the quest's experience are written out.
        AnimPanelCancelAnim.SetActive(false);
        AnimStep = -1;

        AnimMoneyDef.SetActive(true);
        AnimMoneyPlayer.SetActive(true);
        AnimMoneyPatron.SetActive(true);

        AnimButOK.SetActive(true);

        AnimMoneyTotal.text = GE.Misc.ShortMoneyText(VarMoneyTotal);
        // Experience uses the same short money text helper as the money labels.
        AnimExpAmount.text = GE.Misc.ShortMoneyText(SelQuest.AwardExp);
    }




    /// <summary>
    /// Show information about rewards.
    /// </summary>
    public void GenerateRewardsList()
    {
        // Old rows are destroyed; Unity removes them only at the end of the frame.
        foreach (Transform child in ItemsRoot.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        // Money 
        GameObject Obj = NGUITools.AddChild(ItemsRoot, ItemPrefMoney);
        Transform Tr = Obj.transform;
        Tr.localPosition = new Vector3(0, 0, 0);

        // Def
        VarMoneyDef = SelQuest.AwardMoney;
        AnimMoneyDef = Tr.FindChild("1 Value Def").gameObject;
        AnimMoneyDef.GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(VarMoneyDef);
        AnimMoneyDef.SetActive(false);

        // Player boost
        VarMoneyPlayer = Mathf.CeilToInt(VarMoneyDef * GE.Player.AwardLvlUpMoney.CurValue/100.0f);
        // Bonuses here round up with CeilToInt, unlike the truncation in the level-up window: a
        // base of 10 at 15 gives 2.
        AnimMoneyPlayer = Tr.FindChild("2 Value player").gameObject;
        AnimMoneyPlayer.GetComponent<UILabel>().text = "+" + GE.Misc.ShortMoneyText(VarMoneyPlayer);
        AnimMoneyPlayer.SetActive(false);

        // Patron boost
        VarMoneyBoost = Mathf.CeilToInt(VarMoneyDef * GE.Player.BoostValue/100.0f);
        AnimMoneyPatron = Tr.FindChild("3 Value boost").gameObject;
        AnimMoneyPatron.GetComponent<UILabel>().text = "+" + GE.Misc.ShortMoneyText(VarMoneyBoost);
        AnimMoneyPatron.SetActive(false);

        // Total
        VarMoneyTotal = VarMoneyDef + VarMoneyPlayer + VarMoneyBoost;
        AnimMoneyTotal = Tr.FindChild("Value").GetComponent<UILabel>();
        AnimMoneyTotal.text = "0";


        // Exp count
        Obj = NGUITools.AddChild(ItemsRoot, ItemPrefExp);
        Tr = Obj.transform;
        Tr.localPosition = new Vector3(0, -80, 0);
        AnimExpAmount = Tr.FindChild("Value").GetComponent<UILabel>();
        AnimExpAmount.text = "0";
    }




    /// <summary>
    /// Prepare all before show
    /// </summary>
    public override void Prepare()
    {
        // Needs SelQuest to be set already. It hides the OK button until the animation ends,
        // closes the quest description window if it shows the same quest, fills in the name,
        // picture and target, builds the rewards, and starts the animation after 0.8 s.
        GE.GUI.UnfocusedCurPage();

        AnimButOK.SetActive(false);
        AnimPanelCancelAnim.SetActive(true);

        // Hide descr window if it on this cell
        if (GE.GUI.WindowQuestDescr.gameObject.activeSelf)
        {
            if (GE.GUI.WindowQuestDescr.Index == SelQuest.Index)
            {
                GE.GUI.WindowQuestDescr.HidePage();
            }
        }

        // By default the target is the raw number; the SellRes case replaces it with the short
        // money form.
        ValueNeed.text = SelQuest.ValueNeed + "";
        ValueSub.gameObject.SetActive(false);
        ValueSubText.SetActive(false);

        // Quest image and type
        switch (SelQuest.Type)
        {
            // Each quest type sets a localization term and a sprite name; a type not listed here
            // leaves the previous term and sprite in place.
            case EQuestType.BuildTransfFactory:
                Name.SetTerm ("Quests/BuildTransfFactory");
                Pic.spriteName = "Buy fac";
                break;

            case EQuestType.BuyAutoCharge:
                Name.SetTerm ("Quests/BuyAutoCharge");
                Pic.spriteName = "Upgrade Autocharge";
                break;

            case EQuestType.BuyCell:
                Name.SetTerm ("Quests/BuyCell");
                Pic.spriteName = "Buy cell";
                break;

            case EQuestType.Charge:
                Name.SetTerm ("Quests/Charge");
                Pic.spriteName = "Charge";
                break;

            case EQuestType.ForceFactoryWork:
                Name.SetTerm ("Quests/ForceFactoryWork");
                Pic.spriteName = "Force";
                break;

            case EQuestType.LernSkill:
                Name.SetTerm ("Quests/LernSkill");
                Pic.spriteName = "Lern skill";
                break;

            case EQuestType.SellRes:
                Name.SetTerm ("Quests/SellRes");
                Pic.spriteName = "SellRes";

                // Value need
                ValueNeed.text = GE.Misc.ShortMoneyText (SelQuest.ValueNeed);
                break;

            case EQuestType.SendRes:
                Name.SetTerm ("Quests/SendRes");
                Pic.spriteName = "SendRes";
                break;

            case EQuestType.SendXCountYGrade:
                Name.SetTerm ("Quests/SendXCountYGrade");

                // Only this type uses the sub-value row; it shows the grade as translated text in
                // a color, both indexed by SelQuest.ValueSub.
                ValueSub.gameObject.SetActive (true);
                ValueSubText.SetActive (true);

                // Grade
                ValueSub.text = I2.Loc.LocalizationManager.GetTermTranslation (GE.Const.Factory.ColorsText [SelQuest.ValueSub]);
                ValueSub.color = GE.Const.Factory.Colors [SelQuest.ValueSub];

                Pic.spriteName = "SendXResYGrade";
                break;

            case EQuestType.UpgradeBase:
                Name.SetTerm ("Quests/UpgradeBase");
                Pic.spriteName = "Upgrade base";
                break;

            case EQuestType.UpgradeFactory:
                Name.SetTerm ("Quests/UpgradeFactory");
                Pic.spriteName = "Upgrade fac";
                break;

            case EQuestType.UpgradeGenerator:
                Name.SetTerm ("Quests/UpgradeGenerator");
                Pic.spriteName = "Upgrade generator";
                break;
        }

        // Rewards
        GenerateRewardsList();

        AnimStep = 0;
        AnimTime = 0.8f;
    }




    public void ShowQuestComplete(TQuest Quest)
    {
        // Cameras are hidden and the quest is stored before Prepare, which reads SelQuest. A call
        // while the window is visible rebuilds the rewards and restarts the animation.
        GE.GUI.SetCamsVisible(false);
        SelQuest = Quest;
        Prepare();
        base.gameObject.SetActive(true);
    }







        


    void FixedUpdate()
    {
        // Works like the level-up window's step machine: waits, tweened reveals of the three money
        // rows and counts toward each running total, except that step 13 counts experience instead
        // of resources.
        switch (AnimStep)
        {
            // Wait few seconds before animate
            case 0:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    AnimStep++;
                }
                break;

            // Show money def
            case 1:
                AnimMoneyDef.SetActive(true);
                UITweener Tween = AnimMoneyDef.GetComponent<UITweener>();
                Tween.ResetToBeginning();
                Tween.PlayForward();


                AnimTime = AnimTimeConst;

                AnimStep++;
                break;

            // Wait show money
            case 2:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    AnimStep++;

                    // The speed gives about 40 ticks per count: a base of 400 gives 11 per tick
                    // and ends on the 37th tick, clamped to 400.
                    AnimSpeed = VarMoneyDef / 40 + 1;
                    AnimCurValue = 0;
                }
                break;

            // Show money Def 
            case 3:
                AnimCurValue += AnimSpeed;
                if (AnimCurValue >= VarMoneyDef)
                {
                    AnimCurValue = VarMoneyDef;
                    AnimTime = AnimTimeConst;
                    AnimStep++;
                }
                AnimMoneyTotal.text = GE.Misc.ShortMoneyText(AnimCurValue);
                break;

            // Wait few seconds before animate
            case 4:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    AnimStep++;
                }
                break;

            // Show money player boost
            case 5:
                AnimMoneyPlayer.SetActive(true);
                Tween = AnimMoneyPlayer.GetComponent<UITweener>();
                Tween.ResetToBeginning();
                Tween.PlayForward();

                AnimTime = AnimTimeConst;
                AnimStep++;
                break;

            // Wait show money
            case 6:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    AnimStep++;

                    // The target after the player bonus is what step 3 reached plus that bonus.
                    VarMoneyWithPlayer = AnimCurValue + VarMoneyPlayer;
                    AnimSpeed = VarMoneyPlayer / 40 + 1;
                }
                break;

            // Show money player boost  
            case 7:
                AnimCurValue += AnimSpeed;
                if (AnimCurValue >= VarMoneyWithPlayer)
                {
                    AnimCurValue = VarMoneyWithPlayer;
                    AnimTime = AnimTimeConst;
                    AnimStep++;
                }
                AnimMoneyTotal.text = GE.Misc.ShortMoneyText(AnimCurValue);
                break;

            // Wait few seconds before animate
            case 8:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    AnimStep++;
                }
                break;

            // Show boost patron
            case 9:
                AnimMoneyPatron.SetActive(true);
                Tween = AnimMoneyPatron.GetComponent<UITweener>();
                Tween.ResetToBeginning();
                Tween.PlayForward();


                AnimTime = AnimTimeConst;
                AnimStep++;
                break;

            // Wait show money
            case 10:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    AnimStep++;

                    AnimSpeed = VarMoneyBoost / 40 + 1;
                }
                break;

            // Show money patron boost  
            case 11:
                AnimCurValue += AnimSpeed;
                if (AnimCurValue >= VarMoneyTotal)
                {
                    AnimCurValue = VarMoneyTotal;
                    AnimTime = AnimTimeConst;
                    AnimStep++;
                }
                AnimMoneyTotal.text = GE.Misc.ShortMoneyText(AnimCurValue);
                break;

            // Wait few seconds before animate
            case 12:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    AnimStep++;

                    // Experience also counts in about 40 ticks: an award of 80 gives a speed of 3
                    // and ends on tick 27.
                    AnimSpeed = (SelQuest.AwardExp / 40) + 1;
                    AnimCurValue = 0;
                }
                break;

            // Show exp  
            case 13:
                AnimCurValue += AnimSpeed;
                if (AnimCurValue >= SelQuest.AwardExp)
                {
                    AnimCurValue = SelQuest.AwardExp;
                    AnimTime = AnimTimeConst;
                    AnimStep++;
                }
                AnimExpAmount.text = GE.Misc.ShortMoneyText(AnimCurValue);
                break;

            // Wait few seconds before animate
            case 14:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    AnimStep++;

                    AnimSpeed = 1;
                }
                break;

            // Finish
            case 15:
                // The finish matches CancelAnim and leaves AnimStep idle at -1.
                AnimButOK.SetActive(true);
                AnimPanelCancelAnim.SetActive(false);
                AnimStep = -1;
                break;
        }
    }


}
