// Stand-in of the App42 cloud SDK (ShepHertz App42, leaderboard service): ScoreBoardService, answering from the scores in the local file, ranks computed here. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
    public class ScoreBoardService
    {
        public void SaveUserScore(string gameName, string userName, double gameScore, App42CallBack callBack)
        {
            ScoreStore.Run(callBack, data =>
            {
                if (data.FindGame(gameName) == null) return ScoreStore.NoGame(gameName);
                var score = new ScoreStore.ScoreEntry
                {
                    ScoreId = "score-" + data.NextScoreId++, GameName = gameName, UserName = userName,
                    Value = gameScore, CreatedOn = DateTime.UtcNow
                };
                data.Scores.Add(score);
                ScoreStore.Save(data);
                return ScoreStore.ToGame(gameName, new[] { score });
            });
        }

        // All the user's scores in the game, oldest first. App42 error 3010 (HTTP 404) when there are
        // none: the game's handler then saves a first score.
        public void GetScoresByUser(string gameName, string userName, App42CallBack callBack)
        {
            ScoreStore.Run(callBack, data =>
            {
                if (data.FindGame(gameName) == null) return ScoreStore.NoGame(gameName);
                var scores = data.ScoresOf(gameName).Where(s => s.UserName == userName).ToList();
                if (scores.Count == 0)
                    return App42Exception.Fault(404, 3010, "Scores for the user '" + userName + "' for the game '" + gameName + "' do not exist.");
                return ScoreStore.ToGame(gameName, scores);
            });
        }

        // The best score of each listed user who has one, best first (an empty list when none has).
        public void GetTopNRankersByGroup(string gameName, IList<string> userList, App42CallBack callBack)
        {
            ScoreStore.Run(callBack, data =>
            {
                if (data.FindGame(gameName) == null) return ScoreStore.NoGame(gameName);
                var users = new HashSet<string>(userList ?? new List<string>());
                return ScoreStore.ToGame(gameName, data.Ranking(gameName, users.Contains));
            });
        }

        // The best score of every user of the game, best first, the first `max`.
        public void GetTopNRankersFromFacebook(string gameName, string fbAccessToken, int max, App42CallBack callBack)
        {
            ScoreStore.Run(callBack, data =>
            {
                if (data.FindGame(gameName) == null) return ScoreStore.NoGame(gameName);
                return ScoreStore.ToGame(gameName, data.Ranking(gameName, u => true).Take(Math.Max(0, max)));
            });
        }

        // App42 error 3010 (HTTP 404) when no score has that id.
        public void EditScoreValueById(string scoreId, double gameScore, App42CallBack callBack)
        {
            ScoreStore.Run(callBack, data =>
            {
                var score = data.Scores.FirstOrDefault(s => s.ScoreId == scoreId);
                if (score == null)
                    return App42Exception.Fault(404, 3010, "Score by the id '" + scoreId + "' does not exist.");
                score.Value = gameScore;
                ScoreStore.Save(data);
                return ScoreStore.ToGame(score.GameName, new[] { score });
            });
        }
    }
}
