/*
 * Tests the game's pages and windows: options, the referral code and frame counter, the quick menu
 * and links, the news mark, and the rate prompt. It also covers short messages, back-key
 * navigation, notifications on pause and the no-ads purchase. A handler attached in the
 * constructor copies every Unity log message into Logs, and Dispose detaches it. Tests detect
 * opened links, notification calls and similar side effects by matching those log lines. Back
 * presses Escape for one frame, and NewsHtml reads the news window's rendered HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OnePF;
using UnityEngine;
using Xunit;

public class ScreensTests : GameScene, IDisposable
{
    /// <summary>
    /// Every message logged since construction or the last Clear, in order. Tests match on the
    /// exact text.
    /// </summary>
    readonly List<string> Logs = new List<string>();

    public ScreensTests() { Application.logMessageReceived += OnAnyLog; }

    void OnAnyLog(string message, string stackTrace, LogType type) { Logs.Add(message); }

    /// <summary>
    /// The class lists IDisposable itself, so disposal through the interface calls this method. The
    /// static log event is detached before the base cleanup, so a finished test stops collecting
    /// messages.
    /// </summary>
    public new void Dispose()
    {
        Application.logMessageReceived -= OnAnyLog;
        base.Dispose();
    }

    /// <summary>The back button: Escape down for one frame.</summary>
    static void Back()
    {
        // The key is pressed and one frame run, so the back action is taken once.
        SceneRunner.PressKey(KeyCode.Escape);
        SceneRunner.Frame();
    }

    static string NewsHtml()
    {
        // Reads News's private instance field "ui" by reflection; if that field is absent,
        // GetField returns null and GetValue throws.
        object ui = typeof(News).GetField("ui", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GE.GUI.WindowNews.m_NewsObj);
        return ((PowerUI.WorldUI)ui).document.innerHTML;
    }

    [Fact]
    public void TheOptionsKeepTheVolumesAndTheLanguageOverARestart()
    {
        Start();
        PlayTutorial();
        Do(GE.Navigation.GoToMainMenuPage);
        Do(GE.Navigation.GoToOptionsPage);
        TPageOptions options = GE.GUI.PageOptions;

        options.MusicVolume.value = 0.25f;
        options.SoundsVolume.value = 0.5f;
        options.LangList.value = "Русский";
        // One frame lets the sliders and the list apply their values to the audio sources and the
        // localization.
        SceneRunner.Frame();
        Assert.Equal(0.25f, GE.Audio.Music.volume);
        // The generator's source follows the sounds volume.
        Assert.Equal(0.5f, GE.Audio.Gererator.volume);
        Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
        Back();
        Assert.Equal(TGuiPageType.MainMenu, GE.GUI.CurPage);
        // Back from options reaches the main menu without opening the rate window.
        Assert.False(GE.GUI.WindowRateGame.gameObject.activeSelf);

        Restart();
        Assert.Equal(0.25f, GE.Audio.Music.volume);
        Assert.Equal(0.5f, GE.Audio.Sounds.volume);
        Do(GE.Navigation.GoToOptionsPage);
        Assert.Equal("Русский", options.LangList.value);
        Assert.Equal(0.5f, options.SoundsVolume.value);
        Do(GE.Navigation.GoToNewsWindow);
        // The news HTML must equal the Russian news text, so the restored language also reaches
        // the news window.
        Assert.Equal(GE.GUI.WindowNews.m_NewsObj.WebNewsRus.text, NewsHtml());
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheOptionsShowThePlayersCode_TheFrameCounterShowsForDeveloperUidsOnly()
    {
        // The server is needed for the login below to return a uid.
        StartServer();
        TLoader loader = Start();
        PlayTutorial();
        // Before sign-in the counter is hidden and the uid is not a developer uid.
        Assert.False(loader.m_FPS.activeSelf);
        Assert.DoesNotContain(GE.Soc.UID, GE.Game.m_DeveloperUIDs);

        Do(GE.Soc.fb.Login);
        SceneRunner.Wait(1);
        Assert.Equal("1", GE.Soc.UID);
        Do(GE.Navigation.GoToMainMenuPage);
        Do(GE.Navigation.GoToOptionsPage);
        Assert.True(GE.GUI.PageOptions.ContentRefCode.activeSelf);
        // The referral label shows uid 1 encoded in Base58.
        Assert.Equal(B58.EncodeBase58(1), GE.GUI.PageOptions.LabRefCode.text);

        // Only the loader returned by this restart, started with the signed-in uid, is expected to
        // show the counter.
        loader = Restart();
        Assert.True(loader.m_FPS.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheQuickMenuGoesBackWhereItCameFrom_TheMenuLinksOpenTheirPages()
    {
        Start();
        PlayTutorial();
        Do(GE.Navigation.GoBackToMapAndUnselect);
        Do(GE.Navigation.GoToQuickMenu);
        Assert.Equal(TGuiPageType.QuickMenu, GE.GUI.CurPage);
        // Pause is set on purpose, so the next check shows that leaving the quick menu clears it.
        GE.Game.Pause = true;
        Do(GE.GUI.PageQuickMenu.GoBackFromQuickMenu);
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        Assert.False(GE.Game.Pause);

        Do(GE.Navigation.GoToMainMenuPage);
        Do(GE.GUI.PageMainMenu.ButClickOpenFBLink);
        Do(GE.GUI.PageMainMenu.ButClickOpenVKLink);
        // Opening a link is seen only through the "OpenURL:" line it logs.
        Assert.Contains("OpenURL: https://www.facebook.com/examplegame/", Logs);
        Assert.Contains("OpenURL: https://vk.com/examplegame", Logs);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheNewsMarkLightsForNewNews_TheWindowShowsTheNewsAndOkClearsTheMark()
    {
        StartServer();
        Start();
        // Half a second lets the server's news answer arrive before the mark is checked.
        SceneRunner.Wait(0.5f);
        Assert.True(GE.GUI.WindowNews.ExclamPoint.activeSelf);

        Do(GE.Navigation.GoToNewsWindow);
        Assert.True(GE.GUI.WindowNews.gameObject.activeSelf);
        Assert.True(GE.GUI.WindowNews.m_NewsObj.m_Root.activeSelf);
        // Without a language change, the window shows the English news text.
        Assert.Equal(GE.GUI.WindowNews.m_NewsObj.WebNewsEng.text, NewsHtml());
        Do(GE.GUI.WindowNews.ButOkClick);
        Assert.False(GE.GUI.WindowNews.gameObject.activeSelf);
        Assert.False(GE.GUI.WindowNews.ExclamPoint.activeSelf);

        // After a restart the mark stays off, so the read news is remembered across runs.
        Restart();
        SceneRunner.Wait(0.5f);
        Assert.False(GE.GUI.WindowNews.ExclamPoint.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void BackOnTheMainMenuAsksToRateUntilRated_ThenSavesAndQuits()
    {
        Start();
        PlayTutorial();
        Do(GE.Navigation.GoToMainMenuPage);
        // While the game is not rated, back on the main menu opens the rate window instead of
        // quitting.
        Back();
        Assert.True(GE.GUI.WindowRateGame.gameObject.activeSelf);
        // Closing the rate window still asks the application to quit.
        Do(GE.GUI.WindowRateGame.ClickCloseBut);
        Assert.True(SceneRunner.QuitRequested);

        Restart();
        Assert.False(GE.Game.IsRate);
        Back();
        // Rating opens a market link, closes the window and does not quit.
        Do(GE.GUI.WindowRateGame.ClickRateBut);
        Assert.Contains(Logs, l => l.StartsWith("OpenURL: market://"));
        Assert.False(GE.GUI.WindowRateGame.gameObject.activeSelf);
        Assert.False(SceneRunner.QuitRequested);
        // Money is changed after rating, so the quit below can be checked to save the latest
        // state.
        int money = (int)GE.Player.Money + 7;
        GE.Player.Money = money;
        // Once rated, back on the main menu quits at once with no window.
        Back();
        Assert.False(GE.GUI.WindowRateGame.gameObject.activeSelf);
        Assert.True(SceneRunner.QuitRequested);

        Restart();
        Assert.True(GE.Game.IsRate);
        Assert.Equal(money, GE.Player.Money);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheShortMessageShowsEachTypesText_AGameMessageShowsForAWhile()
    {
        Start();
        EMsgType[] types = (EMsgType[])Enum.GetValues(typeof(EMsgType));
        List<string> texts = new List<string>();
        foreach (EMsgType type in types)
        {
            // Each message type is shown with the same appended argument.
            Do(() => GE.GUI.WindowShortMsg.ShowMessage(type, " 42"));
            Assert.True(GE.GUI.WindowShortMsg.gameObject.activeSelf);
            texts.Add(GE.GUI.WindowShortMsg.Msg.text);
        }
        // Every text must be "ShortMsg/" plus a key plus the argument. A distinct count equal to
        // the number of types means each type has a key of its own.
        Assert.All(texts, t => Assert.Matches("^ShortMsg/.+ 42$", t));
        Assert.Equal(types.Length, texts.Distinct().Count());

        Do(() => GE.GameMsg.AddMsg(TMessage.NotEnoughMoney));
        Assert.True(GE.GameMsg.MsgLabel.gameObject.activeSelf);
        Assert.Equal("Messages/NotEnoughMoney", GE.GameMsg.MsgLabel.text);
        // After three seconds the game message label is hidden again.
        SceneRunner.Wait(3);
        Assert.False(GE.GameMsg.MsgLabel.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheBackKeyClosesTheWindowOrGoesBackFromThePage()
    {
        Start();
        // Back before the tutorial does not open the rate window.
        Back();
        Assert.False(GE.GUI.WindowRateGame.gameObject.activeSelf);
        PlayTutorial();
        Do(GE.Navigation.GoBackToMapAndUnselect);

        // From the Game page back opens the quick menu, and back again returns to Game.
        Back();
        Assert.Equal(TGuiPageType.QuickMenu, GE.GUI.CurPage);
        Back();
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        Do(GE.Navigation.GoToPlayerPage);
        Back();
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        Do(GE.Navigation.GoToGeneratorPage);
        // Back from the generator page goes to the quick menu, while back from the player page
        // went to Game.
        Back();
        Assert.Equal(TGuiPageType.QuickMenu, GE.GUI.CurPage);
        Do(() => GE.Gameplay.CellClick(new Vector2Int(2, 2)));
        Back();
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);

        Do(() => GE.GUI.WindowShortMsg.ShowMessage(EMsgType.Error));
        // With a short message open, back closes only the window and the page stays on Game.
        Back();
        Assert.False(GE.GUI.WindowShortMsg.gameObject.activeSelf);
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);

        Do(GE.Navigation.GoToOptionsPage);
        // Options opened from the Game page return to Game, and no rate window appears.
        Back();
        Assert.Equal(TGuiPageType.Game, GE.GUI.CurPage);
        Assert.False(GE.GUI.WindowRateGame.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PauseSchedulesTheStorageFullAndReminderNotifications_AStartClearsThem()
    {
        Start();
        PlayTutorial();
        int seconds = FactoriesHelper.CalculateSecondsToFullStorage();
        Assert.True(seconds > 0);

        // Cleared so only the calls made by this pause are counted.
        Logs.Clear();
        SceneRunner.Broadcast("OnApplicationPause", true);
        string[] android = Logs.Where(l => l.StartsWith("Android ")).ToArray();
        // Five calls in order: clear the old notifications, schedule the storage-full one at the
        // computed seconds, then reminders at 7, 14 and 28 days in seconds.
        Assert.Equal(5, android.Length);
        Assert.EndsWith(".clearNotifications()", android[0]);
        Assert.EndsWith(", " + seconds + ", 0)", android[1]);
        Assert.EndsWith(", 604800, 0)", android[2]);
        Assert.EndsWith(", 1209600, 0)", android[3]);
        Assert.EndsWith(", 2419200, 0)", android[4]);

        Logs.Clear();
        Restart();
        // Each start clears the scheduled notifications.
        Assert.Contains(Logs, l => l.StartsWith("Android ") && l.EndsWith(".clearNotifications()"));

        // An auto-send factory without auto-charge sends once and stops: no estimate, and no hang.
        for (int grade = 0; grade < 9; grade++) GE.Map.Base.SetResAmount(grade, 0);
        // The store is recalculated after emptying all nine grades, so the estimate starts from an
        // empty store.
        GE.Map.Base.RecalculateStore();
        GE.Map.GetCell(3, 2).Factory.AutoCharge = false;
        Assert.Equal(0, FactoriesHelper.CalculateSecondsToFullStorage());
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheNoAdsPurchaseHidesTheBanner_AndTheAdsCompensationIsGivenOnce()
    {
        Start();
        Assert.True(GE.Ad.Banner.activeSelf);
        // The store keeps the purchase for the process: it is consumed again so other tests start
        // without it.
        Purchase bought = null;
        Action<Purchase> keep = p => bought = p;
        // The handler catches the purchase, so it can be consumed after the checks; it is removed
        // right after the purchase so it stays off the static event.
        OpenIABEventManager.purchaseSucceededEvent += keep;
        // Marked paid before the purchase call, so the store completes it at once.
        OpenIAB.MarkPaid(BillingHelper.SKU_NO_AD);
        Do(() => GE.IAP.PurchaseProduct(BillingHelper.SKU_NO_AD));
        OpenIABEventManager.purchaseSucceededEvent -= keep;
        OpenIAB.consumeProduct(bought);
        // The purchase hides the banner and turns the interstitial flag off.
        Assert.False(GE.Ad.Banner.activeSelf);
        Assert.False(GE.Ad.InterstitialAd);
        Assert.Equal(13, GE.Player.NetReklami);

        int tickets = GE.Player.Tickets, licences = GE.Player.LicenseAutoSend, points = GE.Player.SpeedUpPoints;
        // Entering the game grants the compensation: 2 tickets, 1 licence, 1000 points and the
        // award window.
        Do(GE.GUI.PageMainMenu.ButtonToGame_Click);
        Assert.Equal(tickets + 2, GE.Player.Tickets);
        Assert.Equal(licences + 1, GE.Player.LicenseAutoSend);
        Assert.Equal(points + 1000, GE.Player.SpeedUpPoints);
        Assert.True(GE.GUI.WindowCustomAward.gameObject.activeSelf);

        Do(GE.GUI.WindowCustomAward.ButOkClick);
        // A second compensation check after OK adds nothing, so the tickets stay at the first
        // grant.
        Do(GE.Game.AdsCompensationIfNeed);
        Assert.Equal(tickets + 2, GE.Player.Tickets);
        Assert.False(GE.GUI.WindowCustomAward.gameObject.activeSelf);
        Assert.Empty(Errors);
    }
}
