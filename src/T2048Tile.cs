/*
 * Models one board cell and carries out its part of a move: sliding into empty neighbours, merging
 * with an equal neighbour and paying out rewards for merges. A sliding tile hands its value,
 * label, move component and visual to the neighbour and recurses, so it travels until blocked.
 * Merges update the score and speed-up points. Reaching 256 through 32768 grants base or generator
 * bonuses, and CorrectBonuses fills gaps when no bonus is granted.
 */
using UnityEngine;

[System.Serializable]
public class T2048Tile : TBaseGameObject
{
    #region Fields
    /// <summary>
    /// Marks whether the cell holds a tile; an empty cell still keeps a Value.
    /// </summary>
    public bool Exist;
    public T2048Map Map;
    /// <summary>
    /// Records the game step in which this cell last received a merge, which blocks a second merge
    /// in the same step.
    /// </summary>
    public int Step;
    public int Value;
    public int X, Y;
    public Transform TileRootTransf;
    public Transform TileTransf;
    public UILabel Text;
    /// <summary>
    /// Is set on the cell that currently shows a tile and cleared when the tile leaves.
    /// </summary>
    public TMoveToPos TileMoveComp;
    #endregion


    /// <summary>
    /// Returns the neighbour in the given direction, or null at the board edge or for any other
    /// direction. Up and Down change Y; Left and Right change X.
    /// </summary>
    private T2048Tile CheckDir(Dir2048 Dir)
    {
        switch (Dir)
        {
            case Dir2048.Up:
                if (Y == 0) return null;
                return Map.Tiles[X, Y - 1];
            case Dir2048.Down:
                if (Y == Map.Size - 1) return null;
                return Map.Tiles[X, Y + 1];
            case Dir2048.Left:
                if (X == 0) return null;
                return Map.Tiles[X - 1, Y];
            case Dir2048.Right:
                if (X == Map.Size - 1) return null;
                return Map.Tiles[X + 1, Y];
        }
        return null;
    }
    #region Public methods
    /// <summary>
    /// Does nothing at the edge or when the neighbour holds a different value.
    /// </summary>
    public void Move(Dir2048 Dir)
    {
        T2048Tile T = CheckDir(Dir);
        if (T == null) return;
        
        if (!T.Exist)
        {
            // The model and the visual move together: the neighbour takes over the label, move
            // component and transform, and the old references are cleared so this cell owns
            // nothing. The visual animates to the origin of the neighbour's TileRootTransf and
            // stays visible. The recursion then continues the slide from the new cell.
            T.Value = Value;
            T.Exist = true;
            Exist = false;
            T.TileMoveComp = TileMoveComp;
            T.Text = Text;
            TileMoveComp = null;
            T.TileTransf = TileTransf;
            TileTransf = null;
            T.TileTransf.parent = T.TileRootTransf;
            T.TileMoveComp.TargetPos = new Vector3(0, 0, 0);
            T.TileMoveComp.HideOnFinished = false;
            T.TileMoveComp.enabled = true;            
            T.Move(Dir);            
        }
        else if (T.Value == Value)
        {
            // A neighbour that already merged in this game step keeps its Step equal to
            // Map.Game.Step, so it cannot merge again until the step changes. Reset's -1 stays
            // below any non-negative step.
            if (T.Step < Map.Game.Step)
            {
                // Score and points use the value before doubling: merging two 8s adds 8 to the
                // score and turns the neighbour into 16.
                Map.Game.Score += Value;
                int freePoints = GE.Formulas.SpeedUpPointsFrom2048(T.Value);
                // With a positive BoostValue the points are scaled and rounded up; for example, 5
                // points with a coefficient of 1.5 give 8. They then go to the factory boost or to
                // the player's speed-up points.
                if (GE.Player.BoostValue > 0) freePoints = Mathf.CeilToInt(freePoints * GE.Const.FactorySpeedUpPatronCoef);
                if (GE.Game2048.IsUsePointsState) Map.Game.BoostFactoryValue += freePoints * Map.Game.BoostFactoryDelta;
                else GE.Player.SpeedUpPoints += freePoints; 
                T.Value *= 2;
                T.Text.text = T.Value.ToString();
                T.Step = Map.Game.Step;

                // The moving visual slides onto the merged cell, and HideOnFinished sends it back
                // to the pool when it arrives. The surviving neighbour keeps its own visual.
                Exist = false;
                TileTransf.parent = T.TileRootTransf;
                TileMoveComp.TargetPos = new Vector3(0, 0, 0);
                TileMoveComp.HideOnFinished = true;
                TileMoveComp.enabled = true;
                TileMoveComp = null;
                TileTransf = null;

                // The 2048 award window opens only once, because setting WasAward to 1 keeps it
                // from reopening.
                if (GE.Game2048.WasAward != 1 && T.Value == 2048)
                {
                    GE.GUI.WindowAward2048.ShowPage();
                    GE.Game2048.WasAward = 1;
                }

                int indexOfBaseBonus = -1;
                int indexOfGeneratorBonus = -1;
                // Maps the new value to bonus index log2(value) − 8, so 256 → 0 and 32768 → 7. The
                // base bonus is granted first, and the generator bonus only when the base one is
                // already 1, so at most one is set.
                switch (T.Value)
                {
                    case 256:
                        if (GE.Map.Base.Bonuses[0] != 1)
                        {
                            indexOfBaseBonus = 0;
                            GE.GA.LogEvent("2048", "Awards", "Collect 256", 1);
                        }
                        else if (GE.Map.Generator.Bonuses[0] != 1)
                        {
                            indexOfGeneratorBonus = 0;
                            GE.GA.LogEvent("2048", "Awards", "Collect twice 256", 1);
                        }
                        break;
                    case 512:
                        if (GE.Map.Base.Bonuses[1] != 1)
                        {
                            indexOfBaseBonus = 1;
                            GE.GA.LogEvent("2048", "Awards", "Collect 512", 1);
                        }
                        else if (GE.Map.Generator.Bonuses[1] != 1)
                        {
                            indexOfGeneratorBonus = 1;
                            GE.GA.LogEvent("2048", "Awards", "Collect twice 512", 1);
                        }
                        break;
                    case 1024:
                        if (GE.Map.Base.Bonuses[2] != 1)
                        {
                            indexOfBaseBonus = 2;
                            GE.GA.LogEvent("2048", "Awards", "Collect 1024", 1);
                        }
                        else if (GE.Map.Generator.Bonuses[2] != 1)
                        {
                            indexOfGeneratorBonus = 2;
                            GE.GA.LogEvent("2048", "Awards", "Collect twice 1024", 1);
                        }
                        break;
                    case 2048:
                        if (GE.Map.Base.Bonuses[3] != 1)
                        {
                            indexOfBaseBonus = 3;
                            GE.GA.LogEvent("2048", "Awards", "Collect 2048", 1);
                        }
                        else if (GE.Map.Generator.Bonuses[3] != 1)
                        {
                            indexOfGeneratorBonus = 3;
                            GE.GA.LogEvent("2048", "Awards", "Collect twice 2048", 1);
                        }
                        break;
                    case 4096:
                        if (GE.Map.Base.Bonuses[4] != 1)
                        {
                            indexOfBaseBonus = 4;
                            GE.GA.LogEvent("2048", "Awards", "Collect 4096", 1);
                        }
                        else if (GE.Map.Generator.Bonuses[4] != 1)
                        {
                            indexOfGeneratorBonus = 4;
                            GE.GA.LogEvent("2048", "Awards", "Collect twice 4096", 1);
                        }
                        break;
                    case 8192:
                        if (GE.Map.Base.Bonuses[5] != 1)
                        {
                            indexOfBaseBonus = 5;
                            GE.GA.LogEvent("2048", "Awards", "Collect 8192", 1);
                        }
                        else if (GE.Map.Generator.Bonuses[5] != 1)
                        {
                            indexOfGeneratorBonus = 5;
                            GE.GA.LogEvent("2048", "Awards", "Collect twice 8192", 1);
                        }
                        break;
                    case 16384:
                        if (GE.Map.Base.Bonuses[6] != 1)
                        {
                            indexOfBaseBonus = 6;
                            GE.GA.LogEvent("2048", "Awards", "Collect 16384", 1);
                        }
                        else if (GE.Map.Generator.Bonuses[6] != 1)
                        {
                            indexOfGeneratorBonus = 6;
                            GE.GA.LogEvent("2048", "Awards", "Collect twice 16384", 1);
                        }
                        break;
                    case 32768:
                        if (GE.Map.Base.Bonuses[7] != 1)
                        {
                            indexOfBaseBonus = 7;
                            GE.GA.LogEvent("2048", "Awards", "Collect 32768", 1);
                        }
                        else if (GE.Map.Generator.Bonuses[7] != 1)
                        {
                            indexOfGeneratorBonus = 7;
                            GE.GA.LogEvent("2048", "Awards", "Collect twice 32768", 1);
                        }
                        break;
                }

                if (indexOfBaseBonus > -1)
                {
                    GE.Map.Base.Bonuses[indexOfBaseBonus] = 1;
                    GE.Map.Base.RecalculateCapacityBonus();
                    GE.Map.Base.RecalculateStore();
                    GE.Map.Base.Save(false);
                    GE.GUI.PageGame2048.ShowGetAwardWindow(true, indexOfBaseBonus);
                }

                if (indexOfGeneratorBonus > -1)
                {
                    GE.Map.Generator.Bonuses[indexOfGeneratorBonus] = 1;
                    GE.Map.Generator.RecalculateChargeBonus();
                    GE.Map.Generator.Save(false);
                    GE.GUI.PageGame2048.ShowGetAwardWindow(false, indexOfGeneratorBonus);
                }

                // Any merge that grants nothing falls back to CorrectBonuses, including small
                // values and values whose two bonuses are both taken.
                if (indexOfBaseBonus == -1 && indexOfGeneratorBonus == -1)
                {
                    CorrectBonuses();
                }               

                GE.Game2048.OnScoreChanged();                               
                GE.Achievs.SetProgress(AchievType.Game2048, T.Value);
            }
        }
    }

    public void Reset()
    {
        Exist = false;
        Step = -1;
        Value = 2;
    }

    /// <summary>
    /// Grants at most one missing bonus. It scans from the highest index down to 1 (index 0 is
    /// never reached) and sets the first entry that is not 1 below any collected entry. For
    /// example, with base Bonuses [0,0,1,0], index 3 is skipped because nothing above it is
    /// collected, index 2 sets next, and index 1 is granted. Generator bonuses are checked only
    /// when no base bonus was granted.
    /// </summary>
    void CorrectBonuses()
    {
        bool next = false;
        for (int i = GE.Map.Base.Bonuses.Length - 1; i > 0; i--)
        {
            if (GE.Map.Base.Bonuses[i] != 1 && next)
            {
                // Granting base index 3, the 2048 slot, also opens the 2048 award window once.
                if (GE.Game2048.WasAward != 1 && i == 3)
                {
                    GE.GUI.WindowAward2048.ShowPage();
                    GE.Game2048.WasAward = 1;
                }

                GE.Map.Base.Bonuses[i] = 1;
                GE.Map.Base.RecalculateCapacityBonus();
                GE.Map.Base.RecalculateStore();
                GE.Map.Base.Save(false);
                GE.GUI.PageGame2048.ShowGetAwardWindow(true, i);
                return;
            }
            else if (GE.Map.Base.Bonuses[i] == 1)
                next = true;
        }

        next = false;
        for (int i = GE.Map.Generator.Bonuses.Length - 1; i > 0; i--)
        {
            if (GE.Map.Generator.Bonuses[i] != 1 && next)
            {
                GE.Map.Generator.Bonuses[i] = 1;
                GE.Map.Generator.RecalculateChargeBonus();
                GE.Map.Generator.Save(false);
                GE.GUI.PageGame2048.ShowGetAwardWindow(false, i);
                return;
            }
            else if (GE.Map.Generator.Bonuses[i] == 1)                            
                next = true;
        }       
    }
    #endregion
}
