using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

namespace SecretIO
{
    public class LoadingScreen : MonoBehaviour
    {
        public Text text;
        private string message;

        public static LoadingScreen instance;

        float openTime;
        WaitForSeconds wfs = new WaitForSeconds(1);
        bool isStopped;

        /// <summary>
        /// Set from the game type only when loading starts from Main or restarts after a stop; it
        /// is reused on later Loading events.
        /// </summary>
        bool single;

        void Awake()
        {
            if (instance == null)
                instance = this;
            else
                Destroy(gameObject);
        }

        private void OnEnable()
        {
            UIScreenController.OnScreenChanged += Handle_OnScreenChange;
        }

        private void OnDisable()
        {
            UIScreenController.OnScreenChanged -= Handle_OnScreenChange;
        }
        
        public void SetMessage(string message)
        {
            this.message = message;
            text.text = message;
        }

        /// <summary>
        /// Handle_s the on screen change.
        /// </summary>
        /// <param name="current">Current.</param>
        /// <param name="previous">Previous.</param>
        public void Handle_OnScreenChange(UIScreenType current, UIScreenType previous)
        {
            // Loading starts from Main, or again from Loading once the last run has stopped. Other
            // moves into Loading only reset the pulse animation.
            if (current == UIScreenType.Loading && previous == UIScreenType.Main
                || current == UIScreenType.Loading && previous == UIScreenType.Loading && isStopped)
            {
                GamePhoDebug.Log("start coroutine");

                single = Values.instance.GameType == GameType.Single;

                if (single)
                {
                    text.text = LanguageHandler.language.loading.searching;
         
                    openTime = Time.realtimeSinceStartup;
                    isStopped = false;
                    StartCoroutine(WaitAndRegenerateGame());
                }
                else
                {
                    // Multiplayer shows the message given to OpenLoading, which can be null.
                    text.text = message;
                }
            }
            else if (current != UIScreenType.Loading)
            {
                // Leaving Loading, for Game or back to Main, stops a pending regenerate, so the
                // game is not rebuilt after it has started or twice by two runs.
                isStopped = true;
                StopAllCoroutines();
            }

            if (current == UIScreenType.Loading)
            {
                if (single)
                    text.text = LanguageHandler.language.loading.searching;

                // Any earlier pulse is killed and the scale reset before a new endless yoyo, so
                // tweens do not pile up or drift.
                text.transform.DOKill(false);
                text.transform.localScale = Vector3.one;
                text.transform.DOScale(1.1f, 0.4f).SetLoops(-1, LoopType.Yoyo);
            }

        }

        /// <summary>
        /// Waits the and regenerate game.
        /// </summary>
        /// <returns>The and regenerate game.</returns>
        IEnumerator WaitAndRegenerateGame()
        {
            // Keeps the searching text up for at least 2 real seconds from the time loading
            // opened.
            while (Time.realtimeSinceStartup - openTime < 2f)
            {
                yield return 0;
            }

            // Skipped if Loading was left meanwhile, which also stops this run during the
            // one-second wait between the reset and the creation of the player base.
            if (!isStopped)
            {
                GridManager.instance.ResetGame();
                text.text = LanguageHandler.language.loading.joining;
                yield return wfs;
                GridManager.instance.CreatePlayerBase(Values.instance.PlayerName, Values.instance.playerBaseSize);
                isStopped = true;
            }
        }
    }
}
