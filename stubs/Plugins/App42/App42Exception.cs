// Stand-in of the App42 cloud SDK (ShepHertz App42, leaderboard service): the service error, with the HTTP and App42 error codes the real service sends. See README.md.
using System;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public class App42Exception : Exception
    {
        private readonly int httpErrorCode;
        private readonly int appErrorCode;

        public App42Exception(string detailMessage, int httpErrorCode, int appErrorCode) : base(detailMessage)
        {
            this.httpErrorCode = httpErrorCode;
            this.appErrorCode = appErrorCode;
        }

        public int GetHttpErrorCode() { return httpErrorCode; }
        public int GetAppErrorCode() { return appErrorCode; }

        private static readonly System.Text.Json.JsonSerializerOptions RelaxedJson = new System.Text.Json.JsonSerializerOptions
            { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // The fault JSON the real service puts in the message.
        internal static App42Exception Fault(int httpErrorCode, int appErrorCode, string details)
        {
            string message = httpErrorCode == 404 ? "Not Found" : "Bad Request";
            return new App42Exception("{\"app42Fault\":{\"httpErrorCode\":" + httpErrorCode + ",\"appErrorCode\":" + appErrorCode
                + ",\"message\":\"" + message + "\",\"details\":" + System.Text.Json.JsonSerializer.Serialize(details, RelaxedJson) + "}}",
                httpErrorCode, appErrorCode);
        }
    }
}
