// Stand-in for the Unity engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local sign-in and
// leaderboard service. The local user authenticates; ReportScore keeps the best score per board; ShowLeaderboardUI prints them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }
    public enum UserScope { Global = 0, FriendsOnly = 1 }
    public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IScore
    {
        void ReportScore(Action<bool> callback);
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool, string> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
    }

    public class LocalUser : ILocalUser
    {
        public string userName { get; set; } = "Player";
        public string id { get; set; } = "local-0";
        public bool isFriend => false;
        public UserState state => authenticated ? UserState.Online : UserState.Offline;
        public Texture2D image => null;
        public bool authenticated { get; set; }
        public bool underage => false;
        public IUserProfile[] friends { get; } = new IUserProfile[0];
        public void Authenticate(Action<bool> callback) => Social.Active.Authenticate(this, callback);
        public void Authenticate(Action<bool, string> callback) => Social.Active.Authenticate(this, callback);
        public void LoadFriends(Action<bool> callback) => Social.Active.LoadFriends(this, callback);
    }

    public class Score : IScore
    {
        public string leaderboardID { get; set; }
        public long value { get; set; }
        public DateTime date { get; set; } = DateTime.Now;
        public string formattedValue => value.ToString();
        public string userID { get; set; }
        public int rank { get; set; } = 1;
        public void ReportScore(Action<bool> callback) => Social.ReportScore(value, leaderboardID, callback);
    }

    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public ILocalUser localUser => user;

        public void Authenticate(ILocalUser who, Action<bool> callback) { user.authenticated = true; callback?.Invoke(true); }
        public void Authenticate(ILocalUser who, Action<bool, string> callback) { user.authenticated = true; callback?.Invoke(true, null); }
        public void LoadFriends(ILocalUser who, Action<bool> callback) => callback?.Invoke(user.authenticated);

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

        public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
