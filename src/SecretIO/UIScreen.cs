using UnityEngine;
using DG.Tweening;

namespace SecretIO
{
    /// <summary>
    /// U I screen.
    /// </summary>
    public class UIScreen : MonoBehaviour
    {
        public UIScreenType type;
        public Animator screenAnim;
        public bool isSelected;
        public float animSpeed;
        protected float defaultAnimSpeed;

        // Use this for initialization
        protected virtual void Start()
        {
            // Render can get a changed animSpeed, and Hide restores this value.
            defaultAnimSpeed = animSpeed;
        }

        // Enable listening for controller events
        protected virtual void OnEnable()
        {
            UIScreenController.OnScreenChanged += Handle_OnScreenChange;
        }

        // Disable listening for controller events
        protected virtual void OnDisable()
        {
            UIScreenController.OnScreenChanged -= Handle_OnScreenChange;
        }

        /// <summary>
        /// Handle_s the on screen change.
        /// </summary>
        /// <param name="current">Current.</param>
        /// <param name="previous">Previous.</param>
        protected virtual void Handle_OnScreenChange(UIScreenType current, UIScreenType previous)
        {
            // if this handler is for another screen, hide it
            if (current != type)
            {
                // Hide acts only if the screen is selected, so screens already hidden are left
                // alone.
                Hide();
            }
            else
                Render();
        }

        /// <summary>
        /// Render this instance.
        /// </summary>
        public virtual void Render()
        {
            // Render has no guard, so calling it again restarts Show.
            screenAnim.SetFloat("Speed",animSpeed);
            isSelected = true;
            screenAnim.Play("Show");
        }

        /// <summary>
        /// Hide this instance.
        /// </summary>
        public virtual void Hide()
        {
            if (isSelected)
            {
                animSpeed = defaultAnimSpeed;
                screenAnim.SetFloat("Speed", animSpeed);
                screenAnim.Play("Hide");
                isSelected = false;
            }
        }
    }
}
