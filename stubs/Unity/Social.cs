// Stand-in for the games service behind UnityEngine.Social (leaderboards and achievements). The service is
// not rebuilt: it keeps what this player reports, works the player's rank out from the scores it holds, and
// prints a leaderboard when asked to show it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
        static readonly HashSet<string> achievements = new HashSet<string>();

        public static ILocalUser localUser { get; } = new User();

        /// <summary>Keeps the player's best score on that leaderboard.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!boards.ContainsKey(board)) boards[board] = new Dictionary<string, long>();
            long best;
            boards[board].TryGetValue(localUser.id, out best);
            boards[board][localUser.id] = Math.Max(best, score);
            Console.WriteLine("leaderboard " + board + ": " + score);
            if (callback != null) callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (progress >= 100 && achievements.Add(achievementID)) Console.WriteLine("achievement unlocked: " + achievementID);
            if (callback != null) callback(true);
        }

        /// <summary>The leaderboard's scores, best first, each with its rank.</summary>
        public static void LoadScores(string board, Action<IScore[]> callback)
        {
            Dictionary<string, long> scores;
            if (!boards.TryGetValue(board, out scores)) scores = new Dictionary<string, long>();
            callback(scores.OrderByDescending(s => s.Value).Select((s, i) => (IScore)new Score { userID = s.Key, value = s.Value, rank = i + 1 }).ToArray());
        }

        public static void ShowLeaderboardUI(string board)
        {
            Console.WriteLine("leaderboard " + board + " shown");
            LoadScores(board, scores =>
            {
                foreach (var s in scores) Console.WriteLine(s.rank + ". " + s.userID + " " + s.value);
            });
        }

        class User : ILocalUser
        {
            public string id { get { return "player"; } }
        }

        class Score : IScore
        {
            public string userID { get; set; }
            public long value { get; set; }
            public int rank { get; set; }
        }
    }
}
