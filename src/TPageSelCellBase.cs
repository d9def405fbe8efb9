/*
 * Runs the base storage page. It lists stored resources for sale, shows storage capacity with the
 * next upgrade's gain and cost, and handles the special volume upgrade and the storage buff.
 * Prepare rebuilds the resource list, refreshes the info panel and looks up the StorageVolume
 * buff, which the buff popup and Update then rely on. While this page is current, Update checks
 * that buff every frame and rebuilds the page when the buff switches off.
 */
using UnityEngine;
using I2.Loc;

public class TPageSelCellBase : TBasePage
{
    public GameObject PrefListBut;
    public UIGrid RootList; //need reposition after destroy objs
    /// <summary>
    /// Found from RootList's parent the first time the list is built.
    /// </summary>
    UIScrollView ScrollView;

    public UISlider m_CurCapacityBar;
    public UILabel m_CurCapacitylabel;

    public UILabel CurLvlText;
    public UILabel CurLvlVolumeLabel;
    public UILabel NextLvlVolumeLabel;

    public GameObject ButUpgradeLockRoot;
    public UILabel ButUpgradeCostLabel;
    public GameObject ButUpgradeShine;

    //need 4 animate
    public TweenPosition DescrPanelTween;
    public TweenPosition ListPanelTween;
    public GameObject RootHideableObjs;

    public GameObject SpecUpgradeContentBuyed;
    public GameObject SpecUpgradeContentNotBuyed;
    public GameObject SpecUpgradeIconBuyed;
    public UILabel SpecUpgradeLevelBuyed;
    public UILabel SpecUpgradeLevelNotBuyed;
    public GameObject SpecUpgradeIconNotBuyed;
    public GameObject SpecUpgradeWindow;
    public GameObject SpecUpgradeButUpgrade;
    public GameObject SpecUpgradeButLockUpgrade;
    public UILabel SpecUpgradeLabTicketsCount;

    public BuffButton m_BuffButton;
    Buff m_Buff;
    /// <summary>
    /// The buff's enabled state at the last Update, used to detect when it turns off.
    /// </summary>
    bool m_IsBuffLastUpdateEnabled;

    [SerializeField] BuyBuffPopup m_BuyBuffPopup;
    [SerializeField] GameObject m_BuyBuffPopupRoot;

    /// <summary>
    /// Plays the panel tweens in reverse instead of deactivating them; HidePageImmediately resets
    /// them instead.
    /// </summary>
    override public void HidePage()
    {
        DescrPanelTween.PlayReverse();
        ListPanelTween.PlayReverse();
        RootHideableObjs.SetActive(false);
        m_BuyBuffPopupRoot.SetActive(false);
    }

    public void HidePageImmediately()
    {
        DescrPanelTween.ResetToBeginning();
        ListPanelTween.ResetToBeginning();
        DescrPanelTween.gameObject.SetActive(false);
        ListPanelTween.gameObject.SetActive(false);
        RootHideableObjs.SetActive(false);
        m_BuyBuffPopupRoot.SetActive(false);
    }

    override public void ShowPage()
    {
        HideSpecUpgradeWindow();

        gameObject.SetActive(true);
        DescrPanelTween.gameObject.SetActive(true);
        ListPanelTween.gameObject.SetActive(true);

        DescrPanelTween.PlayForward();
        ListPanelTween.PlayForward();

        RootHideableObjs.SetActive(true);

        Prepare();

    }

    public void ShowSpecUpgradeWindow()
    {
        SpecUpgradeWindow.SetActive(true);

        // At or past the maximum the window shows the bought state. Otherwise it shows the ticket
        // count and locks the button when there are fewer than 20 tickets.
        if (GE.Map.Base.SpecUpgradeVolume >= TBase.SpecUpgradeVolumeMax)
        {
            SpecUpgradeContentBuyed.SetActive(true);
            SpecUpgradeContentNotBuyed.SetActive(false);
        }
        else
        {
            SpecUpgradeContentBuyed.SetActive(false);
            SpecUpgradeContentNotBuyed.SetActive(true);
            //info
            SpecUpgradeLabTicketsCount.text = GE.Player.Tickets.ToString();
            SpecUpgradeButLockUpgrade.SetActive(GE.Player.Tickets < 20);
        }
    }

    public void HideSpecUpgradeWindow()
    {
        SpecUpgradeWindow.SetActive(false);
    }

    public void ButOnClick(int Index, GameObject But)
    {
        GE.Audio.PlaySound(GE.Audio.GUI_Click_SellRes);
        // Sells the whole stock of that resource, then removes its row and asks the grid to lay
        // out the rest again.
        GE.Map.Base.SellRes(Index, GE.Map.Base.GetResAmount(Index));
        Destroy(But);
        RootList.repositionNow = true;
        UpdateInfoPanel();
    }

    public void ButSpecUpgradeClick()
    {
        GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

        // Prepare refreshes the spec upgrade icons and the list after the purchase.
        GE.Map.Base.BuySpecUpgrade();

        HideSpecUpgradeWindow();
        Prepare();
    }

    public void ButUpgradeClick()
    {
        GE.Audio.PlaySound(GE.Audio.GUI_Click_Upgrade);

        GE.Map.Base.Upgrade();
        UpdateInfoPanel();

        #region Income
        GE.GUI.PanelTop.UpdateMoney(0, false);
        #endregion
    }

    public void ButUpgradeLockClick()
    {
        GE.GUI.PanelTop.UpdateMoney(0, true); //shake anim == show "not enough money"
        GE.GameMsg.AddMsg(TMessage.NotEnoughMoney);
    }

    /// <summary>
    /// Children are destroyed back to front with DestroyImmediate, so they are gone before new rows
    /// are added. One row is then made for each resource with a nonzero amount, so an empty store
    /// gives an empty list.
    /// </summary>
    public void CreateResList()
    {
        //clear
        Transform root = RootList.transform;
        for (int i = root.childCount - 1; i >= 0; i--)
        {
            Transform child = RootList.GetChild(i);
            DestroyImmediate(child.gameObject);
        }

        if (!ScrollView)
        {
            ScrollView = RootList.transform.parent.GetComponent<UIScrollView>();
        }

        ScrollView.ResetPosition();

        for (int i = 0; i < GE.Map.Base.FResAmount.Length; i++)
        {
            if (GE.Map.Base.GetResAmount(i) != 0)
            {
                GameObject child = NGUITools.AddChild(RootList.gameObject, PrefListBut);
                child.name = "But" + i;
                Transform childT = child.transform;

                childT.localPosition = new Vector3(0, i, 0);

                childT.FindChild("ResAmount").GetComponent<UILabel>().text = GE.Map.Base.GetResAmount(i).ToString();
                // Sale value is the amount times ResPrice for that resource. For example, 12 units
                // at 50 show "+" followed by 600 in short form.
                childT.FindChild("Money+").GetComponent<UILabel>().text = "+" + GE.Misc.ShortMoneyText(GE.Map.Base.GetResAmount(i) * GE.Formulas.ResPrice(i));
                GameObject res = GE.Renders.CreateCompletedRes(i, childT.FindChild("PFXCenter").transform, new Vector3(0, 0, 0));
                // The resource preview goes on the Particle12 layer at unit scale.
                res.layer = (int)ELayers.Particle12;
                res.transform.localScale = new Vector3(1f, 1f, 1f);

                // Tags the row's background with resource index i.
                childT.FindChild("Background").GetComponent<TTagInt>().TagInt = i;
            }
        }
        // ResetPosition runs again once the rows exist, so the scroll view fits the new content.
        ScrollView.ResetPosition();
        RootList.Reposition();
    }

    override public void Prepare()
    {
        Debug.Log("Prepare");
        // The same maximum test as ShowSpecUpgradeWindow decides which icon and which level label
        // are shown.
        bool StorageUpgradeIsBuyed = GE.Map.Base.SpecUpgradeVolume >= TBase.SpecUpgradeVolumeMax;
        SpecUpgradeIconBuyed.SetActive(StorageUpgradeIsBuyed);
        SpecUpgradeLevelBuyed.gameObject.SetActive(StorageUpgradeIsBuyed);

        SpecUpgradeIconNotBuyed.SetActive(!StorageUpgradeIsBuyed);
        SpecUpgradeLevelNotBuyed.gameObject.SetActive(!StorageUpgradeIsBuyed);
        if (StorageUpgradeIsBuyed)
        {
            SpecUpgradeLevelBuyed.text = GE.Map.Base.GetSpecUpgradeVolumeNextLevel().ToString();
        }
        else
        {
            SpecUpgradeLevelNotBuyed.text = GE.Map.Base.GetSpecUpgradeVolumeNextLevel().ToString();
        }

        /*
         * create all resList items
         * if count == 0, then not creating childs
         */
        CreateResList();

        //info
        UpdateInfoPanel();

        // Kept for the popup and for Update; the buff button shows only when the buff is
        // available.
        m_Buff = GE.Buffs.GetBuff(BuffType.StorageVolume);

        if (m_Buff.IsAvailable())
        {
            m_BuffButton.gameObject.SetActive(true);
            m_BuffButton.SetContent(m_Buff);
        }
        else
        {
            m_BuffButton.gameObject.SetActive(false);
        }

        m_BuyBuffPopupRoot.SetActive(false);
    }

    public void UpdateInfoPanel()
    {
        CurLvlText.text = GE.Map.Base.Level + " " + LocalizationManager.GetTermTranslation("Menu/level");

        CurLvlVolumeLabel.text = GE.Map.Base.StoreCapacity.ToString();

        // Next-level capacity adds the spec upgrade volume, the buff's extra volume, the base
        // capacity of the next level and the bonus. Example: 100 + 0 + 500 + 50 = 650 against a
        // current 600 shows +50.
        int nextLevelVolume = GE.Map.Base.GetSpecUpgradeVolumeValue(GE.Map.Base.SpecUpgradeVolume);
        nextLevelVolume += GE.Buffs.m_AddStorageVolume;
        nextLevelVolume += GE.Formulas.BaseCapacity(GE.Map.Base.Level + 1) + GE.Map.Base.StoreCapacityBonus;

        int volumeGain = nextLevelVolume - GE.Map.Base.StoreCapacity;

        NextLvlVolumeLabel.text = string.Format("+{0}", volumeGain);

        long upgradeCost = GE.Formulas.BaseUpgradeCost(GE.Map.Base.Level + 1);
        ButUpgradeCostLabel.text = GE.Misc.ShortMoneyText(upgradeCost);
        // The lock overlay covers the upgrade button when money is below the next level's cost.
        ButUpgradeLockRoot.SetActive(GE.Player.Money < upgradeCost);

        m_CurCapacityBar.value = (float)GE.Map.Base.StoreResesAmount / (float)GE.Map.Base.StoreCapacity;
        m_CurCapacitylabel.text = string.Format("{0} / {1}", GE.Map.Base.StoreResesAmount, GE.Map.Base.StoreCapacity);

        //update quest
        TQuest q = GE.QM.FindQuest(EQuestType.UpgradeBase);
        if (q == null)
        {
            ButUpgradeShine.SetActive(false);
        }
        else
        {
            // Adds up the cost of every level the UpgradeBase quest still needs. At level 3 with 2
            // levels left that is cost(4) + cost(5), and the shine shows when money covers it.
            // With no levels left the sum is 0, so the shine shows.
            int lvlCount = (int)(q.ValueNeed - q.Value);
            long costSum = 0;
            for (int i = 0; i < lvlCount; i++)
            {
                costSum += GE.Formulas.BaseUpgradeCost(GE.Map.Base.Level + 1 + i);
            }
            ButUpgradeShine.SetActive(GE.Player.Money >= costSum);
        }
    }

    public void HideBuyBuffPopup()
    {
        m_BuyBuffPopupRoot.SetActive(false);
    }

    /// <summary>
    /// Needs Prepare to have set m_Buff first.
    /// </summary>
    public void ShowBuyBuffPopup()
    {
        m_BuyBuffPopupRoot.SetActive(true);
        m_BuyBuffPopup.SetContent(m_Buff);
    }

    void Update()
    {
        // Does nothing until Prepare has found the buff, and only runs while this page is the
        // current one.
        if (m_Buff == null || GE.GUI.CurPage != TGuiPageType.SelCellBase) return;

        // On the frame the buff goes from enabled to disabled, ShowPage rebuilds the page and
        // recomputes its figures.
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

    /// <summary>
    /// Does nothing when the list is empty or the first row has no Shine2 child.
    /// </summary>
    public void ShineFirstResBut()
    {
        Transform root = RootList.transform;

        if (root.childCount == 0) return;

        Transform trans = root.GetChild(0).Find("Shine2");

        if (trans != null)
        {
            trans.gameObject.SetActive(true);
        }
    }
}
