using System;
using UnityEngine;

namespace SecretIO
{
    [Serializable]
    /// <summary>
    /// Animator info.
    /// </summary>
    public class AnimatorInfo
    {
        public Animator anim;
        public bool isShowed;

        /// <summary>
        /// Show this instance.
        /// </summary>
        public void Show()
        {
            // The flag stops replaying Show or Hide while that state already holds.
            if (!isShowed)
            {
                isShowed = true;
                anim.Play("Show");
            }
        }

        /// <summary>
        /// Hide this instance.
        /// </summary>
        public void Hide()
        {
            if (isShowed)
            {
                anim.Play("Hide");
                isShowed = false;
            }
        }
    }
}
