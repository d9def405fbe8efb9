/*
 * Builds and refreshes the 3D objects that show each map cell, keeping them under the cell
 * collider's "Objs" child and finding them again by name. UpdateCell instantiates a prefab only
 * when its named child is missing, so it can run on every refresh; FullRecreateRendersFromCell
 * empties "Objs" first to force new prefabs. Factory cells also get level fires under the
 * "ObjsLvls" sibling and three upgrade markers on the collider itself, and emptying "Objs" leaves
 * those alone. Init must run first, since it publishes the instance as GE.Renders and hides the
 * charge beam until UpdateAll finds the generator busy.
 */
using UnityEngine;

public class TRenders: MonoBehaviour
{
	public GameObject PrefBaseDisk;
	public GameObject PrefCellBuyed;
	public GameObject PrefCellNotBuyed;

	public GameObject PrefFactInCreating;
	public GameObject PrefFactory;
	public GameObject PrefFactoryWork;
	public GameObject PrefFactCompletedRes;
	public GameObject PrefFactoryLvlFire;
	public GameObject PrefFactoryTransform;

	public Material UpgradeHaveMaterial;
	public Material UpgradeNotHaveMaterial;

	public Transform SelCellEff;
	public Transform ChargeBeam;

	public GameObject ChargeBeamGenerator;

	public Transform ResMovedInStore;
	public Transform StoreRoot;
	
	public Transform ShineCell;

	public void Init()
	{
		GE.Renders = this;
		
		ChargeBeam.gameObject.SetActive(false);
		ChargeBeamGenerator.SetActive(false);
	}

	/// <summary>
	/// Clones the completed-resource prefab under Parent at local position Pos and gives it the
	/// material at index Grade of GE.Const.ResMaterials, so Grade must be a valid index into that
	/// array; UpdateCellFactory passes the factory's GradeRes.
	/// </summary>
	public GameObject CreateCompletedRes(int Grade, Transform Parent, Vector3 Pos)
	{
		GameObject fco = Instantiate(PrefFactCompletedRes) as GameObject;
		fco.SetActive(true);

		fco.transform.parent = Parent;
		fco.transform.localPosition = Pos;
		fco.GetComponent<Renderer>().material = GE.Const.ResMaterials[Grade];
		return fco;
	}

	public void CreateEffectResMovedInStore()
	{
		Transform t = Instantiate(ResMovedInStore) as Transform;
		t.parent = StoreRoot;
		t.localPosition = Vector3.zero;
	}

	public void CreateEffectShineCell()
	{
		Transform t = Instantiate(ShineCell) as Transform;
		t.parent = StoreRoot;
		t.localPosition = Vector3.zero;
	}
	/// <summary>
	/// This overload parents the effect to the cell's "Objs" child, so FullRecreateRendersFromCell
	/// on that cell removes it along with the other cell objects.
	/// </summary>
	public void CreateEffectShineCell(TCell cell)
	{
		Transform t = Instantiate(ShineCell) as Transform;
		t.parent = cell.Collider.transform.FindChild("Objs");
		t.localPosition = Vector3.zero;
	}

	#region Renders cells and cell objs
	public void FullRecreateRendersCells()
	{
		// A map with no cell skips the rebuild entirely.
		if (GE.Map.Cells.Length > 0)
			for (int x = 0; x < GE.Map.Cells.GetLength(0); x++)
				for (int y = 0; y < GE.Map.Cells.GetLength(1); y++)
					FullRecreateRendersFromCell(new Vector2Int(x, y));
	}
	/// <summary>
	/// Empties "Objs", clears the cell's FullRecreateRenders flag and calls UpdateCell, which then
	/// finds no named child and builds every object from the current state. This is how a cell
	/// moving between NotBuyed and ReadyToBuild gets the other ground prefab, since both cases look
	/// for the same "Ground" name and keep whatever is there.
	/// </summary>
	public void FullRecreateRendersFromCell(Vector2Int CellID)
	{
		TCell cell = GE.Map.GetCell(CellID);
		Transform objs = cell.Collider.transform.FindChild("Objs");
		// Walking from the last index keeps the remaining indices valid while children leave.
		// Unparenting right after the destroy call takes the child out of "Objs" at once, so the
		// name lookups in UpdateCell do not find it.
		for (int i = objs.childCount - 1; i >= 0; i--)
		{
			Transform obj = objs.GetChild(i);
			GE.Destroy(obj);
			obj.parent = null;
		}

		cell.FullRecreateRenders = false;
		UpdateCell(CellID.x, CellID.y);
	}


	public void UpdateAll()
	{
		UpdateAllCells();

		if (GE.Map.Generator.IsBusy)
		{
			// The beam hangs on the collider, not on "Objs", so a full rebuild of that cell does
			// not delete it.
			ChargeBeam.parent = GE.Map.GetCell(GE.Map.Generator.Factory.IDCell).Collider.transform;
			ChargeBeam.localPosition = new Vector3(0f, 0f, 0f);

			ChargeBeam.gameObject.SetActive(true);
			ChargeBeam.gameObject.SetActive(true);

			ChargeBeamGenerator.SetActive(true);
		}
		else
		{
			ChargeBeam.gameObject.SetActive(false);
			ChargeBeamGenerator.SetActive(false);
		}
	}

	public void UpdateAllCells()
	{
		for (int x = 0; x < GE.Map.Cells.GetLength(0); x++)
			for (int y = 0; y < GE.Map.Cells.GetLength(1); y++)
				UpdateCell(x, y);
	}
	/// <summary>
	/// Each case names its clone so that the next call's FindChild sees it and skips creation.
	/// </summary>
	public void UpdateCell(int X, int Y)
	{
		TCell cell = GE.Map.GetCell(X, Y);
		Transform objs = cell.Collider.transform.FindChild("Objs");

		switch (cell.State)
		{
		case TCellState.Base:
		{
			Transform t = objs.FindChild("Base disk");
			if (t == null)
			{
				t = (Instantiate(PrefBaseDisk) as GameObject).transform;
				t.name = "Base disk";
				t.gameObject.SetActive(true);
				t.parent = objs;
				t.localPosition = new Vector3(0f, 0f, 0f);

				// The store position is taken in world space, and only when the disk is first
				// created.
				GE.Map.Base.StorePos = t.position;
			}
		}
			break;

		case TCellState.Factory:
			UpdateCellFactory(cell, objs);
			break;

		case TCellState.NotBuyed:
		{
			Transform t = objs.FindChild("Ground");
			if (t == null)
			{
				t = (Instantiate(PrefCellNotBuyed) as GameObject).transform;
				t.name = "Ground";
				t.gameObject.SetActive(true);
				t.parent = objs;
				t.localPosition = new Vector3(0f, 0f, 0f);
			}
			break;
		}

		case TCellState.ReadyToBuild:
		{
			Transform t = objs.FindChild("Ground");
			if (t == null)
			{
				t = (Instantiate(PrefCellBuyed) as GameObject).transform;
				t.name = "Ground";
				t.gameObject.SetActive(true);
				t.parent = objs;
				t.localPosition = new Vector3(0f, 0f, 0f);
			}
			break;
		}

		}
	}

	/// <summary>
	/// Keeps the factory pieces in step with the factory state: "In creating" exists only while
	/// InBuilding, while the Factory model, work effect and completed resource exist in every other
	/// state and are destroyed if the state returns to InBuilding. With a null Cell.Factory only
	/// Ground is created here.
	/// </summary>
	void UpdateCellFactory(TCell Cell, Transform ObjsRoot)
	{
		Transform t = ObjsRoot.FindChild("Ground");
		if (t == null)
		{
			t = (Instantiate(PrefCellBuyed) as GameObject).transform;
			t.name = "Ground";
			t.gameObject.SetActive(true);
			t.parent = ObjsRoot;
			t.localPosition = new Vector3(0f, 0f, 0f);
		}

		t = ObjsRoot.FindChild("In creating");
		if (t == null)
		{
			if (Cell.Factory != null && Cell.Factory.State == TFactoryState.InBuilding)
			{
				t = (Instantiate(PrefFactInCreating) as GameObject).transform;
				t.name = "In creating";
				t.gameObject.SetActive(true);
				t.parent = ObjsRoot;
				t.localPosition = new Vector3(0f, 0f, 0f);
			}
		}
		else
		if (Cell.Factory.State != TFactoryState.InBuilding)
		{
			Destroy(t.gameObject);
		}

		t = ObjsRoot.FindChild("Factory");
		if (t == null)
		{
			if (Cell.Factory != null && Cell.Factory.State != TFactoryState.InBuilding)
			{
				t = (Instantiate(PrefFactory) as GameObject).transform;
				t.name = "Factory";
				t.gameObject.SetActive(true);
				t.gameObject.GetComponent<Renderer>().material = GE.Const.ResMaterials[Cell.Factory.GradeRes];
				t.parent = ObjsRoot;
				t.localPosition = new Vector3(0f, 0.1f, 0f);

				Cell.Factory.GrafObjFactory = t.gameObject;
			}
		}
		else
		if (Cell.Factory.State == TFactoryState.InBuilding)
		{
			Destroy(t.gameObject);
		}

		t = ObjsRoot.FindChild("Factory work");
		if (t == null)
		{
			if (Cell.Factory != null && Cell.Factory.State != TFactoryState.InBuilding)
			{
				t = (Instantiate(PrefFactoryWork) as GameObject).transform;
				t.name = "Factory work";
				t.gameObject.SetActive(true);
				t.parent = ObjsRoot;
				t.localPosition = new Vector3(0f, 0.8f, 0f);

				Cell.Factory.WorkPFXEmitter = t.GetComponent<ParticleEmitter>();
				Cell.Factory.GrafObjFactoryWork = t.gameObject;

				// Emission is set once, when the effect is created, from FTime / ProduceTime times
				// WorkProgressMaxValue, raised to WorkProgressMinValue when smaller; later calls
				// find the object and do not recompute it.
				float fMin = (Cell.Factory.FTime / Cell.Factory.ProduceTime) * GE.Const.Factory.WorkProgressMaxValue;
				if (fMin < GE.Const.Factory.WorkProgressMinValue)
					fMin = GE.Const.Factory.WorkProgressMinValue;

				Cell.Factory.WorkPFXEmitter.maxEmission = fMin;
				Cell.Factory.WorkPFXEmitter.minEmission = fMin;

				// The work effect is created for every state but InBuilding, then hidden unless
				// the factory is Working, so a later state change only needs to toggle it.
				t.gameObject.SetActive(Cell.Factory.State == TFactoryState.Working);
			}
		}
		else
		if (Cell.Factory.State == TFactoryState.InBuilding)
		{
			Destroy(t.gameObject);
		}

		t = ObjsRoot.FindChild("CompletedRes");
		if (t == null)
		{
			if (Cell.Factory != null && Cell.Factory.State != TFactoryState.InBuilding)
			{

				t = CreateCompletedRes(Cell.Factory.GradeRes, ObjsRoot, new Vector3(0f, 0.5f, 0f)).transform;
				t.name = "CompletedRes";
				Cell.Factory.GrafObjCompletedRes = t.gameObject;
				t.gameObject.SetActive(Cell.Factory.State == TFactoryState.Complete);

				Cell.Factory.MovingResTransform = t;
			}
		}
		else
		if (Cell.Factory.State == TFactoryState.InBuilding)
		{
			Destroy(t.gameObject);
		}

		UpdateFactoryLvlsFire(Cell.ID);
		UpdateUpgrades(Cell.ID);
	}
	#endregion
	
	#region Upgrades bonuses
	/// <summary>
	/// Upgrade01 shows AutoSendRes, Upgrade02 AutoCharge, and Upgrade03 appears once
	/// SpecUpgradeVolume reaches TFactory.SpecUpgradeVolumeMax; a cell without a factory hides all
	/// three.
	/// </summary>
	public void UpdateUpgrades(Vector2Int CellID)
	{
		TCell cell = GE.Map.GetCell(CellID);
		if (cell.Factory == null)
		{
			cell.Collider.transform.FindChild("Upgrade01").gameObject.SetActive(false);
			cell.Collider.transform.FindChild("Upgrade02").gameObject.SetActive(false);
			cell.Collider.transform.FindChild("Upgrade03").gameObject.SetActive(false);
			return;
		}

		Transform t = cell.Collider.transform.FindChild("Upgrade01");
		t.GetComponent<MeshRenderer>().material = cell.Factory.AutoSendRes ? UpgradeHaveMaterial : UpgradeNotHaveMaterial;
		t.gameObject.SetActive(cell.Factory.AutoSendRes);

		t = cell.Collider.transform.FindChild("Upgrade02");
		t.GetComponent<MeshRenderer>().material = cell.Factory.AutoCharge ? UpgradeHaveMaterial : UpgradeNotHaveMaterial;
		t.gameObject.SetActive(cell.Factory.AutoCharge);

		t = cell.Collider.transform.FindChild("Upgrade03");
		bool bCheck = cell.Factory.SpecUpgradeVolume >= TFactory.SpecUpgradeVolumeMax;
		t.GetComponent<MeshRenderer>().material = bCheck ? UpgradeHaveMaterial : UpgradeNotHaveMaterial;
		t.gameObject.SetActive(bCheck);
	}

	/// <summary>
	/// Keeps one fire in each slot "Lvl1" up to "Lvl" + LevelFireCount: slots at or below the
	/// factory level get a fire when empty, higher slots lose their first child. For example, Level
	/// 2 with four slots gives fires in Lvl1 and Lvl2 and empties Lvl3 and Lvl4.
	/// </summary>
	public void UpdateFactoryLvlsFire(Vector2Int CellID)
	{
		TCell cell = GE.Map.GetCell(CellID);
		if (cell.Factory == null)
			return;

		Transform tObjs = cell.Collider.transform.FindChild("Objs");
		Transform tFireRoot = tObjs.parent.FindChild("ObjsLvls");

		Transform tLvlRoot;
		Transform tFire;

		for (int i = 1; i <= GE.Const.Factory.LevelFireCount; i++)
		{
			tLvlRoot = tFireRoot.FindChild("Lvl" + i);
			if (i <= cell.Factory.Level)
			{
				if (tLvlRoot.childCount == 0)
				{
					tFire = (Instantiate(PrefFactoryLvlFire) as GameObject).transform;
					tFire.gameObject.SetActive(true);
					tFire.parent = tLvlRoot;
					tFire.localPosition = new Vector3(0f, 0f, 0f);
				}
			}
			else
			{
				if (tLvlRoot.childCount > 0)
				{
					Destroy(tLvlRoot.GetChild(0).gameObject);
				}
			}
		}
	}

	#endregion

} // TRenders
