/*
 * Draws buttons that request the app link and, on mobile only, deferred app link data, both
 * reporting through HandleResult.
 */
using UnityEngine;

namespace Facebook.Unity.Example
{
	internal class AppLinks : MenuBase
	{
		protected override void GetGui()
		{
			if (this.Button("Get App Link"))
			{
				FB.GetAppLink(this.HandleResult);
			}

			if(Constants.IsMobile)
			{
				if (this.Button("Fetch Deferred App Link"))
				{
					FB.Mobile.FetchDeferredAppLinkData(this.HandleResult);
				}
			}
		}
	}
}
