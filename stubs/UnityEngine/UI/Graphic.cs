// Stand-in of UnityEngine.UI (Unity engine): plain holders of their values, nothing is drawn; see README.md.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		// Unity adds it with the Graphic (RequireComponent).
		public CanvasRenderer canvasRenderer
		{
			get { var r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); }
		}

		protected override void Awake() { var r = canvasRenderer; }

		// Nothing animates here: the alpha the fade would end at is set at once.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		Sprite m_Sprite, m_OverrideSprite;
		Type m_Type = Type.Simple;
		bool m_PreserveAspect;
		float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_OverrideSprite == null ? m_Sprite : m_OverrideSprite; } set { m_OverrideSprite = value; } }
		public Type type { get { return m_Type; } set { m_Type = value; } }
		public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		public float pixelsPerUnit
		{
			get
			{
				float spritePpu = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
				var c = canvas;
				return spritePpu / (c != null ? c.referencePixelsPerUnit : 100f);
			}
		}

		// As in Unity: the rect takes the sprite's size (the game relies on the rect matching the texture).
		public override void SetNativeSize()
		{
			var s = overrideSprite;
			var rt = rectTransform;
			if (s == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
		}
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;
		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		Font m_Font;
		int m_FontSize = 14;
		TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }
		public abstract void ModifyMesh(VertexHelper vh);
	}

	// Vertices and triangle indices, as Unity's: a triangle stream is three vertices per triangle.
	public class VertexHelper
	{
		readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public int currentVertCount { get { return m_Vertices.Count; } }
		public int currentIndexCount { get { return m_Indices.Count; } }
		public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }
		public void AddVert(UIVertex v) { m_Vertices.Add(v); }
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Vertices[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (var i in m_Indices) stream.Add(m_Vertices[i]);
		}
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			int start = m_Vertices.Count;
			m_Vertices.AddRange(verts);
			for (int i = 0; i + 2 < verts.Count; i += 3) AddTriangle(start + i, start + i + 1, start + i + 2);
		}
	}
}
