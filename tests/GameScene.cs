using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the scene exactly as the host does, in a game data folder of its own, and collects the
/// errors and exceptions the game logs.
/// </summary>
public class GameScene : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Errors = new List<string>();

    public GameServerStandIn.GameServer Server;

    public GameScene()
    {
        Application.logMessageReceived += OnLog;
        // No game server (nor VK) unless a test starts the stand-in: requests are refused at once.
        string refused = "http://127.0.0.1:" + FreePort() + "/";
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", refused);
        Environment.SetEnvironmentVariable("VK_API_URL", refused + "vk/");
    }

    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Starts the game server stand-in in-process and points the game and VK at it.</summary>
    public GameServerStandIn.GameServer StartServer()
    {
        Server = new GameServerStandIn.GameServer(FreePort());
        Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
        Environment.SetEnvironmentVariable("VK_API_URL", Server.Url + "vk/");
        return Server;
    }

    void OnLog(string message, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) Errors.Add(message + "\n" + stackTrace);
    }

    /// <summary>Loads the scene, builds its content and starts it, as the host does.</summary>
    public TLoader Start()
    {
        return Start(DataDir);
    }

    /// <summary>The same, with the game's data in that folder.</summary>
    public TLoader Start(string dataDir)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        TLoader loader = SceneRunner.Load<TLoader>(typeof(TGUI));
        MainScene.Build(loader);
        SceneRunner.Start();
        return loader;
    }

    /// <summary>Quits as the player does (the save is written) and starts the game again.</summary>
    public TLoader Restart()
    {
        Application.Quit();
        return Start();
    }

    /// <summary>Quits, then starts again as if the game had been closed for that long.</summary>
    public TLoader RestartAfter(TimeSpan away)
    {
        Application.Quit();
        Dictionary<string, string> save = new JsonFx.Json.JsonReader().Read<Dictionary<string, string>>(PlayerPrefs.GetString("Player.save"));
        save["LastRunDate"] = (DateTime.Parse(save["LastRunDate"]) - away).ToString();
        PlayerPrefs.SetString("Player.save", new JsonFx.Json.JsonWriter().Write(save));
        PlayerPrefs.Save();
        return Start();
    }

    /// <summary>The tutorial played, the game opened again and the map shown.</summary>
    public void PlayToMap()
    {
        Start();
        PlayTutorial();
        Restart();
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
    }

    /// <summary>Runs frames until the condition holds, for at most that much game time.</summary>
    public static void WaitUntil(Func<bool> done, float seconds = 60)
    {
        for (float t = 0; t < seconds && !done(); t += Time.deltaTime) SceneRunner.Frame();
        Assert.True(done());
    }

    public static string Label(Transform root, string path)
    {
        return root.Find(path).GetComponent<UILabel>().text;
    }

    /// <summary>Runs the action as a button does, then one frame, as the host does.</summary>
    public static void Do(Action action)
    {
        action();
        SceneRunner.Frame();
    }

    /// <summary>
    /// From the main menu's play button to the tutorial's end, each step through the handler its
    /// button calls. At the player page the money has run out, so the player sells what the first
    /// factory made before buying the skill steps.
    /// </summary>
    public void PlayTutorial()
    {
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        TTutPage010Welcome p010 = (TTutPage010Welcome)GE.Tutorial.Page010Welcome;
        for (int i = 0; i < 3; i++) Do(p010.GoToNextStep);
        TTutPage020ShowUnicsAndBase p020 = (TTutPage020ShowUnicsAndBase)GE.Tutorial.Page020ShowUnicsAndBase;
        Do(p020.GoToNextStep);
        Do(p020.GoToNextStep);
        TTutPage030BuildAmnekon p030 = (TTutPage030BuildAmnekon)GE.Tutorial.Page030BuildAmnekon;
        Do(p030.ClickStep01);
        Do(p030.ClickStep02);
        Do(p030.ClickStep03);
        Do(p030.ClickStep04);
        TTutPage040SellRes p040 = (TTutPage040SellRes)GE.Tutorial.Page040SellRes;
        Do(p040.ClickStep01);
        Do(p040.ClickStep02);
        SceneRunner.Wait(8);
        Do(p040.ClickStep04);
        SceneRunner.Wait(2);
        Do(p040.ClickStep05);
        Do(p040.ClickStep06);
        SceneRunner.Wait(1);
        Do(p040.ClickStep07);
        Do(p040.ClickStep08);
        TTutPage050Upgrades p050 = (TTutPage050Upgrades)GE.Tutorial.Page050Upgrades;
        Do(p050.ClickStep01);
        Do(p050.ClickStep02);
        Do(p050.ClickStep03);
        Do(p050.ClickStep04);
        TTutPage060UpgradeAmnekon p060 = (TTutPage060UpgradeAmnekon)GE.Tutorial.Page060UpgradeAmnekon;
        foreach (Action step in new Action[] { p060.ClickStep01, p060.ClickStep02, p060.ClickStep03, p060.ClickStep04, p060.ClickStep05, p060.ClickStep06, p060.ClickStep07, p060.ClickStep08, p060.ClickStep09 })
            Do(step);
        TTutPage070PlayerPage p070 = (TTutPage070PlayerPage)GE.Tutorial.Page070PlayerPage;
        Do(p070.ClickStep01);
        Do(p070.ClickStep02);
        Do(GE.Navigation.GoBackFromPlayerPage);
        SceneRunner.Wait(60);
        Do(() => GE.Gameplay.CellClick(new Vector2Int(2, 2)));
        Do(() => GE.GUI.PageSelCellBase.ButOnClick(0, GE.GUI.PageSelCellBase.RootList.transform.Find("But0").gameObject));
        Do(GE.Navigation.GoToPlayerPage);
        Do(p070.ClickStep03);
        Do(p070.ClickStep03);
        Do(p070.ClickStep04);
        for (int i = 0; i < 3; i++) Do(p070.ClickStep05);
        Do(p070.ClickStep06);
        Do(p070.ClickStep07);
        TTutPage080ForceAmnekon p080 = (TTutPage080ForceAmnekon)GE.Tutorial.Page080ForceAmnekon;
        Do(p080.ClickStep01);
        Do(p080.ClickStep02);
        Do(p080.ClickStep04);
        SceneRunner.Wait(20);
        Do(p080.ClickStep06);
        Do(p080.ClickStep07);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        if (Server != null) Server.Stop();
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }
}
