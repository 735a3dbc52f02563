/*
 * Draws a button that logs an achievement-unlocked app event with a description parameter through
 * FB, then sets the status and adds a log line.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
	internal class AppEvents : MenuBase
	{
		protected override void GetGui()
		{
			if (this.Button("Log FB App Event"))
			{
				this.Status = "Logged FB.AppEvent";
				FB.LogAppEvent(
					AppEventName.AchievementUnlocked,
					null,
					new Dictionary<string, object>() { { AppEventParameterName.Description, "Clicked 'Log AppEvent' button" } }
				);
				LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
			}

		}

	}
}
