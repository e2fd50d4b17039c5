/*
 * Runs the main menu: it fills the score table for the selected mode, shows either the play panel
 * or the rewarded-ad panel, and handles the return from a game. On a Game-to-Main screen change it
 * times the game, stores the survival time, and chooses a follow-up popup path (congrats, online
 * unlocked, rank share or rate). It shows an interstitial unless the online-unlocked or rate path
 * set popupState. StartGame goes through the tutorial and controller-choice popups, whose close
 * events lead to OpenGameScreen, which activates one of the two grid managers. watchAdClickCount
 * and countDownForIncentivizedAd pace the rewarded-ad offer and reset when the session count
 * changes.
 */
using System;
using DG.Tweening;
using GameAnalyticsSDK;
using SecretIO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainMenuController : UIScreen
{
    #region Events

    /// <summary>
    /// Raised by ShowAreaConquered and by Start when the congrats popup opens for a maximum score.
    /// </summary>
    public delegate void ConquerEvent();
    public static event ConquerEvent OnAreaConquered;
    /// <summary>
    /// Raised by HandleMultiplayerToggle with the accepted new mode, after the game type and score
    /// table are updated.
    /// </summary>
    public delegate void MultiplayerToggleEvent(bool isOn);
    public static event MultiplayerToggleEvent OnMultiplayerToggleChanged;

    #endregion

    [Space(10)]
    public GameObject scoreTable;

    [Header("Last")] 
    public Text lastLabel;
    public Text lastScoreLabel;
    public Text lastScoreText;
    public Text lastKillLabel;
    public Text lastKillText;
    public Text lastRankLabel;
    public Text lastRankText;
    [Header("Best")]
    public Text bestLabel;
    public Text highscoreLabel;
    public Text highscoreText;
    public Text bestKillLabel;
    public Text bestKillText;
    public Text bestRankLabel;
    public Text bestRankText;

    [Space(20)]

    public Text skinsText;

    public InputField nameInput;

    public Toggle multiplayerToggle;
    public Text singleLabel;
    public Text onlineLabel;

    public GameObject playPanel;
    public Button playButton;

    public GameObject watchAdPanel;
    public Button watchAdButton;
    public Text watchAdNotifier;

    public Button noAdsButton;

    /// <summary>
    /// Seconds the last game lasted, from gameStart to the return to Main; ShowRate and ShowAd
    /// compare it against their minimum game times.
    /// </summary>
    private float gameLenght;
    /// <summary>
    /// Time.time taken when the Game screen becomes current.
    /// </summary>
    private float gameStart;

    public RectTransform newControllerAlert;
    public Text newControllerText;

    public GridManager gridManager;
    public MultiplayerGridManager multiplayerGridManager;

    /// <summary>
    /// Blocks repeated StartGame calls; it is cleared only when the Main screen becomes current
    /// again.
    /// </summary>
    private bool started;
    /// <summary>
    /// Rewarded-ad results received since the last session-count change; used as an index into
    /// Values.instance.incentivizedShowGaps.
    /// </summary>
    private int watchAdClickCount;
    /// <summary>
    /// Number of CanShowIncentivizedAd checks that still return false before the ad panel may be
    /// offered again.
    /// </summary>
    private int countDownForIncentivizedAd;

    /// <summary>
    /// Static events hold references to this component, so every subscription here is removed in
    /// OnDisable; otherwise a disabled menu would still react and handlers would pile up on each
    /// re-enable.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        PopupController.OnPopupClosed += PopupController_OnPopupClosed;
        AdManager.OnIncentivizedAdWatched += AdManager_OnIncentivizedAdWatched;
        UIScreenController.OnSessionCountChanged += UIScreenController_OnSessionCountChanged;
        AdManager.OnNoAdsPurchased += AdManager_OnNoAdsPurchased;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        PopupController.OnPopupClosed -= PopupController_OnPopupClosed;
        AdManager.OnIncentivizedAdWatched -= AdManager_OnIncentivizedAdWatched;
        UIScreenController.OnSessionCountChanged -= UIScreenController_OnSessionCountChanged;
        AdManager.OnNoAdsPurchased -= AdManager_OnNoAdsPurchased;
    }

    /// <summary>
    /// A new session clears the pacing, so the next CanShowIncentivizedAd check can offer the ad at
    /// once if one is loaded.
    /// </summary>
    private void UIScreenController_OnSessionCountChanged()
    {
        countDownForIncentivizedAd = 0;
        watchAdClickCount = 0;
    }

    /// <summary>
    /// Closing the screenshot-share popup is the moment to try the rate prompt.
    /// </summary>
    private void PopupController_OnPopupClosed(PopupType popupType)
    {
        if (popupType == PopupType.ShareScreenshot)
        {
            ShowRate();
        }
    }

    private void AdManager_OnNoAdsPurchased()
    {
        noAdsButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Order matters: started is cleared and the table refreshed on entering Main, gameStart is
    /// taken on entering Game, and only a Game-to-Main transition runs the end-of-game logic before
    /// the base handler.
    /// </summary>
    protected override void Handle_OnScreenChange(UIScreenType current, UIScreenType previous)
    {
        if (current == UIScreenType.Main)
        {
            started = false; 
            SetTable();
        }
        else if (current == UIScreenType.Game)
        {
            gameStart = Time.time;
        }

        if (previous == UIScreenType.Game && current == UIScreenType.Main)
        {
            gameLenght = Time.time - gameStart;

            // Set true only when the online-unlocked path or a shown rate popup should suppress
            // the interstitial; the congrats and rank branches leave it false, so an ad may still
            // follow them.
            bool popupState = false;
            if (Values.instance.GameType == GameType.Single)
            {
                GameAnalytics.NewDesignEvent("Game Lenght", gameLenght);
                // Rounded up, so a 12.3 second game is stored as 13.
                ScoreManager.instance.LastSurvive = Mathf.CeilToInt(gameLenght);

                // A full-area score opens the one-time congrats popup; once CongratsShowed is set,
                // ShowAreaConquered returns false and the share popup opens with true instead.
                if (ScoreManager.instance.LastScore == ScoreManager.instance.MaximumScore)
                {
                    // congrats popup
                    if (!ShowAreaConquered())
                    {
                        PopupController.instance.OpenScreenShotSharePopup(true);
                    }
                }
                else if (!Values.instance.OnlineEnabled && Values.instance.MinimumScoreForOnline < ScoreManager.instance.Highscore)
                {
                    // The condition repeats the test inside CheckOnlineUnlocked, so the unlocked
                    // popup does open here.
                    CheckOnlineUnlocked();
                    // online unlocked popup
                    popupState = true;
                }
                else if (ScoreManager.instance.LastRank <= 5)
                {
                    // rank popup
                    PopupController.instance.OpenScreenShotSharePopup(false);
                }
                else
                {
                    // Ranks 6 and below reach here, for example rank 8; popupState is true only if
                    // the rate popup actually opened.
                    popupState = ShowRate();
                }
            }
            else
            {
                GameAnalytics.NewDesignEvent("OnlineGameLenght", gameLenght);
                ScoreManager.instance.OnlineLastSurvive = Mathf.CeilToInt(gameLenght);

                if (ScoreManager.instance.OnlineLastScore == ScoreManager.instance.OnlineMaximumScore)
                {
                    // congrats popup
                    if (!ShowAreaConquered() && PopupController.instance.CurrentPopupType!= PopupType.ConnectionLost)
                    {
                        // The share popup is not stacked over a connection-lost popup.
                        PopupController.instance.OpenScreenShotSharePopup(true);
                    }
                }
                else if (ScoreManager.instance.OnlineLastRank <= 5)
                {
                    // rank popup
                    if(PopupController.instance.CurrentPopupType != PopupType.ConnectionLost)
                        PopupController.instance.OpenScreenShotSharePopup(false);
                }else
                {
                    popupState = ShowRate();
                }
            }
            
            // Also resets the player base size and advances the ad countdown by one check.
            SetPlayButtons();

            GamePhoDebug.Log("gameLenght : " + gameLenght);
            GamePhoDebug.Log("session diff : " + (UIScreenController.instance.SessionCount - RatePopup.instance.RateSessionCount));
            if (!popupState)
            {
                ShowAd();
            }
        }

        base.Handle_OnScreenChange(current, previous);
        
    }

    /// <summary>
    /// Two tiers: RateStatus None uses Values.instance.rate and Remind uses laterRate, each needing
    /// a long enough game, a highscore in either mode above the minimum, and enough sessions since
    /// RateSessionCount. Example: SessionCount 7, RateSessionCount 4, AfterSession 3 gives 3 &gt;=
    /// 3, so the popup shows. Returns true only when ShowPopup was called.
    /// </summary>
    private bool ShowRate()
    {
        if (RatePopup.instance.RateStatus == RatePopup.RatePopupStatus.None && gameLenght > Values.instance.rate.MinGameTime)
        {
            // show rate popup
            if (ScoreManager.instance.Highscore > Values.instance.rate.MinScore || ScoreManager.instance.OnlineHighscore > Values.instance.rate.MinScore)
            {
                if (UIScreenController.instance.SessionCount - RatePopup.instance.RateSessionCount >= Values.instance.rate.AfterSession)
                {
                    RatePopup.instance.ShowPopup();
                    return true;
                }
            }
        }
        else if (RatePopup.instance.RateStatus == RatePopup.RatePopupStatus.Remind && gameLenght > Values.instance.laterRate.MinGameTime)
        {
            // show rate popup
            if (ScoreManager.instance.Highscore > Values.instance.laterRate.MinScore || ScoreManager.instance.OnlineHighscore > Values.instance.laterRate.MinScore)
            {
                if (UIScreenController.instance.SessionCount - RatePopup.instance.RateSessionCount >= Values.instance.laterRate.AfterSession)
                {
                    // RemindDate is compared as text with today's date in M/d/yyyy form, so a
                    // reminder is never shown again on the same calendar day.
                    if (!RatePopup.instance.RemindDate.Equals(DateTime.Now.ToString("M/d/yyyy")))
                    {
                        RatePopup.instance.ShowPopup();
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private void ShowAd()
    {
        // Games of 15 seconds or less never trigger an interstitial; animSpeed (inherited) is set
        // to 1 only when ShowInterstitialAd reports true.
        if (gameLenght > 15 && AdManager.instance.ShowInterstitialAd())
        {
            animSpeed = 1;
            GamePhoDebug.Log("animSpeed decreased");
        }
    }

    /// <summary>
    /// Opens congrats at most once per CongratsShowed flag and returns true when it did; the close
    /// subscription makes CheckOnlineUnlocked run after congrats, so the two popups do not open
    /// together.
    /// </summary>
    private bool ShowAreaConquered()
    {
        if (!PopupController.instance.CongratsShowed)
        {
            GameAnalytics.NewDesignEvent("AreaConquered-" + (Values.instance.GameType==GameType.Multi ?  "Online" : "Single"));
            PopupController.instance.CongratsShowed = true;
            CongratsPopup.OnCongratsPopupClosed += CongratsPopup_OnCongratsPopupClosed;
            PopupController.instance.OpenPopup(PopupType.Congrats);

            if (OnAreaConquered != null)
                OnAreaConquered();

            return true;
        }

        return false;
    }

    /// <summary>
    /// At launch a stored single-player highscore equal to the maximum opens congrats directly;
    /// otherwise the online unlock is checked.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        SetPlayButtons();

        if (!PopupController.instance.CongratsShowed && ScoreManager.instance.Highscore == ScoreManager.instance.MaximumScore)
        {
            PopupController.instance.CongratsShowed = true;
            PopupController.instance.OpenPopup(PopupType.Congrats);

            if (OnAreaConquered != null)
                OnAreaConquered();
        }
        else
        {
            
            CheckOnlineUnlocked();
        }

        skinsText.text = LanguageHandler.language.menu.skins;

        nameInput.text = Values.instance.PlayerName;

        watchAdNotifier.text = LanguageHandler.language.menu.watchAdNotifier;
        
        watchAdButton.onClick.AddListener(() =>
        {
            GamePhoDebug.Log("Watch Ad");
            GameAnalytics.NewDesignEvent("WatchAdButtonPress");
            AdManager.instance.ShowIncentivizedAd(AdManager.IncentivizedAdType.BiggerBase);
        });

        (nameInput.placeholder as Text).text = LanguageHandler.language.menu.nickPlaceholder;
        bestLabel.text = LanguageHandler.language.menu.best;
        highscoreLabel.text = LanguageHandler.language.menu.highscore;
        bestKillLabel.text = LanguageHandler.language.menu.bestKill;
        bestRankLabel.text = LanguageHandler.language.menu.bestRank;
        lastLabel.text = LanguageHandler.language.menu.last;
        lastScoreLabel.text = LanguageHandler.language.menu.lastScore;
        lastKillLabel.text = LanguageHandler.language.menu.lastKill;
        lastRankLabel.text = LanguageHandler.language.menu.lastRank;
        singleLabel.text = LanguageHandler.language.menu.single;
        onlineLabel.text = LanguageHandler.language.menu.online;

        // Set before the listener is added, so this initial value does not run
        // HandleMultiplayerToggle.
        multiplayerToggle.isOn = Values.instance.GameType == GameType.Multi;
        multiplayerToggle.onValueChanged.AddListener(HandleMultiplayerToggle);

        noAdsButton.onClick.AddListener(() =>
        {
            Purchaser.instance.BuyConsumable();
        });

        noAdsButton.gameObject.SetActive(!AdManager.instance.NoAds);
    }

    /// <summary>
    /// The toggle is locked first and re-enabled on the accepted path. In the locked case
    /// SetOnlineStatus(false) calls back into this method with false, which takes the first branch
    /// and re-enables it. Example: turning it on with OnlineEnabled false, Highscore 50 and
    /// MinimumScoreForOnline 100 opens WaitForOnline and forces single mode back.
    /// </summary>
    private void HandleMultiplayerToggle(bool isOn) 
    {
        multiplayerToggle.interactable = false;
        if ((isOn && Values.instance.OnlineEnabled) || isOn == false)
        {
            Values.instance.GameType = isOn ? GameType.Multi : GameType.Single;

            SetTable();

            if (OnMultiplayerToggleChanged != null)
                OnMultiplayerToggleChanged(isOn);

            multiplayerToggle.interactable = true;
        }
        else if (ScoreManager.instance.Highscore <= Values.instance.MinimumScoreForOnline)
        {
            PopupController.instance.OpenPopup(PopupType.WaitForOnline);
            SetOnlineStatus(false);
        }
    }

    /// <summary>
    /// Unlocks only when the highscore strictly exceeds the minimum: with minimum 100, a highscore
    /// of 101 unlocks and 100 does not.
    /// </summary>
    private bool CheckOnlineUnlocked()
    {
        if (!Values.instance.OnlineEnabled && Values.instance.MinimumScoreForOnline < ScoreManager.instance.Highscore)
        {
            PopupController.instance.OpenPopup(PopupType.OnlineUnlocked);
            SetOnlineStatus(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// OnlineEnabled is written before the toggle handler runs, so an unlock passes its first
    /// branch. Setting isOn fires onValueChanged when the value changes, so the handler may also
    /// run through the listener as well as through the direct call.
    /// </summary>
    private void SetOnlineStatus(bool unlocked)
    {
        Debug.Log("recieved : " + unlocked);

        Values.instance.OnlineEnabled = unlocked;
        multiplayerToggle.isOn = unlocked;
        HandleMultiplayerToggle(unlocked);

        multiplayerToggle.interactable = true;
    }

    private void SetPlayButtons()
    {
        // Resets to the default size each time the menu is set up, so a rewarded bigger base lasts
        // only for the game started right after the ad.
        Values.instance.playerBaseSize = Values.instance.BaseSize;
        if (CanShowIncentivizedAd())
        {
            EnableWatchAdPanel();
        }
        else
        {
            DisableWatchAdPanel();
        }
    }    

    /// <summary>
    /// Within the first session, and until the tutorial has been shown, the chain is tutorial, then
    /// controller choice, then game, each step opened by the previous popup's close event. started
    /// is set even when opening the game is deferred to those callbacks.
    /// </summary>
    public void StartGame()
    {
        if (!started)
        {
            Values.instance.PlayerName = nameInput.text;
            GamePhoDebug.Log("SettingsScreen.instance.showChooseController : " + SettingsScreen.instance.showChooseController);
            GamePhoDebug.Log("!PopupController.instance.ChangeControllerShowed : " + !PopupController.instance.ChangeControllerShowed);

            if (UIScreenController.instance.SessionCount <= 1 && !PopupController.instance.TutorialShowed)
            {
                TutorialPopup.OnTutorialClosed += OpenSwitchControllerPopup;
                PopupController.instance.OpenPopup(PopupType.Tutorial);
                
            }
            else if (SettingsScreen.instance.showChooseController && !PopupController.instance.ChangeControllerShowed)
            {
                ChangeControllerPopup.OnChangeControllerClosed += ChangeControllerPopup_OnChangeControllerClosed;
                PopupController.instance.OpenPopup(PopupType.SwichController);
            }
            else
            {
                OpenGameScreen();
            }

            started = true;
            
        }
    }

    /// <summary>
    /// Single mode resets the grid only when switching from the multiplayer grid, then always
    /// creates the player base with the current name and size. Multi mode only swaps the active
    /// grid before starting.
    /// </summary>
    private void OpenGameScreen()
    {
        if (Values.instance.GameType == GameType.Single)
        {
            if (!gridManager.gameObject.activeSelf)
            {
                multiplayerGridManager.gameObject.SetActive(false);
                gridManager.gameObject.SetActive(true);

                gridManager.ResetGame();
            }

            gridManager.CreatePlayerBase(Values.instance.PlayerName, Values.instance.playerBaseSize);
        }
        else if (Values.instance.GameType == GameType.Multi)
        {
            if (!multiplayerGridManager.gameObject.activeSelf)
            {
                gridManager.gameObject.SetActive(false);
                multiplayerGridManager.gameObject.SetActive(true);
            }

            multiplayerGridManager.StartGame();
        }
    }

    #region Incentivized Ad

    /// <summary>
    /// The countdown comes from the gap table by result count, clamped to its last entry: with gaps
    /// {2, 4} the first result sets 2, and every later one sets 4. This runs for failures too, and
    /// it needs a non-empty table.
    /// </summary>
    private void AdManager_OnIncentivizedAdWatched(AdManager.IncentivizedAdType adTag, bool success)
    {
        watchAdButton.gameObject.SetActive(false);

        // increase click count, set ad countdown 
        countDownForIncentivizedAd = watchAdClickCount < Values.instance.incentivizedShowGaps.Length ? Values.instance.incentivizedShowGaps[watchAdClickCount] : Values.instance.incentivizedShowGaps[Values.instance.incentivizedShowGaps.Length - 1];
        watchAdClickCount++;

        if (success && adTag == AdManager.IncentivizedAdType.BiggerBase)
        {
            // Read by OpenGameScreen through CreatePlayerBase for the game started next.
            Values.instance.playerBaseSize = Values.instance.IncentivizedSize;

            StartGame();
        }
        else if (!success && adTag == AdManager.IncentivizedAdType.BiggerBase)
        {
            DisableWatchAdPanel();
        }
    }

    /// <summary>
    /// DOKill stops earlier tweens on the transform and the scale is reset, so the pulse always
    /// runs from 1 to 1.1 and back every 0.5 seconds, endlessly, instead of stacking.
    /// </summary>
    private void EnableWatchAdPanel()
    {
        GameAnalytics.NewDesignEvent("WatchAdButtonShowed");

        playButton.transform.DOKill();
        playPanel.SetActive(false);

        watchAdButton.gameObject.SetActive(true);
        watchAdPanel.gameObject.SetActive(true);

        watchAdButton.transform.DOKill();
        watchAdButton.transform.localScale = Vector3.one;

        watchAdButton.transform.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Mirror of EnableWatchAdPanel: the ad button's pulse is stopped and the play button gets the
    /// same endless pulse.
    /// </summary>
    private void DisableWatchAdPanel()
    {
        watchAdPanel.SetActive(false);
        watchAdButton.transform.DOKill();
        watchAdButton.gameObject.SetActive(false);

        playPanel.SetActive(true);
        playButton.transform.DOKill();
        playButton.transform.localScale = Vector3.one;

        playButton.transform.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Each call while the countdown is positive uses up one step. Example: with the countdown at
    /// 2, the first call leaves 1 and the second leaves 0, both returning false; the third returns
    /// true if an ad is loaded. A fetch is requested whenever no ad is available.
    /// </summary>
    private bool CanShowIncentivizedAd()
    {
        if (countDownForIncentivizedAd == 0 && AdManager.instance.IsIncentivizedAdAvaiable(AdManager.IncentivizedAdType.BiggerBase))
        {
            return true;
        }
        else if (countDownForIncentivizedAd > 0)
        {
            countDownForIncentivizedAd--;
        }

        if (!AdManager.instance.IsIncentivizedAdAvaiable(AdManager.IncentivizedAdType.BiggerBase))
        {
            AdManager.instance.IncentivizedAdFetch(AdManager.IncentivizedAdType.BiggerBase);
        }
        
        return false;
    }

    #endregion

    /// <summary>
    /// The table stays hidden until the selected mode has a highscore above zero; appending
    /// string.Empty turns the numbers into label text.
    /// </summary>
    private void SetTable()
    {
        if (Values.instance.GameType == GameType.Single)
        {
            scoreTable.SetActive(ScoreManager.instance.Highscore > 0);

            highscoreText.text = ScoreManager.instance.Highscore + string.Empty;
            bestKillText.text = ScoreManager.instance.BestKill + string.Empty;
            bestRankText.text = ScoreManager.instance.BestRank + string.Empty;

            lastScoreText.text = ScoreManager.instance.LastScore + string.Empty;
            lastKillText.text = ScoreManager.instance.LastKill + string.Empty;
            lastRankText.text = ScoreManager.instance.LastRank + string.Empty;
        }
        else if (Values.instance.GameType == GameType.Multi)
        {
            scoreTable.SetActive(ScoreManager.instance.OnlineHighscore > 0);
            
            highscoreText.text = ScoreManager.instance.OnlineHighscore + string.Empty;
            bestKillText.text = ScoreManager.instance.OnlineBestKill + string.Empty;
            bestRankText.text = ScoreManager.instance.OnlineBestRank + string.Empty;

            lastScoreText.text = ScoreManager.instance.OnlineLastScore + string.Empty;
            lastKillText.text = ScoreManager.instance.OnlineLastKill + string.Empty;
            lastRankText.text = ScoreManager.instance.OnlineLastRank + string.Empty;
        }
    }

    #region Events 
    /// <summary>
    /// Unsubscribes first, so this runs once per tutorial closing. It then applies the same
    /// controller-choice test as StartGame.
    /// </summary>
    private void OpenSwitchControllerPopup()
    {
        TutorialPopup.OnTutorialClosed -= OpenSwitchControllerPopup;
        GamePhoDebug.Log("SettingsScreen.instance.showChooseController : " + SettingsScreen.instance.showChooseController);
        GamePhoDebug.Log("!PopupController.instance.ChangeControllerShowed : " + !PopupController.instance.ChangeControllerShowed);

        if (SettingsScreen.instance.showChooseController && !PopupController.instance.ChangeControllerShowed)
        {
            ChangeControllerPopup.OnChangeControllerClosed += ChangeControllerPopup_OnChangeControllerClosed;
            PopupController.instance.OpenPopup(PopupType.SwichController);
        }
        else
        {
            OpenGameScreen();
        }
    }

    /// <summary>
    /// One-shot: removes itself so a later close of the controller popup from elsewhere does not
    /// open the game.
    /// </summary>
    private void ChangeControllerPopup_OnChangeControllerClosed()
    {
        ChangeControllerPopup.OnChangeControllerClosed -= ChangeControllerPopup_OnChangeControllerClosed;
        OpenGameScreen();
    }

    /// <summary>
    /// One-shot: after congrats closes, the online unlock popup may follow.
    /// </summary>
    private void CongratsPopup_OnCongratsPopupClosed()
    {
        CongratsPopup.OnCongratsPopupClosed -= CongratsPopup_OnCongratsPopupClosed;
        CheckOnlineUnlocked();
    }
    #endregion

}
