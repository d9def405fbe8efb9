using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A scene for one or more players: each player has a data folder and a Facebook user of their
/// own, and the engine holds one player's scene at a time.
/// </summary>
public class PlayersScene : GameScene, IDisposable
{
    bool running;

    /// <summary>Quits the running scene, if any, then starts the game as that player.</summary>
    public TLoader Play(string player, string fbId)
    {
        if (running) Application.Quit();
        running = true;
        Environment.SetEnvironmentVariable("FB_USER_ID", fbId);
        Environment.SetEnvironmentVariable("FB_USER_NAME", player);
        return Start(Path.Combine(DataDir, player));
    }

    /// <summary>Signs in with Facebook from the social page's socials tab.</summary>
    public static void SignIn()
    {
        Do(GE.Navigation.GoToSocPageSubSocials);
        Do(GE.GUI.PageSocial.SocSubSocials.ButClickFbLogin);
        SceneRunner.Wait(1);
    }

    /// <summary>Gains the experience for that many levels and takes each through the level-up window.</summary>
    public static void LevelUp(int levels)
    {
        GE.Player.AddExp(1000000);
        for (int i = 0; i < levels; i++) Do(GE.GUI.WindowLvlUp.ButOkClick);
        SceneRunner.Wait(1);
    }

    public static string Message { get { return GE.GUI.WindowShortMsg.gameObject.activeSelf ? GE.GUI.WindowShortMsg.Msg.text : ""; } }

    public new void Dispose()
    {
        Environment.SetEnvironmentVariable("FB_USER_ID", null);
        Environment.SetEnvironmentVariable("FB_USER_NAME", null);
        Environment.SetEnvironmentVariable("FB_FRIENDS", null);
        base.Dispose();
    }
}

public class ServerTests : PlayersScene
{
    [Fact]
    public void SignInGetsAUidAndASecondDeviceLoadsTheSaveFromTheServer()
    {
        StartServer();
        Play("Alice", "2001");
        PlayTutorial();
        SignIn();
        Assert.Equal("1", GE.Soc.UID);
        GE.Game.m_SubBotsCount = 2;
        GE.Map.GetCell(1, 2).Factory.IsIncProduction = true;
        LevelUp(2);
        long money = GE.Player.Money;

        // A new device: the tutorial again, then the same Facebook user.
        Play("Alice2", "2001");
        PlayTutorial();
        Assert.Equal(0, GE.Player.Level);
        SignIn();
        Assert.Equal("1", GE.Soc.UID);
        Assert.Equal(2, GE.Player.Level);
        Assert.Equal(money, GE.Player.Money);
        Assert.Equal(2, GE.Game.m_SubBotsCount);
        Assert.True(GE.Map.GetCell(1, 2).Factory.IsIncProduction);
        Assert.Equal("ShortMsg/GameWasLoadedFromServer", Message);

        // Another Facebook user gets a new uid, and nothing to load.
        Play("Bob", "2002");
        PlayTutorial();
        SignIn();
        Assert.Equal("2", GE.Soc.UID);
        Assert.Equal(0, GE.Player.Level);
        Assert.Empty(Errors);
    }

    [Fact]
    public void WithoutTheServerASignInKeepsNoUidAndTheGamePlaysOn()
    {
        Play("Alice", "2001");
        PlayTutorial();
        SignIn();
        Assert.Equal("0", GE.Soc.UID);
        Assert.Equal("ShortMsg/CouldNotConnectToServer", Message);

        Do(GE.Navigation.GoToSocPageSubSocials);
        Assert.True(GE.GUI.PageSocial.SocSubSocials.ContentConnectAgitation.activeSelf);
        Play("Alice", "2001");
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        Assert.Empty(Errors);
    }
}
