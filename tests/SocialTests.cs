/*
 * Tests the social features against the test server with several players, each in a data folder of
 * their own. PlayersScene.Play quits the running scene and starts as another player, so state
 * moves between players only through the server and each player's save. SocialScene adds helpers
 * that sign two players in, open the social page, prepare a tab, send an invite by code and find a
 * friend by uid. The tests cover invites by code, by Facebook and by VK name, the level needed to
 * accept, refusing and withdrawing, the daily friend bonus and the share reward.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Players Alice (uid 1) and Bob (uid 2) after the tutorial, signed in with Facebook.</summary>
public class SocialScene : PlayersScene
{
    /// <summary>
    /// A getter, so it reads GE.GUI.PageSocial on each access rather than keeping a page from an
    /// earlier scene.
    /// </summary>
    public static TPageSocial Social { get { return GE.GUI.PageSocial; } }

    /// <summary>
    /// The first player signs in before the second, which gives them uids 1 and 2 in that order.
    /// Each levels up after signing in.
    /// </summary>
    public void TwoPlayers(int aliceLevels, int bobLevels)
    {
        StartServer();
        Play("Alice", "2001");
        PlayTutorial();
        SignIn();
        LevelUp(aliceLevels);
        Play("Bob", "2002");
        PlayTutorial();
        SignIn();
        LevelUp(bobLevels);
    }

    /// <summary>Opens the social page, as after a start, and lets the server's answers in.</summary>
    public static void OpenSocial()
    {
        Do(GE.Navigation.GoToSocPage);
        SceneRunner.Wait(1);
    }

    /// <summary>Prepares the sub-page, as its tab does.</summary>
    public static void Tab(TBasePage page)
    {
        Do(page.Prepare);
        SceneRunner.Wait(1);
    }

    public static void InviteByCode(string code)
    {
        // Opens the code sub-page, fills in the code and sends it. The second's wait lets the
        // server's answer arrive, and the result is read from Message.
        Do(() => Social.GoToSubPageInviteCode());
        Social.SubPageInvite.InpCode.value = code;
        Do(Social.SubPageInvite.ButClickSendInviteByCode);
        SceneRunner.Wait(1);
    }

    public static int FriendIndex(string uid)
    {
        // Uids are compared as strings; bots have negative uids such as "-2", and a uid not in the
        // list gives -1.
        return Array.FindIndex(Social.Friends, f => f.UID == uid);
    }
}

public class SocialTests : SocialScene
{
    [Fact]
    public void AnInviteByCodeAcceptedAndConfirmedMakesTheTwoFriends()
    {
        // Levels 20 and 5: the first player can accept, and the friends' levels can be told apart
        // on the leader lists.
        TwoPlayers(20, 5);
        Do(GE.Navigation.GoToSocPageSubSocials);
        string bobCode = Social.SocSubSocials.LabRefCode.text;
        // The second player's code is uid 2 encoded in Base58.
        Assert.Equal(B58.EncodeBase58(2), bobCode);

        Play("Alice", "2001");
        OpenSocial();
        InviteByCode(bobCode);
        Assert.Equal("ShortMsg/SendInviteSuccessed", Message);
        Assert.Equal("1", Social.SubPageOutRequests.LabItemsCount.text);
        // An invite by code is listed under the code, not a name.
        Assert.Equal(bobCode, Label(Social.SubPageOutRequests.RootList.GetChild(0), "Name"));

        Play("Bob", "2002");
        OpenSocial();
        Assert.Equal("1", Social.SubPageInRequests.LabItemsCount.text);
        Tab(Social.SubPageInRequests);
        Assert.Equal("Alice", Label(Social.SubPageInRequests.RootList.GetChild(0), "Name").Trim());
        // The second player, at level 5, accepts the first incoming request.
        Do(() => Social.SubPageInRequests.ButClickConfirmRequestFromFtiends(0));
        SceneRunner.Wait(1);
        Assert.Equal("0", Social.SubPageInRequests.LabItemsCount.text);
        int alice = FriendIndex("1");
        Assert.Equal("Alice", Social.Friends[alice].Name.Trim());
        Assert.Equal("20", Label(Social.SocSubPageLevelLeaders.FriendItems[alice], "1 Value"));
        Assert.Equal(3, GE.Game.FreeLicenseFriends);

        // Alice sees Bob once she confirms that she was added; that counts toward her free licence.
        Play("Alice", "2001");
        OpenSocial();
        // Accepted by the other side only, the second player is not yet a friend here.
        Assert.Equal(-1, FriendIndex("2"));
        Assert.Equal("1", Social.SubPageConfirmRequests.LabItemsCount.text);
        Tab(Social.SubPageConfirmRequests);
        Assert.Equal("Bob", Label(Social.SubPageConfirmRequests.RootList.GetChild(0), "Name").Trim());
        Do(() => Social.SubPageConfirmRequests.ButClickConfirmRequestFromFtiends(0));
        SceneRunner.Wait(1);
        int bob = FriendIndex("2");
        Assert.Equal("5", Label(Social.SocSubPageLevelLeaders.FriendItems[bob], "1 Value"));
        // Places by level: Happy bot (100), Alice (20), Newbie bot (19), Bob (5).
        Assert.Equal("2", Label(Social.SocSubPageLevelLeaders.FriendItems[Social.PlayerIndex], "Place"));
        Assert.Equal("4", Label(Social.SocSubPageLevelLeaders.FriendItems[bob], "Place"));
        Assert.Equal("0", Social.SubPageConfirmRequests.LabItemsCount.text);
        Do(GE.Navigation.GoToSocPageSubSocials);
        Assert.Equal("3 / 4", Social.SocSubSocials.FreeLicenseSteps.text);

        // The day's bonus from Bob: twice his level, once.
        Do(GE.Navigation.GoBackFriendsInterplay);
        long points = GE.Player.SpeedUpPoints;
        Do(() => GE.GUI.PageFriendsInterplay.ButtonItemClick(bob));
        // Twice the friend's level: 2 × 5 = 10 points.
        Assert.Equal(points + 10, GE.Player.SpeedUpPoints);
        // The friend's button hides once the day's bonus is taken.
        Assert.False(GE.GUI.PageFriendsInterplay.FriendItems.First(i => i.m_Index == bob).m_Button.activeSelf);

        Play("Alice", "2001");
        OpenSocial();
        // After a restart the friend's level is read back as 5.
        Assert.Equal(5, Social.Friends[FriendIndex("2")].Level);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AFacebookInviteToAFriendAcceptedAndConfirmedMakesTheTwoFriends()
    {
        TwoPlayers(5, 5);
        // Set after TwoPlayers, so only the Play below sees it; it holds the second player's
        // Facebook id and the name the row shows.
        Environment.SetEnvironmentVariable("FB_FRIENDS", "2002:Bob");
        Play("Alice", "2001");
        OpenSocial();
        Do(() => Social.GoToSubPageInviteFb());
        Do(Social.SubPageInvite.ButClickShowFbInviteDialog);
        SceneRunner.Wait(1);
        Transform row = Social.SubPageOutRequests.RootList.GetChild(0);
        Assert.Equal("Bob", Label(row, "Name"));
        // The invite row also loads a photo texture.
        Assert.NotNull(row.Find("Photo center/Texture").GetComponent<UITexture>().mainTexture);
        // The invite button stays available after sending.
        Assert.True(Social.SubPageInvite.ButShowFbInviteDialog.activeSelf);

        Play("Bob", "2002");
        OpenSocial();
        Tab(Social.SubPageInRequests);
        Assert.Equal("Alice", Label(Social.SubPageInRequests.RootList.GetChild(0), "Name").Trim());
        Do(() => Social.SubPageInRequests.ButClickConfirmRequestFromFtiends(0));
        SceneRunner.Wait(1);
        Assert.Equal("Alice", Social.Friends[FriendIndex("1")].Name.Trim());

        Play("Alice", "2001");
        OpenSocial();
        Tab(Social.SubPageConfirmRequests);
        Do(() => Social.SubPageConfirmRequests.ButClickConfirmRequestFromFtiends(0));
        SceneRunner.Wait(1);
        Assert.Equal("Bob", Social.Friends[FriendIndex("2")].Name.Trim());
        Assert.Empty(Errors);
    }

    [Fact]
    public void RequestsNeedLevel5ToAcceptAndCanBeRefusedOrWithdrawn()
    {
        TwoPlayers(0, 0);
        Play("Alice", "2001");
        OpenSocial();
        // An unreadable code fails with no outgoing request.
        InviteByCode("zz");
        Assert.Equal("ShortMsg/Failure", Message);
        Assert.Equal("0", Social.SubPageOutRequests.LabItemsCount.text);
        // Sends a request that the second player then finds in their incoming list.
        InviteByCode("3");

        Play("Bob", "2002");
        OpenSocial();
        Tab(Social.SubPageInRequests);
        // At level 0 the request cannot be accepted, so Need5Level is shown.
        Do(() => Social.SubPageInRequests.ButClickConfirmRequestFromFtiends(0));
        Assert.Equal("ShortMsg/Need5Level", Message);
        // Refusing takes the delete click and then its confirmation.
        Do(() => Social.SubPageInRequests.ButClickDelRequestFromFtiends(0));
        Do(Social.SubPageInRequests.ButClickConfirmDelRequestFromFtiends);
        SceneRunner.Wait(1);
        Assert.Equal("0", Social.SubPageInRequests.LabItemsCount.text);

        // Alice invites again, then withdraws it before Bob sees it.
        Play("Alice", "2001");
        OpenSocial();
        // The refusal also clears the sender's outgoing list.
        Assert.Equal("0", Social.SubPageOutRequests.LabItemsCount.text);
        InviteByCode("3");
        Tab(Social.SubPageOutRequests);
        // The request is withdrawn by the code it was sent to and uid "2".
        Do(() => Social.SubPageOutRequests.ButClickDelRequestToFtiends("3", "2"));
        Do(Social.SubPageOutRequests.ButClickConfirmDelRequestToFtiends);
        SceneRunner.Wait(1);
        Assert.Equal("0", Social.SubPageOutRequests.LabItemsCount.text);
        // Each withdrawal is counted: one here.
        Assert.Equal(1, GE.Game.DelOutRequests);

        Play("Bob", "2002");
        OpenSocial();
        // After the withdrawal the recipient sees no request and no new friend.
        Assert.Equal("0", Social.SubPageInRequests.LabItemsCount.text);
        Assert.Equal(-1, FriendIndex("1"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void VkSignsInFindsAPlayerByNameInvitesAndSharesOnTheWall()
    {
        StringWriter log = new StringWriter();
        // The server log is captured into a synchronized writer so its writes are thread-safe,
        // then checked for the wall post.
        StartServer().Log = TextWriter.Synchronized(log);
        // The VK identity is set on the server before each VK login, and each new identity gets
        // the next uid.
        Server.VkUserId = "1001";
        Server.VkUserName = "Carol Vk";
        Play("Carol", "2001");
        PlayTutorial();
        Do(GE.Navigation.GoToSocPageSubSocials);
        Do(GE.GUI.PageSocial.SocSubSocials.ButClickVkLogin);
        SceneRunner.Wait(1);
        Assert.Equal("1", GE.Soc.UID);
        Play("Carol", "2001");
        OpenSocial();
        // After a restart the user name comes from VK.
        Assert.Equal("Carol Vk", GE.Soc.UserName);

        Server.VkUserId = "1002";
        Server.VkUserName = "Dave Vk";
        Play("Dave", "2002");
        Do(GE.Navigation.GoToSocPageSubSocials);
        Do(GE.GUI.PageSocial.SocSubSocials.ButClickVkLogin);
        SceneRunner.Wait(1);
        Assert.Equal("2", GE.Soc.UID);
        Do(() => Social.GoToSubPageInviteVk());
        // A lowercase part of the name finds "Carol Vk".
        Social.SubPageInvite.PartName.value = "carol";
        Do(Social.SubPageInvite.ButClickFindFriends);
        SceneRunner.Wait(1);
        Assert.Equal("Carol Vk", Label(Social.SubPageInvite.RootList.GetChild(0), "Name"));
        Do(() => Social.SubPageInvite.ButClickSendInvite(0));
        Do(Social.SubPageInvite.ButClickConfirmSendInvite);
        SceneRunner.Wait(1);
        Assert.Equal("ShortMsg/SendInviteSuccessed", Message);
        Assert.Equal("Carol Vk", Label(Social.SubPageOutRequests.RootList.GetChild(0), "Name"));

        Do(GE.Soc.ShareInVk);
        SceneRunner.Wait(11);
        // The wall post goes out for the signed-in VK user after the share's wait.
        Assert.Contains("/vk/method/wall.post owner_id=1002", log.ToString());
        Assert.Empty(Errors);
    }
}

public class FriendsBonusTests : SocialScene
{
    [Fact]
    public void EachFriendGivesOnceADayAndANewDayResetsTheTakes()
    {
        // No server is started; the friend rows here come from bots.
        Play("Alice", "2001");
        PlayTutorial();
        LevelUp(20);
        Play("Alice", "2001");
        Do(GE.Navigation.GoBackFriendsInterplay);
        int bot = FriendIndex("-2");
        GUIItemFriendInterPlay row = GE.GUI.PageFriendsInterplay.FriendItems.First(i => i.m_Index == bot);
        // The button text equals the points a take gives.
        Assert.Equal("38", row.m_ButtonText.text);
        long points = GE.Player.SpeedUpPoints;
        Do(() => GE.GUI.PageFriendsInterplay.ButtonItemClick(bot));
        Assert.Equal(points + 38, GE.Player.SpeedUpPoints);
        Assert.Equal("4", GE.GUI.PageFriendsInterplay.m_Counts.text);
        Assert.False(row.m_Button.activeSelf);

        // The social page builds the lists again: the old rows leave them at once, out of the places.
        GE.Navigation.GoToSocPage();
        Assert.Equal(3, GE.GUI.PageFriendsInterplay.RootList.childCount);
        SceneRunner.Frame();
        Assert.Equal("2", Label(Social.SocSubPageLevelLeaders.FriendItems[Social.PlayerIndex], "Place"));
        Assert.Equal("3", Label(Social.SocSubPage2048Leaders.FriendItems[Social.PlayerIndex], "Place"));

        // The take survives a restart: the button stays hidden and the count stays 4.
        Play("Alice", "2001");
        Do(GE.Navigation.GoBackFriendsInterplay);
        Assert.False(GE.GUI.PageFriendsInterplay.FriendItems.First(i => i.m_Index == bot).m_Button.activeSelf);
        Assert.Equal(4, GE.FriendsInterplay.m_Counts);

        Application.Quit();
        // Written after the quit, so the quit's save does not overwrite it. Day % 28 + 1 is never
        // today: day 5 gives 6, 28 gives 1, 31 gives 4.
        PlayerPrefs.SetInt("LastRunDay", DateTime.Now.Day % 28 + 1);
        PlayerPrefs.Save();
        Play("Alice", "2001");
        Do(GE.Navigation.GoBackFriendsInterplay);
        // The next start counts as a new day, so the button is active again and the count reads 5.
        Assert.True(GE.GUI.PageFriendsInterplay.FriendItems.First(i => i.m_Index == bot).m_Button.activeSelf);
        Assert.Equal("5", GE.GUI.PageFriendsInterplay.m_Counts.text);
        Assert.Empty(Errors);
    }
}

public class ShareTests : SocialScene
{
    [Fact]
    public void SharingPostsTheGameAndGivesALicenceAndTicketsOnce()
    {
        Play("Alice", "2001");
        PlayTutorial();
        // The starting post count and tickets, so the checks below measure only this share.
        int posts = FB.FeedPosts.Count;
        int tickets = GE.Player.Tickets;
        Do(GE.Soc.ShareInFb);
        Assert.Equal(posts + 1, FB.FeedPosts.Count);
        // The post links to the game's application link.
        Assert.Equal(GE.Soc.ApplicationLink, FB.FeedPosts.Last()["link"]);
        // The reward arrives after the wait: one licence, 4 tickets and the popup.
        SceneRunner.Wait(11);
        Assert.Equal(1, GE.Player.LicenseAutoSend);
        Assert.Equal(tickets + 4, GE.Player.Tickets);
        Assert.True(GE.GUI.PageSocial.PopupGetFreeLicenseItemShare.activeSelf);

        // A second share posts again but gives no further licence or tickets.
        Do(GE.Soc.ShareInFb);
        SceneRunner.Wait(11);
        Assert.Equal(posts + 2, FB.FeedPosts.Count);
        Assert.Equal(1, GE.Player.LicenseAutoSend);
        Assert.Equal(tickets + 4, GE.Player.Tickets);
        Assert.Empty(Errors);
    }
}
