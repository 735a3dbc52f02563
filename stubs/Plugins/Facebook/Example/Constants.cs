// Stand-in of the Facebook Unity SDK's example scenes (Facebook.Unity.Example): Constants; not a mobile platform. See README.md.
namespace Facebook.Unity.Example
{
    public static class Constants
    {
        public static bool IsMobile { get { return false; } }
    }
}
