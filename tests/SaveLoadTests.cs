/*
 * Tests the game's persistence through the GameScene harness. Each test starts the game with Start
 * and plays the tutorial, then changes state directly on GE's objects or through gameplay calls.
 * It then quits, pauses, restarts or lets time pass, and checks what is read back. Build gives a
 * cell page's buy-and-build sequence enough money to succeed. The old-format test writes INI .save
 * files before the first start, then deletes them and restarts to prove the game wrote its own
 * save. Every test ends by requiring Errors to be empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using JsonFx.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The game saved on quit and pause and loaded at start, the production of the time it was closed,
/// and the import of an old-format save.
/// </summary>
public class SaveLoadTests : GameScene
{
    TCell Cell(int x, int y) { return GE.Map.GetCell(x, y); }

    /// <summary>Buys the cell and builds the exemplar on it, as the cell pages do.</summary>
    TFactory Build(int x, int y, int exemplar)
    {
        // Adds exactly the cell price plus the exemplar's cost, so the buy and the build below
        // have their funds whatever the balance was before.
        GE.Player.Money += GE.Formulas.CellPrice() + GE.ExemplarList.List[exemplar].Cost;
        // The click comes first because the buy and build calls below act on the cell it selects;
        // going back at the end leaves the map page as it was.
        Do(() => GE.Gameplay.CellClick(new Vector2Int(x, y)));
        Do(GE.GUI.PageSelCellToBuy.BuyCell);
        Do(() => GE.Gameplay.BuildFactoryOnSelCell(exemplar));
        Do(GE.Navigation.GoBackFromSelCell);
        // The factory is read from the map after the build rather than kept from any call above.
        return Cell(x, y).Factory;
    }

    /// <summary>
    /// Sets one value in each saved part, quits and starts again to check each reads back. It then
    /// quits under one culture and starts under another to check the saved date still parses.
    /// </summary>
    [Fact]
    public void QuitAndRestartKeepTheMapThePlayerTheFactoriesAndEveryOtherPart()
    {
        Start();
        PlayTutorial();
        TFactory f = Build(2, 1, 0);
        SceneRunner.Wait(0.2f);
        // A flag turned off on another factory checks that a false value survives the restart, not
        // only the defaults.
        Cell(3, 2).Factory.AutoCharge = false;
        // The cell is clicked again before the charge starts; after the restart the charge beam is
        // expected under this cell's collider.
        Do(() => GE.Gameplay.CellClick(new Vector2Int(2, 1)));
        f.StartCharge();
        // EnergyNeed and the feature step are set after StartCharge, so these are the values the
        // save must hold, not ones the charge start wrote.
        f.EnergyNeed = 1000;
        f.FeatureNeedEnergy.CurStep = 3;
        GE.Player.Money = 1234;
        GE.Player.Tickets = 7;
        GE.Map.Base.Level = 3;
        GE.Map.Base.SetResAmount(4, 6);
        GE.Map.Generator.Level = 4;
        GE.QM.Quests[0].Value = 2;
        GE.Orders.Orders[1].FCooldownSecs = 99;
        GE.Buffs.m_Buffs[0].m_Enable = true;
        GE.Buffs.m_Buffs[0].FTime = 500;
        GE.DigManager.m_Cells[1, 2].m_IsOpened = true;
        GE.Achievs.m_Achievs[2].m_Level = 1;
        GE.Game2048.ScoreBest = 640;
        GE.GameSnake.ScoreBest = 17;
        GE.FriendsInterplay.m_SpeedUpPointsFrendsList.Add("42");

        Application.Quit();
        // The friends claimed today are saved; the first load after a new game counts as a new day.
        Assert.Equal("42", PlayerPrefs.GetString("FriendsInterplay_Frends"));
        Start();

        Assert.Equal(TCellState.Factory, Cell(2, 1).State);
        // The factory built here plus the ones at (3,2) and (1,2) that are checked below.
        Assert.Equal(3, GE.Player.Factorys.Length);
        Assert.Equal(1234, GE.Player.Money);
        Assert.Equal(7, GE.Player.Tickets);
        TFactory g = Cell(2, 1).Factory;
        Assert.Equal(TFactoryState.Charging, g.State);
        Assert.Equal(1000, g.EnergyNeed);
        Assert.Equal(3, g.FeatureNeedEnergy.CurStep);
        // Assert.Same: the loaded generator must refer to the same factory object as the cell, not
        // to a separate copy of its values.
        Assert.Same(g, GE.Map.Generator.Factory);
        Assert.True(GE.Map.Generator.IsBusy);
        Assert.Same(Cell(2, 1).Collider.transform, GE.Renders.ChargeBeam.parent);
        Assert.False(Cell(3, 2).Factory.AutoCharge);
        Assert.Equal(TFactoryState.Working, Cell(1, 2).Factory.State);
        Assert.Equal(3, GE.Map.Base.Level);
        Assert.Equal(6, GE.Map.Base.GetResAmount(4));
        Assert.Equal(4, GE.Map.Generator.Level);
        Assert.Equal(2, GE.QM.Quests[0].Value);
        Assert.Equal(99, GE.Orders.Orders[1].FCooldownSecs);
        Assert.True(GE.Buffs.m_Buffs[0].m_Enable);
        Assert.True(GE.DigManager.m_Cells[1, 2].m_IsOpened);
        Assert.Equal(1, GE.Achievs.m_Achievs[2].m_Level);
        Assert.Equal(640, GE.Game2048.ScoreBest);
        Assert.Equal(17, GE.GameSnake.ScoreBest);

        // A save written in one culture's date format loads in another.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Quit writes the save under de-DE; the start reads it under en-US. The finally restores
        // the test's culture even if Start throws.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Application.Quit();
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        try { Start(); } finally { CultureInfo.CurrentCulture = culture; }
        // The run date must be within one minute of now after the cross-culture load.
        Assert.InRange((DateTime.Now - GE.Player.LastRunDate).TotalMinutes, 0, 1);
        Assert.Empty(Errors);
    }

    /// <summary>
    /// The setup leaves one factory in each state before an hour's absence: one in building, one
    /// newly built, one set Complete, and one Working from the tutorial. The empty store should be
    /// full afterwards.
    /// </summary>
    [Fact]
    public void AnHourClosedStepsEachFactoryStateAndFillsTheStore()
    {
        Start();
        PlayTutorial();
        Do(GE.Navigation.GoBackToMap);
        Do(() => GE.Gameplay.CellClick(new Vector2Int(2, 2)));
        // Presses the base page's first button, found by its child name under the list.
        Do(() => GE.GUI.PageSelCellBase.ButOnClick(0, GE.GUI.PageSelCellBase.RootList.transform.Find("But0").gameObject));
        GE.Map.Base.SetResAmount(0, 0);
        // The store is recalculated after zeroing resource 0, so free space reflects the emptied
        // amount before the hour is counted.
        GE.Map.Base.RecalculateStore();
        GE.Player.Rank = 1;
        TFactory building = Build(2, 1, 1);
        TFactory waiting = Build(2, 3, 0);
        TFactory auto = Cell(3, 2).Factory;
        TFactory working = Cell(1, 2).Factory;
        auto.State = TFactoryState.Complete;
        Assert.Equal(TFactoryState.InBuilding, building.State);
        Assert.Equal(TFactoryState.Working, working.State);

        // Restarts as if the game had been closed for one hour.
        RestartAfter(TimeSpan.FromHours(1));

        Assert.Equal(TFactoryState.NeedEnergy, Cell(2, 1).Factory.State);
        Assert.Equal(TFactoryState.NeedEnergy, Cell(2, 3).Factory.State);
        Assert.Equal(TFactoryState.Complete, Cell(1, 2).Factory.State);
        Assert.Equal(TFactoryState.Complete, Cell(3, 2).Factory.State);
        Assert.True(GE.Map.Base.StoreFreeSpace <= 0);
        Assert.True(GE.Map.Base.GetResAmount(0) >= GE.Map.Base.StoreCapacity);
        // 3600 closed seconds divided by the seconds per unit of special resource gives the amount
        // the newly built factory at (2,3) holds.
        Assert.Equal(3600 / TFactory.m_ProduceSpecResDelta, Cell(2, 3).Factory.SpecResAmount);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PauseSavesAndResumeGoesBackToTheMapAndKeepsTheGameRunning()
    {
        Start();
        PlayTutorial();
        Do(GE.Navigation.GoBackFromSelCell);
        Do(() => GE.Gameplay.CellClick(new Vector2Int(1, 2)));
        Assert.Equal(TGuiPageType.SelCellFactory, GE.GUI.CurPage);
        GE.Player.Money = 4321;
        // The prefs file must not exist yet, so the file read next can only have been written by
        // the pause.
        Assert.False(File.Exists(Path.Combine(DataDir, "PlayerPrefs.json")));

        Do(() => SceneRunner.Broadcast("OnApplicationPause", true));
        // The literal is "Money\":\"4321\"" in the file: the money sits as a string inside a JSON
        // string value, with its quotes escaped.
        Assert.Contains("\"Money\\\":\\\"4321\\\"", File.ReadAllText(Path.Combine(DataDir, "PlayerPrefs.json")));
        // Resuming from the selected-factory page returns to the Game page.
        Do(() => SceneRunner.Broadcast("OnApplicationPause", false));
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        // FTime must grow over one second of waiting, which shows the game keeps updating after
        // the resume.
        float time = Cell(1, 2).Factory.FTime;
        SceneRunner.Wait(1);
        Assert.True(Cell(1, 2).Factory.FTime > time);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AnOldFormatSaveIsLoadedAndWrittenBackInTheNewFormat()
    {
        // The INI writes below get bare file names; the variable points the game's data folder at
        // DataDir, the same folder the deletes below clear.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        // Version 2 marks the old format; after the rewrite the loaded version is expected to be
        // 3.
        Dictionary<string, string> game = new Dictionary<string, string> { { "IsFirstRun", "N" }, { "TutorialCompleted", "Y" }, { "Version", "2" } };
        INI.SaveToFile(game, "Game.save");
        INI.SaveToFile(new Dictionary<string, string> { { "Money", "555" }, { "Level", "3" }, { "Tickets", "4" } }, "Player.save");
        INI.SaveToFile(new Dictionary<string, string> { { "BuyedCell_2_2", "Y" }, { "State_2_2", "Base" }, { "BuyedCell_3_2", "Y" }, { "State_3_2", "Factory" } }, "Map.save");
        INI.SaveToFile(new Dictionary<string, string> { { "Level", "2" }, { "StoreCapacity", "15" }, { "ResAmount_0", "3" } }, "Base.save");
        INI.SaveToFile(new Dictionary<string, string> { { "IsBusy", "N" }, { "Level", "2" }, { "ChargeSpeed", "3" } }, "Generator.save");
        // The factory file sits in a Factory subfolder and is named for cell (3,2), the cell the
        // map file marks as a factory.
        INI.SaveToFile(new Dictionary<string, string> { { "AutoCharge", "Y" }, { "FTime", "5" }, { "State", "Working" }, { "EnergyNeed", "3" }, { "ProduceTime", "15" }, { "ProduceAmount", "2" }, { "Level", "1" } }, "Factory/Factory3_2.save");

        Start();
        Assert.True(GE.Game.TutorialCompleted);
        Assert.Equal(555, GE.Player.Money);
        Assert.Equal(3, GE.Player.Level);
        Assert.Equal(2, GE.Map.Base.Level);
        Assert.Equal(3, GE.Map.Base.GetResAmount(0));
        Assert.Equal(2, GE.Map.Generator.Level);
        TFactory f = Cell(3, 2).Factory;
        Assert.Equal(TFactoryState.Working, f.State);
        Assert.True(f.AutoCharge);

        // Every old file is deleted before the restart, so the values checked after it can only
        // come from the save the game wrote itself.
        Directory.Delete(Path.Combine(DataDir, "Factory"), true);
        foreach (string name in new[] { "Game.save", "Player.save", "Map.save", "Base.save", "Generator.save" })
            File.Delete(Path.Combine(DataDir, name));
        Restart();
        Assert.Equal(3, GE.Game.Version);
        Assert.Equal(555, GE.Player.Money);
        Assert.Equal(2, GE.Map.Base.Level);
        Assert.Equal(TFactoryState.Working, Cell(3, 2).Factory.State);
        Assert.Empty(Errors);
    }
}
