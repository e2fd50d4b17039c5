/*
 * Popup for choosing swipe, left D-pad or right D-pad control. Each toggle's listener stores its
 * choice in SettingsScreen.instance.CurrentController, sets its title alpha to 1 when on and 0.5
 * when off. Start wires the listeners and the OK button, selects the toggle for the current
 * controller, and resizes the grid cells to fill the grid width. Each opening of this popup
 * selects the toggle again and sets ChangeControllerShowed. OK closes all popups and raises
 * OnChangeControllerClosed, which MainMenuController uses to open the game screen.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

namespace SecretIO
{
    public class ChangeControllerPopup : Popup
    {
        public delegate void ChangeControllerEvent();
        /// <summary>
        /// Raised after PopupController.CloseAll, from the OK button only.
        /// </summary>
        public static event ChangeControllerEvent OnChangeControllerClosed;


        public ToggleGroup controllerTypeToggleGroup;

        public Toggle swipeToggle;
        public Text swipeToggleTitle;

        public Toggle dpadLeftToggle;
        public Text dpadLeftTitle;

        public Toggle dpadRightToggle;
        public Text dpadRightTitle;

        public GridLayoutGroup grid;

        public Button okButton;
        public Text okButtonText;

        private void Start()
        {
            okButton.onClick.AddListener(Handle_CloseChangeController);

            ControllerType currentController = SettingsScreen.instance.CurrentController;
            // Values.instance.ControllerType is copied from settings here and on open; later
            // toggle changes update only SettingsScreen.
            Values.instance.ControllerType = currentController;

            swipeToggleTitle.text = LanguageHandler.language.settings.swipe;
            dpadLeftTitle.text = LanguageHandler.language.settings.leftDPad;
            dpadRightTitle.text = LanguageHandler.language.settings.rightDPad;

            // set handles
            dpadLeftToggle.onValueChanged.AddListener((isOn) =>
            {
                var c = dpadLeftTitle.color;
                if (isOn)
                {
                    c.a = 1;
                    SettingsScreen.instance.CurrentController = ControllerType.DPadLeft;
                }
                else
                {
                    c.a = 0.5f;
                }

                dpadLeftTitle.color = c;

            });

            dpadRightToggle.onValueChanged.AddListener((isOn) =>
            {
                var c = dpadRightTitle.color;
                if (isOn)
                {
                    c.a = 1;
                    SettingsScreen.instance.CurrentController = ControllerType.DPadRight;
                }
                else
                {
                    c.a = 0.5f;
                }

                dpadRightTitle.color = c;
            });

            swipeToggle.onValueChanged.AddListener((isOn) =>
            {
                var c = swipeToggleTitle.color;
                if (isOn)
                {
                    c.a = 1;
                    SettingsScreen.instance.CurrentController = ControllerType.Swipe;
                }
                else
                {
                    c.a = 0.5f;
                }

                swipeToggleTitle.color = c;
            });


            // The listeners are added before this, so the initial selection also writes the
            // controller and sets the title alpha. Any other controller value leaves all toggles
            // as they are.
            if (currentController == ControllerType.DPadLeft)
            {
                dpadLeftToggle.isOn = true;
            }
            else if (currentController ==  ControllerType.DPadRight)
            {
                dpadRightToggle.isOn = true;
            }
            else if (currentController == ControllerType.Swipe)
            {
                swipeToggle.isOn = true;
            }

            // ofset size
            var size = (grid.transform as RectTransform).rect.width;
            var childCount = grid.transform.childCount;

            var spacingWidth = grid.spacing.x;
            // Cells take the grid width minus one spacing per child, shared equally. Example:
            // width 600, 3 children, spacing 30 gives (600 - 90) / 3 = 170; with an authored cell
            // width of 200 the ratio is 0.85.
            var buttonSize = (size - (childCount * spacingWidth)) / childCount;
            var ratio = buttonSize / grid.cellSize.x;

            grid.cellSize = new Vector2(buttonSize, buttonSize);

            // set title pos
            var titlePosition = (swipeToggleTitle.transform as RectTransform).anchoredPosition;
            // Title offsets and font sizes scale by the same ratio as the cells; a 40-point font
            // at 0.85 becomes 34, with the int cast truncating. All three titles take the swipe
            // title's scaled position.
            titlePosition.y *= ratio;

            (swipeToggleTitle.transform as RectTransform).anchoredPosition = titlePosition;
            swipeToggleTitle.fontSize = (int)(swipeToggleTitle.fontSize * ratio);

            (dpadLeftTitle.transform as RectTransform).anchoredPosition = titlePosition;
            dpadLeftTitle.fontSize = (int)(dpadLeftTitle.fontSize * ratio);

            (dpadRightTitle.transform as RectTransform).anchoredPosition = titlePosition;
            dpadRightTitle.fontSize = (int)(dpadRightTitle.fontSize * ratio);

            okButtonText.text = LanguageHandler.language.settings.ok;
        }

        public override void Handle_OnPopupOpened(PopupType popupType)
        {
            base.Handle_OnPopupOpened(popupType);
            // Called for every popup opening, so it only acts for this popup's own type. Setting
            // ChangeControllerShowed stops MainMenuController from offering this popup again.
            if (popupType == type)
            {
                GameAnalytics.NewDesignEvent("ChangeControllerPopupShowed");
                PopupController.instance.ChangeControllerShowed = true;
                ControllerType currentController = SettingsScreen.instance.CurrentController;
                Values.instance.ControllerType = currentController;

                if (currentController == ControllerType.DPadLeft)
                {
                    dpadLeftToggle.isOn = true;
                }
                else if (currentController == ControllerType.DPadRight)
                {
                    dpadRightToggle.isOn = true;
                    
                }
                else if (currentController == ControllerType.Swipe)
                {
                    swipeToggle.isOn = true;
                }
            }
        }

        

        private void Handle_CloseChangeController()
        {
            PopupController.instance.CloseAll();
            
            if (OnChangeControllerClosed != null)
                OnChangeControllerClosed();
        }
    }
}
