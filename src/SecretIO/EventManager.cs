/*
 * Central hub of static game events. Game and UI code call an instance method such as GameOver or
 * AddCoin, and that method raises the matching static event for every subscriber. Several methods
 * first play a sound through SoundManager, even when nobody is subscribed. The first instance to
 * wake is kept in instance. Because the events are static, subscribers must remove their own
 * handlers when they go away.
 */
using UnityEngine;

namespace SecretIO
{
    public class EventManager : MonoBehaviour
    {
        /// <summary>
        /// First EventManager to wake; any later one destroys its own GameObject.
        /// </summary>
        public static EventManager instance;

        public delegate void StartGameEvent();
        public static event StartGameEvent OnStartGame;

        public delegate void RestartGameEvent();
        public static event RestartGameEvent OnRestartGame;

        public delegate void PauseGameEvent();
        public static event PauseGameEvent OnPauseGame;

        public delegate void ResumeGameEvent();
        public static event ResumeGameEvent OnResumeGame;

        public delegate void ReviveEvent();
        public static event ReviveEvent OnRevive;

        public delegate void BackToMenuEvent();
        public static event BackToMenuEvent OnBackToMenu;

        public delegate void BuyItemEvent();
        public static event BuyItemEvent OnItemBought;

        public delegate void GameOverEvent();
        public static event GameOverEvent OnGameOver;

        public delegate void EntitiesEvent();
        public static event EntitiesEvent OnOpenEntities;

        public delegate void CoinEvent(int coin);
        public static event CoinEvent OnCoinAdded;

        public delegate void ScoreEvent(int score);
        public static event ScoreEvent OnScoreAdded;

        /// <summary>
        /// Shares the ScoreEvent signature but is raised by UpdateScore with currentScore, while
        /// OnScoreAdded is raised by AddScore with the amount added.
        /// </summary>
        public static event ScoreEvent OnScoreUpdated;

        public delegate void WatchAdResultEvent(string tag, bool success);

        /// <summary>
        /// The tag and success flag are passed through unchanged from EndOfWatchAd.
        /// </summary>
        public static event WatchAdResultEvent OnWatchAdEnded;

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

        /// <summary>
        /// Every raise method checks for null because raising an event with no subscribers would
        /// throw.
        /// </summary>
        public void StartGame()
        {
            if (OnStartGame != null)
            {
                OnStartGame();
            }
        }

        public void RestartGame()
        {
            if (OnRestartGame != null)
            {
                OnRestartGame();
            }
        }

        public void PauseGame()
        {
            if (OnPauseGame != null)
            {
                OnPauseGame();
            }
        }

        public void ResumeGame()
        {
            if (OnResumeGame != null)
            {
                OnResumeGame();
            }
        }

        public void Revive()
        {
            if (OnRevive != null)
            {
                OnRevive();
            }
        }

        public void BackToMenu()
        {
            if (OnBackToMenu != null)
            {
                OnBackToMenu();
            }
        }

        public void BuyItem()
        {
            if (OnItemBought != null)
            {
                OnItemBought();
            }
        }

        public void GameOver()
        {
            // The sound plays before handlers run, so it plays even if a handler throws.
            SoundManager.instance.PlaySound(AudioClipType.GameOver);

            if (OnGameOver != null)
            {
                OnGameOver();
            }
        }

        public void OpenEntities()
        {
            if (OnOpenEntities != null)
            {
                OnOpenEntities();
            }
        }

        public void AddCoin(int coin)
        {
            SoundManager.instance.PlaySound(AudioClipType.Coin);

            if (OnCoinAdded != null)
            {
                OnCoinAdded(coin);
            }
        }

        /// <summary>
        /// Raises the same OnCoinAdded as AddCoin with only a different sound, so subscribers
        /// cannot tell the two apart.
        /// </summary>
        public void TakeRawardedCoin(int coin)
        {
            SoundManager.instance.PlaySound(AudioClipType.EarnCoin);

            if (OnCoinAdded != null)
            {
                OnCoinAdded(coin);
            }
        }

        public void AddScore(int score)
        {
            SoundManager.instance.PlaySound(AudioClipType.Score);

            if (OnScoreAdded != null)
            {
                OnScoreAdded(score);
            }
        }

        /// <summary>
        /// Plays the same sound as AddScore.
        /// </summary>
        public void UpdateScore(int currentScore)
        {
            SoundManager.instance.PlaySound(AudioClipType.Score);

            if (OnScoreUpdated != null)
            {
                OnScoreUpdated(currentScore);
            }
        }
        
        public void EndOfWatchAd(string tag, bool success)
        {
            if (OnWatchAdEnded != null)
            {
                OnWatchAdEnded(tag, success);
            }
        }
    }
}
