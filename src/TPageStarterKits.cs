/*
 * Runs the starter kits page, which opens and closes like the other pages through its panel tween.
 * While it is open, Update writes the remaining starter kit time into LabTime every frame.
 */
using UnityEngine;

public class TPageStarterKits : TBasePage {
  public UITweener MainPanelTween;
  public GameObject NavButHighlight;

  public GameObject HideableRoot;

  public GameObject ExclPointForButLuck;


  public GameObject ButNav;

  public UILabel LabTime;

  public UILabel  LabKit1OldPrice;
  public UILabel  LabKit1NewPrice;
  public UILabel  LabKit1LuckCount;
  public UILabel  LabKit1EconomPrice;
  public UILabel  LabKit2OldPrice;
  public UILabel  LabKit2NewPrice;
  public UILabel  LabKit2LuckCount;
  public UILabel  LabKit2EconomPrice;

  /// <summary>
  /// Set by Prepare and cleared by both hide methods, so the timer label updates only while the
  /// page is shown.
  /// </summary>
  bool isUpdate = false;




  void Awake() {
    HidePageImmediately();
  }


  void Update() {
    if (isUpdate) {
      // The cast to int drops the fractional seconds before formatting as hours, minutes and
      // seconds.
      LabTime.text = GE.Gameplay.SecToHourMinSec((int)GE.Game.StarterKitsSeconds);
    }
  }

  public override void HidePage() {
    isUpdate = false;
    NavButHighlight.SetActive(false);
    HideableRoot.SetActive(false);
    MainPanelTween.PlayReverse();
  }

  public void HidePageImmediately() {
    isUpdate = false;
    NavButHighlight.SetActive(false);
    HideableRoot.SetActive(false);
    MainPanelTween.gameObject.SetActive(false);
  }

  public override void Prepare() {
    NavButHighlight.SetActive(true);
    ExclPointForButLuck.SetActive(false);
    isUpdate = true;
  }


  public override void ShowPage() {
    // Turning the object off and on again makes Unity run OnDisable and OnEnable on it and its
    // children.
    gameObject.SetActive(false);
    gameObject.SetActive(true);
    HideableRoot.SetActive(true);
    Prepare();
    MainPanelTween.gameObject.SetActive(true);
    MainPanelTween.PlayForward();
  }
}
