/*
 * Runs the quest list panel: on the first ShowPage it builds one button per quest in GE.QM, in
 * quest order. The buttons are kept in CacheList, and a button's position there is used as its
 * quest index. Clicking a button clears its "New" mark and opens the quest description. DelBut
 * removes a button, which moves every later button down one position.
 */
using UnityEngine;
using System.Collections.Generic;


public class TPanelQuest : TBasePage {

  /// <summary>
  /// Makes the list build only once, on the first ShowPage.
  /// </summary>
  private bool Inited = false;
  public UIGrid Grid;
  public GameObject PrefListBut;
  public GameObject RootList;
  public TweenPosition PanelTween;

  public int PosToAddBut = -540;

  /// <summary>
  /// Each entry's position is the quest index used by ButClick and HideNewText.
  /// </summary>
  List<GameObject> CacheList = new List<GameObject>();

  public GameObject ButSoc;

  public GameObject ButKit;

  void Init() {
    ClearList();
    GenerateList();
    Inited = true;
  }

  public void AddBut(int Index, bool IsNew, bool DoReposition) {
    GameObject But = NGUITools.AddChild(RootList, PrefListBut);
    Transform T = But.transform;
    // Sets a starting position 60 units lower per index (index 0 at y -60); the grid repositions
    // the buttons later.
    T.localPosition = new Vector3(0, -(Index + 1) * 60, 0);
	UISprite S = T.FindChild("Sprite").GetComponent<UISprite>();
	// Picks the icon from the quest type. Types not listed keep the prefab's sprite.
	switch (GE.QM.Quests[Index].Type)
	{
	case  EQuestType.BuildTransfFactory:
		S.spriteName = "Buy fac";
		break;
	case  EQuestType.BuyAutoCharge:
		S.spriteName = "Upgrade Autocharge";
		break;
	case  EQuestType.BuyCell:
		S.spriteName = "Buy cell";
		break;
	case  EQuestType.Charge:
		S.spriteName = "Charge";
		break;
	case  EQuestType.ForceFactoryWork:
		S.spriteName = "Force";
		break;
	case  EQuestType.LernSkill:
		S.spriteName = "Lern skill";
		break;
	case  EQuestType.SellRes:
		S.spriteName = "SellRes";
		break;
	case  EQuestType.SendRes:
		S.spriteName = "SendRes";
		break;
	case  EQuestType.SendXCountYGrade:
      S.spriteName = "SendXResYGrade";
		break;
	case  EQuestType.UpgradeBase:
		S.spriteName = "Upgrade base";
		break;
	case  EQuestType.UpgradeFactory:
		S.spriteName = "Upgrade fac";
		break;
	case  EQuestType.UpgradeGenerator:
		S.spriteName = "Upgrade generator";
		break;
	}

    T.FindChild("New").gameObject.SetActive(IsNew);
    CacheList.Add(But);
    if (DoReposition) {
      Grid.repositionNow = true;
    }
  }

  public void ButClick(GameObject But) {
    // The button's position in CacheList is used as the quest index.
    int But_Index = CacheList.IndexOf(But);
    GE.GUI.PanelQuests.HideNewText(But_Index);
    GE.GUI.WindowQuestDescr.ShowQuestDescr(GE.QM.Quests[But_Index]);
    // When opened from the special orders page, navigation first goes back to the map.
    if (GE.GUI.CurPage == TGuiPageType.SpecOrders) {
      GE.Navigation.GoBackToMapAndUnselect();
    }
  }

  void ClearList() {
    Transform T = RootList.transform;
    // Walks backward over the children. Destroy is deferred until the end of the frame, so each
    // child is also detached to take it out of the hierarchy at once.
    for (int i = RootList.transform.childCount - 1; i >= 0; i--) {
      GameObject.Destroy(T.GetChild(i).gameObject);
      T.GetChild(i).parent = null;
    }
  }

  public void TestDelBut() {
    DelBut(0);
    Debug.Log ("TestDelBut");
  }

  public void DelBut(int Index) {
    // Indices past the end of the list are ignored.
    if (Index >= CacheList.Count) {
      return;
    }
    GameObject C = CacheList[Index];
    CacheList.Remove(C);
    GameObject.Destroy(C);
    C.transform.parent = null;
    Grid.repositionNow = true;
  }

  public void HideNewText(int Index) {
    GameObject C = CacheList[Index];
    C.transform.FindChild("New").gameObject.SetActive(false);
  }

  void GenerateList() {
    for (int i = 0; i < GE.QM.QuestsCount; i++) {
      AddBut(i, false, false);
    }
    // Repositions once after all buttons are added, not once per button.
    Grid.repositionNow = true;
  }


  public override void HidePage() {
    PanelTween.PlayReverse();
  }

  public override void ShowPage() {
    if (!Inited) {
      Init();
    }
    gameObject.SetActive(true);
    PanelTween.gameObject.SetActive(true);
    PanelTween.PlayForward();
  }
}
