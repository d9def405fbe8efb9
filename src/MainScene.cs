using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene's content that the scripts cannot run without and no script sets: the child rows
/// that code counts or indexes, array sizes, inspector values, data assets and the event wiring the
/// scene held. The engine fills every other reference with a blank object.
/// </summary>
public static class MainScene
{
	public static void Build(TLoader Loader)
	{
		TGUI Gui = Loader.GUI;

		// One material per resource grade.
		Loader.Const.ResMaterials = new Material[9];
		for (int i = 0; i < Loader.Const.ResMaterials.Length; i++)
		{
			Loader.Const.ResMaterials[i] = new Material();
		}

		// Eight ticket packs, in SKU order.
		AddRows(Gui.PageLuck.BuyRoot, 8, "BuyItem");
		// The rating top and the creations that can be sent for rating.
		AddRows(Gui.PageRating.ItemsRoot, Gui.PageRating.ItemsCount, "Item");
		AddRows(Gui.PageRatingToSend.ItemsRoot, 8, "Item");
		// A row's totals hide with the rest of the row once nothing is left to send.
		foreach (Transform Row in Gui.PageRatingToSend.ItemsRoot)
		{
			TGUIItemRatingToSell Item = Row.gameObject.AddComponent<TGUIItemRatingToSell>();
			Item.RatingTotalLab.transform.SetParent(Item.HideableObj.transform, false);
			Item.RatingTotalOnButtonLab.transform.SetParent(Item.HideableObj.transform, false);
		}
		// One row per resource grade on the player's common tab.
		AddRows(Gui.PagePlayer.SubPageCommon.RootList.transform, 9, "Item");

		// The factory page's transformation content, toggled around its grid's reposition.
		AddRow(Gui.PageSelCellFactory.UpgradeTransContent.transform, "Content");

		// The achievements: one data asset per type with its five targets, and one row each on the
		// player page, whose get button claims the reward.
		AchievManager Achievs = Loader.m_AchievManager;
		// Their marks are off until a target is reached.
		Gui.PanelTop.m_ButPlayerExcPoint.SetActive(false);
		Gui.PagePlayer.m_AchievExcPoint.SetActive(false);
		int[][] Targets =
		{
			new[] { 256, 512, 1024, 2048, 4096 },	// Game2048: the highest tile
			new[] { 10, 20, 30, 40, 50 },			// Snake: the snake's length
			new[] { 1, 3, 5, 10, 20 },				// Dig: ticket cells opened
			new[] { 10, 50, 100, 500, 1000 },		// TopRating: the rating
			new[] { 10, 50, 100, 250, 500 },		// Luck: draws
			new[] { 1, 3, 5, 10, 20 },				// Friends
			new[] { 5, 10, 15, 20, 25 },			// Amnekaza: the store's level
			new[] { 5, 10, 15, 20, 25 },			// Generator: its level
			new[] { 10, 25, 50, 100, 200 },			// Quests completed
			new[] { 1, 2, 3, 5, 10 },				// Sponsor: purchases
		};
		Achievs.m_AchievsData = new AchievData[Targets.Length];
		for (int i = 0; i < Targets.Length; i++)
		{
			AchievData Data = ScriptableObject.CreateInstance<AchievData>();
			Data.m_Type = (AchievType)i;
			Data.m_DescriptionKey = "Achievs/" + Data.m_Type + " {0}";
			Data.m_IconName = "Achiev " + Data.m_Type;
			Data.m_IsFilled = true;
			Data.m_IsAvailable = true;
			Data.m_Values = Targets[i];
			Achievs.m_AchievsData[i] = Data;

			GUIAchievItem Item = AddRow(Gui.PagePlayer.SubPageAchievs.m_AchievsRoot, "Achiev" + i).AddComponent<GUIAchievItem>();
			Item.m_Stars = new UISprite[AchievManager.MAX_LEVEL];
			for (int j = 0; j < Item.m_Stars.Length; j++)
			{
				Item.m_Stars[j] = AddRow(Item.transform, "Star" + j).AddComponent<UISprite>();
			}
			Item.m_GetButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(Item, "GetRewardButtonClick"));
			// The reward and the get button show their values on themselves.
			Item.m_RewardValue.transform.SetParent(Item.m_RewardRoot.transform, false);
			Item.m_GetButtonValue.transform.SetParent(Item.m_GetButton.transform, false);
			Item.m_GetButtonExcPoint.transform.SetParent(Item.m_GetButton.transform, false);
		}

		// The three special orders, unlocked at their levels, with their tiles and resource rows.
		int[] OrderLevels = { 10, 25, 60 };
		Loader.Orders.Orders = new Specorder[OrderLevels.Length];
		for (int i = 0; i < OrderLevels.Length; i++)
		{
			Loader.Orders.Orders[i] = new Specorder();
			Loader.Orders.Orders[i].NeedLevel = OrderLevels[i];
			Loader.Orders.Orders[i].Reses = new SpecorderResItem[0];
		}
		AddRows(Gui.PageSpecOrders.ItemsRoot, OrderLevels.Length, "Order");
		AddRows(Gui.PageSpecOrders.ItemsPFXRoot, 3, "Res");

		BuildDig(Loader);

		// The tutorial's pages, each with its own script.
		TTutorial Tut = Loader.Tutorial;
		Tut.Page010Welcome = Replace<TTutPage010Welcome>(Tut.Page010Welcome);
		Tut.Page020ShowUnicsAndBase = Replace<TTutPage020ShowUnicsAndBase>(Tut.Page020ShowUnicsAndBase);
		Tut.Page030BuildAmnekon = Replace<TTutPage030BuildAmnekon>(Tut.Page030BuildAmnekon);
		Tut.Page040SellRes = Replace<TTutPage040SellRes>(Tut.Page040SellRes);
		Tut.Page050Upgrades = Replace<TTutPage050Upgrades>(Tut.Page050Upgrades);
		Tut.Page060UpgradeAmnekon = Replace<TTutPage060UpgradeAmnekon>(Tut.Page060UpgradeAmnekon);
		Tut.Page070PlayerPage = Replace<TTutPage070PlayerPage>(Tut.Page070PlayerPage);
		Tut.Page080ForceAmnekon = Replace<TTutPage080ForceAmnekon>(Tut.Page080ForceAmnekon);

		// The tutorial points at the map, the lists and the navigation buttons of the game.
		GameObject Map = Loader.Map.RootCells.gameObject;
		GameObject RankBut = AddRow(Gui.PanelTop.transform, "RankBut");
		GameObject MenuBut = AddRow(Gui.PanelTop.transform, "MenuBut");
		TTutPage010Welcome Page010 = (TTutPage010Welcome)Tut.Page010Welcome;
		Page010.Map = Map;
		TTutPage020ShowUnicsAndBase Page020 = (TTutPage020ShowUnicsAndBase)Tut.Page020ShowUnicsAndBase;
		Page020.Map = Map;
		Page020.PlayerBut = Gui.PanelTop.RootPlayerBut;
		Page020.GeneratorBut = Gui.PanelTop.RootGeneratorBut;
		Page020.HelpBut = Gui.PanelTop.RootHelpBut;
		Page020.RankBut = RankBut;
		Page020.MenuBut = MenuBut;
		TTutPage030BuildAmnekon Page030 = (TTutPage030BuildAmnekon)Tut.Page030BuildAmnekon;
		Page030.Map = Map;
		Page030.ButsRoot = Gui.PageSelCellToBuild.RootList.transform;
		((TTutPage040SellRes)Tut.Page040SellRes).ButsRoot = Gui.PageSelCellBase.RootList.transform;
		((TTutPage050Upgrades)Tut.Page050Upgrades).ButGenerator = Gui.PanelTop.RootGeneratorBut;
		TTutPage060UpgradeAmnekon Page060 = (TTutPage060UpgradeAmnekon)Tut.Page060UpgradeAmnekon;
		Page060.ButPlayer = Gui.PanelTop.RootPlayerBut;
		Page060.ButHelp = Gui.PanelTop.RootHelpBut;
		TTutPage080ForceAmnekon Page080 = (TTutPage080ForceAmnekon)Tut.Page080ForceAmnekon;
		Page080.ButMenu = MenuBut;
		Page080.ButHelp = Gui.PanelTop.RootHelpBut;
		Page080.ButRank = RankBut;
		Gui.PageGame2048.GeneratorBut = Gui.PageGameSnake.GeneratorBut = Gui.PanelTop.RootGeneratorBut;
		Gui.PageGame2048.HelpBut = Gui.PageGameSnake.HelpBut = Gui.PanelTop.RootHelpBut;
		Gui.PageGame2048.RankBut = Gui.PageGameSnake.RankBut = RankBut;

		// The floating "+money" and "+exp" labels update the top panel when they land, then go.
		TPanelTop Top = Gui.PanelTop;
		OnFinished(Loader.Misc, Top.AddMoneyPref, new EventDelegate(Top, "FUpdateMoney"));
		OnFinished(Loader.Misc, Top.AddExpPref, new EventDelegate(Top, "UpdateLevel"));

		BuildMiniGames(Loader);
		BuildScreens(Loader);
		BuildSocial(Loader);
		BuildQuests(Loader);
		BuildEconomy(Loader);
		BuildPlayer(Loader);
	}

	/// <summary>
	/// The 2048 board and the snake grid take the player's swipes.
	/// </summary>
	static void BuildMiniGames(TLoader Loader)
	{
		Loader.GUI.PageGame2048.RootCells.gameObject.AddComponent<TMovedPanel>();
		Loader.GUI.PageGameSnake.TilesRoot.gameObject.AddComponent<TSnakeMovedPanel>();
	}

	/// <summary>
	/// The dig page: the 6x6 field, each cell's button opening its own cell; one award total per
	/// resource id; the fly icon's end updating the nav button's bar.
	/// </summary>
	static void BuildDig(TLoader Loader)
	{
		PageDig Dig = Loader.GUI.m_PageDig;
		for (int i = 0; i < DigManager.CELLS_SIZE * DigManager.CELLS_SIZE; i++)
		{
			DigCell Cell = AddRow(Dig.RootCells, "Cell" + i).AddComponent<DigCell>();
			EventDelegate Open = new EventDelegate(Dig, "OnOpenCellClick");
			Open.parameters[0].obj = Cell;
			Cell.m_Button.GetComponent<UIButton>().onClick.Add(Open);
		}
		Dig.m_AwardAmountItems = new GUIItemWithIconAndText[Dig.m_AwardAmount.Length];
		for (int i = 0; i < Dig.m_AwardAmountItems.Length; i++)
		{
			Dig.m_AwardAmountItems[i] = AddRow(Dig.transform, "Award" + i).AddComponent<GUIItemWithIconAndText>();
		}
		Dig.m_AnimIcon.onFinished.Add(new EventDelegate(Dig, "OnEndFLyIcon"));
	}

	/// <summary>
	/// The options' volume sliders, the news pages (blank placeholders) and mark, the frame counter.
	/// </summary>
	static void BuildScreens(TLoader Loader)
	{
		TPageOptions Options = Loader.GUI.PageOptions;
		Options.MusicVolume.onChange.Add(new EventDelegate(Options, "OnMusicValueChange"));
		Options.SoundsVolume.onChange.Add(new EventDelegate(Options, "OnSoundsValueChange"));

		News TV = Loader.GUI.WindowNews.m_NewsObj;
		TV.WebNewsEng = new TextAsset("<html lang=\"en\"><body></body></html>");
		TV.WebNewsRus = new TextAsset("<html lang=\"ru\"><body></body></html>");
		TV.WebNewsTest = new TextAsset("<html><body></body></html>");
		// The news mark is off until the server tells of news.
		Loader.GUI.WindowNews.ExclamPoint.SetActive(false);

		Loader.m_FPS.AddComponent<FPS>();
	}

	/// <summary>
	/// The friends lists sort by their rows' values; the outgoing request row has its children,
	/// the network icons off; a friends' bonus row shows the friend's level in "1 Value" and the
	/// bonus on its button.
	/// </summary>
	static void BuildSocial(TLoader Loader)
	{
		TGUI Gui = Loader.GUI;
		TPageSocial Social = Gui.PageSocial;
		Social.SocSubPageLevelLeaders.RootList.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
		Social.SocSubPage2048Leaders.RootList.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
		Gui.PageFriendsInterplay.RootList.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;

		Transform OutRow = Social.SubPageOutRequests.PrefListItem.transform;
		AddRow(OutRow, "Name");
		Transform SocNets = AddRow(OutRow, "SocNets").transform;
		AddRow(SocNets, "vk").SetActive(false);
		AddRow(SocNets, "fb").SetActive(false);
		AddRow(AddRow(OutRow, "Photo center").transform, "Texture");

		GUIItemFriendInterPlay Item = Gui.PageFriendsInterplay.PrefListItem.AddComponent<GUIItemFriendInterPlay>();
		Item.m_Level = AddRow(Item.transform, "1 Value").AddComponent<UILabel>();
		Item.m_ButtonText = AddRow(Item.m_Button.transform, "Label").AddComponent<UILabel>();
	}

	/// <summary>
	/// The quest rows' button, the custom award window's slots, the special orders' content and
	/// bring buttons, the rating top's grid, and the birds.
	/// </summary>
	static void BuildQuests(TLoader Loader)
	{
		TGUI Gui = Loader.GUI;
		// The prefabs are assets, kept out of the running scene.
		GameObject Prefabs = AddRow(Loader.transform, "Prefabs");
		Prefabs.SetActive(false);

		// A quest row's button opens its quest, passing the row.
		Gui.PanelQuests.PrefListBut.transform.SetParent(Prefabs.transform, false);
		EventDelegate QuestClick = new EventDelegate(Gui.PanelQuests, "ButClick");
		QuestClick.parameters[0].obj = Gui.PanelQuests.PrefListBut;
		Gui.PanelQuests.PrefListBut.AddComponent<UIButton>().onClick.Add(QuestClick);

		// One award slot per key: licences, tickets, experience, money, speed-up points.
		TWindowCustomAward Award = Gui.WindowCustomAward;
		Transform[] AwardItems = new Transform[5];
		for (int i = 0; i < AwardItems.Length; i++)
		{
			AwardItems[i] = AddRow(Award.transform.Find("ItemsRoot"), "Award" + i).transform;
		}
		SetSerialized(Award, "AwardItems", AwardItems);

		// The special order's content (reward, resource rows, progress), its cooldown and its level
		// lock each hold their labels. Each resource row's bring button brings that resource.
		TPageSpecOrders Orders = Gui.PageSpecOrders;
		foreach (Component Part in new Component[] { Orders.ItemsPFXRoot, Orders.LabRewardValue, Orders.LabRewardOldValue })
		{
			Part.transform.SetParent(Orders.ContentOrder.transform, false);
		}
		Orders.LabProgressBar.transform.SetParent(Orders.ProgressBar.transform, false);
		Orders.LabTime.transform.SetParent(Orders.ContentCooldown.transform, false);
		Orders.LabTickets.transform.SetParent(Orders.ContentCooldown.transform, false);
		Orders.LabNotEnafLvl.transform.SetParent(Orders.ContentNotEnafLevel.transform, false);
		foreach (Transform Row in Orders.ItemsPFXRoot)
		{
			TGUIItemSpecordersPFXItem Item = Row.GetComponent<TGUIItemSpecordersPFXItem>();
			Item.ButBringRes.AddComponent<UIButton>().onClick.Add(new EventDelegate(Item, "ButClickBringRes"));
		}

		// The rating top's grid lays out and sorts its rows.
		Gui.PageRating.Grid = Gui.PageRating.ItemsRoot.gameObject.AddComponent<UIGrid>();

		// The bird manager, its root and its three bird prefabs: a moving root with a clickable
		// bird under it.
		BirdManager Birds = AddRow(Loader.transform, "BirdManager").AddComponent<BirdManager>();
		Birds.m_BirdPrefab01 = BirdPrefab(Prefabs.transform, "Bird01");
		Birds.m_BirdPrefab02 = BirdPrefab(Prefabs.transform, "Bird02");
		Birds.m_BirdPrefab03 = BirdPrefab(Prefabs.transform, "Bird03");
	}

	static GameObject BirdPrefab(Transform Parent, string Name)
	{
		GameObject Root = AddRow(Parent, Name);
		Root.AddComponent<MoveForward>().m_Transrorm = Root.transform;
		AddRow(Root.transform, "Bird").AddComponent<Bird>();
		return Root;
	}

	/// <summary>
	/// The map's cell prefab, the camera over the map and its drag plane, and the list rows of the
	/// cell pages, whose buttons pass their row's tag to the page.
	/// </summary>
	static void BuildEconomy(TLoader Loader)
	{
		TGUI Gui = Loader.GUI;
		TMap Map = Loader.Map;

		// A cell: the tag with its place on the grid, and the collider that takes the tap.
		Map.PrefCell.AddComponent<TTag2Int>();
		GameObject CellCollider = AddRow(Map.PrefCell.transform, "Collider");
		CellCollider.AddComponent<BoxCollider>();
		CellCollider.AddComponent<CellColliderOnClick>();

		// The camera looks down on the map from its root, which a drag on the map plane moves.
		Map.Cam.transform.SetParent(Map.RootCam, false);
		Map.Cam.transform.localPosition = new Vector3(0f, 20f, -20f);
		Map.Cam.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
		Map.MapPlaneCollider.gameObject.AddComponent<MoveAndZoomMap>();

		// The resource object that the lists and the player page look up by name.
		Loader.Renders.PrefFactCompletedRes.name = "CompletedRes";

		// A factory to build: its background picks the exemplar and shows its selection.
		Transform Row = Gui.PageSelCellToBuild.PrefListBut.transform;
		GameObject Background = AddRow(AddRow(Row, "Container").transform, "Background");
		EventDelegate Click = RowClick(Background, Gui.PageSelCellToBuild, "ButOnClick");
		Click.parameters[1].obj = AddRow(Background.transform, "Sel bg");

		// A stored resource: its background sells the whole stack and removes the row.
		Row = Gui.PageSelCellBase.PrefListBut.transform;
		RowClick(AddRow(Row, "Background"), Gui.PageSelCellBase, "ButOnClick").parameters[1].obj = Row.gameObject;

		// A resource the factory can change to.
		RowClick(AddRow(Gui.PageSelCellFactory.ResChangePrefListBut.transform, "Background"), Gui.PageSelCellFactory, "ButChangeResClick");

		// A resource paid toward the next grade: its button pays from the store.
		Row = Gui.PageSelCellFactory.TransPrefBut.transform;
		Row.gameObject.AddComponent<TTagInt>();
		EventDelegate Pay = new EventDelegate(Gui.PageSelCellFactory, "ButTransformIncResClick");
		Pay.parameters[0].obj = Row;
		AddRow(Row, "Button inc").AddComponent<UIButton>().onClick.Add(Pay);
	}

	/// <summary>
	/// The button on the row's object runs the page's handler with the object's tag first.
	/// </summary>
	static EventDelegate RowClick(GameObject Obj, MonoBehaviour Page, string Method)
	{
		EventDelegate Click = new EventDelegate(Page, Method);
		Click.parameters[0].obj = Obj.AddComponent<TTagInt>();
		Click.parameters[0].field = "TagInt";
		Obj.AddComponent<UIButton>().onClick.Add(Click);
		return Click;
	}

	/// <summary>
	/// The buff and luck pages: the buy-buff popups under their roots, and the luck page's won-gain
	/// icons and possible-gain rows, one per resource grade and one per other gain (bot, licence,
	/// tickets, exp, money, speed-up points).
	/// </summary>
	static void BuildPlayer(TLoader Loader)
	{
		// The buy-buff popups that pages show and hide through a root sit under that root.
		foreach (Transform Page in new[] { Loader.GUI.PageSelCellBase.transform, Loader.GUI.PageFriendsInterplay.transform })
		{
			Page.Find("m_BuyBuffPopup").SetParent(Page.Find("m_BuyBuffPopupRoot"), false);
		}

		TPageLuck Luck = Loader.GUI.PageLuck;
		Luck.GetedGainReses = new GameObject[9];
		Luck.PossibleGainReses = new GameObject[9];
		Luck.PossibleGainsResesValues = new UILabel[9];
		for (int i = 0; i < 9; i++)
		{
			Luck.GetedGainReses[i] = AddRow(Luck.transform, "GetedGainRes" + i);
			Luck.PossibleGainReses[i] = AddRow(Luck.PossibleGainLeftGrid.transform, "Res" + i);
			Luck.PossibleGainsResesValues[i] = AddRow(Luck.PossibleGainReses[i].transform, "Value").AddComponent<UILabel>();
		}
		Transform[] Others = { Luck.PossibleGainBot.transform, Luck.PossibleGainLicense.transform,
			AddRow(Luck.PossibleGainRightGrid.transform, "Tickets").transform, AddRow(Luck.PossibleGainRightGrid.transform, "Exp").transform,
			AddRow(Luck.PossibleGainRightGrid.transform, "Money").transform, AddRow(Luck.PossibleGainRightGrid.transform, "SpeedUp").transform };
		Luck.PossibleGainsOtherValues = new UILabel[Others.Length];
		for (int i = 0; i < Others.Length; i++)
		{
			Luck.PossibleGainsOtherValues[i] = AddRow(Others[i], "Value").AddComponent<UILabel>();
		}
	}

	/// <summary>
	/// The prefab's tween runs the handler when it ends, then destroys the prefab's copy.
	/// </summary>
	static void OnFinished(Misc Helper, GameObject Pref, EventDelegate Handler)
	{
		UITweener Tween = Pref.GetComponent<TweenTransform>();
		Tween.onFinished.Add(Handler);
		EventDelegate Destroy = new EventDelegate(Helper, "DestroyGameObject");
		Destroy.parameters[0].obj = Pref;
		Tween.onFinished.Add(Destroy);
	}

	/// <summary>
	/// A private serialized field, as the inspector sets it.
	/// </summary>
	static void SetSerialized(Component Target, string Field, object Value)
	{
		Target.GetType().GetField(Field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Target, Value);
	}

	static GameObject AddRow(Transform Parent, string Name)
	{
		GameObject Row = new GameObject(Name);
		Row.transform.SetParent(Parent, false);
		return Row;
	}

	static void AddRows(Transform Parent, int Count, string Name)
	{
		for (int i = 0; i < Count; i++)
		{
			AddRow(Parent, Name + i);
		}
	}

	/// <summary>
	/// The object the scene held under a base-typed field carries the page's own script.
	/// </summary>
	static T Replace<T>(Component Blank) where T : Component
	{
		GameObject Obj = Blank.gameObject;
		Object.DestroyImmediate(Blank);
		return Obj.AddComponent<T>();
	}
}
