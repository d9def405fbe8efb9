/*
 * Owns the square grid of TCell objects together with the base and the generator. Init registers
 * the map as GE.Map, builds every cell with an instantiated collider, then creates the base and
 * generator. Load restores cell states from one of three save formats, then creates and loads a
 * TFactory for each Factory cell, and only then loads the base and the generator, which looks up
 * its charged factory by cell. Save writes cell states as JSON in PlayerPrefs along with each
 * factory, the base and the generator, and Update drives their per-frame work.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class TMap : MonoBehaviour
{
    public TBase Base;

    public Transform CamStarfield;

    /// <summary>
    /// Indexed [x, y], with CellsArrayLength cells along each axis.
    /// </summary>
    public TCell[,] Cells;

    public GameObject PrefCell;

    public Transform RootCells;

    public TCell SelCell;

    public TGenerator Generator;

    public Camera Cam;
    
    public Collider MapPlaneCollider;

    public TMapMover MapMover;

    public Transform RootCam;

    public Transform StarsLayer1;
    public Transform StarsLayer2;
    
    public void Init()
    {
        GE.Map = this;

        CreateCells();

        Base = new TBase();
        Base.Init();

        Generator = new TGenerator();
        Generator.Init();
    }

    /// <summary>
    /// Lays cells out centred on RootCells, with x rising with ix and z falling with iy. The
    /// offsets use integer arithmetic: length 5 and width 2 give X -4 and Z 4, so columns sit at
    /// -4, -2, 0, 2, 4.
    /// </summary>
    private void CreateCells()
    {
        Cells = new TCell[GE.Const.CellsArrayLength, GE.Const.CellsArrayLength];

        int CellWidth = GE.Const.CellWidth;
        float X = -GE.Const.CellsArrayLength*CellWidth/2 + CellWidth/2;
        float Z = GE.Const.CellsArrayLength*CellWidth/2 - CellWidth/2;

        for (int ix = 0; ix < Cells.GetLength(0); ix++)
        {
            for (int iy = 0; iy < Cells.GetLength(1); iy++)
            {
                TCell Cell = new TCell();
                
                Cell.ID = new Vector2Int(ix, iy);
                Cell.Collider = Instantiate(PrefCell, new Vector3(0f, 0, 0f), Quaternion.identity) as GameObject;
                Transform tr = Cell.Collider.transform;
                tr.parent = RootCells;
                tr.localPosition = new Vector3(X + CellWidth*ix, 0f, Z - CellWidth*iy);

                // The child collider is 0.1 narrower than the cell on both horizontal axes,
                // leaving a gap between neighbours.
                tr = tr.FindChild("Collider").transform;
                tr.localScale = new Vector3(GE.Const.CellWidth - 0.1f, GE.Const.CellHeight, GE.Const.CellWidth - 0.1f);

                // The indices stored on TTag2Int tie the instance back to its Cells entry.
                Cell.Collider.GetComponent<TTag2Int>().TagInt1 = ix;
                Cell.Collider.GetComponent<TTag2Int>().TagInt2 = iy;

                Cells[ix, iy] = Cell;
            }
        }
        // Only the centre cell starts as the base; the others keep TCell's default state.
        Cells[GE.Const.CellCenter, GE.Const.CellCenter].State = TCellState.Base;
    }

    /// <summary>
    /// No bounds check is done, so indices outside the grid throw IndexOutOfRangeException.
    /// </summary>
    public TCell GetCell(int X, int Y)
    {
        return Cells[X, Y];
    }

    public TCell GetCell(Vector2Int CellID)
    {
        return GetCell(CellID.x, CellID.y);
    }

    /// <summary>
    /// Version 0, other versions below TGame.NewVersion, and newer versions each use their own
    /// reader. When nothing is stored, cells keep their states from CreateCells.
    /// </summary>
    public void Load()
    {
        if (GE.Game.Version == 0)
        {
            LoadVersion0("Map.save");
        }
        else if(GE.Game.Version < TGame.NewVersion)
        {
            LoadVersion1("Map.save");
        }
        else
        {
            LoadVersion3("Map.save");
        }
        
        // Factories are built after the states load, because only cells marked Factory get one.
        for (int ix = 0; ix < Cells.GetLength(0); ix++)
        {
            for (int iy = 0; iy < Cells.GetLength(1); iy++)
            {
                if (Cells[ix, iy].State == TCellState.Factory)
                {
                    Cells[ix, iy].Factory = new TFactory(Cells[ix, iy].ID);
                    Cells[ix, iy].Factory.Load();
                }
            }
        }
        Base.Load();
        Generator.Load();
    }
    
    /// <summary>
    /// Each cell flagged BuyedCell_x_y loads its own old-format data.
    /// </summary>
    public void LoadVersion0(string FileName)
    {
        Dictionary<string, string> LINIHash = new Dictionary<string, string>();
        if (!INI.LoadFromFile(LINIHash, FileName)) return;

        for (int ix = 0; ix < Cells.GetLength(0); ix++)
        {
            for (int iy = 0; iy < Cells.GetLength(1); iy++)
            {
                if (INI.GetValue(LINIHash, "BuyedCell_" + ix + "_" + iy, string.Empty) == "Y")
                {
                    Cells[ix, iy].LoadVersion0();
                }
            }
        }
    }

    /// <summary>
    /// Reads BuyedCell_x_y and State_x_y from the INI file; an unknown state string leaves that
    /// cell as it was.
    /// </summary>
    public void LoadVersion1(string FileName)
    {
        Dictionary<string, string> LINIHash = new Dictionary<string, string>();
        if (!INI.LoadFromFile(LINIHash, FileName)) return;

        for (int ix = 0; ix < Cells.GetLength(0); ix++)
        {
            for (int iy = 0; iy < Cells.GetLength(1); iy++)
            {
                if (INI.GetValue(LINIHash, "BuyedCell_" + ix + "_" + iy, string.Empty) == "Y")
                {
                    string st = INI.GetValue(LINIHash, "State_" + ix + "_" + iy, string.Empty);
                    switch (st)
                    {
                        case "NotBuyed":
                            Cells[ix, iy].State = TCellState.NotBuyed;
                            break;
                        case "Base":
                            Cells[ix, iy].State = TCellState.Base;
                            break;
                        case "Factory":
                            Cells[ix, iy].State = TCellState.Factory;
                            break;
                        case "ReadyToBuild":
                            Cells[ix, iy].State = TCellState.ReadyToBuild;
                            break;

                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same keys as the INI format, but from a JSON dictionary in PlayerPrefs. Empty or
    /// null content leaves all cells unchanged.
    /// </summary>
    public void LoadVersion3(string FileName)
    {
        string content = PlayerPrefs.GetString(FileName, string.Empty);
        if(content == String.Empty) return;

        JsonReader reader = new JsonReader();
        var LINIHash = reader.Read< Dictionary<string, string> >(content);
        if(LINIHash == null) return;

        for (int ix = 0; ix < Cells.GetLength(0); ix++)
        {
            for (int iy = 0; iy < Cells.GetLength(1); iy++)
            {
                if (INI.GetValue(LINIHash, "BuyedCell_" + ix + "_" + iy, string.Empty) == "Y")
                {
                    string st = INI.GetValue(LINIHash, "State_" + ix + "_" + iy, string.Empty);
                    switch (st)
                    {
                        case "NotBuyed":
                            Cells[ix, iy].State = TCellState.NotBuyed;
                            break;
                        case "Base":
                            Cells[ix, iy].State = TCellState.Base;
                            break;
                        case "Factory":
                            Cells[ix, iy].State = TCellState.Factory;
                            break;
                        case "ReadyToBuild":
                            Cells[ix, iy].State = TCellState.ReadyToBuild;
                            break;

                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes INI keys that LoadVersion1 reads. Only cells other than NotBuyed are stored, so a
    /// missing key means not bought.
    /// </summary>
    private void FSave0(string FileName)
    {
        Dictionary<string, string> LINIHash = new Dictionary<string, string>();

        for (int ix = 0; ix < Cells.GetLength(0); ix++)
        {
            for (int iy = 0; iy < Cells.GetLength(1); iy++)
            {
                if (Cells[ix, iy].State != TCellState.NotBuyed)
                {
                    LINIHash["BuyedCell_" + ix + "_" + iy] = "Y";
                    switch (Cells[ix, iy].State)
                    {
                        case TCellState.NotBuyed:
                            LINIHash["State_" + ix + "_" + iy] = "NotBuyed";
                            break;
                        case TCellState.Base:
                            LINIHash["State_" + ix + "_" + iy] = "Base";
                            break;
                        case TCellState.Factory:
                            LINIHash["State_" + ix + "_" + iy] = "Factory";
                            break;
                        case TCellState.ReadyToBuild:
                            LINIHash["State_" + ix + "_" + iy] = "ReadyToBuild";
                            break;
                    }
                }
            }
        }

        INI.SaveToFile(LINIHash, FileName);
    }
    
    /// <summary>
    /// Uses the same keys as FSave0, serialized to JSON in PlayerPrefs under FileName, where
    /// LoadVersion3 reads them.
    /// </summary>
    private void FSave3(string FileName)
    {
        Dictionary<string, string> LINIHash = new Dictionary<string, string>();

        for (int ix = 0; ix < Cells.GetLength(0); ix++)
        {
            for (int iy = 0; iy < Cells.GetLength(1); iy++)
            {
                if (Cells[ix, iy].State != TCellState.NotBuyed)
                {
                    LINIHash["BuyedCell_" + ix + "_" + iy] = "Y";
                    switch (Cells[ix, iy].State)
                    {
                        case TCellState.NotBuyed:
                            LINIHash["State_" + ix + "_" + iy] = "NotBuyed";
                            break;
                        case TCellState.Base:
                            LINIHash["State_" + ix + "_" + iy] = "Base";
                            break;
                        case TCellState.Factory:
                            LINIHash["State_" + ix + "_" + iy] = "Factory";
                            break;
                        case TCellState.ReadyToBuild:
                            LINIHash["State_" + ix + "_" + iy] = "ReadyToBuild";
                            break;
                    }
                }
            }
        }

        JsonWriter writer = new JsonWriter();
        string result = writer.Write(LINIHash);

        PlayerPrefs.SetString(FileName, result);
    }
    
    /// <summary>
    /// Cell states and factories are written on every call; DoSaveImmediately only affects the base
    /// and generator, whose saves can be deferred.
    /// </summary>
    public void Save(bool DoSaveImmediately = false)
    {
        FSave3("Map.save");
        for (int ix = 0; ix < Cells.GetLength(0); ix++)
        {
            for (int iy = 0; iy < Cells.GetLength(1); iy++)
            {
                if (Cells[ix, iy].State == TCellState.Factory)
                {
                    if (Cells[ix, iy].State == TCellState.Factory)
                    {
                        Cells[ix, iy].Factory.Save();
                    }
                }
            }
        }

        Base.Save(DoSaveImmediately);
        Generator.Save(DoSaveImmediately);
    }

    /// <summary>
    /// Base and generator run their save countdowns before the pause check, so pending saves are
    /// written even while paused. Charging advances only when not paused.
    /// </summary>
    private void Update()
    {
        Base.Update();
        Generator.Update();

        if (GE.Game.Pause) return;
        Generator.Process();
    }
}
