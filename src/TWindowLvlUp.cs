/*
 * Runs the level-up reward window. ShowPage calls Prepare, which builds the reward rows through
 * GenerateRewardsList and starts a step counter. FixedUpdate then advances that counter to reveal
 * each reward and count it up, while CancelAnim jumps straight to the final state; both end by
 * showing the OK button. ButOkClick is what actually applies the level rise and the rewards, and
 * it uses the base money stored by GenerateRewardsList, so the window must have been prepared
 * first. While the window is active, Update spawns fireworks on two independent random timers.
 */
using UnityEngine;

public class TWindowLvlUp : TBasePage 
{
    /// <summary>
    /// Pause in seconds that reveal and count steps arm before the next step.
    /// </summary>
    private const float AnimTimeConst = 0.2f;
    /// <summary>
    /// Mean seconds between spawns of FireworksPref1; each interval gets a random value from -0.5
    /// to 0.5 s added in Update.
    /// </summary>
    public float FireworksDelay1 = 5;
    public float FireworksDelay2 = 3;
    public GameObject ItemPrefMoney;
    public GameObject ItemPrefRes;
    public GameObject ItemsRoot;
    public Transform FireworksRoot;
    public GameObject FireworksPref1;
    public GameObject FireworksPref2;
    /// <summary>
    /// Countdown timers for the two firework spawners; the values set in the inspector act as the
    /// delay before the first spawn.
    /// </summary>
    public float FireworksFTime1;
    public float FireworksFTime2;

    // Rewards data
    private long VarMoneyDef;
    private long VarMoneyPlayer;
    /// <summary>
    /// Running money target after the player bonus is added; step 6 sets it and step 7 counts
    /// toward it.
    /// </summary>
    private long VarMoneyWithPlayer;
    private long VarMoneyBoost;
    private long VarMoneyTotal;
    /// <summary>
    /// Resource award shown in the window; it stays 0 when no resource row is built.
    /// </summary>
    private int VarResAmount;

    // Window animation
    public GameObject AnimPanelCancelAnim;
    public GameObject AnimButOK;
    /// <summary>
    /// Current step of the reward animation in FixedUpdate; -1 means idle because no case matches
    /// it.
    /// </summary>
    private int AnimStep = -1;
    private float AnimTime;
    /// <summary>
    /// Amount added to AnimCurValue on each fixed tick of a count step.
    /// </summary>
    private long AnimSpeed;
    /// <summary>
    /// Value being counted up: it holds money in steps 3 to 11 and is reset in step 12 to count
    /// resources.
    /// </summary>
    private long AnimCurValue;
    private UILabel AnimMoneyTotal;
    private GameObject AnimMoneyDef;
    private GameObject AnimMoneyPlayer;
    private GameObject AnimMoneyPatron;
    private UILabel AnimResAmount;




    /// <summary>
    /// Applies the level rise: it carries surplus experience over, raises the level, pays the money
    /// shown in the window plus the resource award, saves, tops up quests, closes the window and
    /// refreshes dependent UI. It relies on GenerateRewardsList having set VarMoneyDef.
    /// </summary>
    public void ButOkClick()
    {
        // Stops FixedUpdate from driving the animation once the window closes.
        AnimStep = -1;

        // Set new exp to next lvl
        GE.Player.CurExp = GE.Player.CurExp - GE.Player.ExpToLvlUp;

        // Set new level
        GE.Player.Level++;

        // Set new exp to next level
        GE.Player.ExpToLvlUp = GE.Formulas.NeedExpToLevelUp(GE.Player.Level + 1);

        // Money
        // The base the window showed, for the level before the rise above.
        long RewardMoneyDef = VarMoneyDef;
        // Recomputes the bonuses the same way GenerateRewardsList did, truncating each percentage
        // part on its own, so the sum paid matches VarMoneyTotal as long as the bonus values have
        // not changed. Example: base 1000, AwardLvlUpMoney 15 and BoostValue 10 give 150 + 100, so
        // 1250 is paid.
        long RewardMoneyAward = (long)(RewardMoneyDef * GE.Player.AwardLvlUpMoney.CurValue / 100.0f) + (long)(RewardMoneyDef * GE.Player.BoostValue / 100.0f);
        GE.Player.Money += RewardMoneyDef + RewardMoneyAward;
        GE.GUI.PanelTop.UpdateMoney(RewardMoneyDef + RewardMoneyAward);
        GE.GUI.PanelTop.UpdateLevel();

        // The resource award is added even when its amount is zero and no resource row was shown.
        GE.Map.Base.AddRes(GE.Player.AwardLvlUpResGrade.CurValue, GE.Player.AwardLvlUpResAmount.CurValue);

        // Save
        GE.Player.Save();
        // Player and base are saved before quests are added and before the server save further
        // down.
        GE.Map.Base.Save();


        // Add new quest if not tutorial.
        if (GE.Game.TutorialCompleted)
        {
            // If more quests count lower than count possible add new
            for (int i = GE.QM.QuestsCount; i < GE.QM.MaxQuestsCount; i++)
            {
                // i starts at the quest count read once, so this adds MaxQuestsCount minus that
                // count: for example 2 quests when 3 of 5 exist, and none when the list is already
                // full.
                GE.QM.AddNewQuest();
            }

            // Probability to add one more quest in complete
            int p = Random.Range(0, 100);
            // Random.Range with int bounds excludes the upper bound, so p runs from 0 to 99 and
            // this branch has a 25 in 100 chance.
            if (p < 25)
            {
                GE.QM.AddNewQuest();
            }

            // Small probability to add one more quest in complete
            p = Random.Range(0, 100);
            // A separate roll with a 5 in 100 chance, so both extra quests can be added together.
            if (p < 5)
            {
                GE.QM.AddNewQuest();
            }

        }

        HidePage();
        // Restores the camera visibility that Prepare turned off.
        GE.GUI.SetCamsVisible(true);

        // Lvl up in form2 (Facttory price changed)
        if (GE.GUI.CurPage == TGuiPageType.SelCellFactory)
        {
            // On the factory page both info panels are redrawn because its prices depend on the
            // new level; any other page gets a generic refresh.
            GE.GUI.PageSelCellFactory.UpdateInfoNotUpgradeWindow();
            GE.GUI.PageSelCellFactory.UpdateInfoUpgradeWindow();
        }
        else
        {
            GE.GUI.RefreshCurPage();
        }

        // Freez move
        GE.Game.FreezMoveTime = GE.Game.FreezMoveTimeConst;

        // Ох уж эта хитрая логика - Производим проверку выполненных заданий, если их есть - то покажется сначала именно окно с заданиями а потом уже откроется окно левелапа.
        if ((!GE.GUI.WindowQuestComplete.gameObject.activeSelf) && (!GE.GUI.WindowLvlUp.gameObject.activeSelf))
        {
            // Runs only when neither reward window reads as active, so a completed quest found
            // here opens its own window instead of stacking on another one.
            GE.QM.CheckForCompleted();
        }

        // Update level in social
        GE.Soc.UpdateLevel();

        // Save game to server
        GE.Game.SaveGameToServer();

        // Update orders access
        GE.Orders.UpdateAccess();

        // Level was already incremented, so this logs the level just reached.
        GE.GA.LogEvent("Player", "Level up", GE.Player.Level + " level", 1);


        GE.GUI.UpdateButtonVisibleByLevel();

        // Rate
	    if (!GE.Game.IsRate)
	    {
            // Rating is offered only when the new level is exactly one of these values.
            System.Collections.Generic.List<int> RateLvls = new System.Collections.Generic.List<int>() { 55, 100, 150, 200, 300, 400, 500, 600, 700 };
            if (RateLvls.Contains(GE.Player.Level))
            {
			    GE.GUI.WindowRateGame.ShowPage();
			    // Assigned after ShowPage, so any value that call sets for this flag is replaced.
			    GE.GUI.WindowRateGame.m_DoExit = false;
            }
	    }

    }



    /// <summary>
    // Cancel anim of show rewards
    /// </summary>
    public void CancelAnim()
    {
        // Skips the reward animation: it stops FixedUpdate, reveals all three money rows without
        // their tweens, shows the OK button and writes the final totals. It relies on
        // GenerateRewardsList having filled the Anim references.
        AnimPanelCancelAnim.SetActive(false);
        AnimStep = -1;

        AnimMoneyDef.SetActive(true);
        AnimMoneyPlayer.SetActive(true);
        AnimMoneyPatron.SetActive(true);

        AnimButOK.SetActive(true);

        AnimMoneyTotal.text = GE.Misc.ShortMoneyText(VarMoneyTotal);
        // AnimResAmount is set only when a resource row was built, which is why it is checked for
        // null.
        if (AnimResAmount != null) AnimResAmount.text = "" + VarResAmount;
    }



    /// <summary>
    /// Show information about rewards.
    /// </summary>
    public void GenerateRewardsList()
    {
        // Clears the rows of an earlier showing. Unity's Destroy takes effect at the end of the
        // frame, so the old children still exist while the new ones are added.
        foreach (Transform child in ItemsRoot.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        // Money 
        GameObject Obj = NGUITools.AddChild(ItemsRoot, ItemPrefMoney);
        Transform Tr = Obj.transform;
        Tr.localPosition = new Vector3(0, 0, 0);

        // Def
        VarMoneyDef = GE.Formulas.LvlUpMoney(GE.Player.Level);
        // The base above is computed for the current, not yet raised level; ButOkClick pays this
        // stored value after it increments Level.
        AnimMoneyDef = Tr.FindChild("1 Value Def").gameObject;
        AnimMoneyDef.GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(VarMoneyDef);
        // Rows start hidden; FixedUpdate steps 1, 5 and 9, or CancelAnim, reveal them.
        AnimMoneyDef.SetActive(false);

        // Player boost
        VarMoneyPlayer = (long)((VarMoneyDef * GE.Player.AwardLvlUpMoney.CurValue) / 100.0f);
        // The bonus is a percentage of the base, truncated toward zero by the long cast: base 1000
        // at 15 gives 150, and base 10 at 15 gives 1.
        AnimMoneyPlayer = Tr.FindChild("2 Value player").gameObject;
        AnimMoneyPlayer.GetComponent<UILabel>().text = "+" + GE.Misc.ShortMoneyText(VarMoneyPlayer);
        AnimMoneyPlayer.SetActive(false);

        // Patron boost
        VarMoneyBoost = (long)((VarMoneyDef * GE.Player.BoostValue) / 100.0f);
        AnimMoneyPatron = Tr.FindChild("3 Value boost").gameObject;
        AnimMoneyPatron.GetComponent<UILabel>().text = "+" + GE.Misc.ShortMoneyText(VarMoneyBoost);
        AnimMoneyPatron.SetActive(false);

        // Total
        VarMoneyTotal = VarMoneyDef + VarMoneyPlayer + VarMoneyBoost;
        // The total label starts at 0 and is counted up by FixedUpdate.
        AnimMoneyTotal = Tr.FindChild("Value").GetComponent<UILabel>();
        AnimMoneyTotal.text = "0";


        // Build Res
        VarResAmount = 0;
        // The resource row is built only for a non-zero award; otherwise VarResAmount stays 0.
        if (GE.Player.AwardLvlUpResAmount.CurValue != 0)
        {
            Obj = NGUITools.AddChild(ItemsRoot, ItemPrefRes);
            Tr = Obj.transform;
            // Placed 90 units below the money row.
            Tr.localPosition = new Vector3(0, -90, 0);

            AnimResAmount = Tr.FindChild("Value").GetComponent<UILabel>();
            VarResAmount = GE.Player.AwardLvlUpResAmount.CurValue;
            AnimResAmount.text = "0";

            // Puts a resource visual of the awarded grade under the row's PFX root, then gives it
            // layer 15, unit scale and a smaller maximum particle size.
            GameObject ResObj = GE.Renders.CreateCompletedRes(GE.Player.AwardLvlUpResGrade.CurValue, Tr.FindChild("PFX root").transform, new Vector3(0, 0, 0));
            ResObj.layer = 15;
            ResObj.transform.localScale = new Vector3(1, 1, 1);

            ResObj.GetComponent<ParticleRenderer>().maxParticleSize = 0.3f;
        }
    }




    /// <summary>
    /// Prepare all before show
    /// </summary>
    public override void Prepare()
    {
        // Resets the window before it is shown: the OK button stays hidden and the cancel panel
        // shown until the animation ends, the cameras are hidden, the label shows Level + 1
        // because Level rises only in ButOkClick, the rewards are rebuilt and the animation
        // starts.
        GE.GUI.UnfocusedCurPage();

        AnimButOK.SetActive(false);
        AnimPanelCancelAnim.SetActive(true);


        // Hide visible text
        GE.GUI.SetCamsVisible(false);

        // Lvl
        base.gameObject.transform.FindChild("Window/Content/Level value").GetComponent<UILabel>().text = "" + (GE.Player.Level + 1);

        // Rewards
        GenerateRewardsList();

        AnimStep = 0;
        // Initial wait before step 1 reveals the first row.
        AnimTime = 0.8f;
    }




    /// <summary>
    /// Show page with start options
    /// </summary>
    public override void ShowPage()
    {
        // A call while the window is visible is ignored, so the rewards and animation are not
        // rebuilt during a show.
        if (base.gameObject.activeSelf)
        {
            return;
        }

        Prepare();

        base.gameObject.SetActive(true);
    }






    


    void FixedUpdate()
    {

        // Handles one step per fixed tick. Inside FixedUpdate, Unity's Time.deltaTime returns the
        // fixed timestep. Reveal steps play a tween and arm a 0.2 s wait, and count steps add
        // AnimSpeed to AnimCurValue on each tick until they reach their target.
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

                    // Counts the base in about 40 ticks: a base of 1000 gives a speed of 26 and
                    // reaches 1000 on the 39th tick, where it is clamped. The +1 keeps the speed
                    // positive when the base is below 40 or zero.
                    AnimSpeed = VarMoneyDef / 40 + 1;
                    AnimCurValue = 0;
                }
                break;

            // Show money Def 
            case 3:
                AnimCurValue += AnimSpeed;
                // The clamp makes the label end on the exact value.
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

                    // The target for step 7 is whatever step 3 reached plus the player bonus.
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
                // The last money count targets the stored total, which equals the previous target
                // plus the patron bonus.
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
                    // Reuses AnimCurValue as the resource counter, with 0.25 s before the first
                    // increment.
                    AnimTime = 0.25f;

                    AnimStep++;
                    AnimCurValue = 0;
                }
                break;

            // Show extra res count
            case 13:
                AnimTime -= Time.deltaTime;
                if (AnimTime < 0)
                {
                    // Resources count up by one every 0.4 s: an amount of 3 shows 1, 2 and 3 at
                    // about 0.25, 0.65 and 1.05 s.
                    AnimTime = 0.4f;

                    AnimCurValue++;
                    // The first tick already shows 1; with an amount of zero there is no resource
                    // row, and the step advances.
                    if (AnimCurValue >= VarResAmount)
                    {
                        AnimCurValue = VarResAmount;
                        AnimTime = AnimTimeConst;
                        AnimStep++;
                    }
                    if (AnimResAmount != null) AnimResAmount.text = "" + AnimCurValue;
                }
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
                // The end state matches CancelAnim: OK is available, the cancel panel is gone and
                // the step is idle.
                AnimButOK.SetActive(true);
                AnimPanelCancelAnim.SetActive(false);
                AnimStep = -1;
                break;
        }
    }




    void Update()
    {
        // Each timer counts down in frame time. When it expires it is reloaded with its delay plus
        // up to half a second either way, and one firework spawns under FireworksRoot at a random
        // local position. The first kind is placed further back (z 4400) and spread wider than the
        // second.
        FireworksFTime1 -= Time.deltaTime;
        if (FireworksFTime1 < 0)
        {
            FireworksFTime1 = FireworksDelay1 + UnityEngine.Random.Range(-0.5f, 0.5f);

            Transform FT = (Instantiate(FireworksPref1) as GameObject).transform;
            FT.parent = FireworksRoot;
            FT.localPosition = new Vector3(UnityEngine.Random.Range(-3300.0f, 3300.0f), UnityEngine.Random.Range(660.0f, 2000.0f), 4400.0f);
        }

        FireworksFTime2 -= Time.deltaTime;
        if (FireworksFTime2 < 0)
        {
            FireworksFTime2 = FireworksDelay2 + UnityEngine.Random.Range(-0.5f, 0.5f);

            Transform FT = (Instantiate(FireworksPref2) as GameObject).transform;
            FT.parent = FireworksRoot;
            FT.localPosition = new Vector3(UnityEngine.Random.Range(-2000.0f, 2000.0f), UnityEngine.Random.Range(460.0f, 1200.0f), 2734.0f);
        }

    }

}
