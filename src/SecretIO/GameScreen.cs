/*
 * Shows the on-screen input for the chosen controller while the Game screen is up, and removes it
 * when play leaves that screen. It listens to the shared screen-change event only while enabled.
 * Each time Game opens it reads the controller type from Values and turns the swipe handler on
 * only for the swipe mode. Entering Game also starts the ad countdown.
 */
using UnityEngine;

namespace SecretIO
{
    public class GameScreen : MonoBehaviour
    {
       
        public GameObject dpadCanvas;
        public GameObject dpadLeft;
        public GameObject dpadRight;
        public SwipeManager swipeManager;

        private void OnEnable()
        {
            UIScreenController.OnScreenChanged += Handle_OnScreenChange;
        }

        private void OnDisable()
        {
            UIScreenController.OnScreenChanged -= Handle_OnScreenChange;
        }

        public void Handle_OnScreenChange(UIScreenType current, UIScreenType previous)
        {
            if (current == UIScreenType.Game)
            {
                ControllerType controllerType = Values.instance.ControllerType;

                switch (controllerType)
                {
                    case ControllerType.DPadLeft:
                        dpadCanvas.SetActive(true);
                        dpadLeft.SetActive(true);
                        break;
                    case ControllerType.DPadRight:
                        dpadCanvas.SetActive(true);
                        dpadRight.SetActive(true);
                        break;
                    case ControllerType.Swipe:
                        break;
                }

                // Set on every entry to Game, so a switch between swipe and a d-pad in settings
                // takes effect in the next game.
                swipeManager.enabled = (controllerType == ControllerType.Swipe);

                AdManager.instance.StartCountDown();
            }
            else if (previous == UIScreenType.Game)
            {
                dpadCanvas.SetActive(false);
                dpadLeft.SetActive(false);
                dpadRight.SetActive(false);

                swipeManager.enabled = false;
            }

        }
    }
}
