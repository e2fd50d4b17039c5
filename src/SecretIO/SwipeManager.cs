/*
 * Reads only the first touch each frame and tracks it from its Began phase. The resulting
 * direction goes out through the static OnSwipeDetected event to any subscriber.
 */
using UnityEngine;

namespace SecretIO
{
    // Reports one swipe per touch, as soon as it travels minSwipeDistance pixels; the longer axis of
    // the movement gives the direction. GameScreen enables it for the Swipe scheme.
    public class SwipeManager : MonoBehaviour
    {
        public delegate void SwipeEvent(Swipe swipeDirection);
        public static event SwipeEvent OnSwipeDetected;

        [SerializeField] private float minSwipeDistance = 50f;

        private bool tracking;
        /// <summary>
        /// This is set once a swipe has fired, so the rest of the same touch is ignored until the
        /// next Began.
        /// </summary>
        private bool detected;
        private Vector2 startPosition;

        /// <summary>
        /// Clearing tracking means a touch that was in progress at disable time can't fire after
        /// re-enabling; a new touch has to begin first.
        /// </summary>
        private void OnDisable()
        {
            tracking = false;
        }

        private void Update()
        {
            Touch[] touches = Input.touches;
            if (touches == null || touches.Length == 0)
            {
                return;
            }
            Touch touch = touches[0];
            if (touch.phase == TouchPhase.Began)
            {
                tracking = true;
                detected = false;
                startPosition = touch.position;
            }
            else
            {
                // Move also runs on Ended, so a touch that first reaches the distance on its last
                // frame still counts.
                Move(touch.position);
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    tracking = false;
                }
            }
        }

        private void Move(Vector2 position)
        {
            if (!tracking || detected)
            {
                return;
            }
            float dx = position.x - startPosition.x;
            float dy = position.y - startPosition.y;
            // Comparing squared lengths avoids a square root. For example, dx 30 and dy 40 give
            // 2500, which is not below 50 squared, so the swipe fires.
            if (dx * dx + dy * dy < minSwipeDistance * minSwipeDistance)
            {
                return;
            }
            detected = true;
            Swipe swipe;
            if (System.Math.Abs(dx) > System.Math.Abs(dy))
            {
                swipe = dx > 0 ? Swipe.Right : Swipe.Left;
            }
            else
            {
                // Equal |dx| and |dy| fall here and count as vertical. Screen y grows upward, so
                // dy > 0 means Up.
                swipe = dy > 0 ? Swipe.Up : Swipe.Down;
            }
            if (OnSwipeDetected != null)
            {
                OnSwipeDetected(swipe);
            }
        }
    }
}
