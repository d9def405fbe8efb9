using UnityEngine;

using I2.Loc;

///<summary>
/// class implement UI page Generator
///</summary>
public class TPageGenerator:TBasePage
{
//--Public members

//Upgrade panel
	public UILabel CurLvlText;
	public UILabel CurLvlChargeSpeed;
	public UILabel NextLvlChargeSpeed;
	public GameObject ButUpgradeLockRoot;
	public UILabel  ButUpgradeCostLabel;
	public GameObject ButUpgradeShine;

	public TweenPosition ButPanelTween;
	public TweenPosition DescrPanelTween;
	public GameObject RootHideableObjs;

    public BuffButton m_BuffButton;

    //SpecUpgrade panel
	public GameObject SpecUpgradeContentBuyed;
	public GameObject SpecUpgradeContentNotBuyed;
	public GameObject SpecUpgradeIconBuyed;
	public UILabel SpecUpgradeLevelBuyed;
	public UILabel SpecUpgradeLevelNotBuyed;
	public GameObject SpecUpgradeIconNotBuyed;
	public GameObject SpecUpgradeWindow;
	public GameObject SpecUpgradeButUpgrade;
	public GameObject SpecUpgradeButLockUpgrade;
	public UILabel SpecUpgradeLabTicketsCount;

    //PRIVATE MEMBERS

    Buff m_Buff;
    bool m_IsBuffLastUpdateEnabled;

    [SerializeField]
    BuyBuffPopup m_BuyBuffPopup;

    [SerializeField]
    GameObject m_GeneratorVisual;

//--Public methods
    /// <summary>
    /// Object disable
    /// </summary>
    public override void HidePage()
	{
		// Moves the GUI root to the generator effects and turns off the isometric camera while the
		// page is open. HidePage puts the root back at the origin and turns the camera on again.
		GE.GUI.GUIMainRoot.position = new Vector3(0,0,0);
		GE.GUI.IsometricCam.SetActive(true);
		DescrPanelTween.PlayReverse();
		ButPanelTween.PlayReverse();
		RootHideableObjs.SetActive(false);
		m_GeneratorVisual.SetActive(true);
	}
    /// <summary>
    /// Hide SpecUpgrade window
    /// </summary>
    public void HideSpecUpgradeWindow()
	{
		SpecUpgradeWindow.SetActive(false);	
	}
    /// <summary>
    /// Enable gameobject,set active ui elements for page type
    /// </summary>
    public override void ShowPage()
	{
		HideSpecUpgradeWindow();
		GE.GUI.GUIMainRoot.position = GE.Player.RootGeneratorEffects.position;
		GE.GUI.IsometricCam.SetActive(false);
		gameObject.SetActive(true);
		Prepare();
		DescrPanelTween.gameObject.SetActive(true);
		ButPanelTween.gameObject.SetActive(true);
		DescrPanelTween.PlayForward();
		ButPanelTween.PlayForward();
		RootHideableObjs.SetActive(true);
	}
	public void ShowSpecUpgradeWindow()
	{
		SpecUpgradeWindow.SetActive(true);
		if (GE.Map.Generator.SpecUpgradeVolume>=TGenerator.SpecUpgradeVolumeMax)
		{
			SpecUpgradeContentBuyed.SetActive(true);
			SpecUpgradeContentNotBuyed.SetActive(false);
		}
		else 
		{
			SpecUpgradeContentBuyed.SetActive(false);
			SpecUpgradeContentNotBuyed.SetActive(true);
			SpecUpgradeLabTicketsCount.text = GE.Player.Tickets.ToString();
			// The special upgrade button stays locked while the player holds fewer than 20
			// tickets.
			SpecUpgradeButLockUpgrade.SetActive(GE.Player.Tickets<20);
		}
	}
    /// <summary>
    /// Button upgrade callback
    /// </summary>
    public void ButUpgradeClick()
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
		GE.Map.Generator.Upgrade();
		UpdateInfoPanel();
		// Refreshes the money shown in the top panel after the upgrade.
		GE.GUI.PanelTop.UpdateMoney(0,false);
	}
    /// <summary>
    /// Button upgrade lock  callback
    /// </summary>
    public void ButUpgradeLockClick()
	{
		// The true flag, compared with false after a real upgrade, goes with the not-enough-money
		// message shown next.
		GE.GUI.PanelTop.UpdateMoney(0,true);
		GE.GameMsg.AddMsg(TMessage.NotEnoughMoney);
	}
    /// <summary>
    /// Button upgrade special
    /// </summary>
    public void ButSpecUpgradeClick()
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
		GE.Map.Generator.BuySpecUpgrade();
		HideSpecUpgradeWindow();
		// Prepare runs again so the icons show the new special upgrade state.
		Prepare();
	}
    /// <summary>
    /// Redesign GUI. Set active content for current level
    /// </summary>
    public override void Prepare()
	{
		if (GE.Map.Generator.SpecUpgradeVolume>=TGenerator.SpecUpgradeVolumeMax)
		{
			SpecUpgradeIconBuyed.SetActive(true);
			SpecUpgradeLevelBuyed.gameObject.SetActive(true);
			SpecUpgradeIconNotBuyed.SetActive(false);
			SpecUpgradeLevelNotBuyed.gameObject.SetActive(false);
			SpecUpgradeLevelBuyed.text = GE.Map.Generator.GetSpecUpgradeVolumeNextLevel().ToString();
		}
		else
		{
			SpecUpgradeIconBuyed.SetActive(false);
			SpecUpgradeLevelBuyed.gameObject.SetActive(false);
			SpecUpgradeIconNotBuyed.SetActive(true);
			SpecUpgradeLevelNotBuyed.gameObject.SetActive(true);
			SpecUpgradeLevelNotBuyed.text = GE.Map.Generator.GetSpecUpgradeVolumeNextLevel().ToString();
		}
		UpdateInfoPanel();

        m_Buff = GE.Buffs.GetBuff(BuffType.Generator);
        if (m_Buff.IsAvailable())
        {
            m_BuffButton.gameObject.SetActive(true);
            m_BuffButton.SetContent(m_Buff);
        }
        else
        {
            m_BuffButton.gameObject.SetActive(false);
        }

        // Any open buy popup closes on every refresh, and the generator visual comes back.
        HideBuyBuffPopup();
	}
    public void UpdateInfoPanel()
	{
		CurLvlText.text = GE.Map.Generator.Level.ToString()+" "+I2.Loc.LocalizationManager.GetTermTranslation("Menu/level");
		CurLvlChargeSpeed.text = GE.Map.Generator.ChargeSpeed+" ";
		
        //Multiple buff values from buildings
        int _buffValue = (GE.Buffs.m_GeneratorChargeCoef == 0)? 1 : GE.Buffs.m_GeneratorChargeCoef;

        //Calculate additional generate speed. Buff value * ((the base value of the next level + the sum of the bonuses from the factory + bonus from special upgrade) apply a bonus if you receive from the mines
        int S = GE.Formulas.GeneratorChargeSpeed(GE.Map.Generator.Level+1)+GE.Map.Generator.ChargeBonus;
        int specUpgradeValue = GE.Map.Generator.GetSpecUpgradeVolumeValue(GE.Map.Generator.SpecUpgradeVolume);
        S = (S + specUpgradeValue)*_buffValue;
		// The label shows the gain, not the total: the next-level speed with bonuses, minus the
		// current speed. For example, (100 + 10 + 5) * 2 - 180 gives +50.
		S -= GE.Map.Generator.ChargeSpeed;
		NextLvlChargeSpeed.text = string.Format("+{0} ", S);
		//Cost
		long Cost = GE.Formulas.GeneratorUpgradeCost(GE.Map.Generator.Level+1);
		ButUpgradeCostLabel.text = GE.Misc.ShortMoneyText(Cost);
		ButUpgradeLockRoot.SetActive(GE.Player.Money<Cost);
		//Upgrade quest		
		TQuest q = GE.QM.FindQuest(EQuestType.UpgradeGenerator);
		if (q==null) {ButUpgradeShine.SetActive(false);}
		else 
		{
			// For an upgrade quest, the shine lights only when the player can pay for every
			// upgrade the quest still needs, one after another at rising levels. For example,
			// needing 2 more adds the costs for Level+1 and Level+2.
			int Times = (int)(q.ValueNeed-q.Value); //Need upgrades count
			long MoneyNeedSum = 0;
			for (int i=0; i<Times; i++) 
				MoneyNeedSum += GE.Formulas.GeneratorUpgradeCost(GE.Map.Generator.Level+1+i);
			ButUpgradeShine.SetActive(GE.Player.Money>=MoneyNeedSum);
		}
	}
    /// <summary>
    /// Hide BuyBuffPopup
    /// </summary>
    public void HideBuyBuffPopup()
    {
        m_BuyBuffPopup.gameObject.SetActive(false);
        m_GeneratorVisual.SetActive(true);
    }
    /// <summary>
    /// Show BuyBuffPopup
    /// </summary>
    public void ShowBuyBuffPopup()
    {
        m_BuyBuffPopup.gameObject.SetActive(true);
        m_BuyBuffPopup.SetContent(m_Buff);
        m_GeneratorVisual.SetActive(false);
    }
    /// <summary>
    /// Auto-update the buff information 
    /// </summary>
    private void Update()
    {
        //Automatic update buff if buff is kicked
        if (m_Buff == null || GE.GUI.CurPage != TGuiPageType.Generator)
            return;

        // When the buff turns from on to off, the page is rebuilt once through ShowPage, which
        // hides the buff button if it is no longer available. The flag then stops the rebuild from
        // repeating every frame.
        if (m_IsBuffLastUpdateEnabled && !m_Buff.m_Enable)
        {
            ShowPage();
            m_IsBuffLastUpdateEnabled = false;
        }
        else if (m_Buff.m_Enable)
        {
            m_IsBuffLastUpdateEnabled = true;
        }
    }
}
