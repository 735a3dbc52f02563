// Stand-in of the App42 cloud SDK (ShepHertz App42, leaderboard service): the local store of games and scores, the JSON file app42_scores.json under Application.persistentDataPath. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
    internal static class ScoreStore
    {
        public const string FileName = "app42_scores.json";

        internal class GameEntry
        {
            public string Name { get; set; }
            public string Description { get; set; }
        }

        internal class ScoreEntry
        {
            public string ScoreId { get; set; }
            public string GameName { get; set; }
            public string UserName { get; set; }
            public double Value { get; set; }
            public DateTime CreatedOn { get; set; }

            public Game.Score ToScore()
            {
                return new Game.Score { userName = UserName, value = Value, scoreId = ScoreId, createdOn = CreatedOn };
            }
        }

        internal class Data
        {
            public int NextScoreId { get; set; } = 1;
            public List<GameEntry> Games { get; set; } = new List<GameEntry>();
            public List<ScoreEntry> Scores { get; set; } = new List<ScoreEntry>();

            public GameEntry FindGame(string gameName) { return Games.FirstOrDefault(g => g.Name == gameName); }

            public IEnumerable<ScoreEntry> ScoresOf(string gameName) { return Scores.Where(s => s.GameName == gameName); }

            // Each user's best score (the earliest of equal ones), best first; ties keep the order of saving.
            public List<ScoreEntry> Ranking(string gameName, Func<string, bool> userFilter)
            {
                return ScoresOf(gameName).Where(s => userFilter(s.UserName))
                    .GroupBy(s => s.UserName)
                    .Select(g => g.OrderByDescending(s => s.Value).First())
                    .OrderByDescending(s => s.Value).ThenBy(s => s.CreatedOn)
                    .ToList();
            }
        }

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };

        public static string FilePath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, FileName); }
        }

        public static Data Load()
        {
            string path = FilePath;
            if (!File.Exists(path)) return new Data();
            return JsonSerializer.Deserialize<Data>(File.ReadAllText(path), Options) ?? new Data();
        }

        public static void Save(Data data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data, Options));
        }

        // One request: reads the file, runs the operation, then calls back synchronously: OnException
        // when the operation answered with an App42Exception, else OnSuccess with its response.
        public static void Run(App42CallBack callBack, Func<Data, object> operation)
        {
            object response = operation(Load());
            if (callBack == null) return;
            App42Exception fault = response as App42Exception;
            if (fault != null) callBack.OnException(fault);
            else callBack.OnSuccess(response);
        }

        // App42 error 3002 (HTTP 404): no game of that name; the game's handlers create it on this code.
        public static App42Exception NoGame(string gameName)
        {
            return App42Exception.Fault(404, 3002, "Game by the name '" + gameName + "' does not exist.");
        }

        public static Game ToGame(string gameName, IEnumerable<ScoreEntry> scores)
        {
            return new Game { name = gameName, scoreList = scores.Select(s => s.ToScore()).ToList() };
        }
    }
}
