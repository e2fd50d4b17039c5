/*
 * Shows queued text messages one at a time. AddNotification enqueues a message and starts the
 * display coroutine only when none is running. The coroutine slides the view to y 0 in 0.2
 * seconds, waits 2 seconds, and snaps it back to its rest position. It repeats until the queue is
 * empty. The first instance becomes the static singleton and later duplicates destroy themselves.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SecretIO
{
    public class NotificationSystem : MonoBehaviour
    {
        public static NotificationSystem instance;

        public RectTransform notificationView;
        public Text notificationText;

        private float duration;
        private WaitForSeconds waitForSeconds;
        private Vector2 initialPosition;

        private Queue<string> notifications;
        private bool isShowing;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            duration = 2;
            waitForSeconds = new WaitForSeconds(duration);
            // Rest position is 30 units above the view's height: a height of 100 gives y 130.
            initialPosition = new Vector2(0, notificationView.sizeDelta.y + 30);

            notifications = new Queue<string>();
        }

        public void AddNotification(string message)
        {
            notifications.Enqueue(message);

            if (!isShowing)
            {
                StartCoroutine(ShowNotificationLoop());
            }
        }

        private IEnumerator ShowNotificationLoop()
        {
            // Guards against a second coroutine; messages added while it runs are taken by the
            // same while loop.
            isShowing = true;
            while (notifications.Count > 0)
            {
                notificationText.text = notifications.Dequeue();

                // The slide takes a tenth of the display time, 0.2 seconds, out of the 2-second
                // wait.
                notificationView.DOAnchorPosY(0, duration / 10, false);

                yield return waitForSeconds;
                notificationView.anchoredPosition = initialPosition;
            }
            isShowing = false;
        }
    }
}
