/*
 * Shows one addon-one shop entry as locked or unlocked and as selected or not, reading both states
 * from SkinHandler each time Start runs. Sharing to Twitter or Facebook logs a GameAnalytics
 * design event, hands the store link to the share utility, and two real-time seconds later unlocks
 * the addon. Select, Deselect and that unlock all lead to Start running again, so the tile keeps
 * matching SkinHandler's state.
 */
using GameAnalyticsSDK;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SecretIO
{
    public class ShareForThugLife : MonoBehaviour
    {
        public GameObject locked;
        public GameObject circle;
        public GameObject selectedIcon;
        public Button button;
        public Text shareText;

        string addonName = "addon1_thuglife";

        bool Selected
        {
            get
            {
                // True only when the stored selection equals this addon's key; after Deselect it
                // holds an empty string, so this reads false.
                return SkinHandler.instance.SelectedAddonOne.Equals(addonName);
            }
        }

        void Start()
        {
            shareText.text = LanguageHandler.language.skins.share;

            // The lock overlay is shown exactly when the button and circle are hidden, so the
            // three always reflect one unlocked flag.
            var isOpened = SkinHandler.instance.OpenedAddonOnes.Contains(addonName);
            locked.SetActive(!isOpened);
            button.interactable = isOpened;
            circle.SetActive(isOpened);

            selectedIcon.SetActive(Selected);
        }

        public void ShareOnTwitter()
        {
            GameAnalytics.NewDesignEvent("ShareForThugLife-Twitter");
            MNP.ShowPreloader(LanguageHandler.language.shareLoading.title, LanguageHandler.language.shareLoading.message);
            UM_ShareUtility.TwitterShare(LanguageHandler.language.share.game + " " + UIScreenController.instance.storePageURL, null);
            MNP.HidePreloader();
            OpenThugLife();
        }

        public void ShareOnFacebook()
        {
            GameAnalytics.NewDesignEvent("ShareForThugLife-Facebook");
            MNP.ShowPreloader(LanguageHandler.language.shareLoading.title, LanguageHandler.language.shareLoading.message);
            UM_ShareUtility.FacebookShare(LanguageHandler.language.share.game + " " + UIScreenController.instance.storePageURL, UIScreenController.instance.storePageURL);
            MNP.HidePreloader();
            OpenThugLife();
        }

        void OpenThugLife()
        {
            StartCoroutine(OpenThugLifeCoroutine());
        }

        /// <summary>
        /// WaitForSecondsRealtime ignores Time.timeScale, so the delay holds even while the game is
        /// paused; if this GameObject is deactivated before two seconds pass, the coroutine stops
        /// and the addon is not opened.
        /// </summary>
        IEnumerator OpenThugLifeCoroutine()
        {
            yield return new WaitForSecondsRealtime(2);
            SkinHandler.instance.OpenAddonOne(addonName);
            Start();
        }

        public void ToggleItem()
        {
            if (Selected)
            {
                Deselect();
            }
            else
            {
                Select();
            }
        }

        public void Select()
        {
            SkinHandler.instance.OpenAddonOne(addonName);
            selectedIcon.SetActive(true);
        }

        public void Deselect()
        {
            SkinHandler.instance.SelectedAddonOne = string.Empty;
            Start();
        }
    }
}
