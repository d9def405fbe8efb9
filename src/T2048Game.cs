/*
 * Runs the score side of the 2048 mini-game. It registers itself in GE.Game2048, resets the board
 * through T2048Map, counts moves, and keeps the current score, best score, award and tile-index
 * fields, which it also persists. Each Move feeds BoostFactoryValue into the selected cell's
 * factory timer and turns any overflow into speed-up points for the player. Load reads either an
 * INI file or a PlayerPrefs JSON string, chosen by GE.Game.Version, while Save always writes the
 * JSON form. The board itself is loaded and saved by Map after these fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//==============================================================
[System.Serializable]
public class T2048Game : MonoBehaviour
//==============================================================
{
  /// <summary>
  /// Extra factory time collected since the last move; Move adds it to the selected factory and
  /// then sets it back to zero.
  /// </summary>
  public float            BoostFactoryValue;
  /// <summary>
  /// Size of one speed-up point in factory time units; Move divides the overflow by this value.
  /// </summary>
  public float            BoostFactoryDelta = 1f;
  public int              ScoreBest;
  public GameStatus2048   Status;
  public int              Step;
  public T2048Map         Map;
  public int              Score;
  public bool             IsUsePointsState = true;
  public int              AddTileIndex     = -1;

  public float TileSpeed = 1500f;
  public int WasAward;

  //--------------------------------------------------------------
  public void Init()
  //--------------------------------------------------------------
  {
    // Map gets its back-reference before Map.Init runs. ResetMap ends by setting Status to InGame,
    // so NotStarted lasts only until that call returns.
    GE.Game2048 = this;
    Status      = GameStatus2048.NotStarted;
    Map.Game    = this;
    Map.Init();
    ResetMap();
  }

  //--------------------------------------------------------------
  void FLoad2(string FileName)
  //--------------------------------------------------------------
  {
    var values = new Dictionary<string, string>();
    // If the file cannot be loaded, the method returns and every field keeps its current value.
    if(!INI.LoadFromFile(values, FileName, true))
    {
      return;
    }

    // Missing keys fall back to 0. This format has no AddTileIndex, so that field keeps its
    // current value.
    Score   = INI.GetValueInt(values , "Score"     , 0);
    ScoreBest = INI.GetValueInt(values, "ScoreBest" , 0);
    WasAward= INI.GetValueInt(values , "WasAward"  , 0);
  }

  //--------------------------------------------------------------
  void FLoad3(string FileName)
  //--------------------------------------------------------------
  {
    // PlayerPrefs returns an empty string for a key that was never set, and that case is treated
    // as nothing saved.
    var json = PlayerPrefs.GetString(FileName);
    if(json == string.Empty)
    {
      return;
    }

    var jsonReader = new JsonFx.Json.JsonReader();
    var values     = jsonReader.Read<Dictionary<string, string>>(json);

    // A string that parses to null also leaves every field unchanged.
    if(values == null)
    {
      return;
    }

    Score      = INI.GetValueInt(values , "Score"     , 0);
    ScoreBest  = INI.GetValueInt(values, "ScoreBest"  , 0);
    WasAward   = INI.GetValueInt(values, "WasAward"   , 0);
    // When the key is absent, AddTileIndex starts at the highest active bonus index, the same
    // value ResetMap assigns.
    AddTileIndex = INI.GetValueInt(values, "AddTileIndex" , GetMaxAddTileIndex());
  }

  //--------------------------------------------------------------
  public void Load()
  //--------------------------------------------------------------
  {
    //Это сделано из-за того что в версии 2 использовался ini формат в файле, а теперь json
    if(GE.Game.Version < TGame.NewVersion)
    {
      FLoad2("Game2048.save");
    }
    else
    {
      FLoad3("Game2048.save");
    }

    Map.Load();
  }

  //--------------------------------------------------------------
  public void Move(Dir2048 Dir)
  //--------------------------------------------------------------
  {
    // Step rises on every call, whatever Map.Move then does with the board.
    Step++;
    Map.Move(Dir);
    GE.GUI.PageGame2048.UpdateScore();

    if(GE.Map.SelCell != null)
    {
      // Example: FTime 2.5 plus a boost of 3 gives 5.5. With ProduceTime 3 and BoostFactoryDelta
      // 1, the overflow of 2.5 exceeds the delta, so floor(2.5 / 1) = 2 speed-up points are added.
      // Overflow must be greater than one delta to award anything.
      var time = GE.Map.SelCell.Factory.FTime + BoostFactoryValue;
      GE.Map.SelCell.Factory.FTime = time;

      if(time - GE.Map.SelCell.Factory.ProduceTime > BoostFactoryDelta)
      {
        GE.Player.SpeedUpPoints += Mathf.FloorToInt((time - GE.Map.SelCell.Factory.ProduceTime) / BoostFactoryDelta);
      }
    }

    // The boost animation replays only when some boost was actually spent on this move.
    if(BoostFactoryValue > 0)
    {
      GE.GUI.PageGame2048.BoostTween.ResetToBeginning();
      GE.GUI.PageGame2048.BoostTween.PlayForward();
    }

    // Cleared after use so the same boost is never applied to a second move.
    BoostFactoryValue = 0f;
  }

  //--------------------------------------------------------------
  public void ResetMap()
  //--------------------------------------------------------------
  {
    // The best score is updated before Score is zeroed; in the other order the finished game's
    // score would be lost.
    if(Score > ScoreBest)
    {
      ScoreBest = Score;
    }

    Score = 0;
    Step  = 0;
    WasAward = 0;
    AddTileIndex = GetMaxAddTileIndex();
    Map.Reset();
    // Two random tiles are placed on the cleared board before play is marked as running.
    Map.AddRandomTile(2);
    Map.AddRandomTile(2);
    Status = GameStatus2048.InGame;
  }

  //--------------------------------------------------------------
  private int GetMaxAddTileIndex()
  //--------------------------------------------------------------
  {
    // Walks Bonuses from the end and returns the highest index holding 1, or -1 when none does.
    // For Bonuses {1, 0, 1, 0} it returns 2.
    for(int i = GE.Map.Base.Bonuses.Length - 1; i >= 0; i--)
    {
      if(GE.Map.Base.Bonuses[i] == 1)
      {
        return i;
      }
    }
    return -1;
  }

  //--------------------------------------------------------------
  void FSave2(string FileName)
  //--------------------------------------------------------------
  {
    // Writes the older INI form, which has no AddTileIndex key.
    var values = new Dictionary<string, string>();
    INI.SetValueInt(values , "Score"     , Score);
    INI.SetValueInt(values , "ScoreBest" , ScoreBest);
    INI.SetValueInt(values , "WasAward"  , WasAward);
    INI.SaveToFile(values, FileName, true);
  }

  //--------------------------------------------------------------
  void FSave3(string FileName)
  //--------------------------------------------------------------
  {
    var value = new Dictionary<string, string>();
    INI.SetValueInt(value, "Score"     , Score);
    INI.SetValueInt(value, "ScoreBest" , ScoreBest);
    INI.SetValueInt(value, "WasAward"  , WasAward);
    INI.SetValueInt(value, "AddTileIndex" , AddTileIndex);
    var jsonWriter = new JsonFx.Json.JsonWriter();
    var json = jsonWriter.Write(value);
    // The JSON text is stored in PlayerPrefs with the file name as key, which is where FLoad3
    // reads it.
    PlayerPrefs.SetString(FileName, json);
  }

  //--------------------------------------------------------------
  public void Save()
  //--------------------------------------------------------------
  {
    // Always writes the JSON form, whichever form Load read.
    FSave3("Game2048.save");

    Map.Save();
  }

  //--------------------------------------------------------------
  public void OnScoreChanged()
  //--------------------------------------------------------------
  {
    // Each tween restarts only while its component is disabled, so a second quick score change
    // does not interrupt a tween that is already playing.
    if(!GE.GUI.PageGame2048.ScoreTween.enabled)
    {
      GE.GUI.PageGame2048.ScoreTween.ResetToBeginning();
      GE.GUI.PageGame2048.ScoreTween.PlayForward();
    }

    if(!GE.GUI.PageGame2048.PointsTween.enabled)
    {
      GE.GUI.PageGame2048.PointsTween.ResetToBeginning();
      GE.GUI.PageGame2048.PointsTween.PlayForward();
    }
  }
}
