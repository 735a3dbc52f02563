// Stand-in of the Facebook Unity SDK (sign-in service): the SDK's delegates and enums. See README.md.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod { GET, POST, DELETE }
    public enum OGActionType { SEND, ASKFOR, TURN }

    public static class AppEventName
    {
        public const string AchievementUnlocked = "fb_mobile_achievement_unlocked";
    }

    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
    }
}
