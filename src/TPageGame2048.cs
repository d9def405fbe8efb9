/*
 * Drives the UI page for a 2048 mini-game that can be tied to the factory of the selected map
 * cell. The page builds a square grid of cell objects and fills it with pooled tile objects that
 * mirror GE.Game2048.Map, rebuilding the whole grid on every Sync. Prepare is the shared refresh
 * that ShowPage and ButResetClick call. It resets a finished game, shows the score, works out how
 * many seconds one point adds to the factory, and syncs the grid. While DoUpdateInfo is true,
 * Update refreshes the point counters and factory progress each frame. Button handlers spend
 * GE.Player.SpeedUpPoints (to boost factory time or revert a move) or GE.Player.Tickets (to buy
 * points or add a tile), and the award windows show which base and generator bonuses are held.
 */
using UnityEngine;

public class TPageGame2048 : TBasePage {
	public TweenPosition PanelInfoTween;
	public TweenPosition PanelGameTween;
	
	public GameObject GeneratorBut, HelpBut, RankBut;
	public GameObject RootHideableObjs;
	
	/// <summary>
	/// Indexed [column, row]. CreateCells puts column i at x = CellWidth*i and row j at y =
	/// -CellWidth*j, so with the default 104 the cell [2,1] sits at (208, -104).
	/// </summary>
	public Transform[,] Cells;
	public GameObject PrefCell;
	public GameObject PrefTile;
	public Transform RootCells;
	
	/// <summary>
	/// Gates Update. Prepare sets it true at its end and HidePage sets it false, so the per-frame
	/// refresh only runs between a Prepare and the next HidePage.
	/// </summary>
	public bool DoUpdateInfo;
	public int CellWidth = 104;
	/// <summary>
	/// When true, the page depends on GE.Map.SelCell: ShowPage returns to the map if no cell is
	/// selected, Prepare fills the factory panel, and Sync takes the tile color from the factory
	/// grade. ButClickPlayBlockedUsePoints2048 sets it false, and nothing in this class sets it
	/// back to true.
	/// </summary>
	public bool IsHaveFactory = true;
	
	//info panel
	public UILabel Score;
	public UITweener ScoreTween;
	public UILabel ScoreBest;
	//factory panel
	string CachedTimeLabel;
	public UILabel ProduceTime;
	public UISlider ProgressBar;
	//use points panel
	public UILabel BoostValue;
	public UITweener BoostTween;
	
	public UILabel PointsLabCollect,PointsLabUse;
	
	public UITweener PointsTween;
	public UIToggle CollectPointsButToggle;
	public Collider UsePointsButCollider;
	
	public UILabel UsePointsLabMax, UsePointsLabMaxPercents, UsePointsLabOnePercents;	
	public GameObject ButBuyBoostPointsLockObj;

	//awards
	public Transform AwardsWindowRoot;
	/// <summary>
	/// These arrays stay null until BindAwardValues runs, which ShowAwardsWindow triggers on first
	/// use. Index i matches GE.Map.Base.Bonuses[i].
	/// </summary>
	UISprite[] StoreAwardPic;
	UILabel[] StoreAwardConditionTxt;
	GameObject[] StoreAwardCompleteTxt;
	
	UISprite[] GenAwardPic;
	UILabel[] GenAwardConditionTxt;
	GameObject[] GenAwardCompleteTxt;
	
	public Transform GetAwardWindowRoot;
	/// <summary>
	/// These are looked up on the first ShowGetAwardWindow call, and a null GetAwardPic marks them
	/// as not yet bound.
	/// </summary>
	UISprite		GetAwardPic;
	UILabel 		GetAwardCondition;
	UILabel 		GetAwardDescr;
	
	public GameObject RevertMoveWindow;
	public GameObject RevertMoveButtonLock;
	public GameObject RevertMoveShowButton;
	public GameObject RevertMoveBuyButton;
	public UILabel RevertPrice;
	public UILabel RevertCount;
	
	public GameObject AddTileWindow;
	public GameObject AddTileButtonLock;
	public GameObject AddTileShowButton;
	public UILabel AddTileValueCount;
	
	public UILabel m_CurRewardsCout;
	
	/// <summary>
	/// Sizes each array by its BonusesCount but fills fixed slots 0 to 7 from hard-coded child
	/// paths, so each count must be exactly 8. A smaller count throws on assignment, and a larger
	/// one leaves null slots that ShowAwardsWindow dereferences. FindChild returns null for a path
	/// that does not exist, so renaming a grid child makes the chained call throw.
	/// </summary>
	public void BindAwardValues() {
		//StoreAwards
		StoreAwardPic = new UISprite[GE.Map.Base.BonusesCount];
		StoreAwardConditionTxt = new UILabel[GE.Map.Base.BonusesCount];
		StoreAwardCompleteTxt = new GameObject[GE.Map.Base.BonusesCount];
		
		StoreAwardPic[0] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(0)/Pic root/Pic").GetComponent<UISprite>();
		StoreAwardPic[1] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(1)/Pic root/Pic").GetComponent<UISprite>();
		StoreAwardPic[2] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(2)/Pic root/Pic").GetComponent<UISprite>();
		StoreAwardPic[3] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+10 Amnekaza(3)/Pic root/Pic").GetComponent<UISprite>();
		StoreAwardPic[4] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+20 Amnekaza(4)/Pic root/Pic").GetComponent<UISprite>();
		StoreAwardPic[5] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(5)/Pic root/Pic").GetComponent<UISprite>();
		StoreAwardPic[6] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(6)/Pic root/Pic").GetComponent<UISprite>();
		StoreAwardPic[7] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(7)/Pic root/Pic").GetComponent<UISprite>();

		StoreAwardConditionTxt[0] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(0)/Condition").GetComponent<UILabel>();
		StoreAwardConditionTxt[1] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(1)/Condition").GetComponent<UILabel>();
		StoreAwardConditionTxt[2] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(2)/Condition").GetComponent<UILabel>();
		StoreAwardConditionTxt[3] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+10 Amnekaza(3)/Condition").GetComponent<UILabel>();
		StoreAwardConditionTxt[4] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+20 Amnekaza(4)/Condition").GetComponent<UILabel>();
		StoreAwardConditionTxt[5] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(5)/Condition").GetComponent<UILabel>();
		StoreAwardConditionTxt[6] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(6)/Condition").GetComponent<UILabel>();
		StoreAwardConditionTxt[7] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(7)/Condition").GetComponent<UILabel>();

		StoreAwardCompleteTxt[0] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(0)/Complete").gameObject;
		StoreAwardCompleteTxt[1] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(1)/Complete").gameObject;
		StoreAwardCompleteTxt[2] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Amnekaza(2)/Complete").gameObject;
		StoreAwardCompleteTxt[3] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+10 Amnekaza(3)/Complete").gameObject;
		StoreAwardCompleteTxt[4] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+20 Amnekaza(4)/Complete").gameObject;
		StoreAwardCompleteTxt[5] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(5)/Complete").gameObject;
		StoreAwardCompleteTxt[6] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(6)/Complete").gameObject;
		StoreAwardCompleteTxt[7] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Amnekaza(7)/Complete").gameObject;
		
		//GenAwards
		GenAwardPic = new UISprite[GE.Map.Generator.BonusesCount];
		GenAwardConditionTxt = new UILabel[GE.Map.Generator.BonusesCount];
		GenAwardCompleteTxt = new GameObject[GE.Map.Generator.BonusesCount];
		
		GenAwardPic[0] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+1 Gen/Pic root/Pic").GetComponent<UISprite>();
		GenAwardPic[1] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+2 Gen/Pic root/Pic").GetComponent<UISprite>();
		GenAwardPic[2] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Gen/Pic root/Pic").GetComponent<UISprite>();
		GenAwardPic[3] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+10 Gen/Pic root/Pic").GetComponent<UISprite>();
		GenAwardPic[4] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+20 Gen/Pic root/Pic").GetComponent<UISprite>();
		GenAwardPic[5] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen/Pic root/Pic").GetComponent<UISprite>();
		GenAwardPic[6] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen(6)/Pic root/Pic").GetComponent<UISprite>();
		GenAwardPic[7] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen(7)/Pic root/Pic").GetComponent<UISprite>();

		GenAwardConditionTxt[0] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+1 Gen/Condition").GetComponent<UILabel>();
		GenAwardConditionTxt[1] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+2 Gen/Condition").GetComponent<UILabel>();
		GenAwardConditionTxt[2] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Gen/Condition").GetComponent<UILabel>();
		GenAwardConditionTxt[3] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+10 Gen/Condition").GetComponent<UILabel>();
		GenAwardConditionTxt[4] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+20 Gen/Condition").GetComponent<UILabel>();
		GenAwardConditionTxt[5] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen/Condition").GetComponent<UILabel>();
		GenAwardConditionTxt[6] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen(6)/Condition").GetComponent<UILabel>();
		GenAwardConditionTxt[7] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen(7)/Condition").GetComponent<UILabel>();

		GenAwardCompleteTxt[0] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+1 Gen/Complete").gameObject;
		GenAwardCompleteTxt[1] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+2 Gen/Complete").gameObject;
		GenAwardCompleteTxt[2] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+5 Gen/Complete").gameObject;
		GenAwardCompleteTxt[3] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+10 Gen/Complete").gameObject;
		GenAwardCompleteTxt[4] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+20 Gen/Complete").gameObject;
		GenAwardCompleteTxt[5] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen/Complete").gameObject;
		GenAwardCompleteTxt[6] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen(6)/Complete").gameObject;
		GenAwardCompleteTxt[7] = AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid/+40 Gen(7)/Complete").gameObject;
	}
	
	//use points button state
	public void BlockUsePoints() {
		GE.Game2048.IsUsePointsState = false;
		CollectPointsButToggle.value = true;
		
		//HACK: for sync toogle&collider states
		UsePointsButCollider.gameObject.SetActive(false);
		UsePointsButCollider.enabled = false;
		UsePointsButCollider.gameObject.SetActive(true);
	}
	
	public void UnblockUsePoints() {
		//HACK: for sync toogle&collider states
		UsePointsButCollider.gameObject.SetActive(false);
		
		UsePointsButCollider.enabled = true;
		UsePointsButCollider.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// One ticket buys 1200 points. With exactly 1 ticket, the purchase leaves Tickets at 0, so the
	/// lock object turns on straight away.
	/// </summary>
	public void ButBuyBoostPoints() {
		if (GE.Player.Tickets>0) {
			GE.Player.SpeedUpPoints += 1200;
			GE.Player.Tickets--;
			ButBuyBoostPointsLockObj.SetActive(GE.Player.Tickets<1);
		}
	}
	
	/// <summary>
	/// Factory-less mode is set before ShowPage, so ShowPage skips the selected-cell check and
	/// Prepare skips the factory panel. BlockUsePoints runs last, so the collect state is what
	/// remains.
	/// </summary>
	public void ButClickPlayBlockedUsePoints2048() {
		IsHaveFactory = false;
		GE.GUI.ShowPage(TGuiPageType.Game2048);	
		GE.GA.LogScreen("2048");
		BlockUsePoints();
	}
	
	/// <summary>
	/// Keeps the best score from before the reset, so the social score update fires only when
	/// ResetMap or Prepare raised GE.Game2048.ScoreBest above it.
	/// </summary>
	public void ButResetClick() {
		int curBest = GE.Game2048.ScoreBest;
		GE.Game2048.ResetMap();
		
		Prepare();
		
		//for FB send score
		if (GE.Game2048.ScoreBest > curBest) {
			GE.Soc.UpdateScore2048();
		}
	}
	
	public void ButSetStateCollectPoints() {
		GE.Game2048.IsUsePointsState = false;
	}
	
	public void ButSetStateUsePoints() {
		GE.Game2048.IsUsePointsState = true;
	}
	
	/// <summary>
	/// Spends just enough points to cover the factory's remaining time: ceil((ProduceTime - FTime)
	/// / BoostFactoryDelta), capped by the points the player owns. With ProduceTime 600, FTime 100
	/// and a delta of 60, 500 / 60 = 8.33 rounds up to 9 points, which adds 540 and takes FTime to
	/// 640. Because of the rounding up, FTime can end above ProduceTime.
	/// </summary>
	public void ButUseMaxPoint() {
		if (GE.Player.SpeedUpPoints < 1) {
			return;
		}
		
		int speedAmount = Mathf.CeilToInt((GE.Map.SelCell.Factory.ProduceTime-GE.Map.SelCell.Factory.FTime)/GE.Game2048.BoostFactoryDelta);
		if (speedAmount > GE.Player.SpeedUpPoints) {
			speedAmount = GE.Player.SpeedUpPoints;
		}
		
		if (GE.Map.SelCell!=null) {
			GE.Player.SpeedUpPoints -= speedAmount;
			
			GE.Map.SelCell.Factory.FTime += GE.Game2048.BoostFactoryDelta*speedAmount;
			 
			BoostTween.ResetToBeginning();
			BoostTween.PlayForward();
		}
	}
	
	/// <summary>
	/// Adds exactly one BoostFactoryDelta of time for one point, and does nothing when the player
	/// has no points or no cell is selected.
	/// </summary>
	public void ButUseOnePoint() {
		if (GE.Player.SpeedUpPoints>0 && GE.Map.SelCell!=null) {
			GE.Player.SpeedUpPoints--;
			GE.Map.SelCell.Factory.FTime += GE.Game2048.BoostFactoryDelta;
			
			GE.GUI.PageGame2048.BoostTween.ResetToBeginning();
			GE.GUI.PageGame2048.BoostTween.PlayForward();
		}
	}
	
	/// <summary>
	/// The array is allocated only on the first call, so its size stays at the Map.Size of that
	/// moment. Every call instantiates a fresh object into each slot, so earlier cells must be
	/// destroyed first, which Sync does by calling Reset just before this.
	/// </summary>
	void CreateCells() {
		if (Cells==null) {
			Cells = new Transform[GE.Game2048.Map.Size,GE.Game2048.Map.Size];	
		}
				
		for (int i=0; i<Cells.GetLength(0); i++) {
			for (int j=0; j<Cells.GetLength(1); j++) {
				GameObject go = (GameObject)Instantiate(PrefCell,new Vector3(0,0,0),Quaternion.identity);
				Transform trans = go.transform;			
				
				trans.parent = RootCells;
				// Assigning the parent keeps the world transform and so changes the local scale;
				// it is set back to 1 so each cell keeps its prefab size under RootCells.
				trans.localScale = new Vector3(1,1,1);
				trans.localPosition = new Vector3((0+CellWidth*i),(0-CellWidth*j),0);
				
				Cells[i,j] = go.transform;
			}	
		}
	}
	
	/// <summary>
	/// Builds the grid once and starts with both award windows hidden.
	/// </summary>
	public void Init() {		
		CreateCells();
		
		AwardsWindowRoot.gameObject.SetActive(false);
		GetAwardWindowRoot.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Stops the per-frame refresh and plays both panel tweens backward. The generator, rank and
	/// help buttons come back only once the tutorial is completed, because ShowPage hides them.
	/// </summary>
	public override void HidePage() {		
		DoUpdateInfo = false;
		
		PanelInfoTween.PlayReverse();
		PanelGameTween.PlayReverse();
		
		RootHideableObjs.SetActive(false);
		
		if (GE.Game.TutorialCompleted) {
			GeneratorBut.SetActive(true);
			RankBut.SetActive(true);
			HelpBut.SetActive(true);
		}
	}
	
	/// <summary>
	/// Each bonus whose value is exactly 1 shows at full color with its complete marker. Any other
	/// value dims the picture to 0.3 gray and shows the unlock condition instead.
	/// </summary>
	public void ShowAwardsWindow() {
		if (StoreAwardPic==null || StoreAwardPic.Length==0) BindAwardValues();

		//StoreAwards
		int Collect = 0;
		string FormatStr = I2.Loc.LocalizationManager.GetTermTranslation("2048/Collect XX points in a single cell in the game in 2048", false);
		for (int i= 0; i<GE.Map.Base.BonusesCount; ++i) {
			if (GE.Map.Base.Bonuses[i] != 1) {
				StoreAwardPic[i].color = new Color(0.3f,0.3f,0.3f);

				// The threshold is 256 doubled i times, so index 3 gives 256 * 8 = 2048. An index
				// above 7 keeps the value from the previous iteration.
				switch (i) {
					case 0: Collect = 256; break;
					case 1: Collect = 512; break;
					case 2: Collect = 1024; break;
					case 3: Collect = 2048; break;
					case 4: Collect = 4096; break;
					case 5: Collect = 8192; break;
					case 6: Collect = 16384; break;
					case 7: Collect = 32768; break;
				}
	
				// The translated term is used as a format string, with the threshold passed as
				// argument {0}.
				StoreAwardConditionTxt[i].text = string.Format(FormatStr, Collect);
				StoreAwardConditionTxt[i].gameObject.SetActive(true);
				StoreAwardCompleteTxt[i].SetActive(false);
			} else {
				StoreAwardPic[i].color = new Color(1,1,1);
				StoreAwardConditionTxt[i].gameObject.SetActive(false);
				StoreAwardCompleteTxt[i].SetActive(true);
			}
		}
		
		//GenAwards
		Collect = 0;
		FormatStr = I2.Loc.LocalizationManager.GetTermTranslation("2048/Collect twice", false);
		for (int i= 0; i<GE.Map.Generator.BonusesCount; ++i) {
			if (GE.Map.Generator.Bonuses[i] != 1) {
				GenAwardPic[i].color = new Color(0.3f,0.3f,0.3f);

				switch (i) {
					case 0: Collect = 256; break;
					case 1: Collect = 512; break;
					case 2: Collect = 1024; break;
					case 3: Collect = 2048; break;
					case 4: Collect = 4096; break;
					case 5: Collect = 8192; break;
					case 6: Collect = 16384; break;
					case 7: Collect = 32768; break;
				}
	
				GenAwardConditionTxt[i].text = string.Format(FormatStr, Collect);
				GenAwardConditionTxt[i].gameObject.SetActive(true);
				GenAwardCompleteTxt[i].SetActive(false);
			} else {
				GenAwardPic[i].color = new Color(1,1,1);
				GenAwardConditionTxt[i].gameObject.SetActive(false);
				GenAwardCompleteTxt[i].SetActive(true);
			}
		}
		
		AwardsWindowRoot.gameObject.SetActive(true);
		// The scroll position is reset after the window is made active, so the list opens at its
		// start each time.
		AwardsWindowRoot.FindChild("Panel award/Scroll View").GetComponent<UIScrollView>().ResetPosition();
	}
	
	/// <summary>
	/// IsForAmnekaza picks the base table over the generator table, and Index 0 to 7 picks the
	/// sprite, threshold and description. An Index outside that range leaves the sprite and
	/// description as they were and formats the condition with 0.
	/// </summary>
	public void ShowGetAwardWindow(bool IsForAmnekaza, int Index) {
		if (GetAwardPic==null) {
			GetAwardPic = GetAwardWindowRoot.FindChild("Info/Pic root/Pic").GetComponent<UISprite>();
			GetAwardCondition = GetAwardWindowRoot.FindChild("Info/Condition txt").GetComponent<UILabel>();	
			GetAwardDescr = GetAwardWindowRoot.FindChild("Info/Descr").GetComponent<UILabel>();
		} 

		int Collect = 0;
		if (IsForAmnekaza) {
			switch (Index) {
			case 0: GetAwardPic.spriteName="Inc volume +5"; Collect = 256; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+5 to amnekaza capacity", false);break;
			case 1: GetAwardPic.spriteName="Inc volume +5"; Collect = 512; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+5 to amnekaza capacity", false);break;
			case 2: GetAwardPic.spriteName="Inc volume +5"; Collect = 1024; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+5 to amnekaza capacity", false);break;
			case 3: GetAwardPic.spriteName="Inc volume +10"; Collect = 2048; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+10 to amnekaza capacity", false);break;
			case 4: GetAwardPic.spriteName="Inc volume +20"; Collect = 4096; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+20 to amnekaza capacity", false);break;
			case 5: GetAwardPic.spriteName="Inc volume +40"; Collect = 8192; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+40 to amnekaza capacity", false);break;
			case 6: GetAwardPic.spriteName="Inc volume +40"; Collect = 16384; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+40 to amnekaza capacity", false);break;
			case 7: GetAwardPic.spriteName="Inc volume +40"; Collect = 32768; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+40 to amnekaza capacity", false);break;
			}
			GetAwardCondition.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("2048/Collect XX points in a single cell in the game in 2048", false), Collect);
		} else {
			switch (Index) {
				case 0: GetAwardPic.spriteName="Inc gen +1"; Collect = 256; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+1 to charge speed of generator", false);break;
				case 1: GetAwardPic.spriteName="Inc gen +2"; Collect = 512; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+2 to charge speed of generator", false);break;
				case 2: GetAwardPic.spriteName="Inc gen +5"; Collect = 1024; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+5 to charge speed of generator", false);break;
				case 3: GetAwardPic.spriteName="Inc gen +10"; Collect = 2048; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+10 to charge speed of generator", false);break;
				case 4: GetAwardPic.spriteName="Inc gen +20"; Collect = 4096; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+20 to charge speed of generator", false);break;
				case 5: GetAwardPic.spriteName="Inc gen +40"; Collect = 8192; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+40 to charge speed of generator", false);break;
				case 6: GetAwardPic.spriteName="Inc gen +40"; Collect = 16384; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+40 to charge speed of generator", false);break;
				case 7: GetAwardPic.spriteName="Inc gen +40"; Collect = 32768; GetAwardDescr.text = I2.Loc.LocalizationManager.GetTermTranslation("2048/+40 to charge speed of generator", false);break;
			}
			GetAwardCondition.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("2048/Collect twice", false), Collect);
		}
		
		GetAwardWindowRoot.gameObject.SetActive(true);
	}
	
	public override void ShowPage() {
		// In factory mode with no selected cell, the method navigates back before any UI change,
		// so Prepare never runs with a null SelCell.
		if (GE.Map.SelCell==null && IsHaveFactory) { 
			GE.Navigation.GoBackToMap(); 
			return; 
		}
			
		//HACK: for reset ugui events    
		gameObject.SetActive(false); gameObject.SetActive(true);
		
		Prepare();
		
		PanelInfoTween.gameObject.SetActive(true);
		PanelGameTween.gameObject.SetActive(true);
		
		PanelInfoTween.PlayForward();
		PanelGameTween.PlayForward();
		
		GeneratorBut.SetActive(false);
		RankBut.SetActive(false);
		HelpBut.SetActive(false);
		RootHideableObjs.SetActive(true);
	}

	/// <summary>
	/// A finished game is reset before the score is shown and before Sync, so the grid displays the
	/// new map. The revert and add-tile buttons are evaluated before that reset, and both of their
	/// windows start closed.
	/// </summary>
	public override void Prepare() {
		GE.GUI.CorrectForSquareScreen();
		
		RevertMoveShowButton.SetActive(GE.Game2048.Map.m_LastTilesListIndex>-1);		
		RevertMoveWindow.SetActive(false);
		AddTileShowButton.SetActive(GetAddTileValue()>0);
		AddTileWindow.SetActive(false);
			
		if (GE.Game2048.Status == GameStatus2048.Finish) {
		
			GE.Game2048.ResetMap();
		}
		
		UpdateScore();
		
		
		if (IsHaveFactory) {
			UnblockUsePoints();
			
			// Seconds added per point equals a base value plus player level times a coefficient,
			// clamped to at least 1. For example, a base of 30, level 5 and a coefficient of 2
			// give 40. The clamp keeps the divisor used in Update and ButUseMaxPoint at 1 or more.
			GE.Game2048.BoostFactoryDelta = GE.Const.FactorySpeedUpSecInPoint+GE.Player.Level*GE.Const.FactorySpeedUpLvlCoef;
			if (GE.Game2048.BoostFactoryDelta<1) GE.Game2048.BoostFactoryDelta = 1;
			
			UsePointsLabOnePercents.text = "+"+GE.Gameplay.SecToMinSec(Mathf.RoundToInt(GE.Game2048.BoostFactoryDelta)); 
			
			CachedTimeLabel = " / "+GE.Gameplay.SecToMinSec(GE.Map.SelCell.Factory.ProduceTime);
			ProduceTime.text = GE.Gameplay.SecToMinSec(Mathf.FloorToInt(GE.Map.SelCell.Factory.FTime))+CachedTimeLabel;
			
			// Progress is the fraction of the production time elapsed, so FTime 150 of ProduceTime
			// 600 gives 0.25.
			ProgressBar.value = GE.Map.SelCell.Factory.FTime/GE.Map.SelCell.Factory.ProduceTime;
		}
		
		Sync();		
		
		ButBuyBoostPointsLockObj.SetActive(GE.Player.Tickets<1);
		
		DoUpdateInfo = true;
		// The award counter is refreshed on every Prepare, so it reflects bonuses gained during
		// the previous game.
		UpdateCurAwardsAmount();
	}
	
	/// <summary>
	/// Counts only the leading run of 1 values in each bonus list and stops at the first other
	/// value. Base [1,1,0,1,...] therefore counts 2, and the total is the sum of both BonusesCount
	/// values.
	/// </summary>
	void UpdateCurAwardsAmount() {
		int ReceivedRewardsCount = 0;
		
		foreach (int bonusValue in GE.Map.Base.Bonuses) {
			if (bonusValue == 1) ReceivedRewardsCount++;
			else break;
		}
		
		foreach (int bonusValue in GE.Map.Generator.Bonuses) {
			if (bonusValue == 1) ReceivedRewardsCount++;
			else break;
		}
		
		int TotalRewards = GE.Map.Base.BonusesCount + GE.Map.Generator.BonusesCount;
		
		m_CurRewardsCout.text = string.Format("{0} / {1}", ReceivedRewardsCount, TotalRewards);
	}

	void Reset() {
		for (int i=0; i<Cells.GetLength(0); i++) {
			for (int j=0; j<Cells.GetLength(1); j++) {
				GE.Destroy(Cells[i,j]);
			}
		}
	}
	
	/// <summary>
	/// Picks a tile color, refills the tile pool with it, then destroys and recreates every cell
	/// and attaches one pooled tile per existing tile. With changeColor false, the pool keeps its
	/// current color, which is how ButRevertMoveClick avoids a color change.
	/// </summary>
	public void Sync(bool changeColor = true) {
		//цвет плиток
		Color tilesColor;
		if (changeColor) {
			if (IsHaveFactory) {
				tilesColor = GE.Const.Factory.Colors[GE.Map.SelCell.Factory.GradeRes];
			} else {
				// The integer overload of Random.Range excludes its upper bound, so the grade is
				// between 0 and FactorysMaxGrade - 1.
				tilesColor = GE.Const.Factory.Colors[UnityEngine.Random.Range(0,GE.Player.FactorysMaxGrade)];
			}
		} else {
			tilesColor = GE.Game2048.Map.GetColorPool();
		}
		GE.Game2048.Map.ResetTilesPool(tilesColor);
		
		Reset();
		CreateCells();
		
		T2048Map map = GE.Game2048.Map;
		for (int y=0; y<map.Size; y++) {
			for (int x=0; x<map.Size; x++) {
				// Every tile model, including empty ones, gets its cell's Tile child as its root.
				map.Tiles[x,y].TileRootTransf = Cells[x,y].FindChild("Tile");
				
				if (map.Tiles[x,y].Exist) {
					Transform trans = GE.Game2048.Map.GetTileFromPool();
					trans.parent = Cells[x,y].FindChild("Tile");
					trans.localPosition = new Vector3(0,0,0);
					
					T2048Tile t = map.Tiles[x,y];
					t.TileRootTransf = trans.parent;
					t.TileTransf = trans;
					t.TileMoveComp = trans.GetComponent<TMoveToPos>();
					// The move component starts disabled, and the tile rests at its cell's local
					// origin.
					t.TileMoveComp.enabled = false;
					t.Text = trans.FindChild("Value").GetComponent<UILabel>();					
					t.Text.text = map.Tiles[x,y].Value.ToString();
					
					// The tile's tween is restarted from the beginning, so every rebuilt tile
					// plays it again.
					UITweener comp = trans.GetComponent<UITweener>();
					comp.ResetToBeginning();
					comp.PlayForward();
				}								
			}
		}	
	}
		
	/// <summary>
	/// Returns early unless the page is active, and in factory mode also unless a cell with a
	/// factory is selected. This keeps the SelCell reads below from hitting null.
	/// </summary>
	void Update() {
		if (!DoUpdateInfo) return;
		if (IsHaveFactory && GE.Map.SelCell==null) return;
		if (IsHaveFactory && GE.Map.SelCell.Factory==null) return;
		
		if (GE.Game2048.IsUsePointsState) {
			PointsLabUse.text = GE.Player.SpeedUpPoints.ToString();			
			
			ProduceTime.text = GE.Gameplay.SecToMinSec(Mathf.FloorToInt(GE.Map.SelCell.Factory.FTime))+CachedTimeLabel;			
			ProgressBar.value = GE.Map.SelCell.Factory.FTime/GE.Map.SelCell.Factory.ProduceTime;
			
			// This is the same capped formula as ButUseMaxPoint, so the preview matches what the
			// button would spend. With 3 points left and 9 needed, the label shows 3, and the time
			// shows 3 * delta.
			int speedAmount = Mathf.CeilToInt((GE.Map.SelCell.Factory.ProduceTime-GE.Map.SelCell.Factory.FTime)/GE.Game2048.BoostFactoryDelta);
			if (speedAmount > GE.Player.SpeedUpPoints) speedAmount = GE.Player.SpeedUpPoints;
			
			UsePointsLabMax.text = speedAmount.ToString();	
			UsePointsLabMaxPercents.text = "+"+GE.Gameplay.SecToMinSec(Mathf.RoundToInt(GE.Game2048.BoostFactoryDelta*speedAmount));
		} else {			
			PointsLabCollect.text = GE.Player.SpeedUpPoints.ToString();		
		}
	}
	
	public void UpdateScore() {
		Score.text = GE.Game2048.Score.ToString();
		ScoreBest.text = GE.Game2048.ScoreBest.ToString();	
	}

	public void HideRevertMoveWindow() {
		RevertMoveWindow.SetActive(false);
	}
	
	/// <summary>
	/// The lock shows only when no revert is possible and the points are below the next price. The
	/// buy button follows IsCanRevert alone. The counter turns red once the current revert count
	/// reaches the maximum.
	/// </summary>
	public void ShowRevertMoveWindow() {
		T2048Map map = GE.Game2048.Map;
		
		RevertMoveButtonLock.SetActive(!map.IsCanRevert() && (GE.Player.SpeedUpPoints<GetRevertPrice()));
		RevertMoveBuyButton.SetActive(map.IsCanRevert());
		
		RevertCount.text = map.m_CurRevertCount.ToString()+" / "+map.m_MaxRevertCount.ToString();
		RevertCount.color = (map.m_CurRevertCount >= map.m_MaxRevertCount) ? Color.red : Color.white;
	
		RevertPrice.text = GetRevertPrice().ToString();
		RevertMoveWindow.SetActive(true);
	}
	
	/// <summary>
	/// The price is taken from the revert count as it stands before RevertMove runs. Sync(false)
	/// rebuilds the grid from the reverted map without changing the tile color.
	/// </summary>
	public void ButRevertMoveClick() {
		RevertMoveWindow.SetActive(false);
		
		GE.Player.SpeedUpPoints -= GetRevertPrice();
		
		GE.Game2048.Map.RevertMove();
		RevertMoveShowButton.SetActive(GE.Game2048.Map.m_LastTilesListIndex>-1);
		
		Sync(false);
	}
	
	/// <summary>
	/// Returns the price of the next revert, looked up at count + 1. After 2 reverts, case 3 gives
	/// 250, and from the tenth revert on the price stays at 4000.
	/// </summary>
	int GetRevertPrice() {
		switch (GE.Game2048.Map.m_CurRevertCount+1) {
		case 1: return 50;
		case 2: return 100;
		case 3: return 250;
		case 4: return 500;
		case 5: return 1000;
		case 6: return 1500;
		case 7: return 2000;
		case 8: return 2500;
		case 9: return 3000;
		case 10: return 4000;
		default: return 4000;
		}
	}
	
	public void MoveUp() {
		GE.Game2048.Move(Dir2048.Up);
	}

	public void MoveDown() {
		GE.Game2048.Move(Dir2048.Down);
	}
	
	public void MoveLeft() {
		GE.Game2048.Move(Dir2048.Left);
	}
	
	public void MoveRight() {
		GE.Game2048.Move(Dir2048.Right);
	}
	
	
	public void HideAddTileWindow() {
		AddTileWindow.SetActive(false);
	}
	
	public void ShowAddTileWindow() {
		// The ticket lock is updated before the value check, and with a value of 0 the window
		// stays closed.
		AddTileButtonLock.SetActive(GE.Player.Tickets<1);
		
		int value = GetAddTileValue();
		if (value==0) {
			return;
		}
		
		AddTileValueCount.text = value.ToString();
		AddTileWindow.SetActive(true);
	}
	
	/// <summary>
	/// The ticket and AddTileIndex are spent only when AddRandomTile reports success, so each
	/// success lowers the next offer one step: index 3 (2048) becomes 2 (1024). The revert history
	/// is reset after the tile is added, and the revert button is re-evaluated.
	/// </summary>
	public void ButAddTileClick() {
		AddTileWindow.SetActive(false);
		
		int value = GetAddTileValue();
		if (GE.Game2048.Map.AddRandomTile(value)==true) {
			GE.Player.Tickets--;
			GE.Game2048.AddTileIndex--;
			AddTileShowButton.SetActive(GetAddTileValue()>0);
			ButBuyBoostPointsLockObj.SetActive(GE.Player.Tickets<1);
			
			GE.Game2048.Map.ResetRevertMove();
			
			RevertMoveShowButton.SetActive(GE.Game2048.Map.m_LastTilesListIndex>-1);
			
			GE.GA.LogEvent("2048", "BuyTileByLuck", "Tile_"+value, 1);
		}
	}	
	
	/// <summary>
	/// Returns 256 doubled AddTileIndex times for index 0 to 6 (index 2 gives 1024), and 0 for a
	/// negative index or any index above 6. A value of 0 hides the add-tile button.
	/// </summary>
	int GetAddTileValue() {
		if (GE.Game2048.AddTileIndex<0) return 0;
		
		switch (GE.Game2048.AddTileIndex) {
			case 0: return 256;
			case 1: return 512;
  			case 2: return 1024;
			case 3: return 2048;
			case 4: return 4096;
			case 5: return 8192;
			case 6: return 16384;
		}
		return 0;
	}
	
	/// <summary>
	/// Adds one full production period to the selected factory's FTime, which at least fills the
	/// progress.
	/// </summary>
	public void TestForce() {
		GE.Map.SelCell.Factory.FTime += GE.Map.SelCell.Factory.ProduceTime;
	}
}
