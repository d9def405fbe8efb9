/*
 * A map cell identified by ID, holding its state and, for factory cells, its TFactory;
 * LoadVersion0 restores these from a per-cell INI file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TCell : TBaseGameObject
{
	public Vector2Int ID;

	public GameObject Collider;
	public TFactory Factory;
	public TCellState State;

	public bool FullRecreateRenders;

	#region LoadVersion0

	public void LoadVersion0()
	{
		Dictionary<string, string> FS = new Dictionary<string, string>();
		// The file name comes from ID: cell (2, 5) reads "Cell/Cell2_5.save".
		if (!INI.LoadFromFile(FS, "Cell/Cell" + ID.x + "_" + ID.y + ".save", true))
		{ return;}
		string s = INI.GetValue(FS, "State", string.Empty);
		switch (s)
		{
		case "NotBuyed":
			State = TCellState.NotBuyed;
			break;
		case "Base":
			State = TCellState.Base;
			break;
		case "Factory":
			State = TCellState.Factory;
			break;
		case "ReadyToBuild":
			State = TCellState.ReadyToBuild;
			break;
		}
		if (State == TCellState.Factory)
		{
			// Only factory cells get a TFactory, which then loads its own data.
			Factory = new TFactory(ID);
			Factory.Load();
		}
	}

	#endregion
}
