/*
 * Init registers this component as GE.Gameplay. CellClick is the entry point for cell colliders
 * and for TNavigation: it selects a cell, moves the selection effect onto it and opens the page
 * for the cell's state, or, for a finished factory, tries to send its resources instead.
 * BuildFactory charges the exemplar's cost, creates and saves the factory, then updates the map,
 * player, renders, experience and GUI in turn. The remaining methods format seconds as text or
 * start charging the selected factory.
 */
using System.Collections.Generic;
using UnityEngine;

public class TGameplay : MonoBehaviour
{
    /// <summary>
    /// Counts consecutive failed sends from finished factories; a successful send resets it.
    /// </summary>
    int m_TrySendResCount;

    public TGameplay()
    {
    }

    public void Init()
    {
        GE.Gameplay = this;
    }

    public void BuildFactory(TCell Cell, int ExemplarIndex)
    {
        var Cost = GE.ExemplarList.List[ExemplarIndex].Cost;
        GE.Player.Money -= Cost;
        GE.GUI.PanelTop.UpdateMoney(-Cost);

        Cell.Factory = new TFactory(Cell.ID);
        Cell.Factory.AssignExemplar(ExemplarIndex);
        Cell.Factory.RecalculateFeatureBonuses();
        Cell.Factory.Save();
        Cell.State = TCellState.Factory;

        GE.Map.Save();
        GE.Player.UpdateFactoryCache();
        GE.Renders.FullRecreateRendersFromCell(Cell.ID);

        // AddExp runs before GE.Player.Save, so the experience gain is included in that save.
        GE.Player.AddExp(GE.Formulas.ExpForBuildFactory(ExemplarIndex));

        GE.Player.Save();
        GE.GUI.ShowPage(TGuiPageType.SelCellFactory);

        GE.GA.LogEvent("Factory", "Build factory", $"{ExemplarIndex} grade", 1);
    }

    public void BuildFactoryOnSelCell(int ExemplarIndex)
    {
        GE.Map.SelCell.Factory = null;
        BuildFactory(GE.Map.SelCell, ExemplarIndex);
        GE.QM.AddProgress(EQuestType.BuildTransfFactory, 1, 0);
    }

    public void CellClick(Vector2Int CellID)
    {
        // Clicks are ignored entirely while FreezMoveTime is nonzero.
        if (GE.Game.FreezMoveTime != 0) return;

        // Coordinates outside 0 to CellsArrayLength - 1 only clear the selection; the page and the
        // selection effect are left as they are.
        if (CellID.x < 0 || CellID.y < 0 || CellID.x >= GE.Const.CellsArrayLength || CellID.y >= GE.Const.CellsArrayLength)
            GE.Map.SelCell = null;
        else
        {
            // Clicking the cell that is already selected deselects it and returns to the game
            // page.
            if ((GE.Map.SelCell != null) && (GE.Map.SelCell.ID.x == CellID.x) && (GE.Map.SelCell.ID.y == CellID.y))
                GE.Navigation.GoBackFromSelCell();
            else
            {
                GE.Map.SelCell = GE.Map.GetCell(CellID);
                // Parenting the selection effect to the cell's collider with a zero local position
                // places it exactly on that cell.
                GE.Renders.SelCellEff.parent = GE.Map.SelCell.Collider.transform;

                GE.Renders.SelCellEff.localPosition = new Vector3(0, 0, 0);
                GE.Renders.SelCellEff.gameObject.SetActive(true);

                switch (GE.Map.SelCell.State)
                {
                    case TCellState.Base:
                        GE.GUI.ShowPage(TGuiPageType.SelCellBase);
                        break;
                    case TCellState.Factory:

                        // A finished factory sends its resources on click instead of opening its
                        // page; the page is closed either way.
                        if (GE.Map.SelCell.Factory.State == TFactoryState.Complete)
                        {
                            if (!GE.Map.SelCell.Factory.SendRes(true))
                            {
                                m_TrySendResCount++;
                                GE.Renders.CreateEffectShineCell();
                            }
                            else
                            {
                                m_TrySendResCount = 0;
                            }
                            GE.Navigation.GoBackFromSelCell();

                            // On the third failure in a row the count is 3 and the click moves to
                            // the centre cell. The count is not reset here, so later failures keep
                            // redirecting until a send succeeds.
                            if (m_TrySendResCount > 2)
                            {
                                // GoBackFromSelCell has already cleared SelCell, so this click
                                // selects the centre cell instead of toggling it off.
                                CellClick(new Vector2Int(GE.Const.CellCenter, GE.Const.CellCenter)); //Base
                            }
                        }
                        else
                        {
                            GE.GUI.ShowPage(TGuiPageType.SelCellFactory);
                        }

                        break;
                    case TCellState.NotBuyed:
                        GE.GUI.ShowPage(TGuiPageType.SelCellToBuy);
                        break;
                    case TCellState.ReadyToBuild:
                        GE.GUI.ShowPage(TGuiPageType.SelCellToBuild);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 125 gives "02:05"; minutes are not capped, so 6000 gives "100:00".
    /// </summary>
    public string SecToMinSec(int Seconds)
    {
        const int SecPerMinute = 60;
        int mnts;
        int secs;
        string SecStr;
        string MntStr;

        mnts = Seconds / SecPerMinute;
        secs = Seconds - (mnts * SecPerMinute);

        MntStr = mnts.ToString();
        if (mnts < 10) 
            MntStr = '0' + MntStr;

        SecStr = secs.ToString();
        if (secs < 10)
            SecStr = '0' + SecStr;

        return (MntStr + ':' + SecStr);
    }

    /// <summary>
    /// 3725 splits into 1 h, 2 min and 5 s and prints "01:02:05".
    /// </summary>
    public string SecToHourMinSec(int Seconds)
    {
        const int SecPerMinute = 60;
        const int SecPerHour = SecPerMinute * 60;
        int hrs, mnts, secs;
        string SecStr;
        string MntStr;
        string HrsStr;

        hrs = Seconds / SecPerHour;
        mnts = (Seconds - hrs * SecPerHour) / SecPerMinute;
        secs = Seconds - (mnts * SecPerMinute + hrs * SecPerHour);

        HrsStr = hrs.ToString();
        if (hrs < 10)
            HrsStr = '0' + HrsStr;

        MntStr = mnts.ToString();
        if (mnts < 10)
            MntStr = '0' + MntStr;

        SecStr = secs.ToString();
        if (secs < 10)
            SecStr = '0' + SecStr;

        return (HrsStr + ':' + MntStr + ':' + SecStr);
    }

    /// <summary>
    /// Shows only the two largest units: 90061 gives "1d:1h", 3725 gives "1h:02m" and 125 gives
    /// "02m:05s". Days and hours are not padded.
    /// </summary>
    public string SecToTime(int seconds)
    {
        int mSec = seconds;
        const int SecPerMinute = 60;
        const int SecPerHour = SecPerMinute * 60;
        const int SecPerDay = SecPerHour * 24; 

        int days = mSec / SecPerDay;
        mSec -= days * SecPerDay;

        int hrs = mSec / SecPerHour;
        mSec -= hrs * SecPerHour;

        int mnts = mSec / SecPerMinute;
        mSec -= mnts * SecPerMinute;

        int secs= mSec;

        var daysStr = days.ToString();

        var hrsStr = hrs.ToString();

        string mntStr = mnts.ToString();
        if (mnts < 10)
            mntStr = '0' + mntStr;

        string secStr = secs.ToString();
        if (secs < 10)
            secStr = '0' + secStr;

        if (days > 0)
        {
            return string.Format("{0}d:{1}h", daysStr, hrsStr, mntStr, secStr);
        }
        if (hrs > 0)
        {
            return string.Format("{0}h:{1}m", hrsStr, mntStr, secStr);
        }
        return string.Format("{0}m:{1}s", mntStr, secStr);
    }

    public void StartChargeSelFactory()
    {
        // While the generator is busy only a message is posted, and the factory is not charged.
        if (GE.Map.Generator.IsBusy)
        {
            GE.GameMsg.AddMsg(TMessage.GeneratorIsBusy);
            return;
        }
        GE.Map.SelCell.Factory.StartCharge();
        GE.GUI.ShowPage(TGuiPageType.SelCellFactory);
    }
}
