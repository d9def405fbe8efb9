/*
 * Page for choosing which factory to build on the selected map cell. ShowPage calls Prepare, which
 * hides the factory panel, builds the button list once through GenerateFactoryList, and shows a
 * lock over each entry the player cannot afford. Clicking a list button passes its index to
 * ButOnClick. ButOnClick stores it in SelExemplar, fills the factory short-description panel from
 * that exemplar, and shows the build button only when money covers the cost. BuildFactory then
 * checks the player's rank against the selected index before passing it to the gameplay code.
 */
using UnityEngine;

public class TPageSelCellToBuild : TBasePage
{

	public GameObject ButBuild;
	public UILabel LabBuildCost;
	/// <summary>
	/// Index into GE.ExemplarList.List set by ButOnClick; BuildFactory also compares it directly
	/// with the player's rank.
	/// </summary>
	public int SelExemplar; //-1 = нет выбранного примера фабрики

	/// <summary>
	/// Rebuilt by GenerateFactoryList with one entry per exemplar, in the same order, so Prepare
	/// can index it by exemplar index.
	/// </summary>
	public GameObject[] ButLocks; //кнопки закрытых фабрик

	//Создание списка фабрик
	public GameObject PrefListBut; //префаб Кнопка фабрики
	public GameObject RootList;
	public GameObject SelButSelBg; //кнопка выбранной фабрики
	/// <summary>
	/// Set once the list is built so later Prepare calls reuse it; GenerateFactoryList clears it
	/// again when the first button's particle layer no longer matches.
	/// </summary>
	public bool ListCreated = false;

	//Твины
	public TweenPosition ButPanelTween;
	public TweenPosition ListPanelTween;


	public GameObject RootHideableObjs;


	//------------------------------------------------------------------
	public override void HidePage()
	{
		ButPanelTween.PlayReverse();
		ListPanelTween.PlayReverse();
		RootHideableObjs.SetActive(false);

		// The help button comes back only after the tutorial is completed, while ShowPage hides it
		// in every case.
		if (GE.Game.TutorialCompleted)
		{
			GE.GUI.PanelTop.RootHelpBut.SetActive(true);
		}
	}
	//------------------------------------------------------------------
	public void HidePageImmediately()
	{
		// Unlike HidePage, snaps both tweens to their start and deactivates their objects instead
		// of animating them out.
		ButPanelTween.ResetToBeginning();
		ListPanelTween.ResetToBeginning();

		ButPanelTween.gameObject.SetActive(false);
		ListPanelTween.gameObject.SetActive(false);

		RootHideableObjs.SetActive(false);

		if (GE.Game.TutorialCompleted)
		{
			GE.GUI.PanelTop.RootHelpBut.SetActive(true);
		}
	}
	//------------------------------------------------------------------
	public override void ShowPage()
	{
		GE.GUI.PanelTop.RootHelpBut.SetActive(false);
		gameObject.SetActive(true);
		// Tween objects must be active before Prepare and the tween play; only the list panel
		// slides in here, and the button panel waits for ButOnClick.
		ButPanelTween.gameObject.SetActive(true);
		ListPanelTween.gameObject.SetActive(true);
		Prepare();
		ListPanelTween.PlayForward();
		RootHideableObjs.SetActive(true);
	}
	//------------------------------------------------------------------
	public void BuildFactory()
	{
		// The selection index doubles as the required rank: exemplar 3 needs rank 3 or more,
		// otherwise a message is queued and the rank display is flagged instead of building.
		if (GE.Player.Rank < SelExemplar)
		{
			GE.GameMsg.AddMsg(TMessage.IncreaseRank);
			GE.GUI.PanelTop.UpdateRank(true);
			return;
		}

		GE.Gameplay.BuildFactoryOnSelCell(SelExemplar);
	}
	//------------------------------------------------------------------
	public void ButOnClick(int Index, GameObject ButSelBg)
	{
		//убираем нижний бар у предыдущей кнопки
		if (SelButSelBg != null) SelButSelBg.SetActive(false);
		// Only one selection background is visible at a time; the newly clicked one replaces the
		// previous.
		SelButSelBg = ButSelBg;
		SelButSelBg.SetActive(true);

		SelExemplar = Index;

		TFactoryGradeExemplar Ex = GE.ExemplarList.List[Index];

		GE.GUI.PanelFactory.ShowPage();
		GE.GUI.PanelFactory.SwitchSubPage(TFactorySupPageType.ShortDescr, false);
		// A factory that is not built yet is shown at level 0.
		GE.GUI.PanelFactory.SubPageShort.LevelLabel.text = "0 " + I2.Loc.LocalizationManager.GetTermTranslation("Menu/level", false);
		GE.GUI.PanelFactory.SubPageShort.EnergyLabel.text = Ex.Energy + " ";
		GE.GUI.PanelFactory.SubPageShort.TimeLabel.text = GE.Gameplay.SecToMinSec(Ex.ProduceTime);
		GE.GUI.PanelFactory.SubPageShort.AmountLabel.text = Ex.ProduceAmount + " ";
		GE.GUI.PanelFactory.SubPageShort.PriceResLabel.text = GE.Misc.ShortMoneyText(GE.Formulas.ResPrice(Index)) + " ";
		GE.GUI.PanelFactory.SubPageShort.DigResButton.SetActive(false);
		GE.GUI.PanelFactory.SetActiveLocks(true);

		LabBuildCost.text = GE.Misc.ShortMoneyText(Ex.Cost);

		// The build button is hidden, not disabled, when the cost exceeds the player's money;
		// equal money is enough.
		ButBuild.SetActive(Ex.Cost <= GE.Player.Money);
		ButPanelTween.PlayForward();
	}
	public override void Prepare()
	{
		// The build button stays hidden until a factory is picked in ButOnClick.
		ButBuild.SetActive(false);
		GE.GUI.PanelFactory.HidePage();
		GE.GUI.PanelFactory.ButsRoot.SetActive(false);

		GenerateFactoryList();

		int Len = GE.ExemplarList.List.Length;
		//аффордабилити
		for (int i = 0; i < Len; i++)
		{
			// A lock shows when the cost is strictly above the player's money; ButLocks has one
			// entry per exemplar because GenerateFactoryList just sized it.
			ButLocks[i].SetActive(GE.ExemplarList.List[i].Cost > GE.Player.Money);
		}
	}
	//------------------------------------------------------------------
	public void GenerateFactoryList()
	{
		//простая проверка для перезачищения коллайдера грида
		if (ListCreated && (RootList.transform.GetChild(0).FindChild("Container/Objs/PFXCenter/CompletedRes(Clone)").gameObject.layer != (int)ELayers.Particle12))
		{
			ListCreated = false;
			Debug.Log("Сбились слои у PFX в PlayerPage");
		}

		if (ListCreated) return;

		Transform RootKids = RootList.transform;


		// Walks back to front and also detaches each old child from RootList, so only the new
		// buttons count among its children afterwards.
		for (int I = RootKids.childCount - 1; I >= 0; I--)
		{
			Transform Kid = RootKids.GetChild(I);
			GE.Destroy(Kid);
			Kid.parent = null;
		}

		int Len = GE.ExemplarList.List.Length;
		ButLocks = new GameObject[Len];
		for (int I = 0; I < Len; I++)
		{

			TFactoryGradeExemplar Ex = GE.ExemplarList.List[I];

			GameObject NewBut = NGUITools.AddChild(RootList, PrefListBut);
			NewBut.name = "But" + I;

			Transform ButTrans = NewBut.transform;
			// The negative Y offset only sets top-to-bottom order; UIGrid repositions the buttons
			// afterwards.
			ButTrans.localPosition = new Vector3(0, I * -1, 0); //*-1 = сверху вниз

			//Имя
			I2.Loc.Localize Name = ButTrans.FindChild("Container/Objs/Name").GetComponent<I2.Loc.Localize>();
			// Name term and colour come from per-index arrays in GE.Const.Factory, which must have
			// at least as many entries as the exemplar list.
			Name.SetTerm(GE.Const.Factory.ColorsText[I]);
			Name.GetComponent<UILabel>().color = GE.Const.Factory.Colors[I];

			//Время на постройку
			ButTrans.FindChild("Container/Objs/Time value").GetComponent<UILabel>().text = GE.Gameplay.SecToMinSec(Ex.BuildTime);
			//Цена фабрики
			ButTrans.FindChild("Container/Objs/Price value").GetComponent<UILabel>().text = GE.Misc.ShortMoneyText(Ex.Cost) + " ";

			//завязываем PFX готового ресурса на фабрику
			GameObject PFX = GE.Renders.CreateCompletedRes(I, ButTrans.FindChild("Container/Objs/PFXCenter").transform, new Vector3(0, 0, 0));
			// This layer is what the check at the top of this method tests to decide whether the
			// cached list is still usable.
			PFX.layer = (int)ELayers.Particle12;
			PFX.transform.localScale = new Vector3(1, 1, 1);
			PFX.GetComponent<ParticleRenderer>().maxParticleSize = 0.5f;

			ButLocks[I] = ButTrans.FindChild("Container/Lock objs").gameObject;

			//Проставляем ID в родительский объект
			ButTrans.FindChild("Container/Background").GetComponent<TTagInt>().TagInt = I;
			ButTrans.FindChild("Container/Background/Sel bg").gameObject.SetActive(false);
		}

		//Пересчитывам расположения объектов
		RootList.GetComponent<UIGrid>().repositionNow = true;
		UIScrollView ThisScroll = RootList.transform.parent.GetComponent<UIScrollView>();
		ThisScroll.verticalScrollBar.value = 0f;
		ThisScroll.Scroll(1f);
		ListCreated = true;
	}
}
