/*
 * Runs the dig page, a square grid of cells mirrored from GE.DigManager's cell data. Init binds
 * each child of RootCells to a grid position. Prepare recalculates the remaining rewards, redraws
 * every cell and the craft panel, and shows the buff button when the dig-craft buff is available.
 * Clicks hand their work to DigManager and then redraw only the affected parts. Update watches the
 * buff and rebuilds the page when it switches off.
 */
using UnityEngine;

public class PageDig : TBasePage
{
    public UITweener m_AnimIcon;

    public UISlider m_ButSlider;
    public GameObject m_ToPageButton;
    public GameObject NavButHighlight;
    public UITweener MainPanelTween;
    public GameObject HideableRoot;

    public UILabel m_DigsAmount;
    public UILabel m_DigResesAmount;
    public UISlider m_DigResesSlider;
    public GameObject m_CraftButtonLock;

    public UITweener m_DigsTween;
    public UITweener m_DigResesTween;

    /// <summary>
    /// Filled by CreateCells and indexed exactly like GE.DigManager.m_Cells, so SyncCell can pair
    /// them by position.
    /// </summary>
    public DigCell[,] m_Cells;
    public Transform RootCells;

    /// <summary>
    /// Slot i totals the unopened amount of resource id i. m_AwardAmountItems[i] displays it.
    /// </summary>
    public long[] m_AwardAmount = new long[5];
    public GUIItemWithIconAndText[] m_AwardAmountItems;

    public BuffButton m_BuffButton;

    [SerializeField] private BuyBuffPopup m_BuyBuffPopup;

    private Buff m_Buff;
    /// <summary>
    /// Remembers that the buff was enabled on an earlier frame, so Update can catch the moment it
    /// turns off.
    /// </summary>
    private bool m_IsBuffLastUpdateEnabled;

    void Awake()
    {
        m_AnimIcon.gameObject.SetActive(false);
    }

    public void Init()
    {
        NavButHighlight.SetActive(false);

        CreateCells();
    }

    /// <summary>
    /// Children map in order, x first and then y. With size 5, child 7 becomes x=1, y=2. When
    /// children run out, the remaining cells stay unset.
    /// </summary>
    void CreateCells()
    {
        if (m_Cells == null)
        {
            m_Cells = new DigCell[DigManager.CELLS_SIZE, DigManager.CELLS_SIZE];
        }

        int currElement = 0;

        for (int x = 0; x < m_Cells.GetLength(0); x++)
        {
            for (int y = 0; y < m_Cells.GetLength(1); y++)
            {

                if (RootCells.childCount <= currElement)
                {
                    break;
                }

                Transform cellTransform = RootCells.GetChild(currElement);

                if (cellTransform != null)
                {
                    m_Cells[x, y] = cellTransform.GetComponent<DigCell>();
                    m_Cells[x, y].m_PosX = x;
                    m_Cells[x, y].m_PosY = y;
                }

                currElement++;
            }
        }
    }

    public void StartFlyIcon()
    {
        m_AnimIcon.gameObject.SetActive(true);
        m_AnimIcon.ResetToBeginning();
        m_AnimIcon.PlayForward();
    }

    /// <summary>
    /// Hides the flying icon and then refreshes the shovel progress bar.
    /// </summary>
    public void OnEndFLyIcon()
    {
        m_AnimIcon.gameObject.SetActive(false);

        UpdateButtonBar();
    }

    public void UpdateButtonBar()
    {
        // Shows the share of resources gathered toward one shovel, for example 30 of 60 gives 0.5.
        m_ButSlider.value = (float)GE.Player.DigReses / (float)GE.Formulas.DigResesToShovel();
    }

    /// <summary>
    /// Plays the panel tween backwards. HidePageImmediately instead deactivates the panel with no
    /// animation.
    /// </summary>
    public override void HidePage()
    {
        NavButHighlight.SetActive(false);

        HideableRoot.SetActive(false);
        MainPanelTween.PlayReverse();
        m_BuyBuffPopup.gameObject.SetActive(false);
    }
    public void HidePageImmediately()
    {
        NavButHighlight.SetActive(false);

        HideableRoot.SetActive(false);
        MainPanelTween.gameObject.SetActive(false);
        m_BuyBuffPopup.gameObject.SetActive(false);

    }

    public override void Prepare()
    {
        NavButHighlight.SetActive(true);

        // Runs before Sync because it may regenerate an empty map, and the cells must be drawn
        // from the new data.
        RecalculateAwards();
        Sync();
        RefreshCraftPanel();
        m_BuyBuffPopup.gameObject.SetActive(false);

        // The buff is looked up again on each Prepare, and Update and the buy popup use this
        // reference.
        m_Buff = GE.Buffs.GetBuff(BuffType.DigCraft);

        if (m_Buff.IsAvailable())
        {
            m_BuffButton.gameObject.SetActive(true);
            m_BuffButton.SetContent(m_Buff);
        }
        else
        {
            m_BuffButton.gameObject.SetActive(false);
        }
    }

    public override void ShowPage()
    {
        // Turning the object off and on again makes Unity run OnDisable and OnEnable on its
        // components.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        HideableRoot.SetActive(true);

        Prepare();

        MainPanelTween.gameObject.SetActive(true);
        MainPanelTween.PlayForward();
    }

    public void Sync()
    {
        for (int x = 0; x < m_Cells.GetLength(0); x++)
        {
            for (int y = 0; y < m_Cells.GetLength(1); y++)
            {
                SyncCell(x, y);
            }
        }
    }

    /// <summary>
    /// Closed cells show their dig button. Opened cells with a resource show an icon sized per id,
    /// 1 to 4, and a shortened amount. Other cells hide both.
    /// </summary>
    public void SyncCell(int x, int y)
    {
        DigCellData cellData = GE.DigManager.m_Cells[x, y];
        DigCell cellToRefresh = m_Cells[x, y];

        cellToRefresh.m_Button.SetActive(!cellData.m_IsOpened);

        if (cellData.m_IsOpened && cellData.m_ResId > -1)
        {
            switch (cellData.m_ResId)
            {
                case 1:
                    cellToRefresh.m_Icon.spriteName = "Luck";
                    cellToRefresh.m_Icon.width = 35;
                    cellToRefresh.m_Icon.height = 35;
                    break;
                case 2:
                    cellToRefresh.m_Icon.spriteName = "Exp";
                    cellToRefresh.m_Icon.width = 56;
                    cellToRefresh.m_Icon.height = 32;
                    break;
                case 3:
                    cellToRefresh.m_Icon.spriteName = "Money2";
                    cellToRefresh.m_Icon.width = 48;
                    cellToRefresh.m_Icon.height = 48;
                    break;
                case 4:
                    cellToRefresh.m_Icon.spriteName = "Speed up";
                    cellToRefresh.m_Icon.width = 38;
                    cellToRefresh.m_Icon.height = 38;
                    break;
            }

            cellToRefresh.m_Icon.gameObject.SetActive(true);
            cellToRefresh.m_CountText.text = GE.Misc.ShortMoneyText(cellData.m_ResAmount);
            cellToRefresh.m_CountText.gameObject.SetActive(true);
        }
        else
        {
            cellToRefresh.m_Icon.gameObject.SetActive(false);
            cellToRefresh.m_CountText.gameObject.SetActive(false);
        }
    }

    public void OnCraftClick()
    {
        // Without enough resources, a tween plays as feedback and nothing is crafted.
        if (GE.Player.DigReses < GE.DigManager.GetNeedResesPerDig())
        {
            m_DigResesTween.ResetToBeginning();
            m_DigResesTween.PlayForward();
            return;
        }

        GE.DigManager.Craft();

        RefreshCraftPanel();

        UpdateButtonBar();
    }

    public void OnOpenCellClick(DigCell cell)
    {
        // Opening needs at least one dig. Otherwise the digs counter tween plays.
        if (GE.Player.Digs < 1)
        {
            m_DigsTween.ResetToBeginning();
            m_DigsTween.PlayForward();
            return;
        }

        GE.DigManager.OpenCell(cell.m_PosX, cell.m_PosY);

        // Only the opened cell is redrawn, but awards and counters are recounted because the
        // totals changed.
        SyncCell(cell.m_PosX, cell.m_PosY);

        RecalculateAwards();
        RefreshCraftPanel();
    }

    public void OnNextMapClick()
    {
        // A new map changes every cell, so the whole grid is redrawn and the awards are recounted.
        GE.DigManager.NextMap();

        Sync();
        RecalculateAwards();
    }

    public void RecalculateAwards()
    {
        for (int i = 0; i < m_AwardAmount.Length; i++)
        {
            m_AwardAmount[i] = 0;
        }

        // The map counts as empty only when every cell is unopened and holds no resource. Any
        // resource cell or opened empty cell clears the flag.
        bool isMapEmpty = true;

        for (int i = 0; i < GE.DigManager.m_Cells.GetLength(0); i++)
        {
            for (int j = 0; j < GE.DigManager.m_Cells.GetLength(1); j++)
            {
                DigCellData cellData = GE.DigManager.m_Cells[i, j];

                if (cellData.m_ResId < 0)
                {
                    if (cellData.m_IsOpened)
                    {
                        isMapEmpty = false;
                    }

                    continue;
                }

                if (!cellData.m_IsOpened)
                {
                    m_AwardAmount[cellData.m_ResId] += cellData.m_ResAmount;
                }

                isMapEmpty = false;
            }
        }

        if (isMapEmpty)
        {
            // Fills the fresh map, and the recursive call recounts it before the labels below are
            // written.
            GE.DigManager.GenerateAwardOnCells();

            RecalculateAwards();
        }

        for (int i = 0; i < m_AwardAmountItems.Length; i++)
        {
            m_AwardAmountItems[i].m_Text.text = GE.Misc.ShortMoneyText(m_AwardAmount[i]);
        }
    }

    public void RefreshCraftPanel()
    {
        m_DigsAmount.text = GE.Player.Digs.ToString();
        // Counts turn red when the player is short, as in 40 / 60, and the craft button lock shows
        // under the same condition.
        m_DigsAmount.color = GE.Player.Digs < 1 ? Color.red : Color.white;

        m_DigResesAmount.text = GE.Player.DigReses + " / " + GE.DigManager.GetNeedResesPerDig();
        m_DigResesAmount.color = GE.Player.DigReses < GE.DigManager.GetNeedResesPerDig() ? Color.red : Color.white;

        m_DigResesSlider.value = (float)GE.Player.DigReses / (float)GE.DigManager.GetNeedResesPerDig();

        m_CraftButtonLock.SetActive(GE.Player.DigReses < GE.DigManager.GetNeedResesPerDig());
    }

    void Update()
    {
        // Does nothing while another page is open or before Prepare has fetched the buff.
        if (m_Buff == null || GE.GUI.CurPage != TGuiPageType.Dig)
        {
            return;
        }

        // On the first frame after the buff switches off, the page is rebuilt. Prepare then hides
        // the buff button if the buff is no longer available.
        if (m_IsBuffLastUpdateEnabled && !m_Buff.m_Enable)
        {
            ShowPage();
            m_IsBuffLastUpdateEnabled = false;
            return;
        }

        if (m_Buff.m_Enable)
        {
            m_IsBuffLastUpdateEnabled = true;
        }
    }

    public void HideBuyBuffPopup()
    {
        m_BuyBuffPopup.HidePopup();
    }
    /// <summary>
    /// Relies on m_Buff set in Prepare, so the page must be prepared first.
    /// </summary>
    public void ShowBuyBuffPopup()
    {
        m_BuyBuffPopup.gameObject.SetActive(true);
        m_BuyBuffPopup.SetContent(m_Buff);
    }
}
