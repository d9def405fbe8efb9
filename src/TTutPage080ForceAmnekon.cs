/*
 * Tutorial page on the factory at cell (1, 2), the one built on page 70. Step 2 skips Step03
 * entirely, and step 5 is finished by Update rather than by a click, once the selected factory
 * stops charging. The last clicks restore the menu, help, rank, ButSoc and ButKit buttons before
 * handing over to page 90.
 */
using UnityEngine;

public class TTutPage080ForceAmnekon : TTutBasePage {
    GameObject Step01, Step02, Step03, Step04, Step05, Step06, Step07;
    public GameObject ButMenu, ButHelp, ButRank;
    public int CurText = 1;

    private void OnEnable() {
        Transform t = this.gameObject.transform;
        // Shows only Step01, with its tween played forward. Step02 to Step07 start hidden.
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
    }

    public void ClickStep01() {        
        if (CurText == 1) {            
            HideOneStepAndShowNext(Step01, Step02);
            CurText++;
        }
    }

    public void ClickStep02() {
        if (CurText == 2) {            
            // Passes Step04 as the next step and raises CurText twice, from 2 to 4, so Step03 is
            // never shown and ClickStep04 becomes the active handler.
            HideOneStepAndShowNext(Step02, Step04);
            CurText++;
            CurText++;
            GE.GUI.PanelRight.gameObject.SetActive(false);
        }
    }

    public void ClickStep04() {
        if (CurText == 4) {            
            // Passes cell (1, 2) to CellClick and shows the short description sub-page. Update
            // then watches the selected cell's factory.
            GE.Gameplay.CellClick(new Vector2Int(1, 2));
            GE.GUI.PanelFactory.SwitchSubPage(TFactorySupPageType.ShortDescr, true);
            GE.GUI.PanelRight.gameObject.SetActive(false);
            HideOneStepAndShowNext(Step04, Step05);
            CurText++;
        }
    }

          

    public void ClickStep06() {
        if (CurText == 6) {
            GE.Audio.PlayClick();            
            ButMenu.SetActive(true);
            ButHelp.SetActive(true);
            ButRank.SetActive(true);
            GE.GUI.PageGame2048.ButClickPlayBlockedUsePoints2048();
            HideOneStepAndShowNext(Step06, Step07);
            CurText++;
        }
    }

    public void ClickStep07() {
        if (CurText == 7)
        {
            GoToNextTutorialPage(90);            
            GE.GUI.PanelQuests.ButSoc.SetActive(true);
            GE.GUI.PanelQuests.ButKit.SetActive(true);            
            CurText++;
        }
    }


    /// <summary>
    /// Runs every frame but acts only while CurText is 5. When the selected factory's state is no
    /// longer Charging, it refreshes the current page, hides the right panel and moves to Step06.
    /// CurText then becomes 6, so this runs only once.
    /// </summary>
    void Update() {
        switch (CurText) {
            case 5:                
                if (GE.Map.SelCell.Factory.State != TFactoryState.Charging)
                {
                    GE.GUI.RefreshCurPage();
                    GE.GUI.PanelRight.gameObject.SetActive(false);
                    HideOneStepAndShowNext(Step05, Step06);
                    CurText++;
                }
            break;
        }
    }    

}
