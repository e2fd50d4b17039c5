/*
 * Shows the addon-two shop entry with the same locked and selected visuals as the share-unlocked
 * entry, but unlocks it when MainMenuController raises OnAreaConquered instead of after a share.
 * Its state lives in SkinHandler's addon-two fields, and Start runs again after each change to
 * refresh the tile.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SecretIO
{
    public class ShopAddonTwoItem : MonoBehaviour
    {
        public GameObject locked;
        public GameObject circle;
        public GameObject selectedIcon;
        public Button button;
        public Text shareText;

        string addonName = "addon2_conquer";

        bool Selected
        {
            get
            {
                return SkinHandler.instance.SelectedAddonTwo.Equals(addonName);
            }
        }

        void OnEnable()
        {
            // The handler is attached only while enabled and removed in OnDisable, so the static
            // event never calls into a disabled or destroyed tile; a conquest that happens while
            // this tile is disabled does not unlock the addon here.
            MainMenuController.OnAreaConquered += OpenAddonTwo;
        }

        void OnDisable()
        {
            MainMenuController.OnAreaConquered -= OpenAddonTwo;
        }

        void Start()
        {
            shareText.text = LanguageHandler.language.skins.concure;

            var isOpened = SkinHandler.instance.OpenedAddonTwos.Contains(addonName);
            locked.SetActive(!isOpened);
            button.interactable = isOpened;
            circle.SetActive(isOpened);

            selectedIcon.SetActive(Selected);
        }

        void OpenAddonTwo()
        {
            SkinHandler.instance.OpenAddonTwo(addonName);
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
            SkinHandler.instance.OpenAddonTwo(addonName);
            selectedIcon.SetActive(true);
        }

        public void Deselect()
        {
            SkinHandler.instance.SelectedAddonTwo = string.Empty;
            Start();
        }
    }
}
