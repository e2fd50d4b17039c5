using UnityEngine;
using UnityEngine.UI;

namespace SecretIO
{
    public class PopupController : MonoBehaviour
    {
        public static PopupController instance = null;

        public delegate void PopupEvent(PopupType popupType);
        public static event PopupEvent OnPopupOpened;
        public static event PopupEvent OnPopupClosed;

        [SerializeField] private Text connectionLostText;
        [SerializeField] private RawImage screenshotImage;
        [SerializeField] private GameObject conqueredTitle;
        [SerializeField] private GameObject rankTitle;

        private bool popupOpen;
        private PopupType currentPopupType;

        // Only meaningful while a popup is open; with none open it reads as no known popup type.
        public PopupType CurrentPopupType { get { return popupOpen ? currentPopupType : (PopupType)(-1); } }
        public bool IsPopupOpen { get { return popupOpen; } }

        public bool TutorialShowed { get { return GetFlag("TutorialShowed"); } set { SetFlag("TutorialShowed", value); } }
        public bool ChangeControllerShowed { get { return GetFlag("ChangeControllerShowed"); } set { SetFlag("ChangeControllerShowed", value); } }
        public bool CongratsShowed { get { return GetFlag("CongratsShowed"); } set { SetFlag("CongratsShowed", value); } }

        private static bool GetFlag(string key) { return PlayerPrefs.GetInt(key, 0) == 1; }
        private static void SetFlag(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        // A new popup replaces the open one; every popup hides unless it is of the opened type.
        public void OpenPopup(PopupType type)
        {
            popupOpen = true;
            currentPopupType = type;
            GamePhoDebug.Log("Popup opened : " + type);
            if (OnPopupOpened != null)
            {
                OnPopupOpened(type);
            }
        }

        public void OpenConnectionLost(string message)
        {
            if (connectionLostText != null)
            {
                connectionLostText.text = message;
            }
            OpenPopup(PopupType.ConnectionLost);
        }

        // The screenshot with logo was taken at the end of the game; conquered picks the full-map
        // title, otherwise the top-five rank title is shown.
        public void OpenScreenShotSharePopup(bool conquered)
        {
            if (screenshotImage != null && CaptureScreenshot.instance != null)
            {
                screenshotImage.texture = CaptureScreenshot.instance.screenshotWithLogoTexture;
            }
            if (conqueredTitle != null)
            {
                conqueredTitle.SetActive(conquered);
            }
            if (rankTitle != null)
            {
                rankTitle.SetActive(!conquered);
            }
            OpenPopup(PopupType.ShareScreenshot);
        }

        // Closes the popup of this type if it is the open one; the state is cleared before the
        // event, so a listener may open the next popup.
        public void ClosePopup(PopupType type)
        {
            if (!popupOpen || currentPopupType != type)
            {
                return;
            }
            popupOpen = false;
            if (OnPopupClosed != null)
            {
                OnPopupClosed(type);
            }
        }

        // Closes whichever popup is open.
        public void CloseAll()
        {
            if (popupOpen)
            {
                ClosePopup(currentPopupType);
            }
        }

        public void ShareScreenshot()
        {
            int score = Values.instance.GameType == GameType.Single ? ScoreManager.instance.LastScore : ScoreManager.instance.OnlineLastScore;
            UM_ShareUtility.ShareMedia(LanguageHandler.language.share.caption, string.Format(LanguageHandler.language.share.lastScore, score) + " " + UIScreenController.instance.storePageURL, CaptureScreenshot.instance.screenshotWithLogoTexture);
            ClosePopup(PopupType.ShareScreenshot);
        }

        public void ShareCurrentSkin()
        {
            UM_ShareUtility.ShareMedia(LanguageHandler.language.share.caption, LanguageHandler.language.share.game + " " + UIScreenController.instance.storePageURL, ShopScreen.currentSkinConfTex);
            ClosePopup(PopupType.ShareCurrentSkin);
        }
    }
}
