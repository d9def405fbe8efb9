/*
 * Plays the tutorial to its end, checks the game state it leaves behind, then restarts and checks
 * that the main menu's game button opens the game page.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : GameScene
{
    [Fact]
    public void PlayRunsTheTutorialToItsEndThenGoesStraightToTheMap()
    {
        Start();
        PlayTutorial();

        // After the tutorial, the page index must be 90, two factories must exist, and each
        // checked level must be 1.
        Assert.Equal(90, GE.Tutorial.CurPage);
        Assert.True(GE.Game.TutorialCompleted);
        Assert.Equal(2, GE.Player.Factorys.Length);
        Assert.True(GE.Map.GetCell(3, 2).Factory.AutoCharge);
        Assert.True(GE.Map.GetCell(3, 2).Factory.AutoSendRes);
        Assert.Equal(1, GE.Map.Base.Level);
        Assert.Equal(1, GE.Map.Generator.Level);
        Assert.Equal(1, GE.Player.SkillNeedEnergy.Level);
        Assert.Equal(1, GE.Player.AwardLvlUpMoney.Level);
        Assert.Empty(Errors);

        // The completed flag is checked again after the restart.
        Restart();
        Assert.True(GE.Game.TutorialCompleted);
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        // The top panel's money label must show the player's money as plain ToString text.
        Assert.Equal(GE.Player.Money.ToString(), GE.GUI.PanelTop.MoneyLab.text);
        Assert.Empty(Errors);
    }
}
