/*
 * Adds a static OnCongratsPopupClosed event to the base popup. It is raised after the base hide
 * whenever a close event for this popup's own type arrives and someone is subscribed.
 */
namespace SecretIO
{
    public class CongratsPopup : Popup
    {
        public delegate void CongratsEvent();
        public static event CongratsEvent OnCongratsPopupClosed;

        public override void Handle_OnPopupClosed(PopupType popupType)
        {
            base.Handle_OnPopupClosed(popupType);
            if (popupType == type && OnCongratsPopupClosed != null)
            {
                OnCongratsPopupClosed();
            }
        }
    }
}
