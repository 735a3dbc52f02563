// Stand-in of UnityEngine.UI (Unity engine): plain holders of their values, nothing is drawn; see README.md.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		float m_MinValue, m_MaxValue = 1f, m_Value;
		SliderEvent m_OnValueChanged = new SliderEvent();

		/// <summary>
		/// Re-clamps without raising onValueChanged; Unity's minValue and maxValue setters raise it
		/// when the clamp moves the value.
		/// </summary>
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
		// As in Unity: kept within [minValue, maxValue]; onValueChanged is raised when the value changes.
		public virtual float value { get { return m_Value; } set { Set(value, true); } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) m_OnValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }

		float m_Value, m_Size = 0.2f;
		ScrollEvent m_OnValueChanged = new ScrollEvent();

		// As in Unity: kept within [0, 1]; onValueChanged is raised when the value changes.
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_Value == v) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		RectTransform m_Content;
		Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		public bool horizontal = true, vertical = true;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		// Plain values (nothing is laid out): setting one raises onValueChanged when the position changes.
		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
				if (v == m_NormalizedPosition) return;
				m_NormalizedPosition = v;
				m_OnValueChanged.Invoke(v);
			}
		}
		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}
		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}

		/// <summary>
		/// Drag and scroll handlers do nothing here; Unity moves the content and updates
		/// normalizedPosition from them.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		public virtual void OnScroll(PointerEventData data) { }
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";
		int m_CharacterLimit;
		SubmitEvent m_OnEndEdit = new SubmitEvent();
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		// As in Unity: cut to characterLimit (when above 0); onValueChanged is raised when the text changes.
		public string text
		{
			get { return m_Text; }
			set
			{
				var v = value ?? "";
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
				if (m_Text == v) return;
				m_Text = v;
				m_OnValueChanged.Invoke(m_Text);
			}
		}
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Mathf.Max(0, value); } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
	}

	public class Dropdown : Selectable
	{
		public class DropdownEvent : UnityEvent<int> { }

		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
			public string text { get; set; }
			public Sprite image { get; set; }
		}

		List<OptionData> m_Options = new List<OptionData>();
		int m_Value;
		DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		// As in Unity: ignored while there are no options, kept within them; onValueChanged is raised when it changes.
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); }
		public void AddOptions(List<string> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); }
		public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
	}

	public class GridLayoutGroup : UIBehaviour
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing = Vector2.zero;
		/// <summary>
		/// Computes nothing; in Unity this works out the grid's preferred height from cell size,
		/// spacing, padding and children.
		/// </summary>
		public virtual void CalculateLayoutInputVertical() { }
	}
}
