/*
 * Draws one button that asks FB.Mobile to refresh the current access token and reports through
 * HandleResult.
 */
using UnityEngine;

namespace Facebook.Unity.Example
{
	internal class AccessTokenMenu : MenuBase
	{
		protected override void GetGui()
		{
			if (this.Button("Refresh Access Token"))
			{
				FB.Mobile.RefreshCurrentAccessToken(this.HandleResult);
			}
		}
	}
}
