using AdNetwork;
using GameAnalyticsSDK;
using SecretIO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseAdTests : SceneTest
{
    MainMenuController Menu { get { return Object.FindObjectOfType<MainMenuController>(); } }
    bool WatchAdShown { get { return Menu.watchAdPanel.activeSelf && Menu.watchAdButton.gameObject.activeSelf; } }

    public PurchaseAdTests()
    {
        Ads.ShownAds.Clear();
        GameAnalytics.DesignEvents.Clear();
    }

    // Starts a round from the menu (closing the first session's popups), lets it run, then ends it: the unit
    // dies when the app resumes. With no speed the round lasts about seconds + 1.
    void Round(string button, float seconds)
    {
        Do("click " + button, "click TutorialCloseButton", "click ControllerOkButton");
        Assert.True(Engine.RunUntil(() => UIScreenController.instance.CurrentScreenType == UIScreenType.Game, 10));
        Engine.Run(seconds);
        Do("pause", "resume");
        Assert.True(Engine.RunUntil(() => UIScreenController.instance.CurrentScreenType == UIScreenType.Main, 30));
    }

    [Fact]
    public void NoAdsPurchaseFailsUnpaidAndAPaidOneIsRefusedByTheReceiptCheck()
    {
        try
        {
            string unpaid = Do("click NoAdsButton");
            Assert.Contains("OnPurchaseFailed: FAIL. PurchaseFailureReason: PaymentDeclined", unpaid);
            Assert.Equal(0, PlayerPrefs.GetInt("PurchaseValidated", 0));

            StandInStore.Pay = true;
            Do("click NoAdsButton");
            Assert.Equal(2, PlayerPrefs.GetInt("PurchaseValidated", 0)); // Invalid
            Assert.Contains("NoAds_InvalidPurchase", GameAnalytics.DesignEvents);
            Assert.DoesNotContain("NoAdsPurchased", GameAnalytics.DesignEvents);

            GamePhoDebug.enabled = true;
            string restored = Do("click SettingsButton", "click RestoreButton", "click SettingsOkButton");
            Assert.Contains("Restore item : no_ads", restored); // the Android path sees the receipt, unlocks nothing

            Launch();
            Assert.False(AdManager.instance.NoAds);
            Assert.True(Menu.noAdsButton.gameObject.activeSelf);
        }
        finally { StandInStore.Pay = false; GamePhoDebug.enabled = false; }
    }

    [Fact]
    public void AWatchedRewardedAdStartsARoundWithTheBiggerBase()
    {
        Assert.True(WatchAdShown);
        Do("click WatchAdButton", "click TutorialCloseButton", "click ControllerOkButton");
        Assert.True(Engine.RunUntil(() => UIScreenController.instance.CurrentScreenType == UIScreenType.Game, 10));
        Assert.Contains("Rewarded:BiggerBase", Ads.ShownAds);
        Assert.Equal(10, Values.instance.IncentivizedSize);
        Assert.True(Engine.RunUntil(() => Do("show").Contains("Captured blocks : 100"), 2));
    }

    [Fact]
    public void TheWatchAdPanelComesBackOnlyAfterTheCooldownsGames()
    {
        LandixScene.Set(Values.instance, "playerSpeed", 0f);
        try
        {
            // gaps {2, 3, 5}: each game back at the menu uses up a step; at 0 the panel is back.
            Round("WatchAdButton", 1); // the first watch gives 2: back after 3 games, its own included
            for (int game = 2; game <= 3; game++)
            {
                Assert.False(WatchAdShown);
                Round("PlayButton", 1);
            }
            Assert.True(WatchAdShown);

            Ads.SkipRewarded = true; // a skipped ad starts no round but counts the next gap, 3
            Do("click WatchAdButton");
            Assert.Equal(UIScreenType.Main, UIScreenController.instance.CurrentScreenType);
            Assert.Equal(Values.instance.BaseSize, Values.instance.playerBaseSize);
            for (int game = 1; game <= 4; game++)
            {
                Assert.False(WatchAdShown);
                Round("PlayButton", 1);
            }
            Assert.True(WatchAdShown);
        }
        finally { Ads.SkipRewarded = false; }
    }

    [Fact]
    public void AnInterstitialFollowsGamesOver15SecondsUnlessNoAdsWasBought()
    {
        LandixScene.Set(Values.instance, "playerSpeed", 0f);
        Round("PlayButton", 2);
        Assert.Empty(Ads.ShownAds);
        Round("PlayButton", 16);
        Assert.Equal(new[] { "Interstitial:interstitial" }, Ads.ShownAds);
        Round("PlayButton", 16);
        Assert.Equal(2, Ads.ShownAds.Count);

        AdManager.instance.PurchaseNoAds(); // what a valid receipt would unlock
        Assert.False(Menu.noAdsButton.gameObject.activeSelf);
        Round("PlayButton", 16);
        Assert.Equal(2, Ads.ShownAds.Count);
    }
}
