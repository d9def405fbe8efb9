/*
 * Checks the player page's skills and achievements, the generator buff, the luck page, the free
 * daily ticket, the starter kit offer and the in-app purchases. Each test begins with a fresh
 * start followed by the tutorial. The constructor clears TIAP.PriceUpdated so every launch fetches
 * prices again. Purchases are steered through OpenIAB: SetPrice sets the prices the pages show,
 * and MarkPaid lets a SKU succeed, while an unmarked SKU fails. Click sends a button's OnClick,
 * and Label reads a UILabel on the improves sub page by transform path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OnePF;
using UnityEngine;
using Xunit;

/// <summary>
/// The player page (skills, achievements), buffs, the luck page, the starter kits and the in-app
/// purchases, each taken after the tutorial as a new player takes it.
/// </summary>
public class PlayerTests : GameScene
{
    public PlayerTests()
    {
        // A new launch of the game asks the store for its prices again.
        TIAP.PriceUpdated = false;
    }

    void StartAfterTutorial()
    {
        Start();
        PlayTutorial();
    }


    /// <summary>
    /// Goes through the same OnClick message a tap would send, and runs it inside Do like the other
    /// handlers.
    /// </summary>
    static void Click(GameObject button)
    {
        Do(() => SceneRunner.Send(button, "OnClick"));
    }

    /// <summary>
    /// Transform.Find returns null for a path that does not exist, so a wrong path surfaces as an
    /// exception at GetComponent.
    /// </summary>
    static string Label(string path)
    {
        return GE.GUI.PagePlayer.SubPageImproves.Root.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void ASkillStepTakesItsPriceAndRaisesItsValueOnThePage()
    {
        StartAfterTutorial();
        GE.Player.Money = 100;
        Do(GE.Navigation.GoToPlayerPageSubSkills);
        TPlayerSkill time = GE.Player.SkillProduceTime;
        // The price and the row's next-value label are read before buying. After one step, the
        // current-value label must show what the next-value label showed, and the money must drop
        // by exactly that price.
        long price = time.Price;
        string next = Label("01 content skills/Panel skills/Scroll View/Grid/02 But produce time/2 Max num");

        // Index 2 is the button on the "02 But produce time" row read above.
        Do(() => GE.GUI.PagePlayer.SubPageImproves.SkillButIncClick(2));

        Assert.Equal(100 - price, GE.Player.Money);
        Assert.Equal(1, time.Level);
        Assert.Equal(next.Trim(), Label("01 content skills/Panel skills/Scroll View/Grid/02 But produce time/1 Min num"));
        Assert.Equal((100 - price).ToString(), GE.GUI.PagePlayer.m_TopMoney.text);

        // Without the money for a step nothing is bought.
        GE.Player.Money = GE.Player.SkillNeedEnergy.Price - 1;
        Do(() => GE.GUI.PagePlayer.SubPageImproves.SkillButIncClick(1));
        Assert.Equal(0, GE.Player.SkillNeedEnergy.CurStep);
        Assert.Equal(GE.Player.SkillNeedEnergy.Price - 1, GE.Player.Money);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AReachedAchievementIsClaimedOnceForItsTickets()
    {
        StartAfterTutorial();
        GE.Player.Money = 2000;
        // Cell (2,2) is the base. Three upgrades leave the exclamation marks off, and the fourth
        // brings the base to level 5, the achievement's first target.
        Do(() => GE.Gameplay.CellClick(new Vector2Int(2, 2)));
        for (int i = 0; i < 3; i++) Do(GE.GUI.PageSelCellBase.ButUpgradeClick);
        Assert.False(GE.GUI.PanelTop.m_ButPlayerExcPoint.activeSelf);
        Assert.False(GE.GUI.PagePlayer.m_AchievExcPoint.activeSelf);
        Do(GE.GUI.PageSelCellBase.ButUpgradeClick);
        Assert.Equal(5, GE.Map.Base.Level);
        Assert.True(GE.GUI.PanelTop.m_ButPlayerExcPoint.activeSelf);
        Assert.True(GE.GUI.PagePlayer.m_AchievExcPoint.activeSelf);

        Do(GE.Navigation.GoToPlayerPage);
        GUIAchievItem row = GE.GUI.PagePlayer.SubPageAchievs.m_AchievItems[(int)AchievType.Amnekaza];
        Assert.Equal("5 / 5", row.m_ProgressbarValue.text);
        int tickets = GE.Player.Tickets;
        // Claiming pays 5 tickets, moves the target to 10 and hides the button and both marks.
        // Calling the handler again directly pays nothing more.
        Click(row.m_GetButton);

        Assert.Equal(tickets + 5, GE.Player.Tickets);
        Assert.Equal("5 / 10", row.m_ProgressbarValue.text);
        Assert.False(row.m_GetButton.activeSelf);
        Assert.False(GE.GUI.PanelTop.m_ButPlayerExcPoint.activeSelf);
        Assert.False(GE.GUI.PagePlayer.m_AchievExcPoint.activeSelf);
        Do(row.GetRewardButtonClick);
        Assert.Equal(tickets + 5, GE.Player.Tickets);

        // The claimed level must survive a restart, so it is read back from the save.
        Restart();
        Assert.Equal(1, GE.Achievs.m_Achievs[(int)AchievType.Amnekaza].m_Level);

        // A save with no entry for an achievement, as one added later, starts it afresh.
        Application.Quit();
        int snake = (int)AchievType.Snake;
        Dictionary<string, string> save = new JsonFx.Json.JsonReader().Read<Dictionary<string, string>>(PlayerPrefs.GetString("Achievs.save"));
        save.Remove("Achiev_" + snake + "_Level");
        save.Remove("Achiev_" + snake + "_Value");
        PlayerPrefs.SetString("Achievs.save", new JsonFx.Json.JsonWriter().Write(save));
        PlayerPrefs.Save();
        Start();
        Assert.Equal(0, GE.Achievs.m_Achievs[snake].m_Level);
        Assert.Equal(0, GE.Achievs.m_Achievs[snake].GetValue());
        Assert.Empty(Errors);
    }

    [Fact]
    public void ABuffBoughtForTicketsDoublesTheGeneratorSpeedUntilItsTimeRunsOut()
    {
        StartAfterTutorial();
        TPageGenerator page = GE.GUI.PageGenerator;
        Do(GE.Navigation.GoToGeneratorPage);
        // The buff button is hidden below the needed level. RefreshCurPage is called after the
        // level change so the page shows it.
        Assert.False(page.m_BuffButton.gameObject.activeSelf);

        GE.Player.Level = 36;
        Do(GE.GUI.RefreshCurPage);
        Assert.True(page.m_BuffButton.gameObject.activeSelf);
        int speed = GE.Map.Generator.ChargeSpeed;
        int tickets = GE.Player.Tickets;
        Do(page.ShowBuyBuffPopup);
        BuyBuffPopup popup = page.GetComponentInChildren<BuyBuffPopup>();
        Do(popup.BuyBuff);

        // The buff costs 2 tickets and doubles the charge speed. The page label carries a trailing
        // space.
        Assert.Equal(tickets - 2, GE.Player.Tickets);
        Assert.Equal(2 * speed, GE.Map.Generator.ChargeSpeed);
        Assert.Equal(2 * speed + " ", page.CurLvlChargeSpeed.text);
        Buff buff = GE.Buffs.GetBuff(BuffType.Generator);
        // Two days are 172800 seconds, and ten have been waited, so about 172790 remain, allowing
        // one second either way. That is 1 day, 23 h and 59 min, which the timer shows as
        // "1d:23h".
        SceneRunner.Wait(10);
        Assert.InRange(buff.FTime, 2 * 24 * 3600 - 11, 2 * 24 * 3600 - 9);
        Assert.Equal("1d:23h", page.m_BuffButton.m_Timer.text);

        // Too few tickets: the popup is locked and buying gives nothing.
        GE.Player.Tickets = 1;
        Do(page.ShowBuyBuffPopup);
        Assert.True(popup.transform.Find("m_LockObj").gameObject.activeSelf);
        Do(popup.BuyBuff);
        Assert.Equal(1, GE.Player.Tickets);

        // Two days away: the buff ran out offline.
        RestartAfter(TimeSpan.FromDays(2));
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        Assert.False(GE.Buffs.GetBuff(BuffType.Generator).m_Enable);
        Assert.Equal(1, GE.Buffs.m_GeneratorChargeCoef);
        Assert.Equal(speed, GE.Map.Generator.ChargeSpeed);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ADrawTakesATicketAndPaysTheGainThePageShows()
    {
        StartAfterTutorial();
        TPageLuck luck = GE.GUI.PageLuck;
        Do(GE.Navigation.GoToLuckPage);
        int tickets = GE.Player.Tickets;
        // The wait lets the draw animation finish before the gain is read.
        Do(luck.ButUseLuckClick);
        SceneRunner.Wait(3);

        // The first draw always pays three tickets.
        Assert.Equal(GainType.Tickets, luck.CurGainType);
        Assert.Equal(tickets - 1 + 3, GE.Player.Tickets);
        Assert.Equal("+3", luck.GainAmount.text);
        Assert.Equal(GE.Player.Tickets.ToString(), luck.LabTickets.text);

        // Seeding Unity's generator makes the 30 draws repeat from run to run. The test then
        // asserts that at least four kinds of gain appear among them.
        UnityEngine.Random.InitState(7);
        GE.Player.Tickets = 30;
        HashSet<GainType> seen = new HashSet<GainType>();
        for (int i = 0; i < 30; i++)
        {
            // The shown values, balances and counters are snapshotted before each draw, so every
            // assertion compares against that draw alone.
            string[] shown = luck.PossibleGainsOtherValues.Select(l => l.text).ToArray();
            string[] resShown = luck.PossibleGainsResesValues.Select(l => l.text).ToArray();
            long money = GE.Player.Money, exp = GE.Player.CurExp, speedUps = GE.Player.SpeedUpPoints;
            int bots = GE.Game.m_SubBotsCount, licences = GE.Player.LicenseAutoSend;
            tickets = GE.Player.Tickets;
            Do(luck.ButUseLuckClick);
            SceneRunner.Wait(3);

            long n = luck.CurGainCount;
            seen.Add(luck.CurGainType);
            // Each draw costs one ticket. Only a ticket gain adds its count back.
            Assert.Equal(tickets - 1 + (luck.CurGainType == GainType.Tickets ? n : 0), GE.Player.Tickets);
            switch (luck.CurGainType)
            {
                // The test maps the page's possible-gain labels by index: 2 is tickets, 3 is
                // experience, 4 is credits and 0 is the bot.
                case GainType.Tickets: Assert.Equal(shown[2], n.ToString()); break;
                case GainType.Exp: Assert.Equal(shown[3], GE.Misc.ShortMoneyText(n)); Assert.Equal(exp + n, GE.Player.CurExp); break;
                case GainType.Credits: Assert.Equal(shown[4], GE.Misc.ShortMoneyText(n)); Assert.Equal(money + n, GE.Player.Money); break;
                case GainType.SpeedUpPoits: Assert.InRange(n, 3600, 4800); Assert.Equal(speedUps + n, GE.Player.SpeedUpPoints); break;
                case GainType.Reses:
                    // The resource label for the drawn grade reads "low - high", and the gain must
                    // fall inside those bounds.
                    long[] range = resShown[luck.CurGainResGrade].Split(" - ").Select(long.Parse).ToArray();
                    Assert.InRange(n, range[0], range[1]);
                    Assert.True(luck.GetedGainReses[luck.CurGainResGrade].activeSelf);
                    break;
                case GainType.License: Assert.InRange(n, 1, 2); Assert.Equal(licences + n, GE.Player.LicenseAutoSend); break;
                // A bot gain shows its label text rather than "+n", so continue skips the shared
                // label check below.
                case GainType.Bot: Assert.Equal(shown[0], luck.GainAmount.text); Assert.Equal(bots + 1, GE.Game.m_SubBotsCount); continue;
            }
            // Experience and credits are shown in short money form, and every other gain as a
            // plain number.
            bool formatted = luck.CurGainType == GainType.Exp || luck.CurGainType == GainType.Credits;
            Assert.Equal("+" + (formatted ? GE.Misc.ShortMoneyText(n) : n.ToString()), luck.GainAmount.text);
        }
        // One first draw plus thirty seeded draws makes 31. A click with no tickets must not raise
        // the count.
        Assert.Equal(31, GE.Game.UseLuckCount);
        Assert.True(seen.Count >= 4);

        // No ticket, no draw.
        GE.Player.Tickets = 0;
        Do(luck.ButUseLuckClick);
        SceneRunner.Wait(3);
        Assert.Equal(31, GE.Game.UseLuckCount);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheFreeTicketIsTakenOnceADay()
    {
        StartAfterTutorial();
        int tickets = GE.Player.Tickets;
        // The first visit to the luck page on a day pays one ticket and opens its window. It also
        // clears the exclamation mark on the right panel.
        Assert.True(GE.GUI.PanelRight.ExclPointForButLuck.activeSelf);
        Do(GE.Navigation.GoToLuckPage);
        Assert.Equal(tickets + 1, GE.Player.Tickets);
        Assert.True(GE.GUI.PageLuck.WinFreeTicket.gameObject.activeSelf);
        Assert.False(GE.GUI.PanelRight.ExclPointForButLuck.activeSelf);
        Do(GE.GUI.PageLuck.ButShowMainPanelClick);

        // Leaving, coming back and restarting on the same day do not pay a second ticket.
        Do(GE.Navigation.GoBackToMap);
        Do(GE.Navigation.GoToLuckPage);
        Restart();
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        Do(GE.Navigation.GoToLuckPage);
        Assert.Equal(tickets + 1, GE.Player.Tickets);

        // The last run was on another day: the ticket is there again.
        GE.Game.LastRunDay = DateTime.Now.Day % 28 + 1;
        Restart();
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        Do(GE.Navigation.GoToLuckPage);
        Assert.Equal(tickets + 2, GE.Player.Tickets);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ThePagesShowThePricesOfTheQuery()
    {
        // Each SKU gets its own EUR price. The finally block puts the default price and currency
        // back for every one of them, even when an assertion fails.
        string[] skus = { BillingHelper.SKU_Licence_1, BillingHelper.SKU_Licence_3, BillingHelper.SKU_Luck_Bank_2, BillingHelper.SKU_Starter_kit_1 };
        string[] prices = { "3", "7", "4", "2" };
        for (int i = 0; i < skus.Length; i++) OpenIAB.SetPrice(skus[i], prices[i], "EUR");
        try
        {
            StartAfterTutorial();
            TPlayerSubPageImproves improves = GE.GUI.PagePlayer.SubPageImproves;
            Assert.Equal("3 EUR", improves.License1PriceTxt.text);
            Assert.Equal("7 EUR", improves.License3PriceTxt.text);
            // The bracketed figure fits three single licences at 3 against the pack of three at 7,
            // which is 3 × 3 − 7 = 2.
            Assert.Equal("(2 EUR)", improves.License3DeltaPriceTxt.text);
            Do(GE.Navigation.GoToLuckPage);
            Do(GE.GUI.PageLuck.ButShowBuyPanelClick);
            Assert.Equal("4 EUR", GE.GUI.PageLuck.BuyItems[1].LabPrice.text);
            Assert.Equal("12", GE.GUI.PageLuck.BuyItems[1].LabTValue.text);
            Do(GE.Navigation.GoToStarterKitsPage);
            Assert.Equal("2 EUR", GE.GUI.PageStarterKits.LabKit1NewPrice.text);
            // The first kit advertises the Luck_Bank_3 ticket count.
            Assert.Equal("+" + GE.Const.Luck_Bank_3, GE.GUI.PageStarterKits.LabKit1LuckCount.text);
            Assert.Empty(Errors);
        }
        finally
        {
            foreach (string sku in skus) OpenIAB.SetPrice(sku, OpenIAB.DefaultPriceValue, OpenIAB.DefaultCurrencyCode);
        }
    }

    [Fact]
    public void UnpaidPurchasesAreRefusedAndGiveNothing()
    {
        // Nothing is marked paid, so the licence purchase fails with the PurchaseFailed message
        // and gives no licence. The ticket and kit purchases give nothing either, the offer timer
        // keeps running, and no purchase is counted.
        StartAfterTutorial();
        int tickets = GE.Player.Tickets;
        Do(GE.Navigation.GoToPlayerPageSubLicence);
        Do(GE.GUI.PagePlayer.SubPageImproves.Licence1ButClick);
        Assert.True(GE.GUI.WindowShortMsg.gameObject.activeSelf);
        Assert.StartsWith("ShortMsg/PurchaseFailed", GE.GUI.WindowShortMsg.Msg.text);
        Assert.Equal(0, GE.Player.LicenseAutoSend);

        Do(GE.GUI.WindowShortMsg.HidePage);
        Do(GE.Navigation.GoToLuckPage);
        tickets = GE.Player.Tickets;
        Do(GE.GUI.PageLuck.ButShowBuyPanelClick);
        Do(() => GE.GUI.PageLuck.ButBuyTicketsClick(7));
        Assert.True(GE.GUI.WindowShortMsg.gameObject.activeSelf);
        Do(() => GE.IAP.PurchaseProduct(BillingHelper.SKU_Starter_kit_1));
        Assert.Equal(tickets, GE.Player.Tickets);
        Assert.Equal(0, GE.Player.NetReklami);
        Assert.True(GE.Game.StarterKitsSeconds > 0);
        Assert.Equal(0, GE.Game.PurchaseCount);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PaidPurchasesDeliverTheirTicketsAndItems()
    {
        StartAfterTutorial();
        // MarkPaid comes before each click so that the store reports that SKU as paid. The award
        // window is closed each time before the next purchase.
        OpenIAB.MarkPaid(BillingHelper.SKU_Licence_1);
        Do(GE.Navigation.GoToPlayerPageSubLicence);
        Do(GE.GUI.PagePlayer.SubPageImproves.Licence1ButClick);
        Assert.Equal(1, GE.Player.LicenseAutoSend);
        Assert.Equal("1", Label("04 content special upgrades/1 Cur pic/2 Cur value"));
        Assert.True(GE.GUI.WindowCustomAward.gameObject.activeSelf);
        Do(GE.GUI.WindowCustomAward.ButOkClick);

        int tickets = GE.Player.Tickets;
        OpenIAB.MarkPaid(BillingHelper.SKU_Luck_Bank_1);
        Do(GE.Navigation.GoToLuckPage);
        tickets = GE.Player.Tickets;
        Do(() => GE.GUI.PageLuck.ButBuyTicketsClick(0));
        Assert.Equal(tickets + GE.Const.Luck_Bank_1, GE.Player.Tickets);
        Do(GE.GUI.WindowCustomAward.ButOkClick);

        // The starter kit adds Luck_Bank_3 tickets, five licences on top of the one bought, 13
        // NetReklami and the default boost. It then hides its own button and leaves its page.
        OpenIAB.MarkPaid(BillingHelper.SKU_Starter_kit_1);
        Do(GE.Navigation.GoToStarterKitsPage);
        Do(() => GE.IAP.PurchaseProduct(BillingHelper.SKU_Starter_kit_1));
        Assert.Equal(tickets + GE.Const.Luck_Bank_1 + GE.Const.Luck_Bank_3, GE.Player.Tickets);
        Assert.Equal(1 + 5, GE.Player.LicenseAutoSend);
        Assert.Equal(13, GE.Player.NetReklami);
        Assert.Equal(GE.Const.PlayerBoostDef, GE.Player.BoostValue);
        Assert.False(GE.GUI.PageStarterKits.ButNav.activeSelf);
        Assert.NotEqual(TGuiPageType.StarterKits, GE.GUI.CurPage);

        // Each paid purchase counts for the sponsor achievement, and the paid SKUs are spent.
        Assert.Equal(3, GE.Game.PurchaseCount);
        Do(() => GE.GUI.PageLuck.ButBuyTicketsClick(0));
        Assert.Equal(3, GE.Game.PurchaseCount);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheKitOfferEndsWhenItsTimeIsOver()
    {
        StartAfterTutorial();
        Do(GE.Navigation.GoToStarterKitsPage);
        Assert.True(GE.GUI.PageStarterKits.ButNav.activeSelf);
        // The page timer shows the remaining offer seconds as hours, minutes and seconds.
        Assert.Equal(GE.Gameplay.SecToHourMinSec((int)GE.Game.StarterKitsSeconds), GE.GUI.PageStarterKits.LabTime.text);

        // The day is almost over.
        GE.Game.StarterKitsSeconds = 1;
        SceneRunner.Wait(2);
        Assert.False(GE.GUI.PageStarterKits.ButNav.activeSelf);
        Assert.NotEqual(TGuiPageType.StarterKits, GE.GUI.CurPage);

        Restart();
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        Assert.False(GE.GUI.PageStarterKits.ButNav.activeSelf);
        Assert.Empty(Errors);
    }
}
