// Stand-in of the Facebook Unity SDK (sign-in service): FB, with init, a local sign-in, the Graph API
// calls for the user and friends, and app requests recorded in FB.SentRequests. No network; see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public const string LocalUserId = "local-user";
        public const string LocalUserName = "Local User";
        // The environment variable naming the friends file: a JSON list of {"id","name"}.
        public const string FriendsFileVariable = "FB_STUB_FRIENDS";

        public static readonly List<SentAppRequest> SentRequests = new List<SentAppRequest>();
        private static int nextRequestId = 1;

        /// <summary>
        /// A fixed id in this stub; the real FB.AppId gives the app id set in the project's
        /// Facebook settings.
        /// </summary>
        public static string AppId { get { return "local-app"; } }
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// onHideUnity and authResponse are ignored here, and no app settings are read, unlike the
        /// real FB.Init.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// No login dialog: every asked permission is granted to LocalUserId, where the real SDK
        /// lets the user decline or cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (!IsInitialized) { Answer(callback, Result.Failure("FB.Init() has not been called.")); return; }
            var granted = permissions == null ? new List<string>() : permissions.ToList();
            var token = new AccessToken("local-access-token", LocalUserId, DateTime.UtcNow.AddDays(60), granted);
            AccessToken.CurrentAccessToken = token;
            var result = Result.Success(new Dictionary<string, object> {
                { "user_id", LocalUserId }, { "access_token", token.TokenString }, { "granted_permissions", string.Join(",", granted) } });
            result.AccessToken = token;
            Answer(callback, result);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        // Answers "me" (id, name; friends too when asked in fields=) and "me/friends".
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (!IsLoggedIn) { Answer(callback, NotLoggedIn()); return; }
            // method and formData are ignored, and only the path and fields= matter; the real
            // FB.API sends any Graph request.
            string[] parts = (query ?? "").Split(new[] { '?' }, 2);
            string path = parts[0].Trim('/');
            string fields = parts.Length > 1 ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).Select(p => p.Substring(7)).FirstOrDefault() ?? "" : "";
            if (path == "me")
            {
                var me = new Dictionary<string, object> { { "id", LocalUserId }, { "name", LocalUserName } };
                if (fields.Split(',').Any(f => f.Trim().StartsWith("friends"))) me["friends"] = FriendsData();
                Answer(callback, Result.Success(me));
            }
            else if (path == "me/friends") Answer(callback, Result.Success(FriendsData()));
            else Answer(callback, Result.Failure("Graph query not answered by the Facebook stand-in: " + query));
        }

        /// <summary>
        /// filters, excludeIds and maxRecipients are ignored and no dialog is shown, unlike the
        /// real SDK's request dialog.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            SendRequest(message, null, null, to, data, title, callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to,
            string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            SendRequest(message, actionType, objectId, to, data, title, callback);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // Only logged to the Unity console; the real SDK sends the event to Facebook.
            Debug.Log("FB app event: " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "")
                + (parameters == null ? "" : " " + JsonSerializer.Serialize(parameters, Result.Json)));
        }

        // The game was not opened from an app link: empty link.
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Answer(callback, EmptyAppLink());
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                if (!IsLoggedIn) { Answer(callback, NotLoggedIn()); return; }
                AccessToken old = AccessToken.CurrentAccessToken;
                // Renewed locally with the same token string, where the real SDK asks Facebook for
                // a fresh token.
                var token = new AccessToken(old.TokenString, old.UserId, DateTime.UtcNow.AddDays(60), old.Permissions);
                AccessToken.CurrentAccessToken = token;
                var result = Result.Success(new Dictionary<string, object> { { "user_id", token.UserId }, { "access_token", token.TokenString } });
                result.AccessToken = token;
                Answer(callback, result);
            }

            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                // Always empty, where the real SDK fetches deferred app link data from Facebook.
                Answer(callback, EmptyAppLink());
            }
        }

        private static void SendRequest(string message, OGActionType? actionType, string objectId, IEnumerable<string> to,
            string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            if (!IsLoggedIn) { Answer(callback, NotLoggedIn()); return; }
            var request = new SentAppRequest {
                RequestID = (nextRequestId++).ToString(), Message = message, To = to == null ? new List<string>() : to.ToList(),
                ActionType = actionType, ObjectId = objectId, Data = data, Title = title };
            SentRequests.Add(request);
            Debug.Log("FB app request " + request.RequestID + " (" + (actionType.HasValue ? actionType.Value.ToString() : "invite")
                + ") to [" + string.Join(",", request.To) + "]: " + message);
            var result = Result.Success(new Dictionary<string, object> {
                { "request", request.RequestID }, { "to", request.To.Cast<object>().ToList() } });
            result.RequestID = request.RequestID;
            result.To = request.To;
            Answer(callback, result);
        }

        // Graph-style {"data":[{"id","name"}...],"summary":{"total_count":n}} from the friends file.
        private static Dictionary<string, object> FriendsData()
        {
            var friends = new List<object>();
            string path = Environment.GetEnvironmentVariable(FriendsFileVariable);
            if (!string.IsNullOrEmpty(path))
            {
                if (!File.Exists(path)) Debug.LogError("Facebook stand-in: friends file not found: " + path);
                else
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                        foreach (JsonElement friend in doc.RootElement.EnumerateArray())
                            friends.Add(new Dictionary<string, object> { { "id", Text(friend, "id") }, { "name", Text(friend, "name") } });
            }
            return new Dictionary<string, object> {
                { "data", friends }, { "summary", new Dictionary<string, object> { { "total_count", friends.Count } } } };
        }

        private static string Text(JsonElement element, string key)
        {
            JsonElement value;
            if (!element.TryGetProperty(key, out value)) return "";
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ToString();
        }

        private static Result EmptyAppLink()
        {
            var result = Result.Success(new Dictionary<string, object> { { "url", "" } });
            result.Url = ""; result.TargetUrl = ""; result.Ref = ""; result.Extras = new Dictionary<string, object>();
            return result;
        }

        private static Result NotLoggedIn() { return Result.Failure("The user is not logged in."); }

        private static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : class, IResult
        {
            if (callback != null) callback(result as T);
        }
    }

    // One app request (invite or ask for lives) as the stand-in recorded it.
    public class SentAppRequest
    {
        public string RequestID;
        public string Message;
        public List<string> To;
        public OGActionType? ActionType;
        public string ObjectId;
        public string Data;
        public string Title;
    }
}
