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

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
    }

    public class LocalUser : ILocalUser
    {
        public string userName { get; set; } = "Player";
        public bool authenticated { get; set; }
        public void Authenticate(Action<bool> callback) => Social.Active.Authenticate(this, callback);
    }

    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public ILocalUser localUser => user;

        public void Authenticate(ILocalUser who, Action<bool> callback) { user.authenticated = true; callback?.Invoke(true); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated || string.IsNullOrEmpty(board)) { callback?.Invoke(false); return; }
            lock (Social.BestScores)
            {
                long best;
                if (!Social.BestScores.TryGetValue(board, out best) || score > best) Social.BestScores[board] = score;
            }
            callback?.Invoke(true);
        }

        public void ShowLeaderboardUI()
        {
            lock (Social.BestScores)
            {
                if (Social.BestScores.Count == 0) { Console.WriteLine("[Leaderboards] no scores yet"); return; }
                foreach (var kv in Social.BestScores) Console.WriteLine("[Leaderboards] " + kv.Key + ": " + kv.Value + " (" + user.userName + ")");
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;
        public static readonly Dictionary<string, long> BestScores = new Dictionary<string, long>();

        public static ISocialPlatform Active { get { return active ?? (active = new Local()); } }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
