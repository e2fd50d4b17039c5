/*
 * Drives the game scene through the Do, Launch and Engine helpers of SceneTest to check sharing,
 * outside links, the rate popup, cross promotion and first-open reports. Each test reads its
 * results from recorded sinks: UM_ShareUtility.Shares, Device.OpenedUrls,
 * GameAnalytics.DesignEvents, PlayerPrefs and the request log of StandInServer, which Logged
 * counts. Some tests start StandInServer and switch Engine to real time, so Dispose undoes both
 * for the tests that follow. Each Launch begins a new session, and Logged uses session numbers to
 * tell one launch's requests from another's.
 */
using System;
using System.Linq;
using SecretIO;
using UnityEngine;
using GameAnalyticsSDK;
using Xunit;

public class SharingTests : SceneTest
{
    /// <summary>
    /// RealTime is turned off before the base teardown. The server is stopped and PromoImagePath
    /// restored after it. The promotion test points that path at a missing image, so without the
    /// reset a later test would get no promotion.
    /// </summary>
    public override void Dispose()
    {
        Engine.RealTime = false;
        base.Dispose();
        StandInServer.Stop();
        StandInServer.PromoImagePath = "/img/promo.png";
    }

    // Requests of the constructor's launch (session 1, made before any server ran) are left out.
    static int Logged(string prefix, int session = 0)
    {
        // Counting runs under a lock on the log list itself. The leading space in " session="
        // keeps session 3 from matching a line ending in "session=13". With session 0, every
        // session except 1 is counted.
        lock (StandInServer.Log) return StandInServer.Log.Count(l => l.StartsWith(prefix) && !l.EndsWith(" session=1")
            && (session == 0 || l.EndsWith(" session=" + session)));
    }

    [Fact]
    public void SharesOfTheLastScoreAndTheHighscoreReachTheShareSheet()
    {
        // The score is set to 90 and then 42, so the last score is 42 while the highscore stays
        // 90, as the third share shows.
        ScoreManager.instance.LastScore = 90;
        ScoreManager.instance.LastScore = 42;
        ScoreManager.instance.OnlineLastScore = 7;
        UM_ShareUtility.Shares.Clear();
        string caption = LanguageHandler.language.share.caption, url = UIScreenController.instance.storePageURL;

        Do("click ShareLastScoreButton");
        // In a multiplayer game the last-score share carries OnlineLastScore, 7, instead of 42.
        Values.instance.GameType = GameType.Multi;
        Do("click ShareLastScoreButton");
        Values.instance.GameType = GameType.Single;
        string shown = Do("click ShareHighscoreButton");

        // Only the highscore share attaches an image, and its text puts a space before the URL,
        // where the last-score texts join the URL directly.
        Assert.Equal(3, UM_ShareUtility.Shares.Count);
        Assert.Equal("media: " + caption + " | " + string.Format(LanguageHandler.language.share.lastScore, 42) + url, UM_ShareUtility.Shares[0]);
        Assert.Equal("media: " + caption + " | " + string.Format(LanguageHandler.language.share.lastScore, 7) + url, UM_ShareUtility.Shares[1]);
        Assert.StartsWith("media: " + caption + " | " + string.Format(LanguageHandler.language.share.bestScore, 90) + " " + url + " [image ", UM_ShareUtility.Shares[2]);
        // Exactly one PNG lands in the shared folder, so the highscore screenshot is written once.
        Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(Data, "shared"), "*.png"));
        Assert.Contains("PRELOADER hidden", shown);
    }

    [Fact]
    public void PagesAndLeaderboardOpen()
    {
        // The Facebook button opens the app link first and then, within 1.5 seconds of game time,
        // the web page.
        Do("click FacebookButton", "wait 1.5");
        Assert.Equal(new[] { "fb://page/000000000000000", "https://www.facebook.com/examplegame/" }, Device.OpenedUrls);

        // The app link opened the Facebook app (the game was left): no web page after it.
        Device.OpenedUrls.Clear();
        Do("click FacebookButton", "pause", "resume", "wait 1.5");
        Assert.Equal(new[] { "fb://page/000000000000000" }, Device.OpenedUrls);

        // A pause before the click is not the app link opening: the web page follows.
        Device.OpenedUrls.Clear();
        Do("pause", "resume", "click FacebookButton", "wait 1.5");
        Assert.Equal(2, Device.OpenedUrls.Count);

        Device.OpenedUrls.Clear();
        Do("click TwitterButton");
        Assert.Equal(new[] { "https://twitter.com/" }, Device.OpenedUrls);

        // With the recorded best scores cleared under their lock, the leaderboard output shows 55,
        // the score just set.
        lock (Social.BestScores) Social.BestScores.Clear();
        ScoreManager.instance.LastScore = 55;
        Assert.Contains("landix_highscore: 55", Do("click LeaderboardButton"));
    }

    [Fact]
    public void EachRateAnswerKeepsItsStatus()
    {
        // This Launch is session 2, but the rate popup has counted only one session so far.
        Launch();
        Assert.Equal(2, UIScreenController.instance.SessionCount);
        Assert.Equal(1, RatePopup.instance.RateSessionCount);
        // A past remind date lets the test see that declining rewrites it to today.
        RatePopup.instance.RemindDate = "1/1/2000";

        Assert.Contains("RATE DIALOG", Do("click RateButton"));
        // Declining sets the status to Remind, raises RateSessionCount from 1 to 2 and stores
        // today's date in M/d/yyyy form.
        Do("answer DECLINED");
        Assert.Equal(RatePopup.RatePopupStatus.Remind, RatePopup.instance.RateStatus);
        Assert.Equal(2, RatePopup.instance.RateSessionCount);
        Assert.Equal(DateTime.Now.ToString("M/d/yyyy"), RatePopup.instance.RemindDate);

        Do("click RateButton", "answer REMIND");
        Assert.Equal(RatePopup.RatePopupStatus.Ignore, RatePopup.instance.RateStatus);

        Device.OpenedUrls.Clear();
        // Only the RATED answer opens the store's rate URL.
        Do("click RateButton", "answer RATED");
        Assert.Equal(RatePopup.RatePopupStatus.Showed, RatePopup.instance.RateStatus);
        Assert.Equal(new[] { UIScreenController.instance.storePageURLRate }, Device.OpenedUrls);

        // After a rating, a relaunch keeps the Showed status and leaves RateSessionCount at 2.
        Launch();
        Assert.Equal(RatePopup.RatePopupStatus.Showed, RatePopup.instance.RateStatus);
        Assert.Equal(2, RatePopup.instance.RateSessionCount);
    }

    // A round of the player that ends on the main menu (the share popup, if the rank opened it, is closed).
    static void PlayRound()
    {
        Do("click PlayButton", "key UpArrow");
        // RunUntil waits up to 120 for the round to return to the main menu and fails the test if
        // it does not.
        Assert.True(Engine.RunUntil(() => UIScreenController.instance.CurrentScreenType == UIScreenType.Main, 120));
        Do("click ShareScreenshotCloseButton");
    }

    [Fact]
    public void RatePopupOpensAfterARoundOnceEnoughSessionsPassed()
    {
        ScoreManager.instance.LastScore = 200;
        PopupController.instance.ChangeControllerShowed = true;
        for (int session = 2; session <= 3; session++)
        {
            Launch();
            // minGameTime is set to 0 after each Launch so that a round this short still qualifies
            // for the popup.
            LandixScene.Set(Values.instance.rate, "minGameTime", 0);
            // Events are cleared so that each session's check sees only its own round.
            GameAnalytics.DesignEvents.Clear();
            PlayRound();
            // rate.AfterSession is 2: one session since the first launch is too few.
            Assert.Equal(session == 3, GameAnalytics.DesignEvents.Contains("RateMyApp_PopupRate"));
        }
    }

    [Fact]
    public void PromotionShowsItsButtonAndALaterLaunchUsesTheCachedImage()
    {
        // Real time lets the server's replies arrive while RunUntil waits.
        StandInServer.Start(LobbyPort, PromoPort);
        Engine.RealTime = true;
        Launch();
        CrossPromotionButton promo = UnityEngine.Object.FindObjectOfType<CrossPromotionButton>();
        RectTransform button = (RectTransform)promo.button.transform;
        // The button counts as shown once it has slid in to x 0.
        Assert.True(Engine.RunUntil(() => button.anchoredPosition.x == 0, 10));
        Assert.Equal("Landix Squares", promo.appName.text);
        Assert.Equal(64, promo.appIcon.sprite.texture.width);
        // The cache key ends in the image's name, so the 404 case below checks the key built from
        // "gone".
        const string cacheKey = "com.landix.squares-promo-1";
        Assert.True(PlayerPrefs.HasKey(cacheKey));

        Device.OpenedUrls.Clear();
        Do("click CrossPromotionButton");
        Assert.True(Engine.RunUntil(() => Device.OpenedUrls.Count > 0, 10));
        Assert.Equal("http://203.0.113.10/app/com.landix.squares", Device.OpenedUrls[0]);
        // The click is reported to the server once, along with its target app.
        Assert.Equal(1, Logged("promo action: click target=com.landix.squares"));

        // The cached image stands in for the download: a 3x3 picture under the cache key shows on the next launch.
        Texture2D small = new Texture2D(3, 3);
        // The cache holds a base64 PNG. A width of 3 instead of the downloaded 64 proves the
        // cached copy was used.
        PlayerPrefs.SetString(cacheKey, Convert.ToBase64String(small.EncodeToPNG()));
        Launch();
        promo = UnityEngine.Object.FindObjectOfType<CrossPromotionButton>();
        Assert.True(Engine.RunUntil(() => promo.appIcon.sprite != null, 10));
        Assert.Equal(3, promo.appIcon.sprite.texture.width);

        // An image that cannot be had (404): no promotion is shown and nothing is cached.
        StandInServer.PromoImagePath = "/img/gone.png";
        int shown = 0;
        // The handler counts success events. It is removed before the assertions so that it cannot
        // outlive this test.
        CrossPromotionHandler.CrossPromotionEvent count = result => shown++;
        CrossPromotionHandler.OnCrossPromotionSuccess += count;
        Launch();
        Assert.True(Engine.RunUntil(() => Logged("promo image: /img/gone.png") == 1, 10));
        // The extra half second would catch a success that arrives late.
        Engine.Run(0.5f);
        CrossPromotionHandler.OnCrossPromotionSuccess -= count;
        Assert.Equal(0, shown);
        Assert.False(PlayerPrefs.HasKey("com.landix.squares-gone-1"));
    }

    [Fact]
    public void FirstOpenedIsSentOnceAndAgainAfterAFailedSend()
    {
        // Server down: the sends fail and are left for a later launch.
        Engine.RealTime = true;
        Launch();
        // Turning online on makes the second report, OnlineOpenSended, get attempted as well.
        Values.instance.OnlineEnabled = true;
        Assert.True(Engine.RunUntil(() => PlayerPrefs.HasKey("FirstOpenSended") && PlayerPrefs.HasKey("OnlineOpenSended"), 10));
        // A failed send still writes the key, with 0, so the key's presence alone does not mean
        // the report was sent.
        Assert.Equal(0, PlayerPrefs.GetInt("FirstOpenSended"));
        Assert.Equal(0, PlayerPrefs.GetInt("OnlineOpenSended"));

        StandInServer.Start(LobbyPort, PromoPort);
        Launch();
        Assert.True(Engine.RunUntil(() => PlayerPrefs.GetInt("FirstOpenSended") == 1 && PlayerPrefs.GetInt("OnlineOpenSended") == 1, 10));

        Launch();
        // The third launch waits for its own ads request and then half a second more. A count of 1
        // for each action across sessions 2 and 3 shows that a flag of 1 stops a resend.
        Assert.True(Engine.RunUntil(() => Logged("promo ads: ", UIScreenController.instance.SessionCount) == 1, 10));
        Engine.Run(0.5f);
        Assert.Equal(1, Logged("promo action: FIRST_OPENED"));
        Assert.Equal(1, Logged("promo action: ONLINE_UNLOCKED"));
    }
}
