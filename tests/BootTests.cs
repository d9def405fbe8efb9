/*
 * Starts the scene and checks that it reaches the main menu page with GE.Game through GE.IAP set
 * and money at GE.Const.PlayerStartMoney; after Restart, LunchCount must read 2, and Errors stays
 * empty throughout.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameScene
{
    [Fact]
    public void BootReachesTheMainMenuWithTheManagersRegistered()
    {
        Start();

        Assert.Equal(TGuiPageType.MainMenu, GE.GUI.CurPage);
        Assert.NotNull(GE.Game);
        Assert.NotNull(GE.Map);
        Assert.NotNull(GE.Player);
        Assert.NotNull(GE.Achievs);
        Assert.NotNull(GE.Audio);
        Assert.NotNull(GE.IAP);
        Assert.Equal(GE.Const.PlayerStartMoney, GE.Player.Money);
        Assert.Empty(Errors);

        Restart();
        Assert.Equal(2, GE.Game.LunchCount);
        Assert.Empty(Errors);
    }
}
