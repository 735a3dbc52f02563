using System;
using UnityEngine;

/// <summary>
/// Loads the level "Levels/&lt;name&gt;" into a board under this object. Loading again tears down
/// the previous board first.
/// </summary>
public class MapLoader : MonoBehaviour
{
	private X_UniTMX.Map _map;

	public void LoadMap(string levelName, Action<X_UniTMX.Map> onMapLoaded)
	{
		if (_map != null)
		{
			foreach (Cell cell in _map.MapObject.GetComponentsInChildren<Cell>())
			{
				cell.UnInit();
			}
			Destroy(_map.MapObject);
		}

		TextAsset asset = Resources.Load<TextAsset>("Levels/" + levelName);
		new X_UniTMX.Map(asset.name, asset.text, false, map =>
		{
			_map = map;
			map.MapObject.transform.SetParent(transform, false);
			onMapLoaded(map);
		});
	}
}
