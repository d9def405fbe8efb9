/*
 * Runs the right-side panel, which shows by activating and playing its position tween forward and
 * hides by playing it in reverse.
 */
using UnityEngine;

public class TPanelRight : TBasePage {
  public TweenPosition PanelTween;

  public GameObject ExclPointForButLuck;

  public override void HidePage() {
    PanelTween.PlayReverse();
  }

  public override void ShowPage() {
    gameObject.SetActive(true);
    PanelTween.gameObject.SetActive(true);
    PanelTween.PlayForward();
  }
}
