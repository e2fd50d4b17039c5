using AdNetwork;
using GameAnalyticsSDK;
using UnityEngine;

namespace SecretIO
{
    public class AdManager : MonoBehaviour
    {
        public static AdManager instance = null;

        public enum IncentivizedAdType { BiggerBase }

        public delegate void IncentivizedAdEvent(IncentivizedAdType adTag, bool success);
        public static event IncentivizedAdEvent OnIncentivizedAdWatched;

        public delegate void NoAdsEvent();
        public static event NoAdsEvent OnNoAdsPurchased;

        [SerializeField] private string appKey = "landix-app";
        [SerializeField] private string interstitialPlacement = "interstitial";
        // Seconds counted from the first game after an interstitial before the next one may be
        // shown: the menu asks after games over 15 s, and such a game may show one.
        [SerializeField] private float interstitialGap = 15f;

        private bool counting;
        private float countDownStart;

        public bool NoAds { get { return PlayerPrefs.GetInt("NoAds", 0) == 1; } }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }

            if (!Ads.IsInitialized)
            {
                Ads.Initialize(appKey);
            }
            if (!NoAds)
            {
                InterstitialFetch();
            }
            IncentivizedAdFetch(IncentivizedAdType.BiggerBase);
        }

        public void PurchaseNoAds()
        {
            PlayerPrefs.SetInt("NoAds", 1);
            GameAnalytics.NewDesignEvent("NoAdsPurchased");
            if (OnNoAdsPurchased != null)
            {
                OnNoAdsPurchased();
            }
        }

        // Called when a game starts; a running countdown is not restarted, so the gap counts the
        // time since the first game after the last interstitial.
        public void StartCountDown()
        {
            if (!counting)
            {
                counting = true;
                countDownStart = Time.realtimeSinceStartup;
            }
        }

        private void InterstitialFetch()
        {
            if (!Ads.IsReady(AdType.Interstitial, interstitialPlacement))
            {
                Ads.Load(AdType.Interstitial, interstitialPlacement);
            }
        }

        // Returns true when a ready interstitial is shown: it counts as shown once Show is called, as
        // the network reports the ad's close only after the ad.
        public bool ShowInterstitialAd()
        {
            if (NoAds || !counting || Time.realtimeSinceStartup - countDownStart < interstitialGap)
            {
                return false;
            }

            if (!Ads.IsReady(AdType.Interstitial, interstitialPlacement))
            {
                InterstitialFetch();
                return false;
            }

            Ads.Show(AdType.Interstitial, interstitialPlacement, null);
            counting = false;
            GameAnalytics.NewDesignEvent("InterstitialShowed");
            InterstitialFetch();
            return true;
        }

        public bool IsIncentivizedAdAvaiable(IncentivizedAdType adType)
        {
            return Ads.IsReady(AdType.Rewarded, adType.ToString());
        }

        public void IncentivizedAdFetch(IncentivizedAdType adType)
        {
            if (!IsIncentivizedAdAvaiable(adType))
            {
                Ads.Load(AdType.Rewarded, adType.ToString());
            }
        }

        // The result is always reported, also when no ad was ready, so the caller can update its
        // buttons.
        public void ShowIncentivizedAd(IncentivizedAdType adType)
        {
            if (!IsIncentivizedAdAvaiable(adType))
            {
                IncentivizedAdFetch(adType);
                IncentivizedAdWatched(adType, false);
                return;
            }

            Ads.Show(AdType.Rewarded, adType.ToString(), result => IncentivizedAdWatched(adType, result == ShowResult.Finished));
        }

        private void IncentivizedAdWatched(IncentivizedAdType adType, bool success)
        {
            GameAnalytics.NewDesignEvent("IncentivizedAd-" + adType + (success ? "-Success" : "-Fail"));
            if (EventManager.instance != null)
            {
                EventManager.instance.EndOfWatchAd(adType.ToString(), success);
            }
            if (OnIncentivizedAdWatched != null)
            {
                OnIncentivizedAdWatched(adType, success);
            }
        }
    }
}
