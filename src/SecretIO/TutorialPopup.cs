/*
 * Handles the tutorial popup's open and close events from PopupController: each override runs the
 * base Popup handler first, then acts only when the event's type equals this popup's type field,
 * saving the shown flag on opening and raising OnTutorialClosed on closing.
 */
namespace SecretIO
{
    public class TutorialPopup : Popup
    {
        public delegate void TutorialEvent();
        public static event TutorialEvent OnTutorialClosed;

        public override void Handle_OnPopupOpened(PopupType popupType)
        {
            base.Handle_OnPopupOpened(popupType);
            // Marked shown when it opens, so the next first-session start skips it.
            if (popupType == type)
            {
                PopupController.instance.TutorialShowed = true;
            }
        }

        public override void Handle_OnPopupClosed(PopupType popupType)
        {
            base.Handle_OnPopupClosed(popupType);
            if (popupType == type && OnTutorialClosed != null)
            {
                OnTutorialClosed();
            }
        }
    }
}
