/*
 * Keeps the 2048 board as a Size×Size grid of T2048Tile cells and runs whole-board moves, random
 * spawns, saving and an undo history. Init must run first: it builds the grid, the snapshot grids
 * and a pool of tile visuals that AddRandomTile borrows and TMoveToPos returns. Move snapshots the
 * board, slides every occupied cell starting at the target edge, then spawns a tile. RevertMove
 * copies the newest snapshot back.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class T2048Map : TBaseGameObject
{
    #region Fields
    public T2048Game Game;
    private readonly List<T2048Tile> AvailableCellsList = new List<T2048Tile>();
    /// <summary>
    /// Counts reverts used since the last Reset; it is saved and loaded with the JSON format.
    /// </summary>
    public int m_CurRevertCount = 0;
    /// <summary>
    /// Points to the newest snapshot in m_LastTilesList; -1 means there is nothing to revert.
    /// </summary>
    public int m_LastTilesListIndex = -1;
    public List<T2048Tile[,]> m_LastTilesList;
    public int m_MaxRevertCount = 10;
    public T2048Tile[,] m_LastTiles;
    public int Size = 4;
    /// <summary>
    /// Holds tile visuals reused by spawns; one counts as free while its parent's name matches
    /// PoolRoot's.
    /// </summary>
    public Transform[] PoolTiles = new Transform[24];
    public Transform PoolRoot;
    public T2048Tile[,] Tiles;
    #endregion

    #region Public methods
    /// <summary>
    /// Returns false when no cell is empty. Otherwise the cell model is set first. Then a free
    /// pooled visual is parented under the cell's "Tile" child, centred, and linked to the cell
    /// with its move animation off, and its spawn tween is replayed from the start.
    /// </summary>
    public bool AddRandomTile(int value = 2)
    {
        var tile = AvailableRandomCell();
        if (tile != null)
        {
            tile.Reset();
            tile.Exist = true;
            tile.Value = value;           
            Transform trans = GetTileFromPool();
            if (!trans) {
                Debug.Log("null");
            }
            trans.parent = GE.GUI.PageGame2048.Cells[tile.X, tile.Y].FindChild("Tile");
            trans.localPosition = new Vector3(0, 0, 0);
            tile.TileRootTransf = trans.parent;
            tile.TileTransf = trans;
            tile.TileMoveComp = trans.GetComponent<TMoveToPos>();
            tile.TileMoveComp.enabled = false;
            tile.Text = trans.FindChild("Value").GetComponent<UILabel>();
            tile.Text.text = Tiles[tile.X, tile.Y].Value.ToString();
            UITweener tween = trans.GetComponent<UITweener>();
            tween.ResetToBeginning();
            tween.PlayForward();

            return true;
        }
        return false;
    }

    void AvailableCells()
    {
        AvailableCellsList.Clear();
        for (int i = 0; i < Size; i++)
        {
            for (int j = 0; j < Size; j++)
            {
                if (!Tiles[i, j].Exist) AvailableCellsList.Add(Tiles[i, j]);
            }
        }
    }

    T2048Tile AvailableRandomCell()
    {
        AvailableCells();
        // Random.Range with int arguments excludes the upper bound, so 3 free cells give index 0,
        // 1 or 2.
        if (AvailableCellsList.Count > 0) return AvailableCellsList[Random.Range(0, AvailableCellsList.Count)];
        return null;
    }

    /// <summary>
    /// Tiles and the snapshot grids are both sized from Size, so Size must be set before this call.
    /// The pool is instantiated only after the game page is initialised, from the page's PrefTile.
    /// </summary>
    public void Init()
    {
        Tiles = new T2048Tile[Size, Size];
        for (int i = 0; i < Size; i++)
        {
            for (int j = 0; j < Size; j++)
            {
                Tiles[i, j] = new T2048Tile { Map = this, X = i, Y = j };
            }
        }

        InitLastTilesList();

        GE.GUI.PageGame2048.Init();

        
        for (int i = 0; i < PoolTiles.Length; i++)
        {
            PoolTiles[i] = (Object.Instantiate(GE.GUI.PageGame2048.PrefTile, new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
            PoolTiles[i].parent = PoolRoot;
            PoolTiles[i].localScale = new Vector3(1,1,1);
            PoolTiles[i].localPosition = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Compares by name, not by reference, and returns null when every pooled visual sits on a
    /// cell.
    /// </summary>
    public Transform GetTileFromPool() {
        for (int i = 0; i < PoolTiles.Length; i++)
        {
            if (PoolTiles[i].transform.parent.name == PoolRoot.name)
                return PoolTiles[i];
        }
        return null;
    }

    /// <summary>
    /// Stops every pooled visual's animation, recolours it and parents it back to PoolRoot, which
    /// frees all of them.
    /// </summary>
    public void ResetTilesPool(Color Clr) {
        for (int i = 0; i < PoolTiles.Length; i++)
        {
            PoolTiles[i].GetComponent<TMoveToPos>().enabled = false;
            PoolTiles[i].FindChild("Sprite 1").GetComponent<UISprite>().color = Clr;
            PoolTiles[i].parent = PoolRoot;
        }
    }

    public Color GetColorPool() {
        if (PoolTiles.Length > 0)
            return PoolTiles[0].FindChild("Sprite 1").GetComponent<UISprite>().color;
        return Color.white;
    }

    /// <summary>
    /// Returns early when the INI file fails to load. A cell is occupied only when Tile_i_j_Exist
    /// equals "Y"; cells without keys come back empty with Value 0.
    /// </summary>
    public void FLoad2(string FileName)
    {
        var data = new Dictionary<string, string>();
        if (!INI.LoadFromFile(data, FileName, true)) return;

        Reset();
        for (int i = 0; i < Tiles.GetLength(0); i++)
        {
            for (int j = 0; j < Tiles.GetLength(1); j++)
            {
                Tiles[i, j].Exist = INI.GetValue(data, "Tile_" + i + "_" + j + "_Exist", string.Empty) == "Y";
                Tiles[i, j].Value = INI.GetValueInt(data, "Tile_" + i + "_" + j + "_Value", 0);
            }
        }
    }
    /// <summary>
    /// An absent PlayerPrefs key gives an empty string, so the board is left unchanged. Reset wipes
    /// the undo history, and then the saved revert count is restored so reverts used before saving
    /// still count.
    /// </summary>
    public void FLoad3(string FileName)
    {
        string json = PlayerPrefs.GetString(FileName);
        if (json == string.Empty) {
            return;
        }
        var reader   = new JsonReader();
        var data      = reader.Read<Dictionary<string, string>>(json); 

        if (data == null) {
            return;
        }

        Reset();
        for (int i = 0; i < Tiles.GetLength(0); i++)
        {
            for (int j = 0; j < Tiles.GetLength(1); j++)
            {
                Tiles[i, j].Exist = INI.GetValue(data, "Tile_" + i + "_" + j + "_Exist", string.Empty) == "Y";
                Tiles[i, j].Value = INI.GetValueInt(data, "Tile_" + i + "_" + j + "_Value", 0);
            }
        }

        m_CurRevertCount = INI.GetValueInt(data, "CurRevertCount", 0);
    }
    public void Load()
    {
        // Older versions read the INI file and newer ones read the PlayerPrefs JSON stored under
        // the same name.
        if (GE.Game.Version < TGame.NewVersion) 
            FLoad2("Map2048.save");
        else
            FLoad3("Map2048.save");
    }
    /// <summary>
    /// The snapshot is taken before any change, so RevertMove brings back the board as it was
    /// before this move. Cells are visited from the edge the tiles move towards: Up lowers Y, so j
    /// rises from 0, and the other cases mirror it. This way a tile nearer the edge settles before
    /// the one behind it slides into it or merges with it.
    /// </summary>
    public void Move(Dir2048 Dir)
    {
        AddToLastTilesList(Tiles);

        if (!GE.GUI.PageGame2048.RevertMoveShowButton.activeSelf)
            GE.GUI.PageGame2048.RevertMoveShowButton.SetActive(true);

        switch (Dir)
        {
            case Dir2048.Up:
                for (int j = 0; j < Size; j++)
                {
                    for (int i = 0; i < Size; i++)
                    {
                        if (Tiles[i, j].Exist) Tiles[i, j].Move(Dir);
                    }
                }
                break;
            case Dir2048.Down:
                for (int j = Size - 1; j >= 0; j--)
                {
                    for (int i = 0; i < Size; i++)
                    {
                        if (Tiles[i, j].Exist) Tiles[i, j].Move(Dir);
                    }
                }
                break;
            case Dir2048.Left:
                for (int i = 0; i < Size; i++)
                {
                    for (int j = 0; j < Size; j++)
                    {
                        if (Tiles[i, j].Exist) Tiles[i, j].Move(Dir);
                    }
                }
                break;
            case Dir2048.Right:
                for (int i = Size - 1; i >= 0; i--)
                {
                    for (int j = 0; j < Size; j++)
                    {
                        if (Tiles[i, j].Exist) Tiles[i, j].Move(Dir);
                    }
                }
                break;
        }
        AddRandomTile();
    }
    public void Reset()
    {
        for (int i = 0; i < Size; i++)
        {
            for (int j = 0; j < Size; j++)
            {
                Tiles[i, j].Reset();
            }
        }

        ResetRevertMove();
    }
    /// <summary>
    /// Writes only occupied cells. For example, an 8 at (1,2) becomes Tile_1_2_Exist=Y and
    /// Tile_1_2_Value=8, and absent cells load as empty.
    /// </summary>
    public void FSave2(string FileName)
    {
        var data = new Dictionary<string, string>();

        // board

        for (int i = 0; i < Tiles.GetLength(0); i++)
        {
            for (int j = 0; j < Tiles.GetLength(1); j++)
            {
                if (Tiles[i, j].Exist)
                {
                    data["Tile_" + i + "_" + j + "_Exist"] = "Y";
                    INI.SetValueInt(data, "Tile_" + i + "_" + j + "_Value", Tiles[i, j].Value);
                }
            }
        }
        INI.SaveToFile(data, FileName, true);
    }
    /// <summary>
    /// Uses the same keys as FSave2 plus CurRevertCount, stored as a JSON string in PlayerPrefs
    /// under FileName.
    /// </summary>
    public void FSave3(string FileName)
    {
        var data = new Dictionary<string, string>();

        // board
        
        for (int i = 0; i < Tiles.GetLength(0); i++)
        {
            for (int j = 0; j < Tiles.GetLength(1); j++)
            {
                if (Tiles[i, j].Exist)
                {
                    data["Tile_" + i + "_" + j + "_Exist"] = "Y";
                    INI.SetValueInt(data, "Tile_" + i + "_" + j + "_Value", Tiles[i, j].Value);
                }
            }
        }

        INI.SetValueInt(data, "CurRevertCount", m_CurRevertCount);

        var jsonString = new JsonWriter().Write(data);
        PlayerPrefs.SetString(FileName, jsonString);
    }
    public void Save() {        
        FSave3("Map2048.save");
    }
    #endregion    

    /// <summary>
    /// When all m_MaxRevertCount slots are full, the list shifts left and the oldest grid moves to
    /// the end to be overwritten, which keeps the newest snapshot last. For example, with 10 slots,
    /// moves 1–10 fill indexes 0–9; move 11 drops the oldest and the clamp holds the index at 9.
    /// </summary>
    void AddToLastTilesList(T2048Tile[,] tiles)
    {
        if (m_LastTilesListIndex == m_MaxRevertCount - 1)
        {
            T2048Tile[,] first = m_LastTilesList[0];

            for (int i = 1; i < m_MaxRevertCount; i++)
                m_LastTilesList[i - 1] = m_LastTilesList[i];

            m_LastTilesList[m_MaxRevertCount - 1] = first;
        }

        m_LastTilesListIndex = Mathf.Clamp(m_LastTilesListIndex + 1, 0, m_MaxRevertCount - 1);
        T2048Tile[,] last = m_LastTilesList[m_LastTilesListIndex];

        for (int j = 0; j < Size; j++)
        {
            for (int i = 0; i < Size; i++)
            {
                last[i, j].Exist = tiles[i, j].Exist;
                last[i, j].Step = tiles[i, j].Step;
                last[i, j].Value = tiles[i, j].Value;
            }
        }
    }

    /// <summary>
    /// Snapshot grids hold only coordinates and copied state, with no Map or visuals.
    /// </summary>
    void InitLastTilesList()
    {
        m_LastTilesList = new List<T2048Tile[,]>();

        for (int lsize = 0; lsize < m_MaxRevertCount; lsize++)
        {
            T2048Tile[,] tilesList = new T2048Tile[Size, Size];

            for (int j = 0; j < Size; j++)
            {
                for (int i = 0; i < Size; i++)
                {
                    tilesList[i, j] = new T2048Tile()
                    {
                        X = i,
                        Y = j
                    };
                }
            }

            m_LastTilesList.Add(tilesList);
       }
    }

    public bool IsCanRevert()
    {
        return m_LastTilesListIndex >= 0 && m_CurRevertCount < m_MaxRevertCount;
    }

    public void ResetRevertMove()
    {
        m_LastTilesListIndex = -1;
        m_CurRevertCount = 0;        
    }

    /// <summary>
    /// Copies only Exist, Step and Value back and steps the index down, so repeated calls walk
    /// further back. m_CurRevertCount only returns to 0 through Reset.
    /// </summary>
    public void RevertMove()
    {
        if (m_CurRevertCount >= m_MaxRevertCount)
            return;

        if(m_LastTilesListIndex < 0)
            return;

        T2048Tile[,] last = m_LastTilesList[m_LastTilesListIndex];

        for (int j = 0; j < Size; j++)
        {
            for (int i = 0; i < Size; i++)
            {
                Tiles[i, j].Exist = last[i, j].Exist;
                Tiles[i, j].Step = last[i, j].Step;
                Tiles[i, j].Value = last[i, j].Value;
            }
        }

        m_CurRevertCount++;
        m_LastTilesListIndex--;
    }
}
