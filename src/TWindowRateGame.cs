/*
 * Handles the rate-game window. The rate button opens the store page and records that the player
 * rated; the close button hides the window and can also exit.
 */
using UnityEngine;

//==============================================================
public class TWindowRateGame : TBasePage
//==============================================================
{
  public bool m_DoExit;

  //--------------------------------------------------------------
  public void ClickRateBut()
  //--------------------------------------------------------------
  {
    Application.OpenURL("market://details?id=com.example.puzzlegame");

    GE.GA.LogEvent("Common statistic", "Rate", "Click rate game", 1);

    // IsRate is saved right away so the flag persists.
    GE.Game.IsRate = true;
    GE.Game.Save();

    GE.GUI.WindowRateGame.HidePage();
  }

  //--------------------------------------------------------------
  public void ClickCloseBut()
  //--------------------------------------------------------------
  {
    GE.GUI.WindowRateGame.HidePage();
    // When m_DoExit is set, closing the window also exits through Navigation.
    if(m_DoExit)
    {
      GE.Navigation.Exit();
    }
  }
}
