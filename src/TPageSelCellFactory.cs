/*
 * Drives the screen for the factory on the selected map cell. It shows the factory's state
 * (building, waiting for energy, charging, working, complete) and lets the player pay money and
 * stored resources toward the next level or the next grade, spend speed-up points, and buy
 * add-ons. ShowPage calls Prepare, which refreshes the info panels and optionally opens the
 * upgrade window, whose contents come from UpdateInfoUpgradeWindow and the three
 * PrepareInfoUpgrade methods. Each button handler changes the factory, store or player through GE,
 * then redraws through Prepare or the matching update method and saves. Update redraws the timers
 * only while this page is the current GUI page, and every method works on GE.Map.SelCell.Factory
 * and GE.Game2048.BoostFactoryDelta.
 */
using UnityEngine;
using System;

public class TPageSelCellFactory : TBasePage
{
public int PointsPerEnergyCharge = 1;
/// <summary>
/// Speed-up points charged per second of remaining charge time; UpdateBoostChargeText and
/// ButBoostChargeClick use it to convert seconds to points and back, so with 5, three seconds of
/// charging cost 15 points.
/// </summary>
public int PointsPerEnergyChargeLeftTime = 5;

/// <summary>
/// Start and ShowPage both check this flag, so Init runs once whichever of them is reached first.
/// </summary>
private bool m_Inited;
// PUBLIC
	public bool IsBuilded;

	public UILabel TimelLeftText;
	public UISlider TimelProgressBar;
	public GameObject WorkTimePic;
	public GameObject WorkEnergyPic;

	public UILabel FullSpeedUpPoints;
	public UILabel FullSpeedUpPercent;
	public UILabel SpeedUpCurPoint;

	public I2.Loc.Localize StatusText;
	public UILabel NameText;

	public GameObject HighlightShowUpgradeWindow;
	public GameObject RootResChangeWindow;
	public GameObject RootUpgradeWindow;

	public UILabel UpgradeNewLevelLabel;
	public UILabel UpgradeCurLevelLabel2;
	public UILabel UpgradeCurLevelLabel;
	public UILabel UpgradeCurEnergyLabel;
	public UILabel UpgradeCurTimeLabel;
	public UILabel UpgradeCurAmountLabel;
	public UILabel UpgradeNewEnergyLabel;
	public UILabel UpgradeNewTimeLabel;
	public UILabel UpgradeNewAmountLabel;
	public UISlider UpgradeCostBar;
	public UILabel UpgradeCostSteps;
	public UISlider UpgradeCostResBar;
	public UILabel UpgradeCostResSteps;
	public Transform UpgradeCostResPFXRoot;
	public GameObject ButUpgradeShine;

	public GameObject ContentUpgrade;
	public GameObject ContentIncGrade;

	public GameObject UpgradeLvlupContent;
	public GameObject UpgradeTransContent;

	/// <summary>
	/// ShowUpgradeWindow sets this to true and HidePage clears it.
	/// </summary>
	public bool IsLastVisUpgradeWindow;

	public GameObject UpgradeLabMax;

	public I2.Loc.Localize TransNewGradeLab;
	public Transform TransRootButs;
	public GameObject TransPrefBut;
	public GameObject TransLabMax;

	public GameObject TransEnafLevelRoot;
	public GameObject TransNotEnafLevelRoot;

// Auto send
	public UILabel AutoSendCostLabel;
	public GameObject AutoSendBut;
	public GameObject AutoSendButLock;
	public GameObject AutoSendBuyedLabel;
	public GameObject AutoSendPanel;
	public UIButton AutoSendPic;
	public GameObject AutoSendQickButs;
	public UIToggle AutoSendToggle;

// Auto charge
	public UILabel AutoChargeCostLabel;
	public GameObject AutoChargeBut;
	public GameObject AutoChargeButLock;
	public GameObject AutoChargeBuyedLabel;
	public GameObject AutoChargePanel;
	public UIButton AutoChargePic;
	public UIToggle AutoChargeToggle;

// Inc production
	public UILabel IncProdCostLabel;
	public GameObject IncProdBut;
	public GameObject IncProdButLock;
	public GameObject IncProdBuyedLabel;
	public GameObject IncProdPanel;
	public UIButton IncProdPic;
	public UIToggle IncProdToggle;
	public UILabel IncProdLevel;
	public UILabel IncProdTotalValue;

// Panels
	public TweenPosition ChargePanelTween;
	public TweenPosition TimeLeftPanelTween;
	public TweenPosition BoostPanelTween;

	public GameObject RootHideableObjs;
	public GameObject ButForce;

	public GameObject AnimPicWork;

	public GameObject ResChangePrefListBut;
	public UIGrid ResChangeRootList;

	void Start()
	{
		if (!m_Inited)
			Init();
	}

	/// <summary>
	/// Hides the three add-on panels. ShowAutoSendPanel, ShowAutoChargePanel and ShowIncProdPanel
	/// switch their toggles on only while the matching panel is inactive.
	/// </summary>
	void Init()
	{
		m_Inited = true;

		AutoSendPanel.gameObject.SetActive(false);
		AutoChargePanel.gameObject.SetActive(false);
		IncProdPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays the three info tweens backward and hides the hideable root, but leaves this page's own
	/// GameObject active.
	/// </summary>
	public override void HidePage()
	{
		IsLastVisUpgradeWindow = false;

		TimeLeftPanelTween.PlayReverse();
		BoostPanelTween.PlayReverse();
		ChargePanelTween.PlayReverse();

		RootHideableObjs.SetActive(false);
	}

	/// <summary>
	/// The page is activated before Init and Prepare, so the widgets are filled while active, and
	/// the hideable root is revealed only after they hold current values.
	/// </summary>
	public override void ShowPage()
	{
		gameObject.SetActive(true);

		if (!m_Inited)
			Init();

		Prepare();

		RootHideableObjs.SetActive(true);
	}

	/// <summary>
	/// NewRes comes from the resource change list that ShowResChangeWindow builds. The cell's
	/// renders are rebuilt so the map shows the new resource.
	/// </summary>
	public void ButChangeResClick(int NewRes)
	{
		RootResChangeWindow.SetActive(false);

		GE.Map.SelCell.Factory.ChangeProductionResGrade(NewRes);

		GE.Renders.FullRecreateRendersFromCell(GE.Map.SelCell.ID);
	}

	public void ButBackFromUpdateWindowClick()
	{
		GE.Navigation.GoToSelCell(); 
	}

	/// <summary>
	/// Pays stored resource toward converting the factory to the next grade. Res is read from the
	/// TTagInt that UpdateInfoUpgradeWindow puts on each row. For example, with a cost of 100, 30
	/// already paid and 50 in store, the partial branch moves all 50, leaving 80 paid and the store
	/// at 0. With 120 in store it moves 70, leaving 100 paid and 50 in store.
	/// </summary>
	public void ButTransformIncResClick(Transform But)
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click);

		int Res = But.GetComponent<TTagInt>().TagInt;
		TFactory Factory = GE.Map.SelCell.Factory;

		int CostRes = GE.Formulas.FactoryTransformCostRes(Factory.GradeFactory, Res);
		// Zero or less means this resource is already paid. Nothing is taken, and the method goes
		// straight to redrawing the row.
		int UpgradeRes = CostRes - Factory.PaidTransRes[Res];
		int StoreRes = GE.Map.Base.GetResAmount(Res);

		if (UpgradeRes > 0)
		{
			if (StoreRes > 0)
			{
				// A store holding the amount needed, or more, pays it in full here, behind the rank
				// check.
				if (StoreRes >= UpgradeRes)
				{
                    // Counts the resource types 0..GradeFactory still unpaid. The current one is
                    // always among them here, so a count below 2 means this payment would finish
                    // the set. If the player's rank is below GradeFactory + 1, the method shows
                    // the rank message and returns before anything is taken.
                    int UnpaidResTypeCount = 0;
                    for (int i = 0; i <= Factory.GradeFactory; i++)
                    {
                        if (Factory.PaidTransRes[i] < GE.Formulas.FactoryTransformCostRes(Factory.GradeFactory, i))
                            UnpaidResTypeCount++;
                    }
                    if (UnpaidResTypeCount < 2 && GE.Player.Rank < GE.Map.SelCell.Factory.GradeFactory + 1)
                    {
                        // Increase max rank
                        GE.GameMsg.AddMsg(TMessage.IncreaseRank);
                        
                        GE.GUI.PanelTop.UpdateRank(true);
                        return;
                    }

					GE.Map.Base.AddResAmount(Res, -UpgradeRes);
					Factory.PaidTransRes[Res] += UpgradeRes;
				}
				else
				{
					// The partial payment takes the whole store and does not run the rank check.
					Factory.PaidTransRes[Res] += StoreRes;
					GE.Map.Base.SetResAmount(Res, 0);
				}

				// Runs after either payment branch, so the store totals are recalculated and saved
				// before the row is redrawn.
				GE.Map.Base.RecalculateStore();
				GE.Map.Base.Save();
			}
			else
			{
				// With an empty store the method returns here, so the row is not redrawn and the
				// factory is not saved.
				GE.GameMsg.AddMsg(TMessage.NoThisResOnStore);
				return;
			}
		}

		// Redraws only the clicked row, for example 80 of 100 gives a bar value of 0.8.
		But.FindChild("Steps").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Factory.PaidTransRes[Res]) + " / " + GE.Misc.ShortMoneyText(CostRes);
		But.FindChild("Progress Bar").GetComponent<UISlider>().value = (float)Factory.PaidTransRes[Res] / (float)CostRes;

		Transform butInc = But.FindChild("Button inc");
		// The increment button's background and glow stay visible until the row is paid exactly.
		butInc.FindChild("Background").gameObject.SetActive(Factory.PaidTransRes[Res] != CostRes);
		butInc.FindChild("Shine").gameObject.SetActive(Factory.PaidTransRes[Res] != CostRes);
		butInc.FindChild("Shine anim").gameObject.SetActive(Factory.PaidTransRes[Res] != CostRes);

		// Transform to next grade
		bool isCompleteTransf = true;
		// The transformation is complete only when every resource type from 0 to GradeFactory is
		// fully paid.
		for (int i = 0; i <= Factory.GradeFactory; i++)
		{
			if (Factory.PaidTransRes[i] < GE.Formulas.FactoryTransformCostRes(Factory.GradeFactory, i))
			{
				isCompleteTransf = false;
				break;
			}
		}

		// The factory must also be at LevelFireCount. The player's rank must be at least
		// GradeFactory + 1, so a grade 2 factory needs rank 3.
		if (isCompleteTransf && Factory.Level == GE.Const.Factory.LevelFireCount)
		{
            if (GE.Player.Rank < GE.Map.SelCell.Factory.GradeFactory + 1)
            {
                // Increase max rank
                GE.GameMsg.AddMsg(TMessage.IncreaseRank);
                
                GE.GUI.PanelTop.UpdateRank(true);
            }
            else
            {
				// After TransformToNextGrade, Prepare runs without the flag and so leaves the
				// upgrade window closed for the new grade.
				GE.Map.SelCell.Factory.TransformToNextGrade();
				GE.QM.AddProgress(EQuestType.BuildTransfFactory, 1);
				GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

				RootUpgradeWindow.SetActive(false);
				Prepare();

				// Default Upgrade !!!
				GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

				// Spawns the transformation effect as a child of the cell's collider, 0.2 units
				// above it.
				Transform Anim = (UnityEngine.Object.Instantiate(GE.Renders.PrefFactoryTransform) as GameObject).transform;
				Anim.gameObject.SetActive(true);
				Anim.parent = GE.Map.SelCell.Collider.transform;
				Anim.localPosition = new Vector3(0, 0.2f, 0);
            }
		}

		GE.GUI.PanelTop.UpdateMoney(0); 

		// Saves the paid amounts even when no transformation happened, so partial payments
		// persist.
		Factory.Save();
	}

	/// <summary>
	/// Checks no cost before acting. At or above LevelFireCount it transforms the grade, otherwise
	/// it raises the level, then Prepare(true) reopens the upgrade window with the new values.
	/// </summary>
	public void ButUpgradeClick()
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

		if (GE.Map.SelCell.Factory.Level >= GE.Const.Factory.LevelFireCount)
        {
			GE.Map.SelCell.Factory.TransformToNextGrade();
			GE.QM.AddProgress(EQuestType.BuildTransfFactory, 1);
		}
        else
        {
			GE.Map.SelCell.Factory.Upgrade();
			GE.QM.AddProgress(EQuestType.UpgradeFactory, 1);
		}

		Prepare(true);

		GE.GUI.PanelTop.UpdateMoney(0);
	}

	/// <summary>
	/// Pays money toward the next level. For example, with a cost of 1000, 400 paid and 700 in
	/// hand, 600 is needed, so the player keeps 100 and paid reaches 1000.
	/// </summary>
	public void ButUpgradeIncMoneyClick()
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click);

		TFactory Factory = GE.Map.SelCell.Factory;

		int NewLevel = Factory.Level + 1;
		long UpgradeCost = GE.Formulas.FactoryUpgradeCost(Factory.GradeFactory, NewLevel);
		long UpgradeMoney = UpgradeCost - Factory.PaidUpgradeMoney;

		// If the player holds exactly the amount needed, the else branch runs, which moves the
		// same amount and leaves money at 0.
		if (GE.Player.Money > UpgradeMoney)
		{
			GE.Player.Money -= UpgradeMoney;
			Factory.PaidUpgradeMoney += UpgradeMoney;
		}
		else
		{
			Factory.PaidUpgradeMoney += GE.Player.Money;
			GE.Player.Money = 0;
		}

		// UpdateButUpgradeInfo
		UpgradeCostSteps.text = GE.Misc.ShortMoneyText(Factory.PaidUpgradeMoney) + " / " + GE.Misc.ShortMoneyText(UpgradeCost);
		// The paid long is cast to float, so the bar gets a fraction rather than integer division.
		UpgradeCostBar.value = (float)Factory.PaidUpgradeMoney / UpgradeCost;
		Transform root = UpgradeCostBar.transform.parent;
		root.FindChild("Button inc/Background").gameObject.SetActive(Factory.PaidUpgradeMoney != UpgradeCost);
		root.FindChild("Button inc/Shine").gameObject.SetActive(Factory.PaidUpgradeMoney != UpgradeCost);
		root.FindChild("Button inc/Shine anim").gameObject.SetActive(Factory.PaidUpgradeMoney != UpgradeCost);

		// Check can upgrade
		if (Factory.PaidUpgradeMoney >= UpgradeCost && Factory.PaidUpgradeRes >= GE.Formulas.FactoryUpgradeCostRes(Factory.GradeFactory, NewLevel))
		{
			// Prepare(true) keeps the upgrade window open with the new level, and the level
			// label's scale tween marks the change.
			GE.Map.SelCell.Factory.Upgrade();
			GE.QM.AddProgress(EQuestType.UpgradeFactory, 1);

			Prepare(true);

			UpgradeCurLevelLabel.GetComponent<TweenScale>().PlayForward();
			GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
		}

		GE.GUI.PanelTop.UpdateMoney(0); 

		// Money moved between player and factory, so both are saved.
		Factory.Save();
        GE.Player.Save();
	}

	/// <summary>
	/// Pays stored resource toward the next level, and the resource type is the factory's own
	/// GradeFactory. For example, with a cost of 50, 20 paid and 40 in store, 30 is taken, leaving
	/// 10 in store and 50 paid. A store of exactly 30 goes to the else branch, which gives the same
	/// result.
	/// </summary>
	public void ButUpgradeIncResClick()
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click);

		TFactory Factory = GE.Map.SelCell.Factory;

		int NewLevel = Factory.Level + 1;
		int UpgradeCost = GE.Formulas.FactoryUpgradeCostRes(Factory.GradeFactory, NewLevel);
		int UpgradeRes = UpgradeCost - Factory.PaidUpgradeRes;
		int StoreRes = GE.Map.Base.GetResAmount(Factory.GradeFactory);

		// Get Resource from store
		if (StoreRes > 0)
		{
			if (StoreRes > UpgradeRes)
			{
				GE.Map.Base.AddResAmount(Factory.GradeFactory, -UpgradeRes);
				Factory.PaidUpgradeRes += UpgradeRes;
			}
			else
			{
				Factory.PaidUpgradeRes += StoreRes;
				GE.Map.Base.SetResAmount(Factory.GradeFactory, 0);
			}
			
			GE.Map.Base.RecalculateStore();
			GE.Map.Base.Save();

		}
		else
		{
			// With an empty store the method returns here, so the labels are not redrawn and
			// nothing is saved.
			GE.GameMsg.AddMsg(TMessage.NoThisResOnStore);
			return;
		}

		// UpdateButUpgradeInfo
		UpgradeCostResSteps.text = GE.Misc.ShortMoneyText(Factory.PaidUpgradeRes) + " / " + GE.Misc.ShortMoneyText(UpgradeCost);
		UpgradeCostResBar.value = (float)Factory.PaidUpgradeRes / UpgradeCost;

		Transform root = UpgradeCostResPFXRoot.parent;
		root.FindChild("Background").gameObject.SetActive(Factory.PaidUpgradeRes != UpgradeCost);
		root.FindChild("Shine").gameObject.SetActive(Factory.PaidUpgradeRes != UpgradeCost);
		root.FindChild("Shine anim").gameObject.SetActive(Factory.PaidUpgradeRes != UpgradeCost);

		// Check can upgrade
		if (Factory.PaidUpgradeMoney >= GE.Formulas.FactoryUpgradeCost(Factory.GradeFactory , NewLevel) && Factory.PaidUpgradeRes >= UpgradeCost)
		{
			GE.Map.SelCell.Factory.Upgrade();
			GE.QM.AddProgress(EQuestType.UpgradeFactory, 1);

			Prepare(true);

			UpgradeCurLevelLabel.GetComponent<TweenScale>().PlayForward();
			GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
		}

		GE.GUI.PanelTop.UpdateMoney(0);

		// Only the factory is saved here, because the player's money is untouched.
		Factory.Save();
	}

	/// <summary>
	/// Buys auto charge without checking the cost here; PrepareInfoUpgradeAutoCharge shows
	/// AutoChargeButLock when money is short. Prepare with no flag closes the upgrade window, so
	/// ShowUpgradeWindow reopens it to show the bought state, then the cell's upgrade renders are
	/// redrawn.
	/// </summary>
	public void ButUpgradeAutoChargeClick()
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

		GE.Map.SelCell.Factory.AddUpgradeAutoCharge();
		
		Prepare();
		GE.GUI.PanelTop.UpdateMoney(0);
        ShowUpgradeWindow();
		
		GE.Renders.UpdateUpgrades(GE.Map.SelCell.ID);
	}

	/// <summary>
	/// Works like ButUpgradeAutoChargeClick, but for auto send.
	/// </summary>
	public void ButUpgradeAutoSendClick()
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

		GE.Map.SelCell.Factory.AddUpgradeAutoSend();

		Prepare();
		GE.GUI.PanelTop.UpdateMoney(0);
        ShowUpgradeWindow();
		
		GE.Renders.UpdateUpgrades(GE.Map.SelCell.ID);
	}

	/// <summary>
	/// Unlike the other two add-ons, this one does not refresh the top money panel.
	/// PrepareInfoUpgradeIncProd prices it in tickets.
	/// </summary>
	public void ButUpgradeIncProdClick()
	{
		GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

		GE.Map.SelCell.Factory.BuySpecUpgrade();
		
		Prepare();
		ShowUpgradeWindow();
		
		GE.Renders.UpdateUpgrades(GE.Map.SelCell.ID);
	}

	/// <summary>
	/// Always reports a lack of money, whatever the locked button.
	/// </summary>
	public void ButUpgradeLockClick()
	{
		GE.GUI.PanelTop.UpdateMoney(0, true);
		GE.GameMsg.AddMsg(TMessage.NotEnoughMoney);
	}

	/// <summary>
	/// PrepareInfoUpgradeAutoSend locks the button both when money is short and when there is no
	/// license. This handler tells the two cases apart and reports a missing license only when the
	/// money would cover the cost.
	/// </summary>
	public void ButUpgradeLockAutoSendClick()
	{
		long UpgradeMoney = GE.Formulas.AutoSendUpgradeCost();

		if (UpgradeMoney > GE.Player.Money)
		{
			GE.GUI.PanelTop.UpdateMoney(0, true);
			GE.GameMsg.AddMsg(TMessage.NotEnoughMoney); 
		}
		else
		{
			GE.GameMsg.AddMsg(TMessage.NotEnoughLicense);
		}
	}

	/// <summary>
	/// Spends enough points to finish production, capped by the player's points, and hands charging
	/// factories to ButBoostChargeClick. For example, with ProduceTime 100, FTime 40 and a delta of
	/// 25, it needs ceil(60 / 25) = 3 points. A player with 2 spends both and FTime becomes 90.
	/// </summary>
	public void ButUseMaxPoint()
	{
		if (GE.Player.SpeedUpPoints < 1)
			return;

		if (GE.Map.SelCell != null)
		{
			// Factory
			if (GE.Map.SelCell.Factory.State == TFactoryState.Charging)
			{
				ButBoostChargeClick();
				return;
			}

			int points = Mathf.CeilToInt((GE.Map.SelCell.Factory.ProduceTime - GE.Map.SelCell.Factory.FTime) / GE.Game2048.BoostFactoryDelta);
				
			if (points > GE.Player.SpeedUpPoints)
				points = GE.Player.SpeedUpPoints;
				
			GE.Player.SpeedUpPoints -= points;
			// FTime can pass ProduceTime, for example 40 + 3 × 25 = 115, and UpdateWorkTimeText
			// clamps the time left at 0.
			GE.Map.SelCell.Factory.FTime += GE.Game2048.BoostFactoryDelta * points;

			GE.QM.AddProgress(EQuestType.ForceFactoryWork, 1);
		}
	}

	/// <summary>
	/// Main refresh, called on show and after most actions. With showUpgradeWindow set it opens and
	/// fills the upgrade window, otherwise it closes it. The resource change window is always
	/// closed.
	/// </summary>
	public void Prepare(bool showUpgradeWindow = false)
	{
		GE.GUI.CorrectForSquareScreen();

		GE.GUI.PanelFactory.ShowPage();
		GE.GUI.PanelFactory.ButsRoot.SetActive(true);

		// build
		IsBuilded = GE.Map.SelCell.Factory.State != TFactoryState.InBuilding;

		if (showUpgradeWindow)
			ShowUpgradeWindow();
		else
			RootUpgradeWindow.SetActive(false);

		RootResChangeWindow.SetActive(false);

		UpdateInfoNotUpgradeWindow();

		// BoostFactory
		GE.Game2048.BoostFactoryDelta = GE.Const.FactorySpeedUpSecInPoint + GE.Player.Level * GE.Const.FactorySpeedUpLvlCoef;
		if (GE.Game2048.BoostFactoryDelta < 1f)
			GE.Game2048.BoostFactoryDelta = 1f;

		// Runs after ShowUpgradeWindow has turned the highlight on, so the highlight ends off even
		// when Prepare(true) opens the window.
		HighlightShowUpgradeWindow.SetActive(false);
	}

	/// <summary>
	/// If auto charge is already bought, it shows the bought label; otherwise it shows the cost and
	/// locks the button while the player's money is below it.
	/// </summary>
	public void PrepareInfoUpgradeAutoCharge()
	{
		if (GE.Map.SelCell.Factory.AutoCharge)
		{   
			AutoChargeBuyedLabel.SetActive(true);
			AutoChargeBut.SetActive(false);
			AutoChargePic.normalSprite = "Auto charge buyed";
		}
		else
		{
			AutoChargeBuyedLabel.SetActive(false);
			AutoChargeBut.SetActive(true);

			long UpgradeMoney = GE.Formulas.AutoChargeUpgradeCost();

			AutoChargeCostLabel.text = GE.Misc.ShortMoneyText(UpgradeMoney);
			AutoChargeButLock.SetActive(GE.Player.Money < UpgradeMoney);
			AutoChargePic.normalSprite = "Auto charge";
		}
	}

	/// <summary>
	/// Auto send needs both a license (LicenseAutoSend &gt; 0) and enough money. Without a license,
	/// the button is locked and the quick buttons are shown; the quick buttons are hidden at the
	/// start of every call.
	/// </summary>
	public void PrepareInfoUpgradeAutoSend()
	{
		AutoSendQickButs.SetActive(false);
		
		if (GE.Map.SelCell.Factory.AutoSendRes)
		{   
			AutoSendBuyedLabel.SetActive(true);
			AutoSendBut.SetActive(false);
			AutoSendPic.normalSprite = "Auto send buyed";
		}
		else
		{
			AutoSendBuyedLabel.SetActive(false);
			AutoSendBut.SetActive(true);

			long UpgradeMoney = GE.Formulas.AutoSendUpgradeCost();

			AutoSendCostLabel.text = GE.Misc.ShortMoneyText(UpgradeMoney);

			if (GE.Player.LicenseAutoSend > 0)
			{
				if (GE.Player.Money >= UpgradeMoney)
				{
					AutoSendButLock.SetActive(false);
				}
				else 
				{
					AutoSendButLock.SetActive(true);
				}
			}
			else
			{     
				AutoSendButLock.SetActive(true);
				AutoSendQickButs.SetActive(true);
			}

			AutoSendPic.normalSprite = "Auto send";
		}
	}

	/// <summary>
	/// Shows the next volume level and the current total bonus. At SpecUpgradeVolumeMax it shows
	/// the bought state; otherwise it locks the button while the player's tickets are below the
	/// cost.
	/// </summary>
	public void PrepareInfoUpgradeIncProd()
	{	
		IncProdLevel.text = (GE.Map.SelCell.Factory.GetSpecUpgradeVolumeNextLevel()).ToString();
		IncProdTotalValue.text = "+" + GE.Map.SelCell.Factory.GetSpecUpgradeVolumeValue(GE.Map.SelCell.Factory.SpecUpgradeVolume).ToString();
		
		if (GE.Map.SelCell.Factory.SpecUpgradeVolume >= TFactory.SpecUpgradeVolumeMax)
		{   
			IncProdBuyedLabel.SetActive(true);
			IncProdBut.SetActive(false);
			IncProdPic.normalSprite = "Inc production buyed";
			IncProdLevel.color = new Color(209 / 255f, 238 / 255f, 248 / 255f);
		}
		else
		{
			IncProdBuyedLabel.SetActive(false);
			IncProdBut.SetActive(true);

			int UpgradeCost = GE.Formulas.IncProductionUpgradeCost();

			IncProdCostLabel.text = UpgradeCost.ToString();
			IncProdButLock.SetActive(GE.Player.Tickets < UpgradeCost);
			IncProdPic.normalSprite = "Inc production";
			IncProdLevel.color = new Color(246 / 255f, 216 / 255f, 21 / 255f);
		}
	}

	/// <summary>
	/// Rebuilds the resource choice list with one button for each grade 0..GradeFactory. Each
	/// button stores its index in the TTagInt on its Background and gets a particle preview of that
	/// resource.
	/// </summary>
	public void ShowResChangeWindow()
	{
		RootResChangeWindow.SetActive(true);

		Transform Root = ResChangeRootList.transform;

		// Walks backward so indexes stay valid while children are removed. Setting parent to null
		// detaches each old button at once, so it is no longer a child when the new ones are laid
		// out.
		for (int i = Root.childCount - 1; i >= 0; i--)
		{
			Transform child = ResChangeRootList.GetChild(i);
			
			GE.Destroy(child);
			child.parent = null;
		}

		UIScrollView sw = ResChangeRootList.transform.parent.GetComponent<UIScrollView>();
		sw.ResetPosition();
		
		for (int i = 0; i <= GE.Map.SelCell.Factory.GradeFactory; i++)
		{                                               
			GameObject obj = NGUITools.AddChild(ResChangeRootList.gameObject, ResChangePrefListBut);
			obj.name = "But" + i;
			Transform tr = obj.transform;
			
			// This position is only a starting point; Reposition at the end lays the grid out
			// again.
			tr.localPosition = new Vector3(i * -1, 0, 0);
      
      // PFX
      GameObject Anim = GE.Renders.CreateCompletedRes(i, tr.FindChild("PFXCenter").transform, new Vector3(0, 0, 0));
      Anim.layer = (int)ELayers.Particle12;
      Anim.transform.localScale = new Vector3(1, 1, 1);
      Anim.GetComponent<ParticleRenderer>().maxParticleSize = 0.2f;
      
			tr.FindChild("Background").GetComponent<TTagInt>().TagInt = i;
		}
		
		sw.ResetPosition();
		ResChangeRootList.Reposition();
	}

	/// <summary>
	/// Switches the factory panel to the short description subpage, then opens and fills the
	/// upgrade window.
	/// </summary>
	public void ShowUpgradeWindow()
	{
		IsLastVisUpgradeWindow = true;

		GE.GUI.PanelFactory.SwitchSubPage(TFactorySupPageType.ShortDescr, true);
		RootUpgradeWindow.SetActive(true);

		UpdateInfoUpgradeWindow();

		HighlightShowUpgradeWindow.SetActive(true);
	}

	public void HideAutoSendPanel()
	{
	}

	public void HideIncProdPanel()
	{
	}

	public void ShowAutoSendPanel()
	{
		if (!AutoSendPanel.activeSelf)
			AutoSendToggle.Set(true);
	}

	public void ShowAutoChargePanel()
	{
		if (!AutoChargePanel.activeSelf)
			AutoChargeToggle.Set(true);
	}

	public void ShowIncProdPanel()
	{
		if (!IncProdPanel.activeSelf)
			IncProdToggle.Set(true);
	}

	/// <summary>
	/// Does nothing unless this page is the current GUI page. If the selected cell or its factory
	/// is gone, it navigates back and returns before any field is read.
	/// </summary>
	void Update()
	{
		if (GE.GUI.CurPage != TGuiPageType.SelCellFactory)
			return;
		
		// Check for null
        if (GE.Map.SelCell == null || GE.Map.SelCell.Factory == null)
        {
			Debug.Log("SelCell or SelCell.Factory = null");
            GE.Navigation.GoBackFromSelCell();
            return;
        }
        
        GE.GUI.PanelFactory.SubPageShort.AnimPicEnergy.SetActive(GE.Map.SelCell.Factory.State == TFactoryState.Charging);
        AnimPicWork.SetActive(GE.Map.SelCell.Factory.State == TFactoryState.Working);
        
        switch (GE.Map.SelCell.Factory.State)
        {
            case TFactoryState.InBuilding:
                // The state is read again after the build timer is redrawn. Once it is no longer
                // InBuilding, Prepare redraws the whole page for the new state.
                UpdateBuildTimeText();
                if (GE.Map.SelCell.Factory.State != TFactoryState.InBuilding)
                    Prepare();

                break;
            case TFactoryState.NeedEnergy:
                break;
            case TFactoryState.Charging:
            	GE.GUI.PanelFactory.UpdateEnergy();
                UpdateBoostChargeText();
                break;
            case TFactoryState.Working:
                UpdateWorkTimeText();
                break;
            case TFactoryState.Complete:
                break;
        }
	}

	/// <summary>
	/// For example, BuildTime 60 and FTime 45.7 give 45 done and 15 left, with a bar value of 0.75.
	/// The time left is clamped at 0 after overruns.
	/// </summary>
	public void UpdateBuildTimeText()
    {
		int TimeDone = Mathf.FloorToInt(GE.Map.SelCell.Factory.FTime);
		int TimeLeft = GE.Map.SelCell.Factory.BuildTime - TimeDone; 

		if (TimeLeft < 0)
			TimeLeft = 0;

		TimelLeftText.text = GE.Gameplay.SecToMinSec(TimeLeft);
        TimelProgressBar.value = (float)TimeDone / GE.Map.SelCell.Factory.BuildTime;
    }	

	/// <summary>
	/// Sets the name from the grade's localized colour term and colour, then picks, per factory
	/// state, which of the three info tweens slide in and which status term shows. Active ends true
	/// only in InBuilding and is passed to SetActiveLocks.
	/// </summary>
	public void UpdateInfoNotUpgradeWindow()
	{
		// Info panel1
		TimeLeftPanelTween.gameObject.SetActive(true);
		BoostPanelTween.gameObject.SetActive(true);
		ChargePanelTween.gameObject.SetActive(true);
		
		NameText.text = I2.Loc.LocalizationManager.GetTermTranslation(GE.Const.Factory.ColorsText[GE.Map.SelCell.Factory.GradeFactory]) + " " + I2.Loc.LocalizationManager.GetTermTranslation("Names/amnecon");
		NameText.color = GE.Const.Factory.Colors[GE.Map.SelCell.Factory.GradeFactory];
		
		bool Active = true;
		
		switch (GE.Map.SelCell.Factory.State)
		{
		case TFactoryState.InBuilding: 
			Active = true;
			
			BoostPanelTween.PlayReverse();
			ChargePanelTween.PlayReverse();
			
			TimeLeftPanelTween.PlayForward();
			
			ButForce.SetActive(false);
			
			WorkTimePic.SetActive(true);
			WorkEnergyPic.SetActive(false);
			UpdateBuildTimeText();
			
			StatusText.SetTerm("FactoryStatus/Construction"); 
			break;
		case TFactoryState.NeedEnergy: 
			Active = false;
			
			ChargePanelTween.PlayForward();
			BoostPanelTween.PlayReverse();
			TimeLeftPanelTween.PlayReverse();
			
			StatusText.SetTerm("FactoryStatus/Waiting for charging"); 
			break;
		case TFactoryState.Charging: 
			Active = false;
			
			// While charging, the boost panel slides in only from player level 10.
			if (GE.Player.Level < 10)
				BoostPanelTween.PlayReverse();
			else
				BoostPanelTween.PlayForward();
			
			TimeLeftPanelTween.PlayForward();
			ChargePanelTween.PlayReverse();
			
			WorkTimePic.SetActive(false);
			WorkEnergyPic.SetActive(true);
			UpdateBoostChargeText();
			
			StatusText.SetTerm("FactoryStatus/Charging"); 
			break;
		case TFactoryState.Working: 
			Active = false;
			
			BoostPanelTween.PlayForward();
			TimeLeftPanelTween.PlayForward();
			ChargePanelTween.PlayReverse();
			ButForce.SetActive(true);
			
			WorkTimePic.SetActive(true);
			WorkEnergyPic.SetActive(false);
			UpdateWorkTimeText();
			
			StatusText.SetTerm("FactoryStatus/Creation"); 
			
			break;
		case TFactoryState.Complete: 
			Active = false;
			
			BoostPanelTween.PlayReverse();
			TimeLeftPanelTween.PlayReverse();
			ChargePanelTween.PlayReverse();

			break;
		}
		
		GE.GUI.PanelFactory.SetActiveLocks(Active);
		GE.GUI.PanelFactory.UpdateAll();
		
		// Quest
		TQuest qUpgradeFactory = GE.QM.FindQuest(EQuestType.UpgradeFactory);
		TFactory Factory = GE.Map.SelCell.Factory;
		
		if (qUpgradeFactory == null)
		{
			ButUpgradeShine.SetActive(false);
		}
		else
		{
			int QuestValue = (int)(qUpgradeFactory.ValueNeed - qUpgradeFactory.Value);
			int QuestValueDelta = GE.Const.Factory.LevelFireCount - Factory.Level;
			
			if (QuestValue > QuestValueDelta)
				QuestValue -= QuestValueDelta;
			
			long NeedMoney = 0L;
			if (QuestValue > 0)
			{
				for (int i = 0; i < QuestValue; i++)
				{
					NeedMoney += GE.Formulas.FactoryUpgradeCost(Factory.GradeFactory , Factory.Level + 1 + i);
				}
				
				NeedMoney -= Factory.PaidUpgradeMoney;
			}
			
			ButUpgradeShine.SetActive(NeedMoney > 0 && GE.Player.Money >= NeedMoney);
		}
		
		// If the quest check left the shine off, it still lights when the factory is at
		// LevelFireCount.
		if (!ButUpgradeShine.activeSelf) // main shine
			ButUpgradeShine.SetActive(Factory.Level == GE.Const.Factory.LevelFireCount);
	}

	/// <summary>
	/// Fills the upgrade window. Below LevelFireCount it shows current and next-level stats with
	/// money and resource progress; at that level it shows the max label and the transformation
	/// section.
	/// </summary>
	public void UpdateInfoUpgradeWindow()
	{
		TFactory Factory = GE.Map.SelCell.Factory;
		
		UpgradeCurLevelLabel.text = Factory.Level + " " + I2.Loc.LocalizationManager.GetTermTranslation("Menu/level");
		
		if (Factory.Level < GE.Const.Factory.LevelFireCount)
		{
			UpgradeLvlupContent.SetActive(true);
			UpgradeLabMax.SetActive(false);
			
			TransEnafLevelRoot.SetActive(false);
			TransNotEnafLevelRoot.SetActive(true);
			
			int NextLevel = Factory.Level + 1;
			int ResType = Factory.GradeFactory;
			
			UpgradeCurLevelLabel2.text = Factory.Level.ToString();
			UpgradeNewLevelLabel.text = NextLevel.ToString();
			
			// The next level's energy is the formula value minus the factory feature and player
			// skill reductions, with MinEnergyNeed as a floor. For example, 50 − (5 + 3) gives 42.
			int NewEnergy = GE.Formulas.FactoryEnergy(ResType, NextLevel) - (Factory.FeatureNeedEnergy.CurValue + GE.Player.SkillNeedEnergy.CurValue);
			
			if (NewEnergy < GE.Const.Factory.MinEnergyNeed)
				NewEnergy = GE.Const.Factory.MinEnergyNeed;
			
			UpgradeCurEnergyLabel.text = Factory.EnergyNeed.ToString();
			UpgradeNewEnergyLabel.text = NewEnergy.ToString();
			
			// Production time is reduced the same way, with MinProduceTime as its floor.
			int NewProduceTime = GE.Formulas.FactoryProduceTime(ResType, NextLevel) - (Factory.FeatureProduceTime.CurValue + GE.Player.SkillProduceTime.CurValue);
			
			if (NewProduceTime < GE.Const.Factory.MinProduceTime)
				NewProduceTime = GE.Const.Factory.MinProduceTime;  
			
			UpgradeCurTimeLabel.text = GE.Gameplay.SecToMinSec(Factory.ProduceTime);
			UpgradeNewTimeLabel.text = GE.Gameplay.SecToMinSec(NewProduceTime);
			
			// Adds the spec volume bonus, then the player's boost percent rounded up. For example,
			// 40 with a 15 percent boost becomes 40 + 6 = 46.
			int NewAmount = GE.Formulas.FactoryProduceAmount(ResType, NextLevel) + Factory.FeatureProduceAmount.CurValue + GE.Player.SkillProduceAmount.CurValue;

            // SpecUpgrage
			NewAmount += Factory.GetSpecUpgradeVolumeValue(Factory.SpecUpgradeVolume);
            // Boost
			NewAmount += Mathf.CeilToInt(NewAmount * GE.Player.BoostValue / 100f);

			UpgradeCurAmountLabel.text = Factory.ProduceAmount.ToString();
			UpgradeNewAmountLabel.text = NewAmount.ToString();
			
			long UpgradeMoney = GE.Formulas.FactoryUpgradeCost(ResType, NextLevel);
			UpgradeCostSteps.text = GE.Misc.ShortMoneyText(Factory.PaidUpgradeMoney) + " / " + GE.Misc.ShortMoneyText(UpgradeMoney);
			UpgradeCostBar.value = (float)Factory.PaidUpgradeMoney / (float)UpgradeMoney;
			
			int UpgradeRes = GE.Formulas.FactoryUpgradeCostRes(ResType, NextLevel);
			UpgradeCostResSteps.text = Factory.PaidUpgradeRes + " / " + UpgradeRes;
			UpgradeCostResBar.value = (float)Factory.PaidUpgradeRes / (float)UpgradeRes;
			
			UpgradeCostResBar.transform.FindChild("Foreground").GetComponent<UISprite>().color = GE.Const.Factory.Colors[Factory.GradeFactory];
			
			Transform root = UpgradeCostResPFXRoot.parent;
			root.FindChild("Background").gameObject.SetActive(Factory.PaidUpgradeRes != UpgradeRes);
			root.FindChild("Shine").gameObject.SetActive(Factory.PaidUpgradeRes != UpgradeRes);
			root.FindChild("Shine anim").gameObject.SetActive(Factory.PaidUpgradeRes != UpgradeRes);
			
			root = UpgradeCostBar.transform.parent;
			root.FindChild("Button inc/Background").gameObject.SetActive(Factory.PaidUpgradeMoney != UpgradeMoney);
			root.FindChild("Button inc/Shine").gameObject.SetActive(Factory.PaidUpgradeMoney != UpgradeMoney);
			root.FindChild("Button inc/Shine anim").gameObject.SetActive(Factory.PaidUpgradeMoney != UpgradeMoney);
			
			// Clears old effects before creating one, so repeated refreshes do not stack
			// particles.
			for (int i = UpgradeCostResPFXRoot.childCount - 1; i >= 0; i--)
			{
				Transform child = UpgradeCostResPFXRoot.GetChild(i);
				
				GE.Destroy(child);
				child.parent = null;
			}
			
			GameObject Anim = GE.Renders.CreateCompletedRes(Factory.GradeFactory, UpgradeCostResPFXRoot, new Vector3(0, 0, 0));
			Anim.layer = (int)ELayers.Particle12;
			Anim.transform.localScale = new Vector3(1, 1, 1);
			Anim.GetComponent<ParticleRenderer>().maxParticleSize = 0.3f;
		}
		else
		{
			UpgradeLvlupContent.SetActive(false);
			UpgradeLabMax.SetActive(true);
			
			TransEnafLevelRoot.SetActive(true);
			TransNotEnafLevelRoot.SetActive(false);
		}
		
		// Next Grad transformation
		if (Factory.GradeFactory < GE.Const.Factory.ResTypeCount - 1)
		{
			UpgradeTransContent.SetActive(true);
			TransLabMax.SetActive(false);
			
			TransNewGradeLab.SetTerm(GE.Const.Factory.ColorsText[Factory.GradeFactory + 1]);
			TransNewGradeLab.GetComponent<UILabel>().color = GE.Const.Factory.Colors[Factory.GradeFactory + 1];

			// DestroyImmediate removes the old rows at once, so the grid and the scroll view see
			// only the new ones.
			for (int i = TransRootButs.childCount - 1; i >= 0; i--)
			{
				Transform child = TransRootButs.GetChild(i);
				
				GameObject.DestroyImmediate(child.gameObject);
			}
			
			UIScrollView sw = TransRootButs.transform.parent.GetComponent<UIScrollView>();
			sw.ResetPosition();
			
			for (int i = 0; i <= Factory.GradeFactory; i++)
			{
				GameObject obj = NGUITools.AddChild(TransRootButs.gameObject, TransPrefBut);
				// ButTransformIncResClick reads this index to know which resource the row pays.
				obj.GetComponent<TTagInt>().TagInt = i;
				Transform tr = obj.transform;
				
				tr.localPosition = new Vector3(0, i * 2, 0);

				int CostRes = GE.Formulas.FactoryTransformCostRes(Factory.GradeFactory, i);
				tr.FindChild("Steps").GetComponent<UILabel>().text = Factory.PaidTransRes[i] + " / " + CostRes;
				tr.FindChild("Progress Bar").GetComponent<UISlider>().value = (float)Factory.PaidTransRes[i] / CostRes;	
				// Bars get shorter for higher resource indexes. For example, with ResTypeCount 5,
				// i = 0 gives 200 and i = 2 gives 4 × 200 / 6 = 133 after integer division.
				tr.FindChild("Progress Bar").GetComponent<UISprite>().width = ((1 + GE.Const.Factory.ResTypeCount) - i) * 200 / (GE.Const.Factory.ResTypeCount + 1);	
				tr.FindChild("Progress Bar/Foreground").GetComponent<UISprite>().color = GE.Const.Factory.Colors[i];

				Transform root = tr.FindChild("Button inc");
				root.FindChild("Background").gameObject.SetActive(Factory.PaidTransRes[i] != CostRes);
				root.FindChild("Shine").gameObject.SetActive(Factory.PaidTransRes[i] != CostRes);
				root.FindChild("Shine anim").gameObject.SetActive(Factory.PaidTransRes[i] != CostRes);

				GameObject Anim = GE.Renders.CreateCompletedRes(i, tr.FindChild("Button inc/PFX root").transform, new Vector3(0, 0, 0));
				Anim.layer = (int)ELayers.Particle12;
				Anim.transform.localScale = new Vector3(1, 1, 1);
				Anim.GetComponent<ParticleRenderer>().maxParticleSize = 0.3f;
			}
			
			sw.ResetPosition();

			// Roll off for Grid;
			GameObject obj1 = UpgradeTransContent.transform.GetChild(0).gameObject;

			bool prv = obj1.activeSelf;
			obj1.SetActive(true);
			TransRootButs.GetComponent<UIGrid>().Reposition();
			obj1.SetActive(prv);
			
			// Simply opening the window transforms the factory if every resource is paid and the
			// level is at LevelFireCount. Prepare is called without the flag, so it does not call
			// back into this method.
			bool isCompleteTransf = true;
			for (int i = 0; i <= Factory.GradeFactory; i++)
			{
				if (Factory.PaidTransRes[i] < GE.Formulas.FactoryTransformCostRes(Factory.GradeFactory, i))
				{
					isCompleteTransf = false;
					break;
				}
			}
			
			if (isCompleteTransf && Factory.Level == GE.Const.Factory.LevelFireCount)
			{
                if (GE.Player.Rank < GE.Map.SelCell.Factory.GradeFactory + 1)
                {
                    // Increase max rank
                    GE.GameMsg.AddMsg(TMessage.IncreaseRank);
                    
                    GE.GUI.PanelTop.UpdateRank(true);
                }
                else
                {
					GE.Map.SelCell.Factory.TransformToNextGrade();
					GE.QM.AddProgress(EQuestType.BuildTransfFactory, 1);
					GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
					
					RootUpgradeWindow.SetActive(false);
					Prepare();
					
					// Default Upgrade !!!
					GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
				}
			}
		}
		else
		{
			UpgradeTransContent.SetActive(false);
			TransLabMax.SetActive(true);
			
			TransEnafLevelRoot.SetActive(false);
			TransNotEnafLevelRoot.SetActive(false);
		}

		// Auto charge, send, IncProd
		PrepareInfoUpgradeAutoCharge();
		PrepareInfoUpgradeAutoSend();
		PrepareInfoUpgradeIncProd();
	}

	/// <summary>
	/// Shows the time left and how much the player's points can cut. For example, ProduceTime 100
	/// and FTime 40.3 give 40 ready and 60 left. With a delta of 25, that needs ceil(2.4) = 3
	/// points, worth 75 seconds, and the shown gain is clamped to 60.
	/// </summary>
	public void UpdateWorkTimeText()
	{
		TFactory Factory = GE.Map.SelCell.Factory;
		
		int TimeReady = Mathf.FloorToInt(Factory.FTime);
		int TimeLeft = Factory.ProduceTime - TimeReady;
		
		if (TimeLeft < 0)
			TimeLeft = 0;
		
		TimelLeftText.text = GE.Gameplay.SecToMinSec(TimeLeft);
		TimelProgressBar.value = (float)TimeReady / Factory.ProduceTime;   
		
		int MaxPoint = Mathf.CeilToInt(TimeLeft / GE.Game2048.BoostFactoryDelta);
		
		if (MaxPoint > GE.Player.SpeedUpPoints)
			MaxPoint = GE.Player.SpeedUpPoints;
		
		FullSpeedUpPoints.text = MaxPoint.ToString();
		SpeedUpCurPoint.text = GE.Player.SpeedUpPoints.ToString();
		
		int Seconds = Mathf.FloorToInt(GE.Game2048.BoostFactoryDelta * MaxPoint);
		
		if (Seconds > TimeLeft)
			Seconds = TimeLeft;

		// When less than one point's worth of seconds would remain after the boost, the full time
		// left is shown as the gain.
		if (TimeLeft - Seconds < GE.Game2048.BoostFactoryDelta)
			Seconds = TimeLeft;
		
		FullSpeedUpPercent.text = "+" + GE.Gameplay.SecToMinSec(Seconds);
	}

	/// <summary>
	/// Converts the missing energy into seconds at the generator's charge speed, then into points.
	/// For example, needing 100 with 40 charged at speed 7 leaves 60, which is ceil(8.57) = 9
	/// seconds, or 45 points at 5 per second. A player with 20 points is capped at 20, and the gain
	/// shown is floor(20 / 5 × 7) = 28.
	/// </summary>
	public void UpdateBoostChargeText()
	{
		TFactory Factory = GE.Map.SelCell.Factory;
		
		int ResourceLeft = Factory.EnergyNeed - Factory.Energy;
		int TimeLeft = Mathf.CeilToInt(ResourceLeft / (float)GE.Map.Generator.ChargeSpeed);          
		
		if (TimeLeft < 0)
			TimeLeft = 0;
		
		TimelLeftText.text = GE.Misc.ShortMoneyText(ResourceLeft);
		TimelProgressBar.value = (float)Factory.Energy / Factory.EnergyNeed;
		
		int MaxPoint = Mathf.CeilToInt(TimeLeft * PointsPerEnergyChargeLeftTime);
		
		if (MaxPoint > GE.Player.SpeedUpPoints)
			MaxPoint = GE.Player.SpeedUpPoints;
		
		FullSpeedUpPoints.text = MaxPoint.ToString();
		SpeedUpCurPoint.text = GE.Player.SpeedUpPoints.ToString();
		
		int Resource = Mathf.FloorToInt(MaxPoint / (float)PointsPerEnergyChargeLeftTime * GE.Map.Generator.ChargeSpeed);
		
		if (Resource > ResourceLeft)
			Resource = ResourceLeft;
		
		FullSpeedUpPercent.text = "+" + Misc.Minify(Resource);
	}

	/// <summary>
	/// Uses the same conversion as UpdateBoostChargeText, but adds the energy. TimeLeft is reused
	/// to hold the energy granted for the points spent, rounded up.
	/// </summary>
	public void ButBoostChargeClick()
	{
		if (GE.Player.SpeedUpPoints < 1)
			return;
		
		if (GE.Map.SelCell != null)
		{
			// Factory
			int TimeLeft = Mathf.CeilToInt((GE.Map.SelCell.Factory.EnergyNeed - GE.Map.SelCell.Factory.Energy) / (float)GE.Map.Generator.ChargeSpeed);
			
			int PointsNeed = Mathf.CeilToInt(TimeLeft * PointsPerEnergyChargeLeftTime);
			
			if (PointsNeed > GE.Player.SpeedUpPoints)
				PointsNeed = GE.Player.SpeedUpPoints;
			
			TimeLeft = Mathf.CeilToInt(PointsNeed / (float)PointsPerEnergyChargeLeftTime * GE.Map.Generator.ChargeSpeed);
			
			GE.Player.SpeedUpPoints -= PointsNeed;
			GE.Map.SelCell.Factory.Energy += TimeLeft;
			
			GE.QM.AddProgress(EQuestType.ForceFactoryWork, 1);
		}
	}
}
