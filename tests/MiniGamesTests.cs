using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts a player who has finished the tutorial: the save its end leaves is made once and copied.
/// </summary>
public class MiniGameScene : GameScene
{
    /// <summary>
    /// Static in the base class, so every test of both derived classes in one run shares it. It
    /// stays null until the first StartOnTheMap, then holds one pair per data file: file name, then
    /// its text.
    /// </summary>
    static string[][] tutorialSave;

    public void StartOnTheMap()
    {
        // Only the first call plays the tutorial, in that test's own DataDir; Application.Quit
        // writes the save before the folder's top-level files are read.
        if (tutorialSave == null)
        {
            Start();
            PlayTutorial();
            Application.Quit();
            tutorialSave = Directory.GetFiles(DataDir).Select(f => new[] { Path.GetFileName(f), File.ReadAllText(f) }).ToArray();
        }
        // Each test's DataDir has a fresh Guid name and does not exist yet, so it is created
        // before the saved files are written back; in the first call it already exists.
        Directory.CreateDirectory(DataDir);
        foreach (string[] file in tutorialSave) File.WriteAllText(Path.Combine(DataDir, file[0]), file[1]);
        // Start loads the copied save, so the tutorial is not shown again and the main menu's play
        // button leads to the map.
        Start();
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
    }
}

public class Game2048Tests : MiniGameScene
{
    /// <summary>
    /// Read through GE on each use, not cached, so after Restart they reach whatever GE then holds.
    /// </summary>
    static T2048Map Map { get { return GE.Game2048.Map; } }
    static TPageGame2048 Page { get { return GE.GUI.PageGame2048; } }

    /// <summary>Opens the page without a factory, from the map, on the given board.</summary>
    void Open(params string[] rows)
    {
        StartOnTheMap();
        // Opens the page with no factory, so the points that merges collect go to the player;
        // SetBoard then replaces the board the page opened with.
        Do(Page.ButClickPlayBlockedUsePoints2048);
        SetBoard(rows);
    }

    /// <summary>Puts tiles on the board, rows top down ("." empty), and shows them.</summary>
    static void SetBoard(params string[] rows)
    {
        // Each of the 4 rows must have 4 tokens split on single spaces; fewer rows or tokens
        // throw.
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 4; x++)
            {
                string v = rows[y].Split(' ')[x];
                Map.Tiles[x, y].Exist = v != ".";
                // Empty cells still get Value 2, which nothing reads, because Shown compares a
                // value only where Exist is true.
                Map.Tiles[x, y].Value = v == "." ? 2 : int.Parse(v);
            }
        // Sync redraws the cells from Map.Tiles; without it the labels would keep the old board.
        Do(() => Page.Sync());
    }

    /// <summary>The value each cell's tile label shows once the slides end, rows top down.</summary>
    static string[] Shown()
    {
        // One second of frames lets the slide animations end before the labels are read.
        SceneRunner.Wait(1);
        return Enumerable.Range(0, 4).Select(y => string.Join(" ", Enumerable.Range(0, 4).Select(x =>
        {
            Transform root = Page.Cells[x, y].FindChild("Tile");
            string shown = root.childCount == 0 ? "." : root.GetChild(0).FindChild("Value").GetComponent<UILabel>().text;
            // A cell may hold at most one tile object, so a merge that leaves its old tile behind
            // fails here.
            Assert.True(root.childCount <= 1);
            // The label must match the model too, so a board that looks right over a wrong model
            // still fails.
            Assert.Equal(Map.Tiles[x, y].Exist ? Map.Tiles[x, y].Value.ToString() : ".", shown);
            return shown;
        }))).ToArray();
    }

    /// <summary>The board shows the expected tiles and the one new 2 that a move adds.</summary>
    static void AssertMoved(params string[] expected)
    {
        // Any cell expected empty that shows a 2 counts as the tile the move added; exactly one is
        // allowed. For expected "4 8 . ." and shown "4 8 . 2" the count is 1, while a 4 in an
        // expected empty cell fails the Equal.
        string[] shown = Shown();
        int added = 0;
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 4; x++)
            {
                string e = expected[y].Split(' ')[x], s = shown[y].Split(' ')[x];
                if (e == "." && s == "2") added++;
                else Assert.Equal(e, s);
            }
        Assert.Equal(1, added);
    }

    static int CountTiles(string value)
    {
        // Counts over all 16 cells, after Shown's wait and checks.
        return Shown().Sum(row => row.Split(' ').Count(v => v == value));
    }

    [Fact]
    public void FromAFactoryMergesSpeedItUpAndARestartKeepsTheBoardAndBest()
    {
        StartOnTheMap();
        // Cell (1,2) holds a factory from the tutorial; selecting it first makes the 2048 page
        // boost that factory.
        Do(() => GE.Gameplay.CellClick(new Vector2Int(1, 2)));
        Do(GE.Navigation.GoToGame2048Page);
        Assert.Equal(TGuiPageType.Game2048, GE.GUI.CurPage);
        // A fresh board starts with two 2s and 14 empty cells.
        Assert.Equal(2, CountTiles("2"));
        Assert.Equal(14, CountTiles("."));

        Do(Page.ButSetStateUsePoints);
        SetBoard("8 8 . .", ". . . .", ". . . .", ". . . .");
        TFactory factory = GE.Map.SelCell.Factory;
        float time = factory.FTime;
        int points = GE.Player.SpeedUpPoints;
        Do(Page.MoveLeft);
        // Two 8s give 8 to the score and ceil(8 / 5) + 1 = 3 points, as factory time.
        Assert.Equal("8", Page.Score.text);
        // The 0.5 s above the expected gain allows for factory time that the move's frame adds.
        Assert.InRange(factory.FTime - time, 3 * GE.Game2048.BoostFactoryDelta, 3 * GE.Game2048.BoostFactoryDelta + 0.5f);
        // With a factory, the merge's points become factory time, so the player's SpeedUpPoints
        // stay the same.
        Assert.Equal(points, GE.Player.SpeedUpPoints);

        time = factory.FTime;
        // One player point buys one BoostFactoryDelta of factory time.
        Do(Page.ButUseOnePoint);
        Assert.Equal(points - 1, GE.Player.SpeedUpPoints);
        Assert.InRange(factory.FTime - time, GE.Game2048.BoostFactoryDelta, GE.Game2048.BoostFactoryDelta + 0.5f);
        Do(Page.ButResetClick);
        Assert.Equal("8", Page.ScoreBest.text);
        string[] board = Shown();
        Assert.Empty(Errors);

        // Restart goes through the save, so the best score and the board must both survive it.
        Restart();
        Assert.Equal(8, GE.Game2048.ScoreBest);
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        // The board saved with the factory open comes back when the page is opened without one.
        Do(Page.ButClickPlayBlockedUsePoints2048);
        Assert.Equal(board, Shown());
        Assert.Equal("8", Page.ScoreBest.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TilesSlideToTheEdgeAndMergeOncePerMoveInEachDirection()
    {
        // 2 2 4 4 towards the edge gives 4 8: the new 4 does not merge again in the same move.
        Open("2 2 4 4", ". . . .", ". . . .", ". . . 16");
        // 2+2 and 4+4 each merge once and the score rises by 2 + 4 = 6, the merged tiles' value,
        // as the 8s added 8 in the first test.
        Do(Page.MoveLeft);
        AssertMoved("4 8 . .", ". . . .", ". . . .", "16 . . .");
        Assert.Equal(6, GE.Game2048.Score);

        SetBoard("2 2 4 4", ". . . .", ". . . .", "16 . . .");
        Do(Page.MoveRight);
        AssertMoved(". . 4 8", ". . . .", ". . . .", ". . . 16");
        Assert.Equal(12, GE.Game2048.Score);

        SetBoard("2 . . 16", "2 . . .", "4 . . .", "4 . . .");
        Do(Page.MoveUp);
        AssertMoved("4 . . 16", "8 . . .", ". . . .", ". . . .");
        Assert.Equal(18, GE.Game2048.Score);

        SetBoard("4 . . 16", "4 . . .", "2 . . .", "2 . . .");
        Do(Page.MoveDown);
        AssertMoved(". . . .", ". . . .", "8 . . .", "4 . . 16");
        Assert.Equal("24", Page.Score.text);

        // Unequal neighbours stay; the move still adds a tile.
        SetBoard("2 4 2 4", ". . . .", ". . . .", ". . . .");
        Do(Page.MoveLeft);
        AssertMoved("2 4 2 4", ". . . .", ". . . .", ". . . .");
        // No merge, so the score stays at 24.
        Assert.Equal(24, GE.Game2048.Score);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ASwipeOnTheBoardMovesByItsLongerAxis()
    {
        Open("2 . . .", ". . . .", ". . . .", ". . . .");
        GameObject board = Page.RootCells.gameObject;
        // The press is sent at the start point and the release at the end point; only the release
        // runs a frame, and the direction follows the longer axis of the drag.
        Action<Vector3, Vector3> swipe = (from, to) =>
        {
            SceneRunner.SetPointer(from, true);
            SceneRunner.Send(board, "OnPress", true);
            SceneRunner.SetPointer(to, false);
            Do(() => SceneRunner.Send(board, "OnPress", false));
        };
        // dx = 40, dy = -100: the vertical axis is longer and y falls, so the tile goes to the
        // bottom row.
        swipe(new Vector3(100, 300), new Vector3(140, 200));
        AssertMoved(". . . .", ". . . .", ". . . .", "2 . . .");
        SetBoard("2 . . .", ". . . .", ". . . .", ". . . .");
        // dx = 200, dy = -50: the horizontal axis wins and the tile goes right.
        swipe(new Vector3(100, 300), new Vector3(300, 250));
        AssertMoved(". . . 2", ". . . .", ". . . .", ". . . .");

        // Shorter than 10 px is no move.
        int step = GE.Game2048.Step;
        swipe(new Vector3(100, 300), new Vector3(105, 305));
        // Step counts moves; it is unchanged, so the 5 px drag made no move.
        Assert.Equal(step, GE.Game2048.Step);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ResetStartsANewBoardAndSendsABeatenBestToTheServer()
    {
        StartServer();
        Open("4 4 . .", ". . . .", ". . . .", ". . . .");
        Do(GE.Soc.fb.Login);
        // The login must finish, setting a UID other than "0", before a best score can be sent.
        WaitUntil(() => GE.Soc.UID != "0");
        // 4 and 4 merge, giving a score of 4, which the reset turns into the best.
        Do(Page.MoveLeft);

        Do(Page.ButResetClick);
        Assert.Equal(2, CountTiles("2"));
        Assert.Equal(14, CountTiles("."));
        Assert.Equal("0", Page.Score.text);
        Assert.Equal("4", Page.ScoreBest.text);
        // A new board has no stored moves, so the revert button is hidden.
        Assert.False(Page.RevertMoveShowButton.activeSelf);
        // The score reaches the server asynchronously, so frames run until it shows up there.
        WaitUntil(() => ServerScore() == "4");

        // A lower score leaves the best.
        SetBoard("2 2 . .", ". . . .", ". . . .", ". . . .");
        Do(Page.MoveLeft);
        Do(Page.ButResetClick);
        Assert.Equal(4, GE.Game2048.ScoreBest);
        Assert.Empty(Errors);
    }

    string ServerScore()
    {
        using (HttpClient http = new HttpClient())
        {
            string info = http.GetStringAsync(Server.Url + "game/get_friend_info.php?uid=" + GE.Soc.UID).Result;
            // The score is cut from the raw reply text after the "score_2048" key, not parsed as
            // JSON; if the key is absent, the [1] index throws.
            return info.Split("\"score_2048\":\"")[1].Split('"')[0];
        }
    }

    [Fact]
    public void RevertRestoresTheBoardForItsRisingPriceUntilNoMoveIsStored()
    {
        Open("2 2 . .", ". . . .", ". . . .", ". . . .");
        string[] before = Shown();
        Do(Page.MoveLeft);
        Do(Page.MoveRight);
        // Set after both moves so the two reverts, 50 + 100, can be paid.
        GE.Player.SpeedUpPoints = 1000;
        Assert.True(Page.RevertMoveShowButton.activeSelf);

        Do(Page.ShowRevertMoveWindow);
        Assert.Equal("50", Page.RevertPrice.text);
        Assert.Equal("0 / 10", Page.RevertCount.text);
        Do(Page.ButRevertMoveClick);
        Do(Page.ShowRevertMoveWindow);
        Assert.Equal("100", Page.RevertPrice.text);
        Assert.Equal("1 / 10", Page.RevertCount.text);
        Do(Page.ButRevertMoveClick);
        // 1000 - 50 - 100 = 850: each revert costs more than the last.
        Assert.Equal(850, GE.Player.SpeedUpPoints);
        // Two reverts undo both moves, so the board is back to the one before the first move.
        Assert.Equal(before, Shown());
        Assert.False(Page.RevertMoveShowButton.activeSelf);

        Do(Page.ShowRevertMoveWindow);
        // With no move stored, the window offers no buy button.
        Assert.False(Page.RevertMoveBuyButton.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void A256UnlocksTheStoreAwardThenTheGeneratorsAndTheAddTileForATicket()
    {
        Open("128 128 . .", ". . . .", ". . . .", ". . . .");
        int capacity = GE.Map.Base.StoreCapacity;
        // 128 + 128 makes the first 256: base bonus 0, +5 store capacity and its award panel, but
        // not the 2048 window.
        Do(Page.MoveLeft);
        Assert.Equal(1, GE.Map.Base.Bonuses[0]);
        Assert.Equal(capacity + 5, GE.Map.Base.StoreCapacity);
        Assert.True(Page.GetAwardWindowRoot.gameObject.activeSelf);
        Assert.Equal("2048/+5 to amnekaza capacity", Page.GetAwardWindowRoot.FindChild("Info/Descr").GetComponent<UILabel>().text);
        Assert.False(GE.GUI.WindowAward2048.gameObject.activeSelf);

        SetBoard(". . . .", ". . . .", ". . . .", "128 128 . .");
        // A second 256 on the same board unlocks the next award, the first generator bonus.
        Do(Page.MoveLeft);
        Assert.Equal(1, GE.Map.Generator.Bonuses[0]);
        Do(Page.ShowAwardsWindow);
        Transform grid = Page.AwardsWindowRoot.FindChild("Panel award/Scroll View/Grid");
        Assert.True(grid.FindChild("+5 Amnekaza(0)/Complete").gameObject.activeSelf);
        Assert.True(grid.FindChild("+1 Gen/Complete").gameObject.activeSelf);
        Assert.False(grid.FindChild("+2 Gen/Complete").gameObject.activeSelf);

        // The new board may add a 256 for a ticket, once.
        Do(Page.ButResetClick);
        // The two awards won show as 2 of 16.
        Assert.Equal("2 / 16", Page.m_CurRewardsCout.text);
        Assert.True(Page.AddTileShowButton.activeSelf);
        Do(Page.ShowAddTileWindow);
        Assert.Equal("256", Page.AddTileValueCount.text);
        int tickets = GE.Player.Tickets;
        Do(Page.ButAddTileClick);
        Assert.Equal(tickets - 1, GE.Player.Tickets);
        // The ticket puts exactly one 256 on the board, and the offer then disappears.
        Assert.Equal(1, CountTiles("256"));
        Assert.False(Page.AddTileShowButton.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void A2048ShowsItsAwardWindowOncePerBoard()
    {
        Open("1024 1024 . .", ". . . .", ". . . .", ". . . .");
        // 1024 + 1024 makes 2048: base bonus 3 and its window.
        Do(Page.MoveLeft);
        Assert.True(GE.GUI.WindowAward2048.gameObject.activeSelf);
        Assert.Equal(1, GE.Map.Base.Bonuses[3]);
        long money = GE.Player.Money;
        Do(GE.GUI.WindowAward2048.ButOkClick);
        // OK adds the window's Money to the player.
        Assert.Equal(money + GE.GUI.WindowAward2048.Money, GE.Player.Money);
        Assert.False(GE.GUI.WindowAward2048.gameObject.activeSelf);

        SetBoard(". . . .", ". . . .", ". . . .", "1024 1024 . .");
        Do(Page.MoveLeft);
        Assert.Equal(1, GE.Map.Generator.Bonuses[3]);
        // A second 2048 on the same board unlocks the generator bonus without showing the window
        // again.
        Assert.False(GE.GUI.WindowAward2048.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CollectedPointsGoToThePlayerAndATicketBuysMore()
    {
        Open("64 64 . .", ". . . .", ". . . .", ". . . .");
        int points = GE.Player.SpeedUpPoints;
        Do(Page.MoveLeft);
        // ceil(64 / 5) + 1
        Assert.Equal(points + 14, GE.Player.SpeedUpPoints);
        Assert.Equal((points + 14).ToString(), Page.PointsLabCollect.text);

        int tickets = GE.Player.Tickets;
        Do(Page.ButBuyBoostPoints);
        // The ticket adds 1200 more points: 14 + 1200 = 1214.
        Assert.Equal(points + 1214, GE.Player.SpeedUpPoints);
        Assert.Equal(tickets - 1, GE.Player.Tickets);
        Assert.Empty(Errors);
    }
}

public class SnakeTests : MiniGameScene
{
    static TSnakeGame Snake { get { return GE.GameSnake; } }
    static TPageGameSnake Page { get { return GE.GUI.PageGameSnake; } }

    /// <summary>
    /// Part 0 is the head; the text is "x,y".
    /// </summary>
    static string Head { get { return Snake.Snake[0].X + "," + Snake.Snake[0].Y; } }

    /// <summary>
    /// A cell counts as shown when its tile sprite is active.
    /// </summary>
    static bool Shown(int x, int y) { return Page.Tiles[x, y].TileSprite.gameObject.activeSelf; }

    /// <summary>Opens the page without a factory, from the map, and starts the snake: it ticks at once.</summary>
    void Play()
    {
        StartOnTheMap();
        Do(Page.ButClickPlayBlockedUsePointsSnake);
        // The page opens paused, with ">" on the button; one click starts it and shows "II".
        Assert.Equal(">", Page.LabButPause.text);
        Do(Page.ButPauseClick);
        Assert.Equal("II", Page.LabButPause.text);
    }

    /// <summary>Lays the snake out, head first, as "x,y" cells, and shows it.</summary>
    static void SetSnake(params string[] cells)
    {
        Snake.Snake = cells.Select(c => new TSnakePart { X = int.Parse(c.Split(',')[0]), Y = int.Parse(c.Split(',')[1]) }).ToList();
        // Food is put at 12,12, away from every cell these tests lay out, so moves here do not eat
        // it.
        Snake.Food = new TSnakePart { X = 12, Y = 12 };
        Do(Page.Prepare);
    }

    [Fact]
    public void TheSnakeMovesOneCellATickAndTurnsOnTheButtonsOrASwipe()
    {
        Play();
        Assert.Equal("6,10", Head);
        SceneRunner.Wait(0.4f);
        // With no turn, the snake moves up, its y falling by one.
        Assert.Equal("6,9", Head);
        Assert.True(Shown(6, 9));
        Assert.False(Shown(6, 10));

        // A turn button moves the head at once, from 6,9 to 5,9; then 0.8 s moves it two more
        // cells left.
        Do(Page.BuMoveLeftClick);
        Assert.Equal("5,9", Head);
        SceneRunner.Wait(0.8f);
        Assert.Equal("3,9", Head);

        GameObject grid = Page.TilesRoot.gameObject;
        SceneRunner.SetPointer(new Vector3(300, 300), true);
        SceneRunner.Send(grid, "OnPress", true);
        // The pointer stays held while it moves down; the direction changes without a release.
        SceneRunner.SetPointer(new Vector3(290, 200), true);
        SceneRunner.Wait(0.2f);
        Assert.Equal(SnakeDirections.Down, Snake.Direction);
        Assert.Equal("3,10", Head);
        Assert.Empty(Errors);
    }

    [Fact]
    public void EatingGrowsTheSnakeScoresAndPutsTheFoodElsewhere()
    {
        Play();
        // Food put on the next cell up; the Up button moves there at once and eats it.
        Snake.Food = new TSnakePart { X = 6, Y = 9 };
        int points = GE.Player.SpeedUpPoints;
        Do(Page.BuMoveUpClick);
        Assert.Equal(2, Snake.Snake.Count);
        Assert.Equal("100", Page.Score.text);
        Assert.Equal(points + 1, GE.Player.SpeedUpPoints);
        Assert.DoesNotContain(Snake.Snake, p => p.X == Snake.Food.X && p.Y == Snake.Food.Y);
        Assert.True(Shown(Snake.Food.X, Snake.Food.Y));
        // The old head 6,10 is now the tail and stays drawn.
        Assert.True(Shown(6, 10));

        // A snake of two cannot turn back into itself.
        Do(Page.BuMoveDownClick);
        // Down is ignored and the click still moves the snake up, from 6,9 to 6,8.
        Assert.Equal("6,8", Head);
        Assert.Empty(Errors);
    }

    [Fact]
    public void HittingTheWallOrItselfEndsTheGameAndResetStartsAgain()
    {
        Play();
        SetSnake("6,0");
        // Head on row 0, so moving up leaves the grid.
        Do(Page.BuMoveUpClick);
        Assert.True(Snake.GameOver);
        Assert.True(Page.GameOverObj.activeSelf);

        // Head 5,5 with the body bending below it; moving down runs into the body cell 5,6.
        SetSnake("5,5", "6,5", "6,6", "5,6", "4,6");
        // Cleared so the second crash is seen on its own.
        Snake.GameOver = false;
        Do(Page.BuMoveDownClick);
        Assert.True(Snake.GameOver);
        Assert.True(Page.GameOverObj.activeSelf);
        SceneRunner.Wait(1);
        // After game over the head stays on 5,6 through a second of frames.
        Assert.Equal("5,6", Head);

        // Set directly so the reset makes 300 the best.
        Snake.Score = 300;
        Do(Page.ButResetClick);
        Assert.False(Page.GameOverObj.activeSelf);
        Assert.Equal("0", Page.Score.text);
        Assert.Equal("300", Page.ScoreBest.text);
        SceneRunner.Wait(0.4f);
        Assert.Equal("6,10", Head);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PauseStopsTheSnakeAndSoDoesTheAppPausing()
    {
        Play();
        Do(Page.ButPauseClick);
        Assert.True(Page.PauseObj.activeSelf);
        Do(Page.BuMoveLeftClick);
        SceneRunner.Wait(1);
        Assert.Equal("6,10", Head);
        // While paused, a turn button changes neither the position nor the direction.
        Assert.Equal(SnakeDirections.Up, Snake.Direction);

        Do(Page.ButPauseClick);
        Assert.False(Page.PauseObj.activeSelf);
        // Unpausing moves the head at once, from 6,10 to 6,9.
        Assert.Equal("6,9", Head);
        // The app pause alone, with no button, stops the snake for the next second.
        SceneRunner.Broadcast("OnApplicationPause", true);
        SceneRunner.Wait(1);
        Assert.Equal("6,9", Head);
        Assert.Empty(Errors);
    }

    [Fact]
    public void FoodSpeedsUpTheSelectedFactoryAndARestartKeepsTheGame()
    {
        StartOnTheMap();
        Do(() => GE.Gameplay.CellClick(new Vector2Int(1, 2)));
        Do(GE.Navigation.GoToGameSnakePage);
        Assert.Equal(TGuiPageType.GameSnake, GE.GUI.CurPage);
        Do(Page.ButSetStateUsePoints);
        Do(Page.ButPauseClick);
        TFactory factory = GE.Map.SelCell.Factory;
        Snake.Food = new TSnakePart { X = 6, Y = 9 };
        float time = factory.FTime;
        int points = GE.Player.SpeedUpPoints;
        Do(Page.BuMoveUpClick);
        Assert.Equal(2, Snake.Snake.Count);
        // Eating with a factory selected adds the same BoostFactoryDelta that the 2048 game uses.
        Assert.InRange(factory.FTime - time, GE.Game2048.BoostFactoryDelta, GE.Game2048.BoostFactoryDelta + 0.5f);

        time = factory.FTime;
        Do(Page.ButUseOnePoint);
        Assert.Equal(points - 1, GE.Player.SpeedUpPoints);
        Assert.InRange(factory.FTime - time, GE.Game2048.BoostFactoryDelta, GE.Game2048.BoostFactoryDelta + 0.5f);
        string snake = string.Join(" ", Snake.Snake.Select(p => p.X + "," + p.Y));
        Assert.Empty(Errors);

        Restart();
        // The restart must bring back the same body, cell by cell, and the score of 100 from the
        // one meal.
        Assert.Equal(snake, string.Join(" ", Snake.Snake.Select(p => p.X + "," + p.Y)));
        Assert.Equal(100, Snake.Score);
        Assert.Empty(Errors);
    }
}
