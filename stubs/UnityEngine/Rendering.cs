// Stand-in of Unity's renderers and canvas components (Unity engine): plain holders of their values, nothing is drawn; see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Renderer : Component
	{
		static readonly List<string> s_SortingLayers = new List<string> { "Default" };
		/// <summary>
		/// Here a layer's ID is its position in this list, and an unknown name quietly becomes a
		/// new layer; Unity's sorting layers come from the project settings, and their IDs are
		/// separate from their order.
		/// </summary>
		internal static int SortingLayerId(string name)
		{
			if (string.IsNullOrEmpty(name)) return 0;
			int i = s_SortingLayers.IndexOf(name);
			if (i < 0) { s_SortingLayers.Add(name); i = s_SortingLayers.Count - 1; }
			return i;
		}

		bool m_Enabled = true;
		Material m_Material;
		bool m_Instanced;
		string m_SortingLayerName = "Default";
		int m_SortingOrder;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// isVisible here only means enabled and active in the hierarchy; Unity's is true only
		/// while some camera actually renders this renderer.
		/// </summary>
		public bool isVisible { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
		public Material sharedMaterial
		{
			get { if (m_Material == null) m_Material = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }; return m_Material; }
			set { m_Material = value; m_Instanced = false; }
		}
		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!m_Instanced) { var s = sharedMaterial; m_Material = new Material(s) { name = s.name + " (Instance)" }; m_Instanced = true; }
				return m_Material;
			}
			set { m_Material = value; m_Instanced = true; }
		}
		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value; SortingLayerId(m_SortingLayerName); }
		}
		public int sortingLayerID
		{
			get { return SortingLayerId(m_SortingLayerName); }
			set { m_SortingLayerName = value > 0 && value < s_SortingLayers.Count ? s_SortingLayers[value] : "Default"; }
		}
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public sealed class TrailRenderer : Renderer { }

	public sealed class MeshRenderer : Renderer { }
	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public bool pixelPerfect;
		public int sortingOrder;
		public float referencePixelsPerUnit = 100f;
	}

	public sealed class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	// The per-element colour (and alpha) that Graphic.CrossFadeAlpha acts on.
	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
		public float GetAlpha() { return m_Color.a; }
		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
		public Vector4 tangent;

		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero, normal = new Vector3(0f, 0f, -1f), tangent = new Vector4(1f, 0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero, uv1 = Vector2.zero
		};
	}
}
