/*
 * Tests the dig page, a grid of DigCell buttons drawn over GE.DigManager.m_Cells, where each
 * button is matched to its data by m_PosX and m_PosY. Each test calls Start, and most then open
 * the page at DigManager.NEED_LEVEL. The tests send clicks to buttons through SceneRunner, then
 * check the grid data, the page's labels and tweens, and the player's digs, tickets, money and dig
 * resources.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DigTests : GameScene
{
    PageDig Page { get { return GE.GUI.m_PageDig; } }

    void OpenDigPage()
    {
        GE.Player.Level = DigManager.NEED_LEVEL;
        Do(GE.Navigation.GoToDigPage);
    }

    /// <summary>The first cell of the page holding that reward (resource id), as the player sees it.</summary>
    DigCell CellWith(int resId)
    {
        // Opened cells are skipped, so after a tap a second call returns a different cell; First
        // throws when no closed cell holds resId.
        return Page.m_Cells.Cast<DigCell>().First(c => GE.DigManager.m_Cells[c.m_PosX, c.m_PosY].m_ResId == resId
            && !GE.DigManager.m_Cells[c.m_PosX, c.m_PosY].m_IsOpened);
    }

    static void Tap(DigCell cell)
    {
        // The click goes straight to the button's object, and one SceneRunner.Frame runs before
        // the caller reads the page.
        SceneRunner.Send(cell.m_Button, "OnClick");
        SceneRunner.Frame();
    }

    [Fact]
    public void TheDigPageShowsAClosedFieldWithTheTotalsOfWhatItHolds()
    {
        Start();
        OpenDigPage();

        Assert.Equal(TGuiPageType.Dig, GE.GUI.CurPage);
        Assert.All(Page.m_Cells.Cast<DigCell>(), c => Assert.True(c.m_Button.activeSelf));
        DigCellData[] cells = GE.DigManager.m_Cells.Cast<DigCellData>().ToArray();
        // Exactly one cell holds resource 1; the loop checks that each award label for ids 1 to 4
        // shows ShortMoneyText of that id's summed m_ResAmount.
        Assert.Single(cells, c => c.m_ResId == 1);
        for (int id = 1; id <= 4; id++)
            Assert.Equal(GE.Misc.ShortMoneyText(cells.Where(c => c.m_ResId == id).Sum(c => c.m_ResAmount)), Page.m_AwardAmountItems[id].m_Text.text);
        Assert.Equal("0", Page.m_DigsAmount.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void OpeningACellTakesADigAndPaysWhatItShows_WithoutADigTheCounterShakes()
    {
        Start();
        OpenDigPage();
        DigCell money = CellWith(3);
        long amount = GE.DigManager.m_Cells[money.m_PosX, money.m_PosY].m_ResAmount;

        // Digs is still 0 here, as the "0" label in the test above shows, so the tap opens nothing
        // and turns on the digs tween instead.
        Tap(money);
        Assert.True(money.m_Button.activeSelf);
        Assert.True(Page.m_DigsTween.enabled);

        GE.Player.Digs = 2;
        long before = GE.Player.Money;
        Tap(money);
        Assert.False(money.m_Button.activeSelf);
        Assert.Equal("Money2", money.m_Icon.spriteName);
        Assert.Equal(GE.Misc.ShortMoneyText(amount), money.m_CountText.text);
        Assert.Equal(before + amount, GE.Player.Money);
        Assert.Equal("1", Page.m_DigsAmount.text);

        int tickets = GE.Player.Tickets;
        // The only resource-1 cell pays one ticket and spends the last dig; because it was the
        // only such cell, that id's total drops to "0".
        Tap(CellWith(1));
        Assert.Equal(tickets + 1, GE.Player.Tickets);
        Assert.Equal(0, GE.Player.Digs);
        Assert.True(GE.GUI.WindowCustomAward.gameObject.activeSelf);
        Assert.Equal("0", Page.m_AwardAmountItems[1].m_Text.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CraftingTakesTheResourcesForADig_TooFewShakeTheCounter()
    {
        Start();
        OpenDigPage();

        // 99 is below the 100 per dig that the "50 / 100" label shows later, so nothing is taken;
        // 150 then gives one dig and leaves 150 − 100 = 50.
        GE.Player.DigReses = 99;
        Do(Page.OnCraftClick);
        Assert.Equal(0, GE.Player.Digs);
        Assert.Equal(99, GE.Player.DigReses);
        Assert.True(Page.m_DigResesTween.enabled);

        GE.Player.DigReses = 150;
        Do(Page.OnCraftClick);
        Assert.Equal(1, GE.Player.Digs);
        Assert.Equal(50, GE.Player.DigReses);
        Assert.Equal("1", Page.m_DigsAmount.text);
        Assert.Equal("50 / 100", Page.m_DigResesAmount.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AFactorySendsItsDigResourcesAndTheNavBarFillsWhenTheIconLands()
    {
        Start();
        GE.Player.Level = DigManager.NEED_LEVEL;
        TCell cell = GE.Map.GetCell(0, 0);
        new TFactory(cell.ID).SpecResAmount = 30;
        GE.Map.SelCell = cell;

        Do(GE.GUI.PanelFactory.SubPageShort.ButSendDigResesClick);
        Assert.Equal(30, GE.Player.DigReses);
        Assert.Equal(0, cell.Factory.SpecResAmount);
        Assert.True(Page.m_AnimIcon.gameObject.activeSelf);

        // After 1.1 s the flying icon is hidden, and the slider reads 30 of the 100 needed per
        // dig, which is 0.3.
        SceneRunner.Wait(1.1f);
        Assert.False(Page.m_AnimIcon.gameObject.activeSelf);
        Assert.Equal(0.3f, Page.m_ButSlider.value, 3);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ANewFieldReplacesTheOpenedOne_AndTheFieldIsKeptOverARestart()
    {
        Start();
        PlayTutorial();
        OpenDigPage();
        GE.Player.Digs = 1;
        DigCell opened = CellWith(2);
        Tap(opened);

        // The field survives Restart: the tapped cell is still opened and holds resource 2.
        // OnNextMapClick then deals a fully closed field that again has one resource-1 cell.
        Restart();
        Assert.True(GE.DigManager.m_Cells[opened.m_PosX, opened.m_PosY].m_IsOpened);
        Assert.Equal(2, GE.DigManager.m_Cells[opened.m_PosX, opened.m_PosY].m_ResId);
        OpenDigPage();
        Assert.False(Page.m_Cells[opened.m_PosX, opened.m_PosY].m_Button.activeSelf);

        Do(Page.OnNextMapClick);
        DigCellData[] cells = GE.DigManager.m_Cells.Cast<DigCellData>().ToArray();
        Assert.DoesNotContain(cells, c => c.m_IsOpened);
        Assert.Single(cells, c => c.m_ResId == 1);
        Assert.All(Page.m_Cells.Cast<DigCell>(), c => Assert.True(c.m_Button.activeSelf));
        Assert.Empty(Errors);
    }
}
