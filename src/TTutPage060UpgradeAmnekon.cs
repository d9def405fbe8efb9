/*
 * Nine-step tutorial page for the factory on the selected cell. It switches the factory panel's
 * sub-pages, opens the upgrade window and the auto-charge and auto-send panels, and presses each
 * one's upgrade button, then hands over to page 70. As on the other tutorial pages, CurText gates
 * each ClickStepNN so only the expected step runs. Each step passes its own object and the next to
 * HideOneStepAndShowNext.
 */
using UnityEngine;

public class TTutPage060UpgradeAmnekon : TTutBasePage {
    GameObject Step01, Step02, Step03, Step04, Step05, Step06, Step07, Step08, Step09;
    public UITweener PanelAutocharge;
    public UITweener PanelAutosend;
    public GameObject ButPlayer;
    public GameObject ButHelp;
    public int CurText = 1;

    private void OnEnable() {
        // Shows only Step01, with its tween played forward. Step02 to Step09 start hidden.
        Transform t = this.gameObject.transform;
        Step01 = t.FindChild("Content/Step01").gameObject;
        Step01.SetActive(true);
        Step01.GetComponent<UITweener>().PlayForward();
        Step02 = t.FindChild("Content/Step02").gameObject;
        Step02.SetActive(false);
        Step03 = t.FindChild("Content/Step03").gameObject;
        Step03.SetActive(false);
        Step04 = t.FindChild("Content/Step04").gameObject;
        Step04.SetActive(false);
        Step05 = t.FindChild("Content/Step05").gameObject;
        Step05.SetActive(false);
        Step06 = t.FindChild("Content/Step06").gameObject;
        Step06.SetActive(false);
        Step07 = t.FindChild("Content/Step07").gameObject;
        Step07.SetActive(false);
        Step08 = t.FindChild("Content/Step08").gameObject;
        Step08.SetActive(false);
        Step09 = t.FindChild("Content/Step09").gameObject;
        Step09.SetActive(false);
    }

    /// <summary>
    /// Hides the help button for this page. ClickStep09 shows it again before moving on.
    /// </summary>
    public override void Prepare() {
        ButHelp.SetActive(false);
    }

    public void ClickStep01() {
        if (CurText == 1) {
            GE.Audio.PlayClick();
            // Step 1 shows sub-page 1 and step 2 shows sub-page 2, by integer index rather than by
            // TFactorySupPageType.
            GE.GUI.PanelFactory.SwitchSubPageInt(1);
            
            HideOneStepAndShowNext(Step01, Step02);
           CurText++;
        }
    }

    public void ClickStep02() {
        if (CurText == 2) {
            GE.Audio.PlayClick();
            GE.GUI.PanelFactory.SwitchSubPageInt(2);            
            HideOneStepAndShowNext(Step02, Step03);
            CurText++;
        }
    }

    public void ClickStep03() {
        if (CurText == 3) {
            // PaidUpgradeRes is set from the factory's current grade before ShowUpgradeWindow
            // runs, so the window opens with that value already in place.
            GE.Map.SelCell.Factory.PaidUpgradeRes = GE.Formulas.FactoryUpgradeCostRes(GE.Map.SelCell.Factory.GradeFactory, 1);   //we need value YELLOW for show sell panel
            GE.Audio.PlayClick();
            GE.GUI.PageSelCellFactory.ShowUpgradeWindow();
            HideOneStepAndShowNext(Step03, Step04);            
            CurText++;
        }
    }

    public void ClickStep04() {
        if (CurText == 4) {
            GE.GUI.PanelTop.UpdateLevel();
            GE.Audio.PlayClick();
            GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
            GE.GUI.PageSelCellFactory.ButUpgradeIncMoneyClick();
            HideOneStepAndShowNext(Step04, Step05);
            CurText++;
        }
    }
    public void ClickStep05() {
        if (CurText == 5) {
            GE.Audio.PlayClick();
            // Steps 5 to 8 repeat one pattern twice. An odd step opens a panel (auto-charge, then
            // auto-send), and the following even step presses that panel's upgrade button with the
            // upgrade sound.
            GE.GUI.PageSelCellFactory.ShowAutoChargePanel();
            HideOneStepAndShowNext(Step05, Step06);
            CurText++;
        }
    }
    public void ClickStep06() {
        if (CurText == 6) {
            GE.Audio.PlayClick();
            GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
            GE.GUI.PageSelCellFactory.ButUpgradeAutoChargeClick();
            HideOneStepAndShowNext(Step06, Step07);            
            CurText++;
        }
    }
    public void ClickStep07() {
        if (CurText == 7) {
            GE.Audio.PlayClick();
            GE.GUI.PageSelCellFactory.ShowAutoSendPanel();            
            HideOneStepAndShowNext(Step07, Step08);
            CurText++;
        }
    }
    public void ClickStep08() {
        if (CurText == 8) {
            GE.Audio.PlayClick();
            GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
            GE.GUI.PageSelCellFactory.ButUpgradeAutoSendClick();            
            HideOneStepAndShowNext(Step08, Step09);
            CurText++;
        }
    }

    public void ClickStep09() {
        if (CurText == 9) {
            // The last step plays no click sound. It returns the factory panel to its Features
            // sub-page, passes cell (3, 2) to CellClick as page 50 does, and restores ButPlayer
            // and ButHelp before page 70 starts.
            GE.GUI.PanelFactory.SwitchSubPage(TFactorySupPageType.Features, true);            
            GE.Gameplay.CellClick(new Vector2Int(3,2));
            GE.GUI.PanelQuests.gameObject.SetActive(false);
            GE.GUI.PanelRight.gameObject.SetActive(false);            
            ButPlayer.SetActive(true);
            ButHelp.SetActive(true);
            GoToNextTutorialPage(70);            
            // CurText becomes 10, past every step, so further clicks do nothing.
            CurText++;                
        }
    }


}
