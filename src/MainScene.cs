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
		// One row per resource grade on the player's common tab.
		AddRows(Gui.PagePlayer.SubPageCommon.RootList.transform, 9, "Item");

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

		// The dig field: 6x6 cells, each button opening its own cell.
		for (int i = 0; i < DigManager.CELLS_SIZE * DigManager.CELLS_SIZE; i++)
		{
			DigCell Cell = AddRow(Gui.m_PageDig.RootCells, "Cell" + i).AddComponent<DigCell>();
			EventDelegate Open = new EventDelegate(Gui.m_PageDig, "OnOpenCellClick");
			Open.parameters[0].obj = Cell;
			Cell.m_Button.GetComponent<UIButton>().onClick.Add(Open);
		}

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
