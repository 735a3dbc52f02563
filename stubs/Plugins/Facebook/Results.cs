// Stand-in of the Facebook Unity SDK (sign-in service): the result interfaces the callbacks receive, and the access token. See README.md.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
        string TargetUrl { get; }
        string Ref { get; }
        IDictionary<string, object> Extras { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    // One class answers every kind of call; RawResult is ResultDictionary as JSON.
    internal class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppRequestResult, IAppLinkResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
        public string Url { get; set; }
        public string TargetUrl { get; set; }
        public string Ref { get; set; }
        public IDictionary<string, object> Extras { get; set; }

        internal static readonly System.Text.Json.JsonSerializerOptions Json = new System.Text.Json.JsonSerializerOptions
            { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static Result Success(Dictionary<string, object> dictionary)
        {
            return new Result { ResultDictionary = dictionary, RawResult = System.Text.Json.JsonSerializer.Serialize(dictionary, Json) };
        }

        /// <summary>
        /// Cancelled is never set here, so callbacks never get the cancelled result the SDK gives
        /// when a dialog is closed.
        /// </summary>
        public static Result Failure(string error)
        {
            return new Result { Error = error, RawResult = "{\"error\":" + System.Text.Json.JsonSerializer.Serialize(error, Json) + "}" };
        }

        public override string ToString()
        {
            return "Result: Error=" + Error + " Cancelled=" + Cancelled + " RawResult=" + RawResult;
        }
    }
}
