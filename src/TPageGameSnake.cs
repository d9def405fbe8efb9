/*
 * Runs a snake minigame page: it builds a square grid of tile objects once, redraws them from the
 * shared GE.GameSnake state and advances that game on a timer in Update. When IsHaveFactory is
 * set, the page also shows the selected map cell's factory progress and lets the player spend
 * speed-up points to raise that factory's FTime. ShowPage re-enables the object and calls Prepare,
 * which resets and recolours every tile and then calls Sync to light the snake and food.
 * DoUpdateInfo keeps Update idle until Prepare has finished, and HidePage clears it again. The
 * direction buttons move the snake and zero fCooldownTime, so the next unpaused, not-over Update
 * calls Tick at once.
 */
using UnityEngine;

public class TPageGameSnake:TBasePage
{
//--Obj
	public TweenPosition PanelInfoTween;
	public TweenPosition PanelGameTween;
	public GameObject GeneratorBut;
	public GameObject HelpBut;
	public GameObject RankBut;
	public GameObject RootHideableObjs;
	/// <summary>
	/// Set true as the last step of Prepare and false in HidePage; Update does nothing while it is
	/// false.
	/// </summary>
	public bool DoUpdateInfo;
//--Score
	public UILabel Score;
	public UILabel ScoreBest;
	public UITweener ScoreTween;
//--Fator
	string CachedTimeLabel;
	/// <summary>
	/// When false, Prepare skips all factory reads and picks a random tile colour; nothing in this
	/// class sets it back to true.
	/// </summary>
	public bool IsHaveFactory=true;
	public UILabel ProduceTime;
	public UISlider ProgressBar;
	public UILabel BoostValue;
	public UITweener BoostTween;
//--Points
	public UILabel PointsLabCollect;
	public UILabel PointsLabUse;
	public UIToggle CollectPointsButToggle;
	public Collider UsePointsButCollider;
	public UILabel UsePointsLabMax;
	public UILabel UsePointsLabMaxPercents;
	public UILabel UsePointsLabOnePercents;
//--Pause
	public UILabel LabButPause;
//--Tikets
	public GameObject ButBuyBoostPointsLockObj;
//--Update	
	public float fCooldownTime;
//--Tiles
	bool isTilesCreated = false;
	public GameObject PrefTile;
	/// <summary>
	/// Indexed [x,y]; CreateTiles sizes it MapSize by MapSize.
	/// </summary>
	public TSnakeTile[,] Tiles;
	public Transform TilesRoot;
	public float TileWidth=32;
//--GameOver
	public GameObject GameOverObj;
//--Pause
	public GameObject PauseObj;
//--Methods
	void CreateTiles ()
	{
		//Setup array
		if (Tiles==null) Tiles = new TSnakeTile[GE.GameSnake.MapSize,GE.GameSnake.MapSize];
		//Create game oblect
		for (int iX=0; iX<Tiles.GetLength(0); iX++)
		  for (int iY=0; iY<Tiles.GetLength(1); iY++)
		  {
			//Create gameObject
			GameObject Obj = Instantiate(PrefTile, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			Transform Tr = Obj.transform;
			Tr.parent = TilesRoot;
			Tr.localScale = new Vector3(1, 1, 1);
			// Columns grow to the right and rows grow downward; with TileWidth 32, tile (2,3) sits
			// at local (64,-96).
			Tr.localPosition = new Vector3(0+TileWidth*iX, 0-TileWidth*iY, 0);
			Tiles[iX,iY] = Obj.GetComponent<TSnakeTile>();			
		  }
		// Prepare checks this flag, so the grid objects are instantiated only once for each page
		// instance.
		isTilesCreated = true;
	}

//--Overrides

	public override void HidePage(){ 
		DoUpdateInfo = false;
		PanelInfoTween.PlayReverse();
		PanelGameTween.PlayReverse();
		RootHideableObjs.SetActive(false); 
	}
	public override void ShowPage()
	{
		//Self destroyer if no facrory
		if (GE.Map.SelCell == null && IsHaveFactory)
		{
			// Factory mode needs a selected cell because Prepare reads SelCell.Factory, so the
			// page returns to the map instead.
			GE.Navigation.GoBackToMap();
			return;
		}		
		gameObject.SetActive(false);
		// Turning the object off and then on makes Unity run OnDisable and OnEnable again, even if
		// it was already active.
		gameObject.SetActive(true);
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
	public override void Prepare(){
		GE.GUI.CorrectForSquareScreen();
		UpdateGameOver();
		//Pause
		PauseObj.SetActive(GE.GameSnake.IsPause);
		LabButPause.text = GE.GameSnake.IsPause ? ">" : "II";		
		//Tiles
		if (!isTilesCreated) CreateTiles();
		//Score
		UpdateScore();
		//Factory
		if (IsHaveFactory) 
		{
			UnblockUsePoints();
			//Работает при перезапуске
			GE.Game2048.BoostFactoryDelta = GE.Const.FactorySpeedUpSecInPoint
				+GE.Player.Level*GE.Const.FactorySpeedUpLvlCoef;
			// Clamps to at least one second per point, which also keeps the divisions by
			// BoostFactoryDelta in ButUseMaxPoint and Update nonzero.
			if (GE.Game2048.BoostFactoryDelta<1) GE.Game2048.BoostFactoryDelta = 1;
			UsePointsLabOnePercents.text = "+"+GE.Gameplay.SecToMinSec(Mathf.RoundToInt(GE.Game2048.BoostFactoryDelta));
			CachedTimeLabel = " / "+GE.Gameplay.SecToMinSec(GE.Map.SelCell.Factory.ProduceTime);
			ProduceTime.text = GE.Gameplay.SecToMinSec(Mathf.FloorToInt(GE.Map.SelCell.Factory.FTime))+CachedTimeLabel;
			// Fraction of the production cycle already done, as FTime/ProduceTime.
			ProgressBar.value = GE.Map.SelCell.Factory.FTime/GE.Map.SelCell.Factory.ProduceTime;
		}
		//Colors
		Color TilesColor;
		if (IsHaveFactory)
			TilesColor = GE.Const.Factory.Colors[GE.Map.SelCell.Factory.GradeRes];
		else TilesColor = GE.Const.Factory.Colors[Random.Range(0,GE.Player.FactorysMaxGrade)];
		if (!IsHaveFactory) TilesColor  = GE.Const.Factory.Colors[Random.Range(0,GE.Player.FactorysMaxGrade)];
		for (int iY=0; iY<GE.GameSnake.MapSize; iY++) 
		  for (int iX=0; iX<GE.GameSnake.MapSize; iX++) 
		  {
		    // Reset clears what the last game drew; Sync below shows the current snake and food
		    // again.
		    Tiles[iX,iY].Reset();
			Tiles[iX,iY].SetColor(TilesColor);					
		  }
		//Other
		Sync();
		ButBuyBoostPointsLockObj.SetActive(GE.Player.Tickets<1);
		// Set last, so Update only runs once labels and tiles are ready.
		DoUpdateInfo = true;
	}	
//--Button
	public void BuMoveUpClick()
	{
		GE.GameSnake.Move(SnakeDirections.Up);
		GE.GUI.PageGameSnake.fCooldownTime = 0;
	}
//	
	public void BuMoveDownClick()
	{
		GE.GameSnake.Move(SnakeDirections.Down);
		GE.GUI.PageGameSnake.fCooldownTime = 0;
	}
//
	public void BuMoveLeftClick()
	{
		GE.GameSnake.Move(SnakeDirections.Left);
		GE.GUI.PageGameSnake.fCooldownTime = 0;
	}
//
	public void BuMoveRightClick()
	{
		GE.GameSnake.Move(SnakeDirections.Right);
		GE.GUI.PageGameSnake.fCooldownTime = 0;
	}
//--UsePoints
	public void BlockUsePoints ()
	{
		GE.GameSnake.IsUsePointsState = false;
		CollectPointsButToggle.value = true;
		// Switching the collider's object off and on around the change gets the new enabled state
		// picked up.
		UsePointsButCollider.gameObject.SetActive(false);
		UsePointsButCollider.enabled = false;
		UsePointsButCollider.gameObject.SetActive(true);
	}
//
	public void ButBuyBoostPoints()
	{
		if (GE.Player.Tickets<=0) return;
		// One ticket buys 1200 speed-up points.
		GE.Player.SpeedUpPoints  += 1200;
		GE.Player.Tickets--;
		ButBuyBoostPointsLockObj.SetActive(GE.Player.Tickets<1);
	}
//
	public void ButClickPlayBlockedUsePointsSnake ()
	{
		// Set before ShowPage, so ShowPage skips the selected-cell check and Prepare skips the
		// factory panel.
		IsHaveFactory = false;
		GE.GUI.ShowPage(TGuiPageType.GameSnake);
		GE.GA.LogScreen("Snake");
		BlockUsePoints();
	}
//
	public void ButPauseClick()
	{
		GE.GameSnake.PauseResume();
		LabButPause.text = (GE.GameSnake.IsPause) ? ">" : "II";
		PauseObj.SetActive(GE.GameSnake.IsPause);
	}
//
	public void ButResetClick ()
	{
		// Keeps the old best so the social score is sent only when this game set a new record.
		int CachedBest = GE.GameSnake.ScoreBest;
		GE.GameSnake.ResetGame();
		Prepare();
		if (GE.GameSnake.ScoreBest>CachedBest) GE.Soc.UpdateScoreSnake();
	}
//
	public void ButSetStateCollectPoints()
	{
		GE.GameSnake.IsUsePointsState = false;
	}
//
	public void ButSetStateUsePoints()
	{
		GE.GameSnake.IsUsePointsState = true;
	}
//
	public void ButUseMaxPoint ()
	{
		if (GE.Player.SpeedUpPoints<1) return;	
		// Points needed to finish the cycle, rounded up: ProduceTime 600, FTime 100 and delta 40
		// give ceil(12.5)=13, so FTime reaches 620.
		int MaxPoints = Mathf.CeilToInt(((GE.Map.SelCell.Factory.ProduceTime-GE.Map.SelCell.Factory.FTime)/GE.Game2048.BoostFactoryDelta));
		// The count is capped at the points the player owns.
		if (MaxPoints > GE.Player.SpeedUpPoints) MaxPoints = GE.Player.SpeedUpPoints;
		if (GE.Map.SelCell!=null) 
		{
			GE.Player.SpeedUpPoints -= MaxPoints;
			GE.Map.SelCell.Factory.FTime+=GE.Game2048.BoostFactoryDelta*MaxPoints;
			BoostTween.ResetToBeginning();
			BoostTween.PlayForward();
		}
	}
//
	public void ButUseOnePoint ()
	{
		if (GE.Player.SpeedUpPoints>0 && GE.Map.SelCell!=null) 
		{
			GE.Player.SpeedUpPoints--;
			GE.Map.SelCell.Factory.FTime+=GE.Game2048.BoostFactoryDelta;
			GE.GUI.PageGameSnake.BoostTween.ResetToBeginning();
			GE.GUI.PageGameSnake.BoostTween.PlayForward();
		}
	}
//
//--Activate tiles 
	public void Sync()
	{
		// Walks from tail to head and lights the tile of each part that lies inside the grid.
		for(int i=GE.GameSnake.Snake.Count-1;i>=0;i--)
		{
			TSnakePart item = GE.GameSnake.Snake[i];
			if (item.X<0) continue;
			if (item.X>=GE.GUI.PageGameSnake.Tiles.GetLength(0)) continue;
			if (item.Y<0) continue;
			if (item.Y>=GE.GUI.PageGameSnake.Tiles.GetLength(0)) continue;
			//Protection for flying head
			if (i==0)
			{
				if (item.X<0) continue;
				else if (item.Y>GE.GameSnake.MapSize-1) continue;
				else if (item.Y<0) continue;
				else if (item.Y>GE.GameSnake.MapSize-1) continue;
			}
			GE.GUI.PageGameSnake.Tiles[item.X,item.Y].ShowTile();
		}
		// The food tile is lit without a bounds check.
		GE.GUI.PageGameSnake.Tiles[GE.GameSnake.Food.X,GE.GameSnake.Food.Y].ShowTile();
	}
//
	public void UnblockUsePoints()
	{
		UsePointsButCollider.gameObject.SetActive(false);
		UsePointsButCollider.enabled =true;
		UsePointsButCollider.gameObject.SetActive(true);
	}
//
//--Update Cycle
	void Update ()
	{
		if (!DoUpdateInfo) return;
		// Factory mode needs both a selected cell and its factory before it reads FTime below.
		if (IsHaveFactory && GE.Map.SelCell==null) return;
		if (IsHaveFactory && GE.Map.SelCell.Factory==null) return;
		//Info Panel
		if (GE.GameSnake.IsUsePointsState)
		{
			//Progress bar
			PointsLabUse.text = GE.Player.SpeedUpPoints.ToString();
			//Update info panel
			ProduceTime.text = GE.Gameplay.SecToMinSec(Mathf.FloorToInt(GE.Map.SelCell.Factory.FTime))+CachedTimeLabel;
			ProgressBar.value = GE.Map.SelCell.Factory.FTime/GE.Map.SelCell.Factory.ProduceTime;
			//Point
			int MaxPoints = Mathf.CeilToInt(((GE.Map.SelCell.Factory.ProduceTime-GE.Map.SelCell.Factory.FTime)/GE.Game2048.BoostFactoryDelta));
			if (MaxPoints > GE.Player.SpeedUpPoints) MaxPoints = GE.Player.SpeedUpPoints;
			UsePointsLabMax.text = MaxPoints.ToString();
			// Shows the seconds that spending the capped maximum would add.
			UsePointsLabMaxPercents.text = "+"+GE.Gameplay.SecToMinSec(Mathf.RoundToInt(GE.Game2048.BoostFactoryDelta*MaxPoints));
		}
		else
		{
			PointsLabCollect.text = GE.Player.SpeedUpPoints.ToString();
		}		
		//Game Logic
		if (GE.GameSnake.IsPause) return;
		if (GE.GameSnake.GameOver) return;
		fCooldownTime -= Time.deltaTime;
		if (fCooldownTime<0) 
		{
			// The cooldown is reset to the full TickCooldown and any overshoot is dropped; with
			// 0.2, Tick runs about every 0.2 seconds.
			fCooldownTime = GE.GameSnake.TickCooldown;
			GE.GameSnake.Tick();				
		}
	}
//
	public void UpdateGameOver()
	{
		GameOverObj.SetActive(GE.GameSnake.GameOver);
	}
//
	public void UpdateScore()
	{
		Score.text =  GE.GameSnake.Score.ToString();
		ScoreBest.text = GE.GameSnake.ScoreBest.ToString();
	}
}
