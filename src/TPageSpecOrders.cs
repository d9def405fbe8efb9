/*
 * Runs the special orders page: a row of order slots plus a detail panel for the selected order,
 * all read from GE.Orders. Init caches the slot and resource widgets from the children of
 * ItemsRoot and ItemsPFXRoot. The other methods index Items and ItemsPFX. ShowPage reactivates the
 * page and calls Prepare, which syncs every slot, redraws the selected order and sets up the buff
 * button and caption. ButShowItemContent chooses content and button groups from the order's
 * status, then fills in the reward, resource counts and progress. Update ticks cooldown timers
 * while this page is current, and calls ShowPage once when the SpecOrders buff turns off.
 */
using UnityEngine;
using I2.Loc;

public class TPageSpecOrders : TBasePage {

  /// <summary>
  /// Holds -1 while no slot is selected; Prepare redraws the detail panel only when this is 0 or
  /// more. The button callbacks use it as the index into GE.Orders.Orders.
  /// </summary>
  public int ActiveItemIndex = -1;
  public UITweener MainPanelTween;
  public GameObject NavButHighlight;
  public GameObject Cam;
  public GameObject HideableRoot;
  public UIToggle DisableNotificationCheckbox;
  public UILabel m_Caption;

  public Transform ItemsRoot;
  public TGUIItemSpecorder[] Items;

  public Transform ItemsPFXRoot;
  public UIGrid ItemsPFXGrid;
  public TGUIItemSpecordersPFXItem[] ItemsPFX;

  public GameObject ExcPoint;
  public GameObject ButsContentEnabled;
  public GameObject ButsContentInProgres;
  public GameObject ButsComplete;
  public GameObject ContentOrder;
  public GameObject ContentNotEnafLevel;
  public GameObject ContentCooldown;

  public UISlider ProgressBar;
  public UILabel LabProgressBar;
  public UILabel LabRewardValue;
  public UILabel LabRewardOldValue;
  public Localize LabNotEnafLvl;

  public GameObject ButBuyTickets;
  public GameObject ButReset;
  public UILabel LabTime;
  public UILabel LabTickets;

  public BuffButton m_BuffButton;


  /// <summary>
  /// Set in Prepare from GE.Buffs. Update reads its m_Enable every frame while the page is current.
  /// </summary>
  private Buff m_Buff = null;
  /// <summary>
  /// Holds the buff state seen on the previous Update, so the switch from enabled to disabled can
  /// be caught.
  /// </summary>
  private bool m_IsBuffLastUpdateEnabled = false;
  [SerializeField] private BuyBuffPopup m_BuyBuffPopup;





  /// <summary>
  /// Starts the page closed, with its panel object inactive.
  /// </summary>
  void Awake() {
    HidePageImmediately();
  }

  public void Init() {
    // Slots follow the child order under ItemsRoot, so slot i shows order i (Update uses
    // Order.Index to pick the slot). The label shows a 1-based number.
    Items = new TGUIItemSpecorder[ItemsRoot.childCount];
    for (int i = 0; i < ItemsRoot.childCount; i++) {
      Items[i] = ItemsRoot.GetChild(i).GetComponent<TGUIItemSpecorder>();
      Items[i].Index = i;
      Items[i].LabOrderIndex.text = (i + 1).ToString();
      Items[i].Highlight.SetActive(false);
      Items[i].ExcPoint.SetActive(false);
    }

    ItemsPFX = new TGUIItemSpecordersPFXItem[ItemsPFXRoot.childCount];
    for (int i = 0; i < ItemsPFXRoot.childCount; i++) {
       ItemsPFX[i] = ItemsPFXRoot.GetChild(i).GetComponent<TGUIItemSpecordersPFXItem>();
       // OrderResIndex i pairs this widget with Order.Reses[i] in ButShowItemContent.
       ItemsPFX[i].OrderResIndex = i;
    }

    ContentOrder.SetActive(false);
    ContentNotEnafLevel.SetActive(false);
    ContentCooldown.SetActive(false);
    ExcPoint.SetActive(false);
  }


  /// <summary>
  /// Plays the panel tween backward for an animated close. HidePageImmediately deactivates the
  /// tween object instead.
  /// </summary>
  public override void HidePage() {
    NavButHighlight.SetActive(false);
    HideableRoot.SetActive(false);
    MainPanelTween.PlayReverse();
    Cam.SetActive(false);
    m_BuyBuffPopup.gameObject.SetActive(false);
  }

  public void HidePageImmediately() {
    NavButHighlight.SetActive(false);
    HideableRoot.SetActive(false);
    MainPanelTween.gameObject.SetActive(false);
    m_BuyBuffPopup.gameObject.SetActive(false);
  }

  public override void Prepare() {
    m_BuyBuffPopup.gameObject.SetActive(false);
    NavButHighlight.SetActive(true);
    ExcPoint.SetActive(false);
    // The checkbox shows the stored setting; CheckboxClickDisableNotification writes it back.
    DisableNotificationCheckbox.value = GE.Orders.DisableNotification;
    Cam.SetActive(true);
    foreach (TGUIItemSpecorder Order in Items) {
      Order.Sync();
    }
    // Redraws the last selected order so a reopened page matches that order's current status.
    if (ActiveItemIndex >= 0) {
      ButShowItemContent(ActiveItemIndex);
    }

    m_Buff = GE.Buffs.GetBuff(BuffType.SpecOrders);
    if (m_Buff.IsAvailable())
    {
      m_BuffButton.gameObject.SetActive(true);
      m_BuffButton.SetContent(m_Buff);
    }
    else
    {
      m_BuffButton.gameObject.SetActive(false);
    }


    // The caption number is 10 while the buff is enabled and 5 otherwise. It is put into the
    // localized term with string.Format.
    int multiplier = m_Buff.m_Enable ? 10 : 5;
    m_Caption.text = string.Format(LocalizationManager.GetTermTranslation("Menu/Profit x3", false), multiplier);
  }

  public override void ShowPage() {
    // Turning the object off and on again makes Unity run OnDisable and OnEnable on it and its
    // children.
    gameObject.SetActive(false);
    gameObject.SetActive(true);
    HideableRoot.SetActive(true);
    Prepare();
    MainPanelTween.gameObject.SetActive(true);
    MainPanelTween.PlayForward();
  }

  private void Update() {
    if (GE.GUI.CurPage != TGuiPageType.SpecOrders) {
      return;
    }
    foreach (Specorder Order in GE.Orders.Orders) {
      if (Order.Status == SpecorderStatus.Cooldown) {
        // Only orders in Cooldown get a live timer. The selected one also updates LabTime in the
        // detail panel.
        Items[Order.Index].LabText.text = GE.Gameplay.SecToMinSec(Order.FCooldownSecs);
        if (Order.Index == ActiveItemIndex) {
          LabTime.text = GE.Gameplay.SecToMinSec(Order.FCooldownSecs);
        }
      }
    }

    // When the buff was on last frame and is off now, ShowPage rebuilds the caption and buff
    // button. The flag is then cleared so this happens once per expiry.
    if (m_IsBuffLastUpdateEnabled && !m_Buff.m_Enable)
    {
      ShowPage();
      m_IsBuffLastUpdateEnabled = false;
    }
    else if (m_Buff.m_Enable)
    {
      m_IsBuffLastUpdateEnabled = true;
    }
  }


  /// ////////////////////////////////////////////////////////////////////////////////
  /// Buttons callbacks
  /// ////////////////////////////////////////////////////////////////////////////////


  public void ButClickAcseptOrder() {
    GE.Orders.Orders[ActiveItemIndex].AcceptOrder();
  }

  public void ButClickCancelOrder() {
    GE.Orders.Orders[ActiveItemIndex].CancelOrder();
  }

  public void ButClickGetReward() {
    GE.Orders.Orders[ActiveItemIndex].GetReward();
  }

  /// <summary>
  /// Does nothing without tickets. Otherwise it spends one ticket, zeroes the selected order's
  /// cooldown, hides the reset button and logs an analytics event.
  /// </summary>
  public void ButClickReset() {
    if (GE.Player.Tickets > 0) {
      GE.Player.Tickets -= 1;
      GE.Orders.Orders[ActiveItemIndex].FCooldownSecs = 0;
      ButReset.SetActive(false);
      GE.GA.LogEvent("Player", "Spec orders", "ResetOrder", 1);
    }
  }

  public void ButShowItemContent(int index) {
    ActiveItemIndex = index;

    // Only the chosen slot keeps its highlight.
    for (int i = 0; i < Items.Length; i++) {
      Items[i].Highlight.SetActive(i == index);
    }

    // Every group is hidden first, so only those for the current status end up visible.
    ContentOrder.SetActive(false);
    ContentNotEnafLevel.SetActive(false);
    ContentCooldown.SetActive(false);

    ProgressBar.gameObject.SetActive(false);
    ButsContentEnabled.SetActive(false);
    ButsContentInProgres.SetActive(false);
    ButsComplete.SetActive(false);

    // Viewing an order clears its slot's exclamation point.
    Items[index].ExcPoint.SetActive(false);

    bool LightingContent = false; //дефолтый контент - пиксели, награды, остатки по ресурсам, прогрессбар. Дефолтные кнопки - для принятия и отмены, и, возможно самоотчета.
    // Set only for Complete and InProgres, the statuses that show a progress bar.
    bool LightingProgressBar = false;

    switch (GE.Orders.Orders[index].Status) {
    case SpecorderStatus.AccessDenied:
      ContentNotEnafLevel.SetActive(true);
      // The level requirement text depends on the slot position, 0 to 2. Any other index keeps the
      // label's previous term.
      switch (ActiveItemIndex) {
      case 0:
        LabNotEnafLvl.SetTerm("Menu/Requires 10 level");
        break;
      case 1:
        LabNotEnafLvl.SetTerm("Menu/Requires 25 level");
        break;
      case 2:
        LabNotEnafLvl.SetTerm("Menu/Requires 60 level");
        break;
      }
      break;

    case SpecorderStatus.Complete:
      ContentOrder.SetActive(true);
      ButsComplete.SetActive(true);
      ProgressBar.gameObject.SetActive(true);
      LightingContent = true;
      LightingProgressBar = true;
      break;

    case SpecorderStatus.Cooldown:
      // Exactly one of these is shown: the reset button when the player has tickets, the buy
      // button when they have none.
      ButReset.SetActive(GE.Player.Tickets > 0);
      ButBuyTickets.SetActive(GE.Player.Tickets <= 0);
      LabTickets.text = GE.Player.Tickets.ToString();
      LabTime.text = GE.Gameplay.SecToMinSec(GE.Orders.Orders[ActiveItemIndex].FCooldownSecs);
      ContentCooldown.SetActive(true);
      break;

    case SpecorderStatus.Enabled:
      ContentOrder.SetActive(true);
      ButsContentEnabled.SetActive(true);
      LightingContent = true;
      break;

    case SpecorderStatus.InProgres:
      ContentOrder.SetActive(true);
      ButsContentInProgres.SetActive(true);
      ProgressBar.gameObject.SetActive(true);
      LightingContent = true;
      LightingProgressBar = true;
      break;
    }

    int CurAmount = 0;
    int NeedAmount = 0;

    if (LightingContent) {
      Specorder Order = GE.Orders.Orders[index];

      // The new reward is RewardMoney times m_SpecOrderCoef; the struck-out old value is
      // RewardMoney divided by 5. For example, RewardMoney 1000 shows an old value of 200.
      LabRewardValue.text = GE.Misc.ShortMoneyText(Order.RewardMoney * GE.Buffs.m_SpecOrderCoef);
      LabRewardOldValue.text = GE.Misc.ShortMoneyText(Order.RewardMoney / 5);

      for (int i = 0; i < ItemsPFX.Length; i++) {
        int cur = Order.Reses[i].Amount;
        int need = Order.Reses[i].AmountNeed;
        // Resources with a need of zero are hidden. The grid reposition at the end closes the
        // gaps.
        ItemsPFX[i].gameObject.SetActive(!(need == 0));
        ItemsPFX[i].LabAmount.text = cur + " / " + need;
        ItemsPFX[i].PFX.material = GE.Const.ResMaterials[Order.Reses[i].Grade];
        ItemsPFX[i].PFX.gameObject.layer = (int)ELayers.Particle12;
        // The bring button always shows for Enabled orders. For InProgres orders it shows only on
        // resources whose amount differs from the need.
        if (Order.Status == SpecorderStatus.Enabled || (Order.Status == SpecorderStatus.InProgres && need != cur)) {
          ItemsPFX[i].ButBringRes.SetActive(true);
        } else {
          ItemsPFX[i].ButBringRes.SetActive(false);
        }
        CurAmount += cur;
        NeedAmount += need;
      }
    }

    if (LightingProgressBar) {
      // Progress is the total amount over the total need across all resources, and the percentage
      // is truncated. For example, 1 of 3 gives 0.333 and "33 %". A total need of 0 counts as
      // complete.
      if (NeedAmount != 0) {
        ProgressBar.value = (float)CurAmount / NeedAmount;
        int p = (int)(((float)CurAmount / NeedAmount) * 100);
        LabProgressBar.text = p + " %";
        Items[ActiveItemIndex].LabText.text = p + " %";
      } else {
        ProgressBar.value = 1;
        LabProgressBar.text = "100 %";
        Items[ActiveItemIndex].LabText.text = "100 %";
      }
    }
    // Repositions the grid after resource widgets were shown or hidden.
    ItemsPFXGrid.repositionNow = true;
  }

  public void CheckboxClickDisableNotification() {
    GE.Orders.DisableNotification = DisableNotificationCheckbox.value;
  }

  /// <summary>
  /// The camera is turned off while the buy-buff popup is open and turned back on when it closes.
  /// </summary>
  public void HideBuyBuffPopup()
  {
    Cam.SetActive(true);
    m_BuyBuffPopup.HidePopup();
  }

  public void ShowBuyBuffPopup()
  {
    Cam.SetActive(false);
    m_BuyBuffPopup.gameObject.SetActive(true);
    m_BuyBuffPopup.SetContent(m_Buff);
  }
}
