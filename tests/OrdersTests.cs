/*
 * Drives a running game scene through special orders, the rank page and the rating pages, and
 * checks both the game state and the labels the pages show. Each test opens the map, fires UI
 * handlers through Do or SceneRunner.Send, advances game time with SceneRunner.Wait, and ends by
 * asserting that Errors stayed empty. The rating test first starts the server. It then uses Post
 * to add a second player and that player's rating, so the tops list has another row to order
 * against.
 */
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>Special orders, the rank page and the ratings.</summary>
public class OrdersTests : GameScene
{
    [Fact]
    public void AnOrderUnlocksAtItsLevelIsFedFromTheStoreRewardedAndCoolsDown()
    {
        PlayToMap();
        Assert.False(GE.GUI.m_ButtonSpecOrders.activeSelf);
        // Level 9 plus exactly ExpToLvlUp - CurExp experience is the smallest push into the next
        // level. The orders button is asserted only after the level-up window's OK has been
        // clicked.
        GE.Player.Level = 9;
        Do(() => GE.Player.AddExp(GE.Player.ExpToLvlUp - GE.Player.CurExp));
        Do(GE.GUI.WindowLvlUp.ButOkClick);
        Assert.True(GE.GUI.m_ButtonSpecOrders.activeSelf);
        // At this level the first order is open while the second is still AccessDenied.
        Specorder order = GE.Orders.Orders[0];
        Assert.Equal(SpecorderStatus.Enabled, order.Status);
        Assert.Equal(SpecorderStatus.AccessDenied, GE.Orders.Orders[1].Status);
        TPageSpecOrders page = GE.GUI.PageSpecOrders;
        // The page and the new order's row both carry an exclamation mark. Opening the page clears
        // the first, and showing that row's content clears the second.
        Assert.True(page.ExcPoint.activeSelf);
        Assert.True(page.Items[0].ExcPoint.activeSelf);

        Do(GE.Navigation.GoToSpecordersPage);
        Assert.False(page.ExcPoint.activeSelf);
        Do(() => page.ButShowItemContent(0));
        Assert.False(page.Items[0].ExcPoint.activeSelf);
        Assert.Equal(GE.Misc.ShortMoneyText(order.RewardMoney), page.LabRewardValue.text);
        SpecorderResItem res = order.Reses[0];
        // A resource row reads "brought / needed" and starts at zero before anything is brought.
        Assert.Equal("0 / " + res.AmountNeed, page.ItemsPFX[0].LabAmount.text);
        Do(page.ButClickAcseptOrder);
        Assert.Equal(SpecorderStatus.InProgres, order.Status);

        // Without the resource nothing is brought; with it in the store the row fills.
        Do(() => SceneRunner.Send(page.ItemsPFX[0].ButBringRes, "OnClick"));
        Assert.Equal(0, res.Amount);
        Assert.Equal("Messages/NoThisResOnStore", GE.GameMsg.MsgLabel.text);
        // For each of the first two slots the store stock is read, the needed amount is added, and
        // then it is brought. The store must end at the stock it started with, so a bring takes
        // exactly AmountNeed. For example, stock 5 and need 3 goes 5 to 8 and back to 5. A slot
        // needing 0 is not clicked.
        for (int i = 0; i < 2; i++)
        {
            int stock = GE.Map.Base.GetResAmount(order.Reses[i].Grade);
            GE.Map.Base.AddResAmount(order.Reses[i].Grade, order.Reses[i].AmountNeed);
            if (order.Reses[i].AmountNeed > 0) Do(() => SceneRunner.Send(page.ItemsPFX[i].ButBringRes, "OnClick"));
            Assert.Equal(stock, GE.Map.Base.GetResAmount(order.Reses[i].Grade));
        }
        Assert.Equal(SpecorderStatus.Complete, order.Status);
        Assert.Equal(res.AmountNeed + " / " + res.AmountNeed, page.ItemsPFX[0].LabAmount.text);
        Assert.Equal("100 %", page.LabProgressBar.text);

        // The reward is checked as the change in money, so the starting balance does not matter.
        long money = GE.Player.Money;
        Do(page.ButClickGetReward);
        Assert.Equal(order.RewardMoney, GE.Player.Money - money);
        Assert.Equal(SpecorderStatus.Cooldown, order.Status);
        // After ten seconds of waiting, the remaining cooldown must lie in a narrow range that
        // allows for frame timing. The time label must show that same value, formatted by
        // SecToMinSec.
        SceneRunner.Wait(10);
        Assert.InRange(order.FCooldownSecs, 585, 591);
        Assert.Equal(GE.Gameplay.SecToMinSec(order.FCooldownSecs), page.LabTime.text);

        // A ticket resets the cooldown: the order comes back on the next second.
        int tickets = GE.Player.Tickets;
        Do(page.ButClickReset);
        Assert.Equal(tickets - 1, GE.Player.Tickets);
        SceneRunner.Wait(1);
        Assert.Equal(SpecorderStatus.Enabled, order.Status);

        // With two orders in the scene, each order's three resource slots are saved and loaded.
        GE.Orders.Orders = new[] { GE.Orders.Orders[0], GE.Orders.Orders[1] };
        GE.Orders.Orders[1].Reses[2].AmountNeed = 7;
        GE.Orders.Save(true);
        GE.Orders.Orders[1].Reses[2].AmountNeed = 0;
        GE.Orders.Load();
        Assert.Equal(7, GE.Orders.Orders[1].Reses[2].AmountNeed);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ALockedOrderShowsTheLevelItNeeds()
    {
        PlayToMap();
        // At level 10 the row at index 1 shows a lock. The row at index 2 opens the
        // not-enough-level content instead of the order content, with its label giving the
        // required level.
        GE.Player.Level = 10;
        Do(GE.Navigation.GoToSpecordersPage);
        TPageSpecOrders page = GE.GUI.PageSpecOrders;
        Assert.True(page.Items[1].IconLock.activeSelf);
        Do(() => page.ButShowItemContent(2));
        Assert.True(page.ContentNotEnafLevel.activeSelf);
        Assert.False(page.ContentOrder.activeSelf);
        Assert.Equal("Menu/Requires 60 level", page.LabNotEnafLvl.GetComponent<UILabel>().text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CraftingACreationTakesItsResourcesShowsTheCountAndRaisesTheRank()
    {
        PlayToMap();
        // Creating one stardust takes 10 of grade 0, so 25 becomes 15. The max button then makes
        // only one more, because 15 - 10 leaves 5, which is not enough for another. The count
        // becomes 2 and 5 stays in the store.
        GE.Map.Base.SetResAmount(0, 25);
        Do(GE.Navigation.GoToRangPage);
        TPageRank page = GE.GUI.PageRank;
        Do(() => page.BatCreatOnClick(1));
        Assert.Equal(15, GE.Map.Base.GetResAmount(0));
        Assert.Equal("1", page.LabAmount[0].text);
        Assert.Equal(1, GE.Player.Rank);
        Assert.Equal("Rank/Stardust", page.RankName.GetComponent<UILabel>().text);
        Do(() => page.BatCreatMaxOnClick(1));
        Assert.Equal(5, GE.Map.Base.GetResAmount(0));
        Assert.Equal("2", page.LabAmount[0].text);

        // An asteroid needs four stardust and 20 of grade 1.
        Do(() => page.BatCreatOnClick(2));
        Assert.Equal(2, GE.Player.GetRankCreations(0));
        Assert.Equal(0, GE.Player.GetRankCreations(1));
        Assert.Equal("Messages/TheConditionsAreNotMet", GE.GameMsg.MsgLabel.text);
        Assert.Empty(Errors);
    }

    /// <summary>
    /// Posts the fields form-url-encoded and blocks on the result. EnsureSuccessStatusCode throws
    /// on a failing status, so a setup request that goes wrong fails the test at that point.
    /// </summary>
    static void Post(string url, Dictionary<string, string> fields)
    {
        using (HttpClient client = new HttpClient())
            client.PostAsync(url, new FormUrlEncodedContent(fields)).Result.EnsureSuccessStatusCode();
    }

    [Fact]
    public void SentCreationsRaiseTheRatingThatTheServerListsInTheTopsInRatingOrder()
    {
        StartServer();
        PlayToMap();
        Do(() => GE.Soc.LoginToSocNet(ESocNets.fb));
        SceneRunner.Wait(1);
        // The login must leave a non-zero UID within a second, because sending a rating and
        // reading the tops both depend on it.
        Assert.NotEqual("0", GE.Soc.UID);

        GE.Player.AddRankCreations(0, 3);
        Do(GE.Navigation.GoToRatingToSendPage);
        TPageRatingToSend send = GE.GUI.PageRatingToSend;
        // The row reads rating per creation, times count, equals total. Three stardust at +1 each
        // gives +3.
        Assert.Equal("+1 x 3 = +3", send.Items[0].RatingTotalLab.text);
        Do(() => send.ButSendClick(0));
        Assert.Equal(3, GE.Player.Rating);
        Assert.Equal("3", send.RatingLab.text);
        Assert.Equal(0, GE.Player.GetRankCreations(0));
        // After a send the row's totals are hidden and its create button is shown again, because
        // there is nothing left to send.
        Assert.False(send.Items[0].RatingTotalLab.gameObject.activeInHierarchy);
        Assert.False(send.Items[0].RatingTotalOnButtonLab.gameObject.activeInHierarchy);
        Assert.True(send.Items[0].ButCreate.activeSelf);

        // Another player, with a higher rating.
        Post(Server.Url + "game/add_soc_net.php", new Dictionary<string, string> { { "soc_net", "2" }, { "soc_user_id", "other" } });
        Post(Server.Url + "game/update_rating.php", new Dictionary<string, string> { { "uid", "2" }, { "rating", "10" }, { "user_name", "Other" } });

        // The rating page is opened at exactly the level it needs. The half-second waits give the
        // server's list time to arrive.
        GE.Player.Level = TPageRating.NEED_LEVEL;
        Do(GE.Navigation.GoToRatingPage);
        TPageRating page = GE.GUI.PageRating;
        SceneRunner.Wait(0.5f);
        // The default view lists only the player's own row, at position 1 and shining, while the
        // second row stays hidden.
        TGUIItemRatingTop you = page.ItemsRoot.GetChild(0).GetComponent<TGUIItemRatingTop>();
        Assert.Equal("Menu/You", you.NameLab.text);
        Assert.Equal("1", you.PosLab.text);
        Assert.True(you.Shine.activeSelf);
        Assert.False(page.ItemsRoot.GetChild(1).gameObject.activeSelf);

        // The total view orders rows by rating. Other with 10 comes first, the player with 3 comes
        // second and shines, and the position label reads 2.
        Do(page.ButShowRaitingTotalClick);
        SceneRunner.Wait(0.5f);
        TGUIItemRatingTop first = page.ItemsRoot.GetChild(0).GetComponent<TGUIItemRatingTop>();
        TGUIItemRatingTop second = page.ItemsRoot.GetChild(1).GetComponent<TGUIItemRatingTop>();
        Assert.Equal(new[] { "1", "Other", "10" }, new[] { first.PosLab.text, first.NameLab.text, first.RatingLab.text });
        Assert.Equal(new[] { "2", "Menu/You", "3" }, new[] { second.PosLab.text, second.NameLab.text, second.RatingLab.text });
        Assert.True(second.Shine.activeSelf);
        Assert.Equal("2", page.PlayerPosLab.text);

        // A new send has the list loaded again: the player now leads, and only their row shines.
        GE.Player.AddRankCreations(0, 10);
        Do(GE.Navigation.GoToRatingToSendPage);
        Do(() => send.ButSendClick(0));
        Do(GE.Navigation.GoToRatingPage);
        SceneRunner.Wait(0.5f);
        Assert.Equal(new[] { "1", "Menu/You", "13" }, new[] { first.PosLab.text, first.NameLab.text, first.RatingLab.text });
        Assert.True(first.Shine.activeSelf);
        Assert.False(second.Shine.activeSelf);
        Assert.Empty(Errors);
    }
}
