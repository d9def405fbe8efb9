/*
 * Plays the map's economy from StartOnMap. The tests send taps and clicks to scene objects through
 * SceneRunner, advance game time with SceneRunner.Wait and WaitUntil, and check GE state, page
 * types, label texts and Message, which is "" whenever the message label is hidden. Build first
 * adds exactly a cell's price plus the chosen exemplar's cost, so once both are paid the player's
 * money is back where the test left it.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The map's economy after the tutorial: cells, factories, the generator and the store, driven by
/// taps on the cells and the handlers of the cell pages.
/// </summary>
public class EconomyTests : GameScene
{
    TCell Cell(int x, int y) { return GE.Map.GetCell(x, y); }

    /// <summary>A tap on the cell's collider.</summary>
    void Tap(int x, int y) { Do(() => SceneRunner.Send(Cell(x, y).Collider.transform.Find("Collider").gameObject, "OnClick")); }

    /// <summary>A tap on a button of the shown pages, by its path.</summary>
    void Click(string path) { Do(() => SceneRunner.Send(SceneRunner.FindActive(path), "OnClick")); }

    string Message { get { return GE.GameMsg.MsgLabel.gameObject.activeSelf ? GE.GameMsg.MsgLabel.text : ""; } }

    /// <summary>After the tutorial, on the map, with the store sold out and its factory's auto-charge off.</summary>
    void StartOnMap()
    {
        Start();
        PlayTutorial();
        Do(GE.Navigation.GoBackToMap);
        // This goes off first, so the factory on (3, 2) cannot start a charge of its own, as an
        // auto-charged factory does within 0.2 s. The final wait lets any running charge end, so
        // each test finds the generator free.
        Cell(3, 2).Factory.AutoCharge = false;
        // Tap sends OnClick to the child named Collider under the cell's collider. In the stub,
        // Transform.Find makes up a blank child for an absent name, so a wrong name would tap an
        // empty object instead of throwing.
        Tap(2, 2);
        // This sells the store's first row; the selling test shows that this click empties
        // resource 0.
        Click("RootList/But0/Background");
        Do(GE.Navigation.GoBackFromSelCell);
        WaitUntil(() => !GE.Map.Generator.IsBusy);
    }

    /// <summary>Buys the cell and builds the exemplar picked on its row.</summary>
    TFactory Build(int x, int y, int exemplar)
    {
        // For exemplar 1, this adds 2000 + 400, the amounts that the buying and building tests see
        // being taken.
        GE.Player.Money += GE.Formulas.CellPrice() + GE.ExemplarList.List[exemplar].Cost;
        Tap(x, y);
        Do(GE.GUI.PageSelCellToBuy.BuyCell);
        // The row path uses the same index as ExemplarList.List[exemplar], so row n on the build
        // page must be list entry n.
        Click("RootList/But" + exemplar + "/Container/Background");
        Do(GE.GUI.PageSelCellToBuild.BuildFactory);
        return Cell(x, y).Factory;
    }

    /// <summary>
    /// A second tap on the selected cell deselects it and returns to Game. An unbought cell opens
    /// SelCellToBuy, and a factory cell opens SelCellFactory, with SelCellEff moved under its
    /// collider.
    /// </summary>
    [Fact]
    public void ATapSelectsACellAndOpensItsPageAndASecondTapDeselects()
    {
        StartOnMap();

        Tap(2, 2);
        Assert.Equal(TGuiPageType.SelCellBase, GE.GUI.CurPage);
        Assert.Same(Cell(2, 2), GE.Map.SelCell);
        Tap(2, 2);
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        Assert.Null(GE.Map.SelCell);
        Tap(0, 4);
        Assert.Equal(TGuiPageType.SelCellToBuy, GE.GUI.CurPage);
        Tap(1, 2);
        Assert.Equal(TGuiPageType.SelCellFactory, GE.GUI.CurPage);
        Assert.Same(GE.Map.SelCell.Collider.transform, GE.Renders.SelCellEff.parent);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ADragOnTheMapPlaneMovesTheCameraWithinItsRangeAndTheWheelZooms()
    {
        StartOnMap();
        GameObject plane = GE.Map.MapPlaneCollider.gameObject;

        // The drag presses at the centre and then moves 100 px left, which gives the camera a
        // positive x; twenty more 100 px steps push it past its range, where it is held at
        // RangeMoveX.y.
        SceneRunner.SetPointer(new Vector3(640, 360, 0), true);
        SceneRunner.Send(plane, "OnPress", true);
        SceneRunner.SetPointer(new Vector3(540, 360, 0), true);
        SceneRunner.Frame();
        float x = GE.Map.RootCam.localPosition.x;
        Assert.True(x > 0, "dragging left moves the camera right: " + x);
        for (int i = 0; i < 20; i++)
        {
            SceneRunner.SetPointer(new Vector3(440 - i * 100, 360, 0), true);
            SceneRunner.Frame();
        }
        Assert.Equal(GE.Const.Map.RangeMoveX.y, GE.Map.RootCam.localPosition.x);
        SceneRunner.Send(plane, "OnPress", false);
        Assert.False(GE.Map.MapMover.DoUpdate);

        // One frame with the third argument at 1 and no button down gives a field of view of 60 −
        // CamZoomSpeedMouseWell; a second such frame is held at CamFOVMin.
        SceneRunner.SetPointer(new Vector3(640, 360, 0), false, 1f);
        SceneRunner.Frame();
        Assert.Equal(60f - GE.Const.Map.CamZoomSpeedMouseWell, GE.Map.Cam.fieldOfView, 3);
        SceneRunner.SetPointer(new Vector3(640, 360, 0), false, 1f);
        SceneRunner.Frame();
        Assert.Equal(GE.Const.Map.CamFOVMin, GE.Map.Cam.fieldOfView);
        Assert.Empty(Errors);
    }

    [Fact]
    public void BuyingACellTakesItsPriceOrRefusesWithNotEnoughMoney()
    {
        StartOnMap();
        // 1999 is one short of the 2000 shown as "2.0K ", so the buy is refused; with 2005 the buy
        // leaves 2005 − 2000 = 5.
        GE.Player.Money = 1999;

        Tap(2, 1);
        Assert.Equal("2.0K ", GE.GUI.PageSelCellToBuy.CellPriceLabel.text);
        Do(GE.GUI.PageSelCellToBuy.BuyCell);
        Assert.Equal("Messages/NotEnoughMoney", Message);
        Assert.Equal(TCellState.NotBuyed, Cell(2, 1).State);

        GE.Player.Money = 2005;
        Do(GE.GUI.PageSelCellToBuy.BuyCell);
        Assert.Equal(5, GE.Player.Money);
        Assert.Equal(TCellState.ReadyToBuild, Cell(2, 1).State);
        Assert.Equal(TGuiPageType.SelCellToBuild, GE.GUI.CurPage);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AFactoryIsBuiltForItsCostOverItsBuildTimeWhenTheRankAllowsIt()
    {
        StartOnMap();
        // 2400 = 2000 for the cell + 400 for exemplar 1. The build is refused at the starting
        // rank, and the money stays, since the build at rank 1 still ends at 0.
        GE.Player.Money = 2400;
        Tap(2, 1);
        Do(GE.GUI.PageSelCellToBuy.BuyCell);
        Click("RootList/But1/Container/Background");
        Assert.Equal("400", GE.GUI.PageSelCellToBuild.LabBuildCost.text);
        Do(GE.GUI.PageSelCellToBuild.BuildFactory);
        Assert.Equal("Messages/IncreaseRank", Message);
        Assert.Equal(TCellState.ReadyToBuild, Cell(2, 1).State);

        GE.Player.Rank = 1;
        int exp = GE.Player.CurExp;
        Do(GE.GUI.PageSelCellToBuild.BuildFactory);
        TFactory f = Cell(2, 1).Factory;
        Assert.Equal(0, GE.Player.Money);
        Assert.True(GE.Player.CurExp > exp);
        Assert.Equal(TGuiPageType.SelCellFactory, GE.GUI.CurPage);
        Assert.Equal(TFactoryState.InBuilding, f.State);
        // The build takes between 3 and 4.5 s of game time: the factory is still InBuilding after
        // 3 s and reaches NeedEnergy 1.5 s later.
        SceneRunner.Wait(3);
        Assert.Equal(TFactoryState.InBuilding, f.State);
        SceneRunner.Wait(1.5f);
        Assert.Equal(TFactoryState.NeedEnergy, f.State);
        Assert.Equal("FactoryStatus/Waiting for charging", GE.GUI.PageSelCellFactory.StatusText.GetComponent<UILabel>().text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AChargedFactoryProducesAndItsGoodsSellForThePriceTheStoreShows()
    {
        StartOnMap();
        TFactory f = Build(2, 1, 0);
        SceneRunner.Wait(0.2f);
        Do(GE.Gameplay.StartChargeSelFactory);
        Assert.Equal(TFactoryState.Charging, f.State);
        Assert.Same(Cell(2, 1).Collider.transform, GE.Renders.ChargeBeam.parent);
        Assert.True(GE.Renders.ChargeBeam.gameObject.activeSelf);

        WaitUntil(() => f.State == TFactoryState.Working);
        Assert.False(GE.Map.Generator.IsBusy);
        WaitUntil(() => f.State == TFactoryState.Complete);
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        int stored = GE.Map.Base.GetResAmount(0);
        // Tapping a Complete factory collects its batch: it goes back to NeedEnergy, and once
        // IsInMoveRes clears, the store holds ProduceAmount more of resource 0.
        Tap(2, 1);
        Assert.Equal(TFactoryState.NeedEnergy, f.State);
        WaitUntil(() => !f.IsInMoveRes);
        Assert.Equal(stored + f.ProduceAmount, GE.Map.Base.GetResAmount(0));

        Tap(2, 2);
        // The row's Money+ label is read before the sale empties the row; the gain it showed must
        // equal the money that was actually added.
        string gain = SceneRunner.FindActive("RootList/But0/Money+").GetComponent<UILabel>().text;
        long money = GE.Player.Money;
        Click("RootList/But0/Background");
        Assert.Equal("+" + (GE.Player.Money - money), gain);
        Assert.Equal(0, GE.Map.Base.GetResAmount(0));
        SceneRunner.Wait(1.1f);
        Assert.Equal(GE.Player.Money.ToString(), GE.GUI.PanelTop.MoneyLab.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ABusyGeneratorAndAFullStoreRefuseWithTheirMessages()
    {
        StartOnMap();
        TFactory a = Build(2, 1, 0);
        TFactory b = Build(2, 3, 0);
        SceneRunner.Wait(0.2f);
        Tap(2, 1);
        Do(GE.Gameplay.StartChargeSelFactory);
        Tap(2, 3);
        Do(GE.Gameplay.StartChargeSelFactory);
        Assert.Equal("Messages/GeneratorIsBusy", Message);
        Assert.Equal(TFactoryState.NeedEnergy, b.State);
        Assert.Same(a, GE.Map.Generator.Factory);

        WaitUntil(() => a.State == TFactoryState.Complete);
        // Adding StoreFreeSpace fills the store, so collecting a's batch is refused with
        // StoreOver, and a stays Complete.
        GE.Map.Base.AddRes(0, GE.Map.Base.StoreFreeSpace);
        Tap(2, 1);
        Assert.Equal("Messages/StoreOver", Message);
        Assert.Equal(TFactoryState.Complete, a.State);
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        Assert.Empty(Errors);
    }

    [Fact]
    public void SpeedUpPointsFinishTheWorkAndTheCharge()
    {
        StartOnMap();
        TFactory f = Build(2, 1, 0);
        SceneRunner.Wait(0.2f);
        Do(GE.Gameplay.StartChargeSelFactory);
        int points = GE.Player.SpeedUpPoints;
        // Five points buy one second of charge: the generator's speed in energy.
        GE.Player.SpeedUpPoints = 5;
        // Five points set f.Energy to one ChargeSpeed. The next use spends five of the points − 5
        // it is given to finish the charge, which leaves points − 10; after 1 s of work, a third
        // use completes the batch for further points.
        GE.GUI.PageSelCellFactory.ButUseMaxPoint();
        Assert.Equal(GE.Map.Generator.ChargeSpeed, f.Energy);
        GE.Player.SpeedUpPoints = points - 5;
        Do(GE.GUI.PageSelCellFactory.ButUseMaxPoint);
        Assert.Equal(TFactoryState.Working, f.State);
        Assert.Equal(points - 10, GE.Player.SpeedUpPoints);

        SceneRunner.Wait(1);
        Do(GE.GUI.PageSelCellFactory.ButUseMaxPoint);
        Assert.Equal(TFactoryState.Complete, f.State);
        Assert.True(GE.Player.SpeedUpPoints < points - 10);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AFactoryLevelIsPaidInMoneyAndItsOwnResourceAndThePagesShowTheNewValues()
    {
        StartOnMap();
        TFactory f = Build(2, 1, 0);
        GE.Map.Base.AddRes(0, 5);
        // The store starts this test empty, so it holds 5 of resource 0. A money step costs 31
        // (1000 → 969) and leaves the level at 0, while a resource step uses one unit (5 → 4) and
        // raises the level to 1.
        GE.Player.Money = 1000;
        Do(GE.GUI.PanelFactory.ButAutoChargeClick);
        TPageSelCellFactory page = GE.GUI.PageSelCellFactory;
        Assert.Equal("0 / 31", page.UpgradeCostSteps.text);
        Assert.Equal("2", page.UpgradeNewAmountLabel.text);

        Do(page.ButUpgradeIncMoneyClick);
        Assert.Equal(969, GE.Player.Money);
        Assert.Equal(0, f.Level);
        Do(page.ButUpgradeIncResClick);
        Assert.Equal(1, f.Level);
        Assert.Equal(4, GE.Map.Base.GetResAmount(0));
        Assert.Equal("1 Menu/level", page.UpgradeCurLevelLabel.text);
        Assert.Equal("2", GE.GUI.PanelFactory.SubPageShort.AmountLabel.text);

        // Index 1 selects the detail page, whose Energy row shows f.EnergyNeed; index 2 selects
        // the features page.
        Do(() => GE.GUI.PanelFactory.SwitchSubPageInt(1));
        Assert.Equal(TFactorySupPageType.DetailDescr, GE.GUI.PanelFactory.CurSubPage);
        Assert.Equal(f.EnergyNeed.ToString(), GE.GUI.PanelFactory.SubPageDetail.ContentRoot.Find("1 Energy/4 Value").GetComponent<UILabel>().text);
        Do(() => GE.GUI.PanelFactory.SwitchSubPageInt(2));
        Assert.Equal(TFactorySupPageType.Features, GE.GUI.PanelFactory.CurSubPage);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AutoChargeIsBoughtForMoneyAutoSendWithALicenceAndMoreProductionForTickets()
    {
        StartOnMap();
        TFactory f = Build(2, 1, 0);
        TPageSelCellFactory page = GE.GUI.PageSelCellFactory;
        GE.Player.Money = 1000;
        GE.Player.LicenseAutoSend = 0;
        GE.Player.Tickets = 5;

        // Auto-charge costs 169 (1000 → 831), and the factory is Charging within 0.2 s without any
        // call to start a charge.
        Do(page.ButUpgradeAutoChargeClick);
        Assert.True(f.AutoCharge);
        Assert.Equal(1000 - 169, GE.Player.Money);
        SceneRunner.Wait(0.2f);
        Assert.Equal(TFactoryState.Charging, f.State);

        // With no licence, the locked button shows NotEnoughLicense and auto-send stays off; one
        // licence turns it on and is used up.
        Do(page.ButUpgradeLockAutoSendClick);
        Assert.Equal("Messages/NotEnoughLicense", Message);
        Do(page.ButUpgradeAutoSendClick);
        Assert.False(f.AutoSendRes);
        GE.Player.LicenseAutoSend = 1;
        Do(page.ButUpgradeAutoSendClick);
        Assert.True(f.AutoSendRes);
        Assert.Equal(0, GE.Player.LicenseAutoSend);

        int amount = f.ProduceAmount;
        // All 5 tickets go on one step that raises ProduceAmount by 5, shown as "+5".
        Do(page.ButUpgradeIncProdClick);
        Assert.Equal(0, GE.Player.Tickets);
        Assert.Equal(amount + 5, f.ProduceAmount);
        Assert.Equal("+5", page.IncProdTotalValue.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AFactoryChangesItsResourceAndTransformsToTheNextGradeWhenPaid()
    {
        StartOnMap();
        TFactory f = Build(2, 1, 0);
        TPageSelCellFactory page = GE.GUI.PageSelCellFactory;
        // With level 12, rank 1 and 15 of resource 0, the transform succeeds: GradeFactory becomes
        // 1, the level resets, and all 15 units are taken.
        f.Level = 12;
        GE.Player.Rank = 1;
        GE.Map.Base.AddRes(0, 15);
        Do(() => page.Prepare(true));
        Click("TransRootButs/TransPrefBut/Button inc");
        Assert.Equal(1, f.GradeFactory);
        Assert.Equal(0, f.Level);
        Assert.Equal(0, GE.Map.Base.GetResAmount(0));

        SceneRunner.Wait(0.2f);
        Assert.Equal(TFactoryState.NeedEnergy, f.State);
        Do(page.ShowResChangeWindow);
        Assert.Equal(2, page.ResChangeRootList.transform.childCount);
        Click("ResChangeRootList/But0/Background");
        Assert.Equal(0, f.GradeRes);
        Assert.Equal(1, f.GradeFactory);

        // A completed batch waiting to be sent keeps its grade and stays complete.
        f.State = TFactoryState.Complete;
        f.Energy = 0;
        Do(page.ShowResChangeWindow);
        Click("ResChangeRootList/But1/Background");
        Assert.Equal(TFactoryState.Complete, f.State);
        Assert.Equal(0, f.GradeRes);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheGeneratorChargesAtItsSpeedAndUpgradesForMoneyAndTickets()
    {
        StartOnMap();
        TGenerator gen = GE.Map.Generator;
        GE.Player.Rank = 1;
        // Rank 1 is set first because exemplar 1 is refused at the starting rank, as the building
        // test shows.
        TFactory f = Build(2, 1, 1);
        WaitUntil(() => f.State == TFactoryState.NeedEnergy);
        Do(GE.Gameplay.StartChargeSelFactory);
        // After 2.1 s of charging, the energy is exactly 2 × ChargeSpeed, not 2.1 ×.
        SceneRunner.Wait(2.1f);
        Assert.Equal(2 * gen.ChargeSpeed, f.Energy);

        Do(GE.Navigation.GoToGeneratorPage);
        TPageGenerator page = GE.GUI.PageGenerator;
        string speed = page.CurLvlChargeSpeed.text;
        // Money is set to exactly the cost of the next level, so upgrading from level 1 to level 2
        // leaves 0.
        GE.Player.Money = GE.Formulas.GeneratorUpgradeCost(gen.Level + 1);
        Do(page.ButUpgradeClick);
        Assert.Equal(2, gen.Level);
        Assert.Equal(0, GE.Player.Money);
        Assert.NotEqual(speed, page.CurLvlChargeSpeed.text);
        Assert.Equal("2 Menu/level", page.CurLvlText.text);

        int charge = gen.ChargeSpeed;
        GE.Player.Tickets = 20;
        Do(page.ShowSpecUpgradeWindow);
        // 20 tickets buy one special upgrade worth +20 ChargeSpeed; a second click with no tickets
        // left keeps SpecUpgradeVolume at 1.
        Do(page.ButSpecUpgradeClick);
        Assert.Equal(charge + 20, gen.ChargeSpeed);
        Assert.Equal(0, GE.Player.Tickets);
        Do(page.ButSpecUpgradeClick);
        Assert.Equal(1, gen.SpecUpgradeVolume);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheStoreUpgradesForMoneyAndTicketsAndShowsItsCapacity()
    {
        StartOnMap();
        TBase store = GE.Map.Base;
        Tap(2, 2);
        TPageSelCellBase page = GE.GUI.PageSelCellBase;
        // The store's first level holds 10 and costs 28 to upgrade. With exactly 28 it reaches
        // level 2, holding 15, with 0 money left, and a second click without money changes
        // nothing.
        Assert.Equal("10", page.CurLvlVolumeLabel.text);
        Assert.Equal("28", page.ButUpgradeCostLabel.text);

        GE.Player.Money = 28;
        Do(page.ButUpgradeClick);
        Assert.Equal(2, store.Level);
        Assert.Equal(0, GE.Player.Money);
        Assert.Equal("15", page.CurLvlVolumeLabel.text);
        Do(page.ButUpgradeClick);
        Assert.Equal(2, store.Level);

        GE.Player.Tickets = 20;
        Do(page.ShowSpecUpgradeWindow);
        // 20 tickets raise StoreCapacity to 65, and the capacity label pairs the stored amount
        // with it.
        Do(page.ButSpecUpgradeClick);
        Assert.Equal(65, store.StoreCapacity);
        Assert.Equal(store.StoreResesAmount + " / 65", page.m_CurCapacitylabel.text);
        Assert.Empty(Errors);
    }
}
