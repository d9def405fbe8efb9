/*
 * Shows one quest's details in a popup and offers two ways out. The player can refuse the quest
 * for a ticket, or use a "show me" action that closes the window and steers them to a cell, page
 * or highlight that helps finish the quest. ShowQuestDescr hides the cameras, activates the window
 * and calls Prepare, which stores the quest in m_Quest and its Index. ButRefuseClick uses Index
 * and the "show me" helpers use m_Quest, so both depend on Prepare having run. Refusing also
 * refills the quest list and may open the level-up window or run a completion check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//==============================================================
public class TWindowQuestDescr : TBasePage
//==============================================================
{
  public I2.Loc.Localize Descr;
  public UILabel         Exp;
  /// <summary>
  /// Quest index copied by Prepare; ButRefuseClick passes it to DeleteQuest.
  /// </summary>
  public int             Index;
  public UILabel         Money;
  public I2.Loc.Localize Name;
  public UISprite        Pic;
  public UILabel         Progress;
  public UISlider        ProgressBar;
  public UILabel         ValueCur;
  public UILabel         ValueNeed;
  public UILabel         ValueSub;
  public GameObject      ValueSubText;
  public GameObject      ButBuyLuck;
  public GameObject      ButRefuse;
  public UILabel         LabLuck;
  public GameObject      PopupRefuse;

  /// <summary>
  /// Quest last passed to Prepare, read by the "show me" actions.
  /// </summary>
  private TQuest  m_Quest;

  //--------------------------------------------------------------
  public void ButOkClick()
  //--------------------------------------------------------------
  {
    // Shared close path. ShowMeQuest calls it before navigating, so the window is hidden and the
    // cameras are restored first.
    HidePage();
    GE.GUI.SetCamsVisible(true);
  }
  //--------------------------------------------------------------
  public void ButGoToBuyLuckClick()
  //--------------------------------------------------------------
  {
    GE.Navigation.GoToLuckPage();
    HidePage();
    GE.GUI.SetCamsVisible(true);
  }
  //--------------------------------------------------------------
  public void ButRefuseClick()
  //--------------------------------------------------------------
  {
    // Refusing costs one ticket. With none left, the click does nothing and the window stays open.
    if(GE.Player.Tickets < 1)
    {
      return;
    }
    GE.Player.Tickets--;

    GE.QM.DeleteQuest(Index);

    HidePage();
    GE.GUI.SetCamsVisible(true);

    //Если остался один квест - с вероятностью 75% добавить еще два
    if(GE.QM.QuestsCount == 1)
    {
      // Range(0, 100) on ints returns 0 to 99, so values below 75 give a 75 in 100 chance of
      // adding two quests when exactly one is left.
      var random = UnityEngine.Random.Range(0, 100);
      if(random < 75)
      {
        GE.QM.AddNewQuest();
        GE.QM.AddNewQuest();
      }
    }
    // Checked after the one-quest case. A list emptied by this refusal gets three new quests,
    // while a list already refilled to three is left alone.
    if(GE.QM.QuestsCount == 0)
    {
      GE.QM.AddNewQuest();
      GE.QM.AddNewQuest();
      GE.QM.AddNewQuest();
    }

    //Если на странице с ячейками - обновить состояние кнопок квестов на окне апгрейд
    if(GE.GUI.CurPage == TGuiPageType.SelCellFactory)
    {
      // The factory page rebuilds both of its windows so the quest buttons reflect the changed
      // list; any other page is simply refreshed.
      GE.GUI.PageSelCellFactory.UpdateInfoNotUpgradeWindow();
      GE.GUI.PageSelCellFactory.UpdateInfoUpgradeWindow();
    }
    else
    {
      GE.GUI.RefreshCurPage();
    }

    //Показать окно level up (при необходимости)
    if( !GE.GUI.WindowLvlUp.gameObject.activeSelf )
    {
      // The level-up window opens only when it is not already visible, experience has reached
      // ExpToLvlUp, and the quest-complete window is closed. With enough experience but that
      // window open, nothing is shown here.
      if(GE.Player.CurExp >= GE.Player.ExpToLvlUp)
      {
        if( !GE.GUI.WindowQuestComplete.gameObject.activeSelf )
        {
          GE.GUI.WindowLvlUp.ShowPage();
          GE.Audio.PlaySound(GE.Audio.GUI_LvlUp);
        }
      }
      else
      {
        // Below the experience threshold, the quest list is checked for completed quests instead.
        GE.QM.CheckForCompleted();
      }
    }

    // Restarts the move freeze timer from its constant value after the refusal.
    GE.Game.FreezMoveTime = GE.Game.FreezMoveTimeConst;

    // Records the refusal as an analytics event.
    GE.GA.LogEvent("Player", "Quest refuse", "1", 1);
  }

  //--------------------------------------------------------------
  public void Prepare(TQuest Quest)
  //--------------------------------------------------------------
  {
    m_Quest = Quest;

    // The refuse popup is closed on every call, so a new quest never opens with it showing.
    HidePopupRefuse();

    Index    = Quest.Index;
    Exp.text = GE.Misc.ShortMoneyText(Quest.AwardExp);
    Money.text = GE.Misc.ShortMoneyText(Quest.AwardMoney);

    Progress.text = Quest.Percents + "%";
    // Percents is scaled to the slider's 0 to 1 range, so 40 percent gives 0.4.
    ProgressBar.value = Quest.Percents / 100.0f;
    // The default text shows raw numbers as "value / needed"; the SellRes case replaces both
    // labels with short money text.
    ValueCur.text  = Quest.Value.ToString() + " / " + Quest.ValueNeed.ToString();
    ValueNeed.text = Quest.ValueNeed.ToString();
    // The sub-value label and its caption are hidden by default and shown only for
    // SendXCountYGrade.
    ValueSub.gameObject.SetActive(false);
    ValueSubText.SetActive(false);

    // A quest type without a case keeps the name, description and picture set by the previous
    // Prepare call.
    switch(Quest.Type)
    {
      case EQuestType.BuildTransfFactory:
      {
        Name.SetTerm("Quests/BuildTransfFactory");
        Descr.SetTerm("Quests/BuildTransfFactory descr");
        Pic.spriteName = "Buy fac";
      } break;

      case EQuestType.BuyAutoCharge:
      {
        Name.SetTerm("Quests/BuyAutoCharge");
        Descr.SetTerm("Quests/BuyAutoCharge descr");
        Pic.spriteName = "Upgrade Autocharge";
      } break;

      case EQuestType.BuyCell:
      {
        Name.SetTerm("Quests/BuyCell");
        Descr.SetTerm("Quests/BuyCell descr");
        Pic.spriteName = "Buy cell";
      } break;

      case EQuestType.Charge:
      {
        Name.SetTerm("Quests/Charge");
        Descr.SetTerm("Quests/Charge descr");
        Pic.spriteName = "Charge";
      } break;

      case EQuestType.ForceFactoryWork:
      {
        Name.SetTerm("Quests/ForceFactoryWork");
        Descr.SetTerm("Quests/ForceFactoryWork descr");
        Pic.spriteName = "Force";
      } break;

      case EQuestType.LernSkill:
      {
        Name.SetTerm("Quests/LernSkill");
        Descr.SetTerm("Quests/LernSkill descr");
        Pic.spriteName = "Lern skill";
      } break;

      case EQuestType.SellRes:
      {
        Name.SetTerm("Quests/SellRes");
        Descr.SetTerm("Quests/SellRes descr");
        Pic.spriteName = "SellRes";
        ValueCur.text  = GE.Misc.ShortMoneyText(Quest.Value) + " / " + GE.Misc.ShortMoneyText(Quest.ValueNeed);
        ValueNeed.text = GE.Misc.ShortMoneyText(Quest.ValueNeed);
      } break;

      case EQuestType.SendRes:
      {
        Name.SetTerm("Quests/SendRes");
        Descr.SetTerm("Quests/SendRes descr");
        Pic.spriteName = "SendRes";
      } break;

      case EQuestType.SendXCountYGrade:
      {
        Name.SetTerm("Quests/SendXCountYGrade");
        Descr.SetTerm("Quests/SendXCountYGrade descr");
        ValueSub.gameObject.SetActive(true);
        ValueSubText.SetActive(true);
        // ValueSub indexes both the colour term list and the colour list, so the label shows the
        // grade's translated name in its own colour.
        ValueSub.text  = I2.Loc.LocalizationManager.GetTermTranslation(GE.Const.Factory.ColorsText[Quest.ValueSub]);
        ValueSub.color = GE.Const.Factory.Colors[Quest.ValueSub];
        Pic.spriteName = "SendXResYGrade";
      } break;

      case EQuestType.UpgradeBase:
      {
        Name.SetTerm("Quests/UpgradeBase");
        Descr.SetTerm("Quests/UpgradeBase descr");
        Pic.spriteName = "Upgrade base";
      } break;

      case EQuestType.UpgradeFactory:
      {
        Name.SetTerm("Quests/UpgradeFactory");
        Descr.SetTerm("Quests/UpgradeFactory descr");
        Pic.spriteName = "Upgrade fac";
      } break;

      case EQuestType.UpgradeGenerator:
      {
        Name.SetTerm("Quests/UpgradeGenerator");
        Descr.SetTerm("Quests/UpgradeGenerator descr");
        Pic.spriteName = "Upgrade generator";
      } break;
    }
  }

  //--------------------------------------------------------------
  public void ShowQuestDescr(TQuest Quest)
  //--------------------------------------------------------------
  {
    // Cameras are hidden before the window opens; every close path calls SetCamsVisible(true) to
    // restore them.
    GE.GUI.SetCamsVisible(false);

    // The window is activated before Prepare fills it.
    gameObject.SetActive(true);

    Prepare(Quest);
  }

  //--------------------------------------------------------------
  public void HidePopupRefuse()
  //--------------------------------------------------------------
  {
    PopupRefuse.SetActive(false);
  }

  //--------------------------------------------------------------
  public void ShowPopupRefuse()
  //--------------------------------------------------------------
  {
    PopupRefuse.SetActive(true);
    // Shows the ticket count. With at least one ticket the refuse button appears; otherwise the
    // luck button takes its place.
    LabLuck.text = GE.Player.Tickets.ToString();

    if(GE.Player.Tickets > 0)
    {
      ButBuyLuck.SetActive(false);
      ButRefuse.SetActive(true);
    }
    else
    {
      ButBuyLuck.SetActive(true);
      ButRefuse.SetActive(false);
    }
  }

  //--------------------------------------------------------------
  public void ShowMeButClick()
  //--------------------------------------------------------------
  {
    // Uses the quest stored by Prepare.
    ShowMeQuest(m_Quest);
  }

  //--------------------------------------------------------------
  void ShowMeQuest(TQuest Quest)
  //--------------------------------------------------------------
  {
    // Closes the window and restores the cameras before any navigation or highlight.
    ButOkClick();

    switch(Quest.Type)
    {
      case EQuestType.BuildTransfFactory:
      {//...................
        ShowMeButClick_BuildTransfFactory();
      }
      break;

      case EQuestType.BuyAutoCharge:
      {//...................
        ShowMeButClick_BuyAutoCharge();
      }
      break;

      case EQuestType.BuyCell:
      {//...................
        ShowMeButClick_BuyCell();
      }
      break;

      case EQuestType.Charge:
      {//...................
        ShowMeButClick_Charge();
      }
      break;

      case EQuestType.ForceFactoryWork:
      {//...................
        ShowMeButClick_ForceFactoryWork();
      }
      break;

      case EQuestType.LernSkill:
      {//...................
        GE.Navigation.GoToPlayerPageSubSkills();
      }
      break;

      case EQuestType.SellRes:
      {//...................
        // SellRes and UpgradeBase both select cell [2, 2], the same position
        // ShowMeButClick_BuyCell_CheckRadius treats as the middle. SellRes also makes the first
        // resource button shine.
        GE.Map.SelCell = GE.Map.Cells[2, 2];
        GE.Navigation.GoToSelCell();
        GE.GUI.PageSelCellBase.ShineFirstResBut();
      }
      break;

      case EQuestType.SendRes:
      {//...................
        ShowMeButClick_SendRes();
      }
      break;

      case EQuestType.SendXCountYGrade:
      {//...................
        ShowMeButClick_SendXCountYGrade();
      }
      break;

      case EQuestType.UpgradeBase:
      {//...................
        GE.Map.SelCell = GE.Map.Cells[2, 2];
        GE.Navigation.GoToSelCell();
      }
      break;

      case EQuestType.UpgradeFactory:
      {//...................
        ShowMeButClick_UpgradeFactory();
      }
      break;

      case EQuestType.UpgradeGenerator:
      {//...................
        GE.Navigation.GoToGeneratorPage();
      }
      break;
    }
  }

  //--------------------------------------------------------------
  public void ShowMeButClick_BuildTransfFactory()
  //--------------------------------------------------------------
  {
    //Нужно построить трансмутационную фабрику
    //Если есть фабрика, развитая до максимального уровня и не максимального грейда - показать её (кнопка улучшить открыта)
    //Если нет таких фабрик - показать пустую, доступную для постройки ячейку

    //Показать фабрику, готовую к улучшению
    {
      // Takes the first factory at LevelFireCount whose GradeFactory is below ResTypeCount - 1. If
      // no factory qualifies and no cell is ReadyToBuild, the click only closes the window.
      foreach(var cell in GE.Map.Cells)
      {
        if(cell.Factory == null)
        {
          continue;
        }

        if((cell.Factory.Level == GE.Const.Factory.LevelFireCount) && (cell.Factory.GradeFactory < GE.Const.Factory.ResTypeCount - 1))
        {
          GE.Map.SelCell = cell;
          GE.GUI.ShowPage(TGuiPageType.SelCellFactory);
          GE.GUI.PageSelCellFactory.ShowUpgradeWindow();
          return;
        }
      }
    }

    //Показать ячейку доступную для постройки
    {
      foreach(var cell in GE.Map.Cells)
      {
        if(cell.State == TCellState.ReadyToBuild)
        {
          GE.Map.SelCell = cell;
          GE.Navigation.GoToSelCell();
          return;
        }
      }
    }
  }

  //--------------------------------------------------------------
  public void ShowMeButClick_BuyAutoCharge()
  //--------------------------------------------------------------
  {
    //Нужно купить автоподзарядку
    //Если есть фабрика без подзарядки - показать её

    //Показать фабрику без подзарядки
    {
      // Opens the first factory without AutoCharge, with its upgrade window and auto-charge panel.
      // If every factory has AutoCharge, the click only closes the window.
      foreach(var cell in GE.Map.Cells)
      {
        if(cell.Factory == null)
        {
          continue;
        }

        if(!cell.Factory.AutoCharge)
        {
          GE.Map.SelCell = cell;
          GE.GUI.ShowPage(TGuiPageType.SelCellFactory);
          GE.GUI.PageSelCellFactory.ShowUpgradeWindow();
          GE.GUI.PageSelCellFactory.ShowAutoChargePanel();
          return;
        }
      }
    }

  }

  //--------------------------------------------------------------
  public void ShowMeButClick_Charge()
  //--------------------------------------------------------------
  {
    //Нужно зарядить любую фабрику
    //Если есть заряжасмая фабрика - показать её

    bool itsok = false;

    //Показать заряжаемую фабрику
    {
      // Stops at the first factory in NeedEnergy state; itsok records whether one was found.
      foreach(var cell in GE.Map.Cells)
      {
        if(cell.Factory == null)
        {
          continue;
        }

        if(cell.Factory.State == TFactoryState.NeedEnergy)
        {
          GE.Map.SelCell = cell;
          GE.Navigation.GoToSelCell();
          itsok = true;
          break;
        }
      }
    }

    //Показать ячейку генератора
    if(!itsok)
    {
      // With no such factory, the fixed cell [3, 2] is highlighted instead of navigating anywhere.
      var cell = GE.Map.Cells[3, 2];
      GE.Renders.CreateEffectShineCell(cell);
    }
  }

  //--------------------------------------------------------------
  public void ShowMeButClick_ForceFactoryWork()
  //--------------------------------------------------------------
  {
    //Нужно запустить принудительноеR&D
    //Если есть r&d - показать её

    bool itsok = false;

    //Показать R&D фабрику
    {
      foreach(var cell in GE.Map.Cells)
      {
        if(cell.Factory == null)
        {
          continue;
        }

        // Same search as ShowMeButClick_Charge, but for a factory in Working state, with the same
        // fallback to cell [3, 2].
        if(cell.Factory.State == TFactoryState.Working)
        {
          GE.Map.SelCell = cell;
          GE.Navigation.GoToSelCell();
          itsok = true;
          break;
        }
      }
    }

    //Показать ячейку генератора
    if(!itsok)
    {
      var cell = GE.Map.Cells[3, 2];
      GE.Renders.CreateEffectShineCell(cell);
    }
  }

  //--------------------------------------------------------------
  public void ShowMeButClick_UpgradeFactory()
  //--------------------------------------------------------------
  {
    //Нужно улучшить фабрику
    //Если есть фабрика, не развитая до максимального уровня - показать её (кнопка улучшить открыта)

    var factories = new List<TCell>();

    //Собрать все развиваемые фабрики
    {
      foreach(var cell in GE.Map.Cells)
      {
        if(cell.Factory == null)
        {
          continue;
        }

        // Only factories below LevelFireCount can still be upgraded.
        if(cell.Factory.Level < GE.Const.Factory.LevelFireCount)
        {
          factories.Add(cell);
        }
      }
    }

    //Если развиваемых ячеек нет - выходим
    if(factories.Count == 0)
    {
      // With no upgradable factory, the click only closes the window.
      return;
    }

    //Найти фабрику с самым дешевым улучшением
    var bestFactoryCell = factories[0];
    // Seeds the minimum with the first candidate. The strict less-than below keeps the earliest of
    // equal costs, so costs 300, 120, 120 select the second cell.
    var lowCost = GE.Formulas.FactoryUpgradeCost(factories[0].Factory.GradeFactory, factories[0].Factory.Level + 1);

    foreach(var cell in factories)
    {
      var fac = cell.Factory;
      var upgradeCost = GE.Formulas.FactoryUpgradeCost(fac.GradeFactory, fac.Level + 1);
      if(upgradeCost < lowCost)
      {
        bestFactoryCell = cell;
        lowCost = upgradeCost;
      }
    }

    //Показать фабрику
    GE.Map.SelCell = bestFactoryCell;
    GE.GUI.ShowPage(TGuiPageType.SelCellFactory);
    GE.GUI.PageSelCellFactory.ShowUpgradeWindow();
  }

  //--------------------------------------------------------------
  public void ShowMeButClick_SendRes()
  //--------------------------------------------------------------
  {
    //Нужно отправить ресурс
    //Если есть фабрика, производящая ресурс - показать её
    //Если нет, показать генератор (иначе ресурсы будут умирать)

    //Показать фабрику
    {
      foreach(var cell in GE.Map.Cells)
      {
        if(cell.Factory == null)
        {
          continue;
        }

        // The first Complete factory is highlighted in place; SelCell is not changed and no page
        // opens.
        if(cell.Factory.State == TFactoryState.Complete)
        {
          GE.Renders.CreateEffectShineCell(cell);
          return;
        }
      }

      //Показать генератор
      {
        // Reached only when no factory is Complete.
        GE.Renders.CreateEffectShineCell(GE.Map.Cells[3, 2]);
      }
    }
  }

  //--------------------------------------------------------------
  public void ShowMeButClick_SendXCountYGrade()
  //--------------------------------------------------------------
  {
    //Нужно отправить ресурс X ИЗ грейда фабрики - Y
    //Если есть фабрика, производящая ресурс подходящего цвета - показать её
    //Если нет подходящего грейда - показать фабрику с тем же грейдом - показать её
    //Если нет такой - показать фабрику с грейдом фабрики выше - показать её
    //Если нет - показать генератор


    //Показать фабрику
    {
      foreach(var cell in GE.Map.Cells)
      {
        if(cell.Factory == null)
        {
          continue;
        }

        // First pass looks for a Complete factory whose GradeRes equals the quest's ValueSub.
        if((cell.Factory.State == TFactoryState.Complete) && (cell.Factory.GradeRes == m_Quest.ValueSub))
        {
          GE.Renders.CreateEffectShineCell(cell);
          return;
        }
      }

      //Подходящего грейда результат - найти фабрику с подходящим грейдом нужного цвета
      {
        foreach(var cell in GE.Map.Cells)
        {
          if(cell.Factory == null)
          {
            continue;
          }

          // Second pass looks for any factory with that GradeRes, whatever its state.
          if(cell.Factory.GradeRes == m_Quest.ValueSub)
          {
            GE.Renders.CreateEffectShineCell(cell);
            return;
          }
        }
      }

      //Подходящая фабрика подходящего грейда производить уже умеет - найти фабрику с подходящим грейдом
      {
        foreach(var cell in GE.Map.Cells)
        {
          if(cell.Factory == null)
          {
            continue;
          }

          // Third pass looks for any factory whose GradeFactory is at least ValueSub. If none
          // matches, cell [3, 2] is highlighted.
          if(cell.Factory.GradeFactory >= m_Quest.ValueSub)
          {
            GE.Renders.CreateEffectShineCell(cell);
            return;
          }
        }
      }

      {
        GE.Renders.CreateEffectShineCell(GE.Map.Cells[3, 2]);
      }
    }
  }

  //--------------------------------------------------------------
  public void ShowMeButClick_BuyCell()
  //--------------------------------------------------------------
  {
    //Нужно купить ячейку
    //Если есть доступная ячейка в радиусе 0 - показать её
    //Иначе - если есть доступная ячейка в радиусе 1 - показать её
    //Иначе - если есть доступная ячейка в радиусе 2 - показать её
    //Иначе - найти любую пустую ячейку

    for(int i = 0; i < 3; i++)
    {
      // Radii 0, 1 and 2 are tried in order, so the unbought cell nearest the middle wins. Radius
      // 0 covers only the middle cell.
      var cell = ShowMeButClick_BuyCell_CheckRadius(i);
      if(cell == null)
      {
        continue;
      }

      GE.Map.SelCell = cell;
      GE.Navigation.GoToSelCell();
      return;
    }

    {//Покупка любых ячеек - пустые доступние
      foreach(var cell in GE.Map.Cells)
      {
        // Scans all cells for any NotBuyed one; this runs only when none lies within radius 2. If
        // none exists, nothing happens.
        if(cell.State == TCellState.NotBuyed)
        {
          GE.Map.SelCell = cell;
          GE.Navigation.GoToSelCell();
          return;
        }
      }
    }
  }

  //--------------------------------------------------------------
  public TCell ShowMeButClick_BuyCell_CheckRadius(int radius)
  //--------------------------------------------------------------
  {
    var middle = 2;

    foreach(var cell in GE.Map.Cells)
    {
      // A cell is inside the radius when both |x - 2| and |y - 2| are at most radius, which is a
      // square test. ID (4, 1) has offsets 2 and 1, so it first qualifies at radius 2.
      if((Mathf.Abs(cell.ID.x - middle) > radius) || (Mathf.Abs(cell.ID.y - middle) > radius))
      {
        continue;
      }

      if(cell.State == TCellState.NotBuyed)
      {
        return cell;
      }
    }

    // null tells the caller to try the next radius.
    return null;
  }
}
