/*
 * Base behaviour for a popup that shows and hides itself through its AnimatorInfo. It reacts to
 * PopupController's static open and close events, matched by its PopupType, and listens only while
 * enabled. Its close button goes through the controller instead of hiding the popup directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SecretIO
{
    public class Popup : MonoBehaviour
    {
        public PopupType type;
        public AnimatorInfo animatorInfo = new AnimatorInfo();
        [SerializeField] private Button closeButton;

        protected virtual void Awake()
        {
            // An Animator assigned in the inspector is kept; only when none is set is the one on
            // this GameObject used.
            if (animatorInfo.anim == null)
            {
                animatorInfo.anim = GetComponent<Animator>();
            }
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(Close);
            }
        }

        protected virtual void OnEnable()
        {
            PopupController.OnPopupOpened += Handle_OnPopupOpened;
            PopupController.OnPopupClosed += Handle_OnPopupClosed;
        }

        /// <summary>
        /// Unsubscribing here matters because the events are static: without it, a destroyed popup
        /// would still be called.
        /// </summary>
        protected virtual void OnDisable()
        {
            PopupController.OnPopupOpened -= Handle_OnPopupOpened;
            PopupController.OnPopupClosed -= Handle_OnPopupClosed;
        }

        // Only one popup is shown at a time: opening another one hides this one.
        public virtual void Handle_OnPopupOpened(PopupType popupType)
        {
            if (popupType == type)
            {
                animatorInfo.Show();
            }
            else
            {
                animatorInfo.Hide();
            }
        }

        public virtual void Handle_OnPopupClosed(PopupType popupType)
        {
            if (popupType == type)
            {
                animatorInfo.Hide();
            }
        }

        public virtual void Close()
        {
            PopupController.instance.ClosePopup(type);
        }
    }
}
