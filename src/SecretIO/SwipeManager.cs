using UnityEngine;

namespace SecretIO
{
    // Reports one swipe per touch (or mouse drag), as soon as it travels minSwipeDistance pixels;
    // the longer axis of the movement gives the direction. GameScreen enables it for the Swipe scheme.
    public class SwipeManager : MonoBehaviour
    {
        public delegate void SwipeEvent(Swipe swipeDirection);
        public static event SwipeEvent OnSwipeDetected;

        [SerializeField] private float minSwipeDistance = 50f;

        private bool tracking;
        private bool detected;
        private Vector2 startPosition;

        private void OnDisable()
        {
            tracking = false;
        }

        private void Update()
        {
            Touch[] touches = Input.touches;
            if (touches != null && touches.Length > 0)
            {
                Touch touch = touches[0];
                if (touch.phase == TouchPhase.Began)
                    Begin(touch.position);
                else
                {
                    Move(touch.position);
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        tracking = false;
                }
                return;
            }

            Vector3 mouse = Input.mousePosition;
            Vector2 mousePosition = new Vector2(mouse.x, mouse.y);
            if (Input.GetMouseButtonDown(0))
                Begin(mousePosition);
            else
                Move(mousePosition);
            if (Input.GetMouseButtonUp(0))
                tracking = false;
        }

        private void Begin(Vector2 position)
        {
            tracking = true;
            detected = false;
            startPosition = position;
        }

        private void Move(Vector2 position)
        {
            if (!tracking || detected)
                return;
            float dx = position.x - startPosition.x;
            float dy = position.y - startPosition.y;
            if (dx * dx + dy * dy < minSwipeDistance * minSwipeDistance)
                return;
            detected = true;
            Swipe swipe;
            if (System.Math.Abs(dx) > System.Math.Abs(dy))
                swipe = dx > 0 ? Swipe.Right : Swipe.Left;
            else
                swipe = dy > 0 ? Swipe.Up : Swipe.Down;
            if (OnSwipeDetected != null)
                OnSwipeDetected(swipe);
        }
    }
}
