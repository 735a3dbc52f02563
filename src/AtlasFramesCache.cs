using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite sheets by Resources path: the texture and its frames (the sheet's sliced sprites),
/// read once and kept.
/// </summary>
public class AtlasFramesCache
{
	private Dictionary<string, AtlasData> _atlases = new Dictionary<string, AtlasData>();

	public void PreloadAtlasFrames(string path)
	{
		if (_atlases.ContainsKey(path))
			return;
		AtlasData atlas = new AtlasData();
		atlas.texture = Resources.Load<Texture2D>(path);
		foreach (Sprite sprite in Resources.LoadAll<Sprite>(path))
		{
			SpriteFrameData frame = new SpriteFrameData();
			frame.name = sprite.name;
			frame.rect = sprite.rect;
			frame.pivot = new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
			atlas.frames[sprite.name] = frame;
		}
		_atlases[path] = atlas;
	}

	public AtlasData GetAtlas(string path)
	{
		PreloadAtlasFrames(path);
		return _atlases[path];
	}

	public bool ContainsFrame(string path, string frameName)
	{
		return GetAtlas(path).frames.ContainsKey(frameName);
	}

	/// <summary>
	/// A new sprite cut from the sheet's texture; a frame missing from the sheet is missing art.
	/// </summary>
	public Sprite CreateSpriteFromAtlas(string path, string frameName)
	{
		AtlasData atlas = GetAtlas(path);
		SpriteFrameData frame;
		if (!atlas.frames.TryGetValue(frameName, out frame))
			return Resources.Load<Sprite>(path + "/" + frameName);
		Sprite sprite = Sprite.Create(atlas.texture, frame.rect, frame.pivot);
		sprite.name = frameName;
		return sprite;
	}
}
