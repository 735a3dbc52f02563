using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friends' avatar pictures by name; null when none has been loaded for that name.
/// </summary>
public static class AvatarManager
{
	public static Dictionary<string, Texture2D> Avatars = new Dictionary<string, Texture2D>();

	public static Texture2D getAvatarByName(string name)
	{
		Texture2D avatar;
		Avatars.TryGetValue(name, out avatar);
		return avatar;
	}
}
