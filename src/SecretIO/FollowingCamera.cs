/*
 * Moves the camera so chosen axes track a target plus an offset, and provides visible-area and
 * zoom helpers. LateUpdate applies the follow each frame after other scripts have moved the
 * target, and SetTarget applies it at once. Awake stores the camera in a static field, so the
 * static bounds helpers and the zoom methods use whichever following camera woke last and need one
 * to have woken.
 */
using UnityEngine;
using DG.Tweening;

namespace SecretIO
{
    public class FollowingCamera : MonoBehaviour
    {
        public Transform target;

        /// <summary>
        /// Added to the target position on followed axes only.
        /// </summary>
        public Vector3 offset = Vector3.zero;

        /// <summary>
        /// An axis left false keeps the camera's own coordinate.
        /// </summary>
        public bool follow_x = false;

        public bool follow_y = false;

        public bool follow_z = false;

        private static Camera cam;

        private Vector3 currentPos;

        private void Awake()
        {
            cam = GetComponent<Camera>();
            currentPos = transform.position;
        }

        private void LateUpdate()
        {
            SetCurrentPosition();
            transform.position = currentPos;
        }

        public void SetTarget(Transform target)
        {
            this.target = target;

            // Applies at once rather than waiting for the next LateUpdate.
            SetCurrentPosition();
            transform.position = currentPos;
        }

        private void SetCurrentPosition()
        {
            // Skipped when there is no target or the camera already sits at target plus offset;
            // currentPos then keeps its last value.
            if (target != null && target.position + offset != transform.position)
            {
                currentPos = transform.position;

                if (follow_x)
                {
                    currentPos.x = target.position.x + offset.x;
                }

                if (follow_y)
                {
                    currentPos.y = target.position.y + offset.y;
                }

                if (follow_z)
                {
                    currentPos.z = target.position.z + offset.z;
                }
            }
        }

        /// <summary>
        /// World-space box the camera sees, centred on it: orthographicSize 5 on a 1920x1080 screen
        /// gives 10 high and about 17.78 wide, with depth 0.
        /// </summary>
        public static Bounds OrthographicBounds()
        {
            float screenAspect = (float)Screen.width / (float)Screen.height;
            float cameraHeight = cam.orthographicSize * 2;
            Bounds bounds = new Bounds(cam.transform.position, new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
            return bounds;
        }

        /// <summary>
        /// Same box for a given size instead of the camera's current one, still centred on the
        /// camera.
        /// </summary>
        public static Bounds OrthographicBounds(int orthographicSize)
        {
            float screenAspect = (float)Screen.width / (float)Screen.height;
            float cameraHeight = orthographicSize * 2;
            Bounds bounds = new Bounds(cam.transform.position, new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
            return bounds;
        }     

        public void ZoomIn()
        {
            // Tweens orthographicSize to MinimumCameraSize over ZoomSpeed seconds.
            DOTween.To(() => cam.orthographicSize, x => cam.orthographicSize = x, Values.instance.MinimumCameraSize, Values.instance.ZoomSpeed);
        }

        public void ZoomOut()
        {
            // Same tween toward MaximumCameraSize.
            DOTween.To(() => cam.orthographicSize, x => cam.orthographicSize = x, Values.instance.MaximumCameraSize, Values.instance.ZoomSpeed);
        }
    }
}
