/*
 * Tutorial page of four clicks: it upgrades GE.Map.Base, starts the move to the generator,
 * upgrades GE.Map.Generator, then starts the move back and hands over to page 60. CurText records
 * the current step. Each ClickStepNN acts only when CurText equals its number, so early or
 * repeated clicks are ignored.
 */
using UnityEngine;

public class TTutPage050Upgrades : TTutBasePage {
    public GameObject ButGenerator;
    GameObject Step01, Step02, Step03, Step04;
    public int CurText = 1;

    private void OnEnable() {
        // Finds the four step objects under Content, shows Step01, plays its tween forward and
        // hides the rest, so only the first step is visible.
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
    }

    public void ClickStep01() {
        if (CurText == 1) {
            GE.Audio.PlayClick();                   
            GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);
            
            // The upgrade runs before the info panel and money display are refreshed, so the
            // refreshes come after the change.
            GE.Map.Base.Upgrade();
            GE.GUI.PageSelCellBase.UpdateInfoPanel();
            GE.GUI.PanelTop.UpdateMoney(0, false);
            ButGenerator.SetActive(true);
            HideOneStepAndShowNext(Step01, Step02);
            CurText++;
        }
    }

    public void ClickStep02() {
        if (CurText == 2) {
            GE.Audio.PlayClick();

            GE.Navigation.StartMoveToGenerator();
            HideOneStepAndShowNext(Step02, Step03);
            CurText++;
        }
    }

    public void ClickStep03() {
        if (CurText == 3) {
            GE.Audio.PlayClick();
            GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

            GE.Map.Generator.Upgrade();            
            GE.GUI.PageGenerator.UpdateInfoPanel();
            GE.GUI.PanelTop.UpdateMoney(0, false);
            HideOneStepAndShowNext(Step03, Step04);
            CurText++;
        }
    }

    public void ClickStep04() {
        if (CurText == 4) {
            GE.Audio.PlayClick();

            GE.Navigation.StartMoveBackFromGenerator();
            GE.Gameplay.CellClick(new Vector2Int(3, 2));
            GE.GUI.PanelQuests.gameObject.SetActive(false);
            GE.GUI.PanelRight.gameObject.SetActive(false);
            // CurText ends at 5, which no click here matches, so this page accepts no further
            // clicks.
            GoToNextTutorialPage(60);
            CurText++;                
        }
    }
}
