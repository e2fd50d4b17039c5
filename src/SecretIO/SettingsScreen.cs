/*
 * Lets the player pick the control scheme (swipe, left d-pad or right d-pad) and keeps the choice
 * in PlayerPrefs under ControllerType, mirrored into Values for the rest of the game. Awake
 * chooses a default on first run, the toggles save the choice through CurrentController when
 * turned on, and opening the Settings screen reloads the saved choice into the toggles. Start also
 * resizes the grid cells to fill its width and scales the titles to match.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace SecretIO
{
    public class SettingsScreen : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake when no choice was saved yet, and cleared once the Settings screen opens.
        /// </summary>
        public bool showChooseController;
        public ToggleGroup controllerTypeToggleGroup;
        public Toggle swipeToggle;
        public Text swipeToggleTitle;
        public Toggle dpadLeftToggle;
        public Text dpadLeftTitle;
        public Toggle dpadRightToggle;
        public Text dpadRightTitle;
        public GridLayoutGroup grid;
        public Text okButtonText;

        public static SettingsScreen instance = null;
        private void Awake()
        {
            if (instance == null)
                instance = this;
            else Destroy(gameObject);

            showChooseController = false;

            // First run only: a session count of 1 or less picks the right d-pad, otherwise swipe.
            // This reads UIScreenController.instance, so that singleton must exist before this
            // Awake.
            if (!PlayerPrefs.HasKey("ControllerType"))
            {
                GamePhoDebug.Log("change controller");
                showChooseController = true;
                if (UIScreenController.instance.SessionCount <= 1)
                {
                    CurrentController = ControllerType.DPadRight;
                }
                else
                {
                    CurrentController = ControllerType.Swipe;
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the current controller
        /// </summary>
        /// <value>The type of the current controller.</value>
        public ControllerType CurrentController
        {
            get
            {
                // Parses the saved name back to the enum, and falls back to DPadRight when no key
                // exists. Enum.Parse throws if the stored string names no member.
                return (ControllerType)Enum.Parse(typeof(ControllerType), PlayerPrefs.GetString("ControllerType", ControllerType.DPadRight.ToString()));
            }
            set
            {
                // Writes both Values and PlayerPrefs, so every toggle change is saved at once.
                Values.instance.ControllerType = value;
                PlayerPrefs.SetString("ControllerType", value.ToString());
            }
        }

        private void OnEnable()
        {
            UIScreenController.OnScreenChanged += Handle_OnScreenChange;
        }

        private void OnDisable()
        {
            UIScreenController.OnScreenChanged -= Handle_OnScreenChange;
        }

        /// <summary>
        /// Handle_s the on screen change.
        /// </summary>
        /// <param name="current">Current.</param>
        /// <param name="previous">Previous.</param>
        private void Handle_OnScreenChange(UIScreenType current, UIScreenType previous)
        {
            if (current == UIScreenType.Settings)
            {
                showChooseController = false;
                // Opening Settings counts as having shown the controller choice, so
                // PopupController is told and the first-run flag is dropped.
                PopupController.instance.ChangeControllerShowed = true;
                ControllerType ct = instance.CurrentController;

                Values.instance.ControllerType = ct;

                switch (ct)
                {
                    case ControllerType.DPadLeft:
                        dpadLeftToggle.isOn = true;
                        break;
                    case ControllerType.DPadRight:
                        dpadRightToggle.isOn = true;
                        break;
                    case ControllerType.Swipe:
                        swipeToggle.isOn = true;
                        break;
                    default:
                        break;
                }
            }
        }

        void Start()
        {
            ControllerType ct = CurrentController;
            Values.instance.ControllerType = ct;

            swipeToggleTitle.text = LanguageHandler.language.settings.swipe;
            dpadLeftTitle.text = LanguageHandler.language.settings.leftDPad;
            dpadRightTitle.text = LanguageHandler.language.settings.rightDPad;

            // Each toggle saves its controller only when it turns on, and dims its title to half
            // alpha when it turns off; turning off only dims, and the newly selected toggle does
            // the saving.
            dpadLeftToggle.onValueChanged.AddListener((bool isOn) =>
            {
                Color color = dpadLeftTitle.color;
                if (isOn)
                {
                    color.a = 1;
                    CurrentController = ControllerType.DPadLeft;
                }
                else
                    color.a = 0.5f;
                dpadLeftTitle.color = color;
            });
            dpadRightToggle.onValueChanged.AddListener((bool isOn) =>
            {
                Color color = dpadRightTitle.color;
                if (isOn)
                {
                    color.a = 1;
                    CurrentController = ControllerType.DPadRight;
                }
                else
                    color.a = 0.5f;
                dpadRightTitle.color = color;
            });
            swipeToggle.onValueChanged.AddListener((bool isOn) =>
            {
                Color color = swipeToggleTitle.color;
                if (isOn)
                {
                    color.a = 1;
                    CurrentController = ControllerType.Swipe;
                }
                else
                    color.a = 0.5f;
                swipeToggleTitle.color = color;
            });

            // Listeners are added before this switch, so turning the saved toggle on also styles
            // its title and writes the same value back.
            switch (ct)
            {
                case ControllerType.DPadLeft:
                    dpadLeftToggle.isOn = true;
                    break;
                case ControllerType.DPadRight:
                    dpadRightToggle.isOn = true;
                    break;
                case ControllerType.Swipe:
                    swipeToggle.isOn = true;
                    break;
                default:
                    break;
            }

            // calculate button size
        
            RectTransform rt = (RectTransform)(grid.transform);
            int childCount   = rt.childCount;
            // Cells are made square and fill the grid width: width 600, 3 children and the 2 gaps
            // of spacing 30 between them give (600 - 60) / 3 = 180.
            float buttonSize = (rt.rect.width - (childCount - 1) * grid.spacing.x) / childCount;
            // Ratio of new to old cell width. With a 120 cell and a 180 button it is 1.5, which
            // scales title offsets and font sizes alike.
            float multiplier = buttonSize / grid.cellSize.x;
            grid.cellSize = new Vector2(buttonSize,buttonSize);

            // The swipe title's scaled position is reused for both d-pad titles, so all three take
            // the same offset.
            Vector3 titlePos = (swipeToggleTitle.transform as RectTransform).anchoredPosition;
            titlePos.y *= multiplier;
            (swipeToggleTitle.transform as RectTransform).anchoredPosition = titlePos;
            // Font sizes are cast to int, which truncates: 21 * 1.5 = 31.5 gives 31.
            swipeToggleTitle.fontSize = (int)(swipeToggleTitle.fontSize * multiplier);

            (dpadLeftTitle.transform as RectTransform).anchoredPosition = titlePos;
            dpadLeftTitle.fontSize = (int)(dpadLeftTitle.fontSize * multiplier);

            (dpadRightTitle.transform as RectTransform).anchoredPosition = titlePos;
            dpadRightTitle.fontSize = (int)(dpadRightTitle.fontSize * multiplier);

            okButtonText.text = LanguageHandler.language.settings.ok;


          }
    }
}
