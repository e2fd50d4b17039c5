/*
 * Central screen switcher and app-session tracker. ChangeScreen stores the previous and new screen
 * type and raises OnScreenChanged, which each screen script handles to show or hide itself. The
 * Open methods are thin wrappers, and several are bound to game events while enabled. Sessions are
 * counted in PlayerPrefs and raised at start and after a return from a pause of 60 seconds or
 * more. The class also sends the player to share, store, rating and social pages.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SceneManagement;

namespace SecretIO
{
    public class UIScreenController : MonoBehaviour
    {
        private UIScreenType previousScreenType;
        private UIScreenType currentScreenType;

        /// <summary>
        /// Screen change event
        /// </summary>
        /// <param name="current"></param>
        /// <param name="previous"></param>
        public delegate void ScreenChangeEvent(UIScreenType current, UIScreenType previous);
        /// <summary>
        /// Static, so screens subscribe without a reference; ChangeScreen checks for no subscribers
        /// before raising it.
        /// </summary>
        public static event ScreenChangeEvent OnScreenChanged;

        public delegate void SessionEvent();
        public static event SessionEvent OnSessionCountChanged;

        public UIScreenType PreviousScreenType
        {
            get { return previousScreenType; }
        }

        public UIScreenType CurrentScreenType
        {
            get { return currentScreenType; }
        }

        /// <summary>
        /// Handlers get the new type first and the old one second. A change to the same type is
        /// still raised with both equal, which LoadingScreen uses for a Loading-to-Loading restart.
        /// </summary>
        public void ChangeScreen(UIScreenType type)
        {
            previousScreenType = currentScreenType;
            currentScreenType = type;

            if (OnScreenChanged != null)
                OnScreenChanged(currentScreenType, previousScreenType);
        }

        /// <summary>
        /// Games started in this session, reset when a new session begins after a long pause.
        /// </summary>
        private float playCount;
        public float PlayCount
        {
            get { return playCount; }
        }

        public static UIScreenController instance = null;
        public string storePageURL = "http://www.google.com";
        public string storePageURLRate = "http://www.google.com";

        /// <summary>
        /// Set at construction and then on every pause, and read when the app resumes.
        /// </summary>
        DateTime pauseTime = DateTime.Now;

        /// <summary>
        /// Besides setting the singleton, this sets up language text, a 60 fps target and DOTween
        /// before any Start runs.
        /// </summary>
        private void Awake()
        {
            // singleton
            if (instance == null)
                instance = this;
            else if (instance != this)
                Destroy(gameObject);

            LanguageHandler.InitializeLanguage();
            Application.targetFrameRate = 60;
            DG.Tweening.DOTween.Init();
        }

        /// <summary>
        /// Stored as 0 or 1, since PlayerPrefs has no bool.
        /// </summary>
        bool FirstOpenSended
        {
            get
            {
                return PlayerPrefs.GetInt("FirstOpenSended", 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt("FirstOpenSended", value ? 1 : 0);
            }
        }

        public int SessionCount
        {
            get
            {
                return PlayerPrefs.GetInt("AppSessionCount", 0);
            }
            // Every set saves the count and raises OnSessionCountChanged. Until the server has
            // accepted it once, it also sends a FIRST_OPENED event, and the callback saves whether
            // it was sent, so a failure retries on the next session.
            private set
            {
                GamePhoDebug.LogError("Session count is updated to " + value);
                PlayerPrefs.SetInt("AppSessionCount", value);

                if (OnSessionCountChanged != null)
                    OnSessionCountChanged();

                if (!FirstOpenSended)
                    StartCoroutine(CrossPromotionHandler.SendEventToServer("FIRST_OPENED", (Application.version), Values.instance.CrossPromotionTimeOut, (bool sended) => { FirstOpenSended = sended; }));
            }
        }

        private void OnEnable()
        {
            EventManager.OnStartGame += OpenGame;
            EventManager.OnBackToMenu += OpenMainMenu;
            EventManager.OnGameOver += OpenGameOver;
            EventManager.OnItemBought += OpenBoughtItem;
            EventManager.OnOpenEntities += OpenEntities;
        }

        private void OnDisable()
        {
            EventManager.OnStartGame -= OpenGame;
            EventManager.OnBackToMenu -= OpenMainMenu;
            EventManager.OnGameOver -= OpenGameOver;
            EventManager.OnItemBought -= OpenBoughtItem;
            EventManager.OnOpenEntities -= OpenEntities;
        }

        private void Start()
        {
            storePageURL = "http://play.google.com/store/apps/details?id=" + Application.bundleIdentifier;
            storePageURLRate = "market://details?id=" + Application.bundleIdentifier;
            // Each launch is a session, so the first launch goes from 0 to 1.
            SessionCount++;
            OpenMainMenu();

            // RatePopup gets the current session as its start when it has none stored yet.
            if (RatePopup.instance.RateSessionCount == 0)
                RatePopup.instance.RateSessionCount = SessionCount;
        }

        /// <summary>
        /// Ons the application pause.
        /// </summary>
        /// <param name="paused">If set to <c>true</c> paused.</param>
        void OnApplicationPause(bool paused)
        {
            // Pausing records the time and sets leftApp, which the Facebook routine reads to see
            // whether an app opened.
            if (paused) // left game
            {
                pauseTime = DateTime.Now;
                leftApp = true;

            }
            else if (!paused && (DateTime.Now - pauseTime).TotalSeconds >= 60)
            {
                // A return after 60 seconds or more counts as a new session and resets the play
                // count; a shorter pause is only logged.
                SessionCount++;
                playCount = 0;
            }
            else if (!paused)
                GamePhoDebug.LogError("Elepsed Time : " + (DateTime.Now - pauseTime).TotalSeconds);
        }

        public void OpenMainMenu()
        {
            ChangeScreen(UIScreenType.Main);
        }

        public void OpenGame()
        {
            playCount++;
            // The event name is the controller type, prefixed by Online in multiplayer, for
            // example OnlinePlay Button-Swipe.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent((Values.instance.GameType == GameType.Multi ? "Online" : string.Empty) + "Play Button-"  + Values.instance.ControllerType);
            ChangeScreen(UIScreenType.Game);
        }
        public void OpenPause()
        {
            ChangeScreen(UIScreenType.Pause);
        }

        public void OpenLoading(string message = null)
        {
            // The message is stored before the change, so LoadingScreen can show it when it
            // handles the Loading event.
            LoadingScreen.instance.SetMessage(message);
            ChangeScreen(UIScreenType.Loading);
        }
        public void OpenGameOver()
        {
            ChangeScreen(UIScreenType.GameOver);
        }
        public void OpenEntities()
        {
            ChangeScreen(UIScreenType.Shop);
        }
        public void OpenSettings()
        {
            ChangeScreen(UIScreenType.Settings);
        }

        public void OpenBoughtItem()
        {
            ChangeScreen(UIScreenType.Item);
        }

        public void ShowLeaderboard()
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ShowLeaderboard");
            SocialPlatformsManager.instance.ShowLeaderboard();
        }

        public void SoundToggle()
        {
            SoundManager.instance.SoundToggle();
        }

        /// <summary>
        /// Opens the facebook page.
        /// </summary>
        public void OpenFacebookPage()
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("OpenFacebookPage");
            // One attempt runs at a time, and a click during the one-second wait is ignored.
            if (!facebookPageOppening)
                StartCoroutine(OpenFacebookPageRoutine());
        }

        bool leftApp;
        bool facebookPageOppening;

        IEnumerator OpenFacebookPageRoutine()
        {
            facebookPageOppening = true;
            // Only a pause after this app link counts as having opened it.
            leftApp = false;
            Application.OpenURL("fb://page/000000000000000");
            yield return new WaitForSeconds(1);

            // If the app paused within a second, the page app took over; otherwise the web page is
            // opened.
            if (leftApp)
            {
                leftApp = false;
            }
            else
                Application.OpenURL("https://www.facebook.com/examplegame/");

            facebookPageOppening = false;
        }

        /// <summary>
        /// Opens the twitter page.
        /// </summary>
        public void OpenTwitterPage()
        {
            Application.OpenURL("https://twitter.com/");
        }

        /// <summary>
        /// Opens the store page.
        /// </summary>
        public void OpenStorePage()
        {
            RatePopup.instance.ShowPopup();
        }

        /// <summary>
        /// Shares the last score.
        /// </summary>
        public void ShareLastScore()
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Share Last Score");
            // Single and multiplayer use the same text, filled with the single or online last
            // score, followed by the store link.
            if (Values.instance.GameType == GameType.Single)
                UM_ShareUtility.ShareMedia(LanguageHandler.language.share.caption, string.Format(LanguageHandler.language.share.lastScore, ScoreManager.instance.LastScore) + storePageURL);
            else
                UM_ShareUtility.ShareMedia(LanguageHandler.language.share.caption, string.Format(LanguageHandler.language.share.lastScore, ScoreManager.instance.OnlineLastScore) + storePageURL);
        }

        /// <summary>
        /// Shares the highscore.
        /// </summary>
        public void ShareHighscore()
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Share Highscore");
            StartCoroutine(ShareHighscoreWithSS());
        }

        IEnumerator ShareHighscoreWithSS()
        {
            MNP.ShowPreloader(LanguageHandler.language.shareLoading.title, LanguageHandler.language.shareLoading.message);

            // The preloader is hidden both when the share callback arrives and after ShareMedia.
            // The handler removes itself after one call, and is never added twice.
            AndroidSocialGate.OnShareIntentCallback -= AndroidSocialGate_OnShareIntentCallback;
            AndroidSocialGate.OnShareIntentCallback += AndroidSocialGate_OnShareIntentCallback;
            // Waits for the screenshot coroutine so the texture is ready before sharing.
            yield return StartCoroutine(CaptureScreenshot.instance.TakeScreenshotCoroutine());
            if(Values.instance.GameType == GameType.Single)
            UM_ShareUtility.ShareMedia(LanguageHandler.language.share.caption, string.Format(LanguageHandler.language.share.bestScore, ScoreManager.instance.Highscore) + " " + storePageURL, CaptureScreenshot.instance.screenshotTexture);
            else UM_ShareUtility.ShareMedia(LanguageHandler.language.share.caption, string.Format(LanguageHandler.language.share.bestScore, ScoreManager.instance.OnlineHighscore) + " " + storePageURL, CaptureScreenshot.instance.screenshotTexture);
            MNP.HidePreloader();
        }

        private void AndroidSocialGate_OnShareIntentCallback(bool result, string package)
        {
            AndroidSocialGate.OnShareIntentCallback -= AndroidSocialGate_OnShareIntentCallback;
            MNP.HidePreloader();
        }
    }
}
