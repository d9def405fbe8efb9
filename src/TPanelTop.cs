/*
 * Runs the top bar, which shows the player's level, experience progress, money and rank from
 * GE.Player. UpdateAll refreshes all four. Money and experience gains spawn floating "+value"
 * labels from prefabs under their own roots. The rank label can play a scale tween when it
 * changes.
 */
using UnityEngine;
using I2.Loc;


public class TPanelTop : TBasePage {
  public UILabel LevelLab;
  public UILabel MoneyLab;
  public Localize RankLab;
  public UIProgressBar ProgressBar;

  public GameObject RootGeneratorBut;
  public GameObject RootHelpBut;
  public GameObject RootPlayerBut;
  public GameObject AddExpPref;
  public Transform AddExpRoot;
  public GameObject AddMoneyPref;
  public Transform AddMoneyRoot;
  public TweenScale TweenMoney;
  public GameObject m_ButPlayerExcPoint;


  /// <summary>
  /// Writes the current money, in short form, straight into the label.
  /// </summary>
  public void FUpdateMoney() {
    MoneyLab.text = GE.Misc.ShortMoneyText(GE.Player.Money);
  }


  /// <summary>
  /// Makes a floating "+Value" label at the origin of AddExpRoot and starts its transform tween.
  /// </summary>
  public void LaunchAddExp(long Value) {
    GameObject L = (GameObject)GameObject.Instantiate(AddExpPref);
    L.GetComponent<UILabel>().text = "+" + Value;
    Transform LT = L.transform;
    LT.parent = AddExpRoot;
    LT.localPosition = new Vector3(0, 0, 0);
    L.GetComponent<TweenTransform>().PlayForward();
  }

  public void LaunchAddMoney(long Value) {
    GameObject L = (GameObject)GameObject.Instantiate(AddMoneyPref);
    L.GetComponent<UILabel>().text = "+" + GE.Misc.ShortMoneyText(Value);
    Transform LT = L.transform;
    LT.parent = AddMoneyRoot;
    LT.localPosition = new Vector3(0, 0, 0);
    L.GetComponent<TweenTransform>().PlayForward();
  }

  public void UpdateAll(bool UseEffect = false) {
    UpdateLevel();
    UpdateMoney(0, UseEffect);
    UpdateRank(false);
  }

  /// <summary>
  /// A positive delta only spawns a floating "+delta" label and leaves the money label as it is. A
  /// delta of zero or less rewrites the label. UpdateAll passes 0, so it always rewrites it.
  /// </summary>
  public void UpdateMoney(long DeltaMoney, bool UseEffect = false) {
    if (DeltaMoney > 0) {
      LaunchAddMoney(DeltaMoney);
    } else {
      FUpdateMoney();
    }
    if (UseEffect) {
      TweenMoney.PlayForward();
    }
  }

  public void UpdateLevel() {
    // The trailing space is part of the label text, and comparing with the old text is how a level
    // change is detected.
    string CurrentLevel = GE.Player.Level + " ";
    string PrevLevel = LevelLab.text;

    LevelLab.text = CurrentLevel;
	// Experience progress is CurExp over ExpToLvlUp as a float, for example 50 of 200 gives 0.25.
	ProgressBar.value = (float)GE.Player.CurExp / (float)GE.Player.ExpToLvlUp;

    if (CurrentLevel != PrevLevel) {
      // Turning the player button off and on again on a level change makes Unity run its OnDisable
      // and OnEnable.
      RootPlayerBut.SetActive(false);
      RootPlayerBut.SetActive(true);
    }
  }

  public void UpdateRank(bool Anim) {
    // Ranks 0 to 8 each map to a term. Any other value keeps the previous term.
    switch (GE.Player.Rank) {
    case 0:
      RankLab.SetTerm("Rank/Emptiness");
      break;
    case 1:
      RankLab.SetTerm("Rank/Stardust");
      break;
    case 2:
      RankLab.SetTerm("Rank/Asteroid");
      break;
    case 3:
      RankLab.SetTerm("Rank/Asteroid field");
      break;
    case 4:
      RankLab.SetTerm("Rank/Small planet");
      break;
    case 5:
      RankLab.SetTerm("Rank/Major planet");
      break;
    case 6:
      RankLab.SetTerm("Rank/Star");
      break;
    case 7:
      RankLab.SetTerm("Rank/Star system");
      break;
    case 8:
      RankLab.SetTerm("Rank/Star cluster");
      break;
    }
    if (Anim) {
      // Restarts the rank scale tween from the start on every call with Anim true.
      TweenScale TW = RankLab.GetComponent<TweenScale>();
      TW.ResetToBeginning();
      TW.PlayForward();
    }
  }
}
