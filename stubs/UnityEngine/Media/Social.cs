// Stand-in for the Unity engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local sign-in and
// leaderboard service. The local user authenticates; ReportScore keeps the best score per board; ShowLeaderboardUI prints them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; set; }
        public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        public static readonly Dictionary<string, long> BestScores = new Dictionary<string, long>();

        public static ILocalUser localUser => user;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated || string.IsNullOrEmpty(board)) { callback?.Invoke(false); return; }
            lock (BestScores)
            {
                long best;
                if (!BestScores.TryGetValue(board, out best) || score > best) BestScores[board] = score;
            }
            callback?.Invoke(true);
        }

        /// <summary>
        /// Unity's Social API opens a leaderboard view here, but this stub writes each board's best
        /// score, or a "no scores yet" line, to the console.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            lock (BestScores)
            {
                if (BestScores.Count == 0) { Console.WriteLine("[Leaderboards] no scores yet"); return; }
                foreach (var kv in BestScores) Console.WriteLine("[Leaderboards] " + kv.Key + ": " + kv.Value);
            }
        }
    }
}
