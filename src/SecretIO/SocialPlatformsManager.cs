/*
 * Keeps one instance that signs the player in through Unity's Social API and posts scores to six
 * leaderboards, three for single play and three for online. Every public call goes through
 * Authenticate. It runs the action at once when the player is already signed in, runs it after a
 * successful sign-in, and drops it when sign-in fails.
 */
using UnityEngine;

namespace SecretIO
{
    public class SocialPlatformsManager : MonoBehaviour
    {
        public static SocialPlatformsManager instance = null;

        /// <summary>
        /// These are leaderboard IDs. Values set in the inspector replace these defaults, and each
        /// must match a leaderboard ID known to the social platform.
        /// </summary>
        [SerializeField] private string highscoreBoard = "landix_highscore";
        [SerializeField] private string bestKillBoard = "landix_best_kill";
        [SerializeField] private string bestSurviveBoard = "landix_best_survive";
        [SerializeField] private string onlineHighscoreBoard = "landix_online_highscore";
        [SerializeField] private string onlineBestKillBoard = "landix_online_best_kill";
        [SerializeField] private string onlineBestSurviveBoard = "landix_online_best_survive";

        private bool authenticating;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                // A second copy destroys itself and returns before starting its own sign-in.
                Destroy(gameObject);
                return;
            }
            Authenticate(null);
        }

        // Signs in once; the action runs after a successful sign-in (at once if already signed in).
        private void Authenticate(System.Action then)
        {
            if (Social.localUser.authenticated)
            {
                if (then != null)
                {
                    then();
                }
                return;
            }
            // A second bare sign-in while one is pending is skipped. A call with an action still
            // starts another sign-in, so that action gets its own callback.
            if (authenticating && then == null)
            {
                return;
            }
            authenticating = true;
            Social.localUser.Authenticate(success =>
            {
                authenticating = false;
                GamePhoDebug.Log("Social authenticate : " + success);
                if (success && then != null)
                {
                    then();
                }
            });
        }

        public void SendHighscore(int score, bool online = false)
        {
            Report(score, online ? onlineHighscoreBoard : highscoreBoard);
        }

        public void SendBestKill(int kill, bool online = false)
        {
            Report(kill, online ? onlineBestKillBoard : bestKillBoard);
        }

        public void SendBestSurvive(int seconds, bool online = false)
        {
            Report(seconds, online ? onlineBestSurviveBoard : bestSurviveBoard);
        }

        public void ShowLeaderboard()
        {
            Authenticate(() => Social.ShowLeaderboardUI());
        }

        /// <summary>
        /// The int scores widen to long here, the type Social.ReportScore takes; the report's
        /// result is only logged.
        /// </summary>
        private void Report(long score, string board)
        {
            Authenticate(() => Social.ReportScore(score, board, success => GamePhoDebug.Log("Score " + score + " to " + board + " : " + success)));
        }
    }
}
