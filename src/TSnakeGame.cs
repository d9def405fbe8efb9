/*
 * Runs a snake game on a MapSize-by-MapSize grid whose tiles live on the snake GUI page. ResetGame
 * starts a one-part snake heading Up. Each Tick moves the body tail-first and then the head
 * through TickHeadLogic, which checks walls, self-collision and food. Food earns speed-up points,
 * which go straight to the player or are queued in BoostFactoryValue; the next Tick adds that
 * queued value to the selected map cell's factory timer. Game state is kept as string key/value
 * pairs, with the snake stored as comma-separated X and Y lists, read from an INI file for older
 * versions or from a PlayerPrefs JSON string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// One grid cell of the snake, given as column X and row Y.
/// </summary>
[System.Serializable]
public class TSnakePart
{
	public int X;
	public int Y;
	 
	public TSnakePart()  : base () 
	{
	}
} // end class TSnakePart

public class TSnakeGame : MonoBehaviour 
{
	/// <summary>
	/// Move sets this heading and TickHeadLogic applies it; Up lowers Y.
	/// </summary>
	public SnakeDirections Direction = SnakeDirections.Down;
	public bool GameOver;
	public TSnakePart Food  = new TSnakePart();
	/// <summary>
	/// With MapSize 13, index 6 is the middle column.
	/// </summary>
	public int MapCenter = 6;
	public int MapSize = 13;
	public bool IsPause = true;
	public bool IsUsePointsState = true;
	/// <summary>
	/// Factory time earned from food; Tick spends it and resets it to zero.
	/// </summary>
	public float BoostFactoryValue = 0;
	public int Score = 0;
	public int ScoreBest = 0;
	public List<TSnakePart>  Snake = new List<TSnakePart>() ;
	/// <summary>
	/// Shrinks as the snake grows; it is recomputed in TickHeadLogic between TickCooldownMax and
	/// TickCooldownMin.
	/// </summary>
	public float TickCooldown = 0.35f;
	public float TickCooldownDelta = 0.01f;
	public float TickCooldownDiv = 2f;
	public float TickCooldownMin = 0.2f;
	public float TickCooldownMax = 0.3f;

	public void Init()
	{
		GE.GameSnake = this;
		ResetGame();
	} // end Init

	void FLoad2(string FileName)
	{
		System.Collections.Generic.Dictionary<string, string> IniData = new System.Collections.Generic.Dictionary<string, string>();
		if (!INI.LoadFromFile(IniData, FileName))
		{
			return;
		}
		// The game-over flag is stored as "Y" or "N".
		GameOver = INI.GetValue(IniData, "GameOver", string.Empty) == "Y";
		Score = INI.GetValueInt(IniData, "Score", 0);
		ScoreBest = INI.GetValueInt(IniData, "ScoreBest", 0);
		string SnakePosXStr = INI.GetValue( IniData, "SnakePosX", string.Empty);
		string SnakePosYStr = INI.GetValue( IniData, "SnakePosY", string.Empty);
		// Splitting an empty string gives one empty element, so the Length check below is what
		// skips parsing when no snake was saved.
		string[] SnakePosXList = SnakePosXStr.Split(new Char[] {','});
		string[] SnakePosYList = SnakePosYStr.Split(new Char[] {','});
		if (SnakePosXStr.Length > 0)
		{	  
			Direction = (SnakeDirections) INI.GetValueInt(IniData, "Direction", 0);	
			Snake.Clear(); 
			for (int i = 0; i < SnakePosXList.Length; i++)
			{
				// X and Y lists are paired by index; Int32.Parse throws on a non-numeric entry.
				Snake.Add(new TSnakePart() {X = Int32.Parse(SnakePosXList[i]), Y = Int32.Parse(SnakePosYList[i])});
			}
			Food.X = INI.GetValueInt(IniData, "FoodPosX", 0);
			Food.Y = INI.GetValueInt(IniData, "FoodPosY", 0);
		}
	}

	/// <summary>
	/// Same parsing as FLoad2, but the dictionary comes from a JSON string in PlayerPrefs.
	/// </summary>
	void FLoad3(string FileName)
	{	
		string Stg = PlayerPrefs.GetString(FileName);
		if (Stg == string.Empty) 
		{
			return;
		}	
		JsonReader br = new JsonReader();
		System.Collections.Generic.Dictionary<string, string> IniData = br.Read<System.Collections.Generic.Dictionary<string, string>>(Stg);
		if (IniData == null) 
		{
			return;
		}
		GameOver = INI.GetValue(IniData, "GameOver", string.Empty) == "Y";
		Score = INI.GetValueInt(IniData, "Score", 0);
		ScoreBest = INI.GetValueInt(IniData, "ScoreBest", 0);
		string SnakePosXStr = INI.GetValue( IniData, "SnakePosX", string.Empty);
		string SnakePosYStr = INI.GetValue( IniData, "SnakePosY", string.Empty);
		string[] SnakePosXList = SnakePosXStr.Split(new Char[] {','});
		string[] SnakePosYList = SnakePosYStr.Split(new Char[] {','});
		if (SnakePosXStr.Length > 0)
		{	  
			Direction = (SnakeDirections)INI.GetValueInt(IniData, "Direction", 0);	
			Snake.Clear(); 
			for (int i = 0; i < SnakePosXList.Length; i++)
			{
				Snake.Add(new TSnakePart() {X = Int32.Parse(SnakePosXList[i]), Y = Int32.Parse(SnakePosYList[i])});
			}
			Food.X = INI.GetValueInt(IniData, "FoodPosX", 0);
			Food.Y = INI.GetValueInt(IniData, "FoodPosY", 0);
		}
	}

	public void Load ()
	{
		if (GE.Game.Version < TGame.NewVersion)
		{
			FLoad2 ("GameSnake.save");
		}
		else
		{
			FLoad3 ("GameSnake.save");
		}
	} // end Load


	void FSave2(string FileName)
	{
		System.Collections.Generic.Dictionary<string, string> IniData = new System.Collections.Generic.Dictionary<string, string>();
		INI.SetValueInt( IniData, "Direction", (int)Direction);
		if (GameOver)
		{
			IniData["GameOver"] = "Y";     
		}
		else
		{
			IniData["GameOver"] = "N";
		}
		INI.SetValueInt( IniData, "Score", Score);	
		INI.SetValueInt( IniData, "ScoreBest", ScoreBest);	
		// Snake[0] must exist; ResetGame always leaves one part. Example: parts (6,11) and (6,12)
		// save as "6,6" and "11,12".
		string SnakePosXStr = Snake[0].X.ToString();
		string SnakePosYStr = Snake[0].Y.ToString();
		for (int i = 1;  i < Snake.Count; i++)
		{
			SnakePosXStr += "," + Snake[i].X;
			SnakePosYStr += "," + Snake[i].Y;
		}	
		IniData["SnakePosX"] = SnakePosXStr;
		IniData["SnakePosY"] = SnakePosYStr;
		INI.SetValueInt( IniData, "FoodPosX", Food.X);
		INI.SetValueInt( IniData, "FoodPosY", Food.Y);
		INI.SaveToFile(IniData, FileName);
	}

	void FSave3(string FileName)
	{
		System.Collections.Generic.Dictionary<string, string> IniData = new System.Collections.Generic.Dictionary<string, string>();
		INI.SetValueInt( IniData, "Direction", (int)Direction);
		if (GameOver)
		{
			IniData["GameOver"] = "Y";     
		}
		else
		{
			IniData["GameOver"] = "N";
		}
		INI.SetValueInt( IniData, "Score", Score);	
		INI.SetValueInt( IniData, "ScoreBest", ScoreBest);	
		string SnakePosXStr = Snake[0].X.ToString();
		string SnakePosYStr = Snake[0].Y.ToString();
		for (int i = 1;  i < Snake.Count; i++)
		{
			SnakePosXStr += "," + Snake[i].X;
			SnakePosYStr += "," + Snake[i].Y;
		}	
		IniData["SnakePosX"] = SnakePosXStr;
		IniData["SnakePosY"] = SnakePosYStr;
		INI.SetValueInt( IniData, "FoodPosX", Food.X);
		INI.SetValueInt( IniData, "FoodPosY", Food.Y);
		JsonWriter wr =  new JsonWriter();		
		
		string sd = wr.Write(IniData);
		PlayerPrefs.SetString(FileName, sd);
	}

	public void Save ()
	{
		// Always writes the newer PlayerPrefs format.
		FSave3 ("GameSnake.save");
	} // end Save

	void GenerateFood() 
	{
		// int Random.Range excludes its max, so coordinates fall in 0..MapSize-1.
		int xr = UnityEngine.Random.Range(0, MapSize);
		int yr = UnityEngine.Random.Range(0, MapSize);
		
		bool ok;
		// At most 100 checks are made; after that the last rolled position is used.
		for (int j = 0; j < 100; j++)
		{
			ok = true;
			for (int i = 0; i < Snake.Count; i++)
			{
				if (Snake[i].X == xr && Snake[i].Y == yr)
				{
					ok = false;
				}
			}
			if (ok)
			{
				break;
			}
			else
			{
				xr = UnityEngine.Random.Range(0, MapSize);
				yr = UnityEngine.Random.Range(0, MapSize);
			}
		}		
		Food.X = xr;
		Food.Y = yr;
	} // end GenerateFood

	public void Move(SnakeDirections dir)
	{
		if (IsPause)
		{
			return;
		}
		switch (dir)
		{
			case SnakeDirections.Up:
				// A vertical turn is accepted only when the head and the next part share a row,
				// i.e. the snake is moving sideways. Example: head (5,3) and neck (5,4) share X,
				// so Up or Down is ignored and Left or Right is taken. A one-part snake can turn
				// any way.
				if (Snake.Count < 2 || Snake[0].Y == Snake[1].Y)
				{
					Direction = SnakeDirections.Up;
				}
				break;
			case SnakeDirections.Down:
				if (Snake.Count < 2 || Snake[0].Y == Snake[1].Y)
				{
					Direction = SnakeDirections.Down;
				}
				break;
			case SnakeDirections.Left:
				if (Snake.Count < 2 || Snake[0].X == Snake[1].X)
				{
					Direction = SnakeDirections.Left;
				}
				break;
			case SnakeDirections.Right:
				if (Snake.Count < 2 || Snake[0].X == Snake[1].X)
				{
					Direction = SnakeDirections.Right;
				}
				break;
		}
	} // end Move

	public void PauseResume()
	{
		IsPause = !IsPause;
	}

	public void ResetGame()
	{
		// The best score is kept before Score is zeroed.
		if (Score > ScoreBest)
		{
			ScoreBest = Score;
		}
		TickCooldown = TickCooldownMax;
		Score = 0;
		Direction = SnakeDirections.Up;
		GameOver = false;
		Snake.Clear();
		var SnakeHead = new TSnakePart();
		SnakeHead.X = MapCenter; 
		// The head starts near the bottom row and moves Up, toward lower Y.
		SnakeHead.Y = 11; 
		Snake.Add(SnakeHead);        
		GenerateFood();   
	} // end ResetGame 

   	/// <summary>
   	/// Time Tick
   	/// </summary>
	public void Tick()
	{	
		if (IsPause) 
		{
			return;
		}		
		if (GameOver)
		{
			return;
		}
		// The old tail cell is saved first so that food growth can add a part there.
		int k = Snake.Count -1;
		int endPosX = Snake[k].X;
		int endPosY = Snake[k].Y;
	   	// Going from tail to head lets each part copy its predecessor's old cell before that
	   	// predecessor moves; the head moves last, and the old tail tile is hidden first.
	   	for (int i = Snake.Count - 1; i >= 0; i--) 
		{
			if (i == k) 
			{
				GE.GUI.PageGameSnake.Tiles[Snake[i].X, Snake[i].Y].HideTile();
			}
			if (i == 0)
			{
				TickHeadLogic(i, endPosX, endPosY);
			}
			else
			{
				Snake[i].X = Snake[i - 1].X;
				Snake[i].Y = Snake[i - 1].Y;
			}
			// The head's tile is not drawn after a collision, which also keeps an off-grid head
			// from indexing Tiles.
			if (!GameOver)
			{
				GE.GUI.PageGameSnake.Tiles[Snake[i].X, Snake[i].Y].ShowTile();
			}
	    }
		// The food tile is redrawn every tick, since body tiles can hide or show over it.
		GE.GUI.PageGameSnake.Tiles[GE.GameSnake.Food.X, GE.GameSnake.Food.Y].ShowTile();
		GE.GUI.PageGameSnake.UpdateScore();		
		if (BoostFactoryValue > 0.0001f)
		{         
			if (GE.Map.SelCell != null)
			{ 
				// Example: ProduceTime 10, FTime 9, boost 4 and delta 1 give FTime 13; the 3 over
				// ProduceTime exceed delta, so 3 speed-up points are added.
				float FactoryTime = GE.Map.SelCell.Factory.FTime + BoostFactoryValue;
				GE.Map.SelCell.Factory.FTime = FactoryTime;
				if (FactoryTime - GE.Map.SelCell.Factory.ProduceTime > GE.Game2048.BoostFactoryDelta)
				{
					GE.Player.SpeedUpPoints += Mathf.FloorToInt( (FactoryTime - GE.Map.SelCell.Factory.ProduceTime) / GE.Game2048.BoostFactoryDelta );
				}
			}
			GE.GUI.PageGameSnake.BoostTween.ResetToBeginning();
			GE.GUI.PageGameSnake.BoostTween.PlayForward();
		}
		// The boost is cleared even when no cell is selected, so it is lost in that case.
		BoostFactoryValue = 0;
		if (GameOver) 
		{
			GE.GUI.PageGameSnake.UpdateGameOver();
		}
	} // end Tick

	private void TickHeadLogic(int i, int endPosX, int endPosY) 
	{
		switch (Direction)
		{
			case SnakeDirections.Up:
				Snake[i].Y = Snake[i].Y - 1; 
				break;
			case SnakeDirections.Down:
				Snake[i].Y = Snake[i].Y + 1; 
				break;
			case SnakeDirections.Left:
				Snake[i].X = Snake[i].X - 1; 
				break;
			case SnakeDirections.Right:
				Snake[i].X = Snake[i].X + 1; 
				break;
		}
		if (Snake[i].X < 0 || Snake[i].X >= MapSize || Snake[i].Y < 0 || Snake[i].Y >= MapSize) 
		{
			GameOver = true;
		} 
		// The body has already shifted, so Snake[1] holds the head's old cell and the tail has
		// left its old cell; moving into that vacated cell is not a collision.
		for (int j = 1; j < Snake.Count; j++) 
		{
			if (Snake[i].X == Snake[j].X && Snake[i].Y == Snake[j].Y) 
			{
				GameOver = true;
			} 
		}
		
		// eat food:
		if (Snake[i].X == Food.X && Snake[i].Y == Food.Y)
		{
			int SpeedUpPoints = GE.Formulas.SpeedUpPointsFromSnake(Snake.Count);
			if (GE.Player.BoostValue > 0)
			{
				// Points are rounded up after the patron coefficient is applied.
				SpeedUpPoints = Mathf.CeilToInt(SpeedUpPoints * GE.Const.FactorySpeedUpPatronCoef);
			}
			// In points mode the reward becomes factory time for the next Tick; otherwise the
			// points go to the player at once.
			if (IsUsePointsState)
			{
				BoostFactoryValue += GE.Game2048.BoostFactoryDelta * SpeedUpPoints;
			}
			else
			{
				GE.Player.SpeedUpPoints += SpeedUpPoints;
			}
			// The new part takes the tail's cell from before this move and is drawn at once.
			Snake.Add(new TSnakePart() {X = endPosX, Y = endPosY});	
			GenerateFood();
			Score += 100;	
			int k =  Snake.Count - 1;
			GE.GUI.PageGameSnake.Tiles[Snake[k].X, Snake[k].Y].ShowTile();
			// Example: TickCooldownDiv 2 and length 7 give d = RoundToInt(3.5) = 4, so 0.3 - 0.01
			// * 4 = 0.26; at length 20, d = 10 reaches the 0.2 minimum.
			int d = Mathf.RoundToInt(Snake.Count / TickCooldownDiv);
			TickCooldown = TickCooldownMax - TickCooldownDelta * d;
			if (TickCooldown < TickCooldownMin)
			{
				TickCooldown = TickCooldownMin;
			}
			GE.GA.LogEvent("Snake", "Snake length", Snake.Count.ToString(), 1L);

			// The score tween is restarted only when it is not already playing.
			if (!GE.GUI.PageGameSnake.ScoreTween.enabled)
			{
				GE.GUI.PageGameSnake.ScoreTween.ResetToBeginning();
				GE.GUI.PageGameSnake.ScoreTween.PlayForward();
			}
			GE.Achievs.SetProgress(AchievType.Snake, Snake.Count);
		}
	} // end TickHeadLogic

} // end class TSnakeGame
