/*
 * Seven-step tutorial page on the player page. It opens the page, then steps through the Upgrade,
 * Skill, Award and Patron sections by swapping tab highlights and content objects, and buys one
 * skill level and one award level. Finally it builds a factory on cell (1, 2), saves, and resets
 * the player page's tabs before handing over to page 80. CurText gates every ClickStepNN. A tab's
 * highlight is the alpha of its UISprite: 1 on the tab being shown and 0 on the one left.
 */
using UnityEngine;

public class TTutPage070PlayerPage : TTutBasePage {
    public GameObject ButCommonBackgrd, ButUpgradeBackgrd, ButUpgradeSkillBackgrd, ButUpgradeAwardBackgrd, ButUpgradePatronBackgrd;
    public GameObject ContentCommon, ContentUpgrade, ContentSkillUpgrade, ContentAwardUpgrade, ContentPatronUpgrade;    
    GameObject Step01, Step02, Step03, Step04, Step05, Step06, Step07;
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
            // Unlike the later steps, this one plays no click sound.
            GE.Navigation.GoToPlayerPage();
            
            HideOneStepAndShowNext(Step01, Step02);
            CurText++;
        }
    }

    public void ClickStep02() {
        if (CurText == 2) {
            GE.Audio.PlayClick();

            // Dims the Common tab and highlights the Upgrade tab. Color is a struct, so a copy is
            // edited and assigned back.
            Color c = ButCommonBackgrd.GetComponent<UISprite>().color;
            c.a = 0f;
            ButCommonBackgrd.GetComponent<UISprite>().color = c;

            c = ButUpgradeBackgrd.GetComponent<UISprite>().color;
            c.a = 1f;
            ButUpgradeBackgrd.GetComponent<UISprite>().color = c;

            ContentCommon.SetActive(false);
            ContentUpgrade.SetActive(true);

            HideOneStepAndShowNext(Step02, Step03);
            CurText++;
        }
    }

    public void ClickStep03() {
        if (CurText == 3) {
            GE.Audio.PlayClick();
            // Advances only once SkillNeedEnergy.Level is above 0 after the click. Otherwise
            // CurText stays 3 and Step03 is left as it is, so the player can click again.
            GE.GUI.PagePlayer.SubPageImproves.SkillButIncClick(1);
            if ((GE.Player.SkillNeedEnergy.Level > 0))
            {
                HideOneStepAndShowNext(Step03, Step04);
                CurText++;
            }
        }
    }

    public void ClickStep04() {
        if (CurText == 4) {
            GE.Audio.PlayClick();

            Color c = ButUpgradeSkillBackgrd.GetComponent<UISprite>().color;
            c.a = 0f;
            ButUpgradeSkillBackgrd.GetComponent<UISprite>().color = c;

            c = ButUpgradeAwardBackgrd.GetComponent<UISprite>().color;
            c.a = 1f;
            ButUpgradeAwardBackgrd.GetComponent<UISprite>().color = c;

            ContentSkillUpgrade.SetActive(false);
            ContentAwardUpgrade.SetActive(true);

            HideOneStepAndShowNext(Step04, Step05);
            CurText++;
        }
    }

    public void ClickStep05() {
        if (CurText == 5) {
            GE.Audio.PlayClick();
            // Same check as step 3, applied to AwardLvlUpMoney.Level.
            GE.GUI.PagePlayer.SubPageImproves.AwardButIncClick(1);
            if ((GE.Player.AwardLvlUpMoney.Level > 0))
            {
                HideOneStepAndShowNext(Step05, Step06);
                CurText++;
            }
        }
    }

    public void ClickStep06() {
        if (CurText == 6) {
            GE.Audio.PlayClick();

            Color c = ButUpgradeAwardBackgrd.GetComponent<UISprite>().color;
            c.a = 0f;
            ButUpgradeAwardBackgrd.GetComponent<UISprite>().color = c;

            c = ButUpgradePatronBackgrd.GetComponent<UISprite>().color;
            c.a = 1f;
            ButUpgradePatronBackgrd.GetComponent<UISprite>().color = c;

            ContentAwardUpgrade.SetActive(false);
            ContentPatronUpgrade.SetActive(true);

            HideOneStepAndShowNext(Step06, Step07);
            CurText++;
        }
    }


    public void ClickStep07() {
        if (CurText == 7) {
            GE.Audio.PlayClick();            
            
            // Builds the factory on cell (1, 2) directly. The cell becomes a factory cell and gets
            // a new TFactory keyed by its ID, with exemplar 2, starting in NeedEnergy with 20
            // energy. All of this is set before the map save and the render rebuild below, so both
            // include the new factory.
            TCell C = GE.Map.GetCell(1,2);

            C.State = TCellState.Factory;
            
            C.Factory = new TFactory(C.ID);
            C.Factory.AssignExemplar(2);
            C.Factory.State = TFactoryState.NeedEnergy;
            C.Factory.Energy = 20;

            // save map
            GE.Map.Save(false);

            // BuyedCells goes up before the player save and before the "Cell count" event below,
            // so both use the new count.
            GE.Player.BuyedCells++;
            GE.Player.Save(false);
            GE.Player.UpdateFactoryCache();

            GE.Renders.FullRecreateRendersFromCell(C.ID);

            // If the generator is busy, its factory is reset to NeedEnergy and both charge beams
            // are hidden before StartCharge is called on the new factory.
            if (GE.Map.Generator.IsBusy) {
                GE.Map.Generator.Factory.State = TFactoryState.NeedEnergy;
                GE.Map.Generator.IsBusy = false;
                GE.Renders.ChargeBeam.gameObject.SetActive(false);
                GE.Renders.ChargeBeamGenerator.gameObject.SetActive(false);
            }

            C.Factory.StartCharge();
            GE.QM.AddNewQuest();
            GE.QM.AddNewQuest();
            GE.QM.AddNewQuest();

            GE.Navigation.GoBackFromPlayerPage();

            // Resets the player page to its opening look for later visits: the Common and Skill
            // tabs are highlighted, the Upgrade and Patron tabs are dimmed, and the Common and
            // Skill content is shown. The Award tab and content were already dimmed and hidden in
            // step 6.
            Color c = ButUpgradeBackgrd.GetComponent<UISprite>().color;
            c.a = 0f;
            ButUpgradeBackgrd.GetComponent<UISprite>().color = c;
            c = ButUpgradePatronBackgrd.GetComponent<UISprite>().color;
            c.a = 0f;
            ButUpgradePatronBackgrd.GetComponent<UISprite>().color = c;
            c = ButCommonBackgrd.GetComponent<UISprite>().color;
            c.a = 1f;
            ButCommonBackgrd.GetComponent<UISprite>().color = c;
            c = ButUpgradeSkillBackgrd.GetComponent<UISprite>().color;
            c.a = 1f;
            ButUpgradeSkillBackgrd.GetComponent<UISprite>().color = c;

            ContentCommon.SetActive(true);
            ContentUpgrade.SetActive(false);
            ContentSkillUpgrade.SetActive(true);
            ContentPatronUpgrade.SetActive(false);            
            GE.GUI.PanelRight.gameObject.SetActive(false);

            // ButSoc and ButKit stay hidden through page 80 until its last step turns them back
            // on.
            GE.GUI.PanelQuests.ButSoc.SetActive(false);
            GE.GUI.PanelQuests.ButKit.SetActive(false);            
            GoToNextTutorialPage(80);            
            CurText++;

            GE.GA.LogEvent("Factory", "Build factory", "2 grade", 1);
            GE.GA.LogEvent("Player", "Cell count", GE.Player.BuyedCells + " cells", 1);
        }            
    }
}
