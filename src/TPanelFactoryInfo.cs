/*
 * Runs the factory info side panel, which shows one of three sub-pages (short, detail, features)
 * at a time. SwitchSubPage shows the chosen sub-page, hides the other two, marks the selected tab
 * by swapping button sprite names and records CurSubPage. UpdateAll and UpdateEnergy send
 * refreshes only to the current sub-page. Reset moves the panel off to x 600, rewinds its tween
 * and selects the short sub-page without reloading data. The feature buttons open upgrade panels
 * on GE.GUI.PageSelCellFactory.
 */
using UnityEngine;


public class TPanelFactoryInfo : TBasePage {

  /// <summary>
  /// Written only by SwitchSubPage; it decides which sub-page UpdateAll and UpdateEnergy refresh.
  /// </summary>
  public TFactorySupPageType CurSubPage;

  public TSubPageFactoryShortDescr SubPageShort;

  public TSubPageFactoryDetailDescr SubPageDetail;

  public TSubPageFactoryFeatures SubPageFeatures;

  public UIButton ButSubPageShortSprite;

  public UIButton ButSubPageDetailSprite;

  public UIButton ButSubPageFeaturesSprite;

  public GameObject ButsRoot;

  public TweenPosition PanelTween;

  public GameObject ChangeResButLock;

  public GameObject UpdateButLock;




  public override void HidePage() {
    PanelTween.PlayReverse();

    // Also closes the feature description popup, so it does not stay open over a hidden panel.
    SubPageFeatures.FeatureDescrWindow.gameObject.SetActive(false);
  }

  public void HidePageImmediately() {
    PanelTween.ResetToBeginning();
  }

  public void Reset() {
    // Moves the panel to x 600 and keeps its current y.
    PanelTween.gameObject.transform.localPosition = new Vector3(600, PanelTween.gameObject.transform.localPosition.y, 0);

    HidePageImmediately();
    // Passes false so no sub-page data is loaded during the reset.
    SwitchSubPage(TFactorySupPageType.ShortDescr, false);

    // Each sub-page is activated and then hidden at once, so all three start in their hidden
    // state.
    SubPageShort.gameObject.SetActive(true);
    SubPageShort.HidePageImmediately();

    SubPageDetail.gameObject.SetActive(true);
    SubPageDetail.HidePageImmediately();

    SubPageFeatures.gameObject.SetActive(true);
    SubPageFeatures.HidePageImmediately();

    gameObject.SetActive(true);
  }


  public void ButAutoChargeClick() {
    // Each of these buttons opens the upgrade window first and then the panel for its feature.
    GE.GUI.PageSelCellFactory.ShowUpgradeWindow();
    GE.GUI.PageSelCellFactory.ShowAutoChargePanel();
  }

  public void ButAutoSendClick() {
    GE.GUI.PageSelCellFactory.ShowUpgradeWindow();
    GE.GUI.PageSelCellFactory.ShowAutoSendPanel();
  }

  public void ButIncProdClick() {
    GE.GUI.PageSelCellFactory.ShowUpgradeWindow();
    GE.GUI.PageSelCellFactory.ShowIncProdPanel();
  }

  public void SetActiveLocks(bool Active) {
    ChangeResButLock.SetActive(Active);
    UpdateButLock.SetActive(Active);
  }


  public override void ShowPage() {
    GE.GUI.CorrectForSquareScreen();

    gameObject.SetActive(true);
    PanelTween.gameObject.SetActive(true);
    GE.GUI.PanelFactory.PanelTween.PlayForward();
  }


  void Start() {


    // At start the factory panel is reset and the short sub-page is selected, without loading
    // data.
    GE.GUI.PanelFactory.Reset();
    SwitchSubPage(TFactorySupPageType.ShortDescr, false);
  }


  /// <summary>
  /// NeedUpdateData defaults to true. The reset and start paths pass false to skip UpdateAll on the
  /// shown sub-page.
  /// </summary>
  public void SwitchSubPage(TFactorySupPageType NewSubPage, bool NeedUpdateData = true) {
    switch (NewSubPage) {
    case TFactorySupPageType.ShortDescr:
      SubPageShort.ShowPage();
      SubPageDetail.HidePage();
      SubPageFeatures.HidePage();
      ButSubPageShortSprite.normalSprite = "Short descr sel";
      ButSubPageDetailSprite.normalSprite = "Detail descr";
      ButSubPageFeaturesSprite.normalSprite = "Features";
      if (NeedUpdateData) {
        SubPageShort.UpdateAll();
      }
      break;

    case TFactorySupPageType.DetailDescr:
      SubPageShort.HidePage();
      SubPageDetail.ShowPage();
      SubPageFeatures.HidePage();
      ButSubPageShortSprite.normalSprite = "Short descr";
      ButSubPageDetailSprite.normalSprite = "Detail descr sel";
      ButSubPageFeaturesSprite.normalSprite = "Features";
      if (NeedUpdateData) {
        SubPageDetail.UpdateAll();
      }
      break;

    case TFactorySupPageType.Features:
      SubPageShort.HidePage();
      SubPageDetail.HidePage();
      SubPageFeatures.ShowPage();
      ButSubPageShortSprite.normalSprite = "Short descr";
      ButSubPageDetailSprite.normalSprite = "Detail descr";
      ButSubPageFeaturesSprite.normalSprite = "Features sel";
      if (NeedUpdateData) {
        SubPageFeatures.UpdateAll();
      }
      break;
    }

    CurSubPage = NewSubPage;
  }

  /// <summary>
  /// Maps 0 to short, 1 to detail and 2 to features, with a data refresh. Any other value does
  /// nothing.
  /// </summary>
  public void SwitchSubPageInt(int NewSubPageInt) {
    switch (NewSubPageInt) {
    case 0:
      SwitchSubPage(TFactorySupPageType.ShortDescr);
      break;
    case 1:
      SwitchSubPage(TFactorySupPageType.DetailDescr);
      break;
    case 2:
      SwitchSubPage(TFactorySupPageType.Features);
      break;
    }
  }


  public void UpdateAll() {
    UpdateEnergy();
    switch (CurSubPage) {
    case TFactorySupPageType.ShortDescr:
      SubPageShort.UpdateAll();
      break;

    case TFactorySupPageType.DetailDescr:
      SubPageDetail.UpdateAll();
      break;

    case TFactorySupPageType.Features:
      SubPageFeatures.UpdateAll();
      break;
    }
  }

  public void UpdateEnergy() {
    // Only the short sub-page has an energy display; the other two cases do nothing.
    switch (CurSubPage) {
    case TFactorySupPageType.ShortDescr:
      SubPageShort.UpdateEnergy();
      break;

    case TFactorySupPageType.DetailDescr:
      break;

    case TFactorySupPageType.Features:
      break;
    }
  }
}
