// Stand-in of the App42 cloud SDK (ShepHertz App42, leaderboard service): the request callback; the stand-in calls it synchronously. See README.md.
using System;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public interface App42CallBack
    {
        void OnSuccess(object response);
        void OnException(Exception e);
    }
}
