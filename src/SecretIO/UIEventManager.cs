/*
 * Relays UI direction button presses to listeners of a static event, and reloads the first scene
 * on request.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SecretIO
{
    public class UIEventManager : MonoBehaviour
    {
        /// <summary>
        /// Direction button click event
        /// </summary>
        /// <param name="direction"></param>
        public delegate void DirectionButtonClickEvent(int direction);
        public static event DirectionButtonClickEvent OnDirectionButtonClick;

        public void ClickDirectionButton(int direction)
        {
            if (OnDirectionButtonClick != null)
            {
                // Only directions 0 to 5 are passed on; other values, and presses with no
                // listener, are dropped.
                if (direction >= 0 && direction <= 5)
                {
                    OnDirectionButtonClick(direction);
                }


            }
        }

        public void Reload()
        {
            SceneManager.LoadScene(0);
        }
    }
}
