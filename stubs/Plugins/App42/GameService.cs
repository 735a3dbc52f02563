// Stand-in of the App42 cloud SDK (ShepHertz App42, leaderboard service): GameService, which registers games (score boards) in the local file. See README.md.
namespace com.shephertz.app42.paas.sdk.csharp.game
{
    public class GameService
    {
        // App42 error 3000 (HTTP 400): a game of that name already exists.
        public void CreateGame(string gameName, string gameDescription, App42CallBack callBack)
        {
            ScoreStore.Run(callBack, data =>
            {
                if (data.FindGame(gameName) != null)
                    return App42Exception.Fault(400, 3000, "The request parameters are invalid. Game by the name '" + gameName + "' already exists.");
                data.Games.Add(new ScoreStore.GameEntry { Name = gameName, Description = gameDescription });
                ScoreStore.Save(data);
                return new Game { name = gameName, description = gameDescription };
            });
        }
    }
}
