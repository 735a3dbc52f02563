// Stand-in of the App42 cloud SDK (ShepHertz App42, leaderboard service): no network; the services answer from scores kept in a local file (see ScoreStore.cs, README.md).
using com.shephertz.app42.paas.sdk.csharp.game;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public class App42API
    {
        // No account behind the stand-in: the keys are not checked.
        public static void Initialize(string apiKey, string secretKey) { }
        public static GameService BuildGameService() { return new GameService(); }
        public static ScoreBoardService BuildScoreBoardService() { return new ScoreBoardService(); }
    }
}
