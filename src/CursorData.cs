/*
 * Bundles a texture, cursor mode and hotspot describing one cursor.
 */
using UnityEngine;

public struct CursorData
{
    public Texture2D Texture;
    public CursorMode CursorMode;
    public Vector2 HotSpot;
}
