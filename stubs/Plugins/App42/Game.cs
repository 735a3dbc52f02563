// Stand-in of the App42 cloud SDK (ShepHertz App42, leaderboard service): the game (score board) and its scores as the services return them. See README.md.
using System;
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
    public class Game
    {
        public string name;
        public string description;
        public IList<Score> scoreList = new List<Score>();

        public string GetName() { return name; }
        public IList<Score> GetScoreList() { return scoreList; }

        public class Score
        {
            public string userName;
            public double value;
            public string scoreId;
            public DateTime createdOn;

            public string GetUserName() { return userName; }
            public double GetValue() { return value; }
            public string GetScoreId() { return scoreId; }
        }
    }
}
