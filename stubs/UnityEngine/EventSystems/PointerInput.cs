// Stand-in of Unity's input module and ExecuteEvents (Unity engine): the host's clicks and left-button presses reach the handlers in Unity's order; see README.md.
using System;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public static class PointerInput
	{
		static PointerEventData s_Data;
		static GameObject s_Hover;

		// Unity's ExecuteEvents.Execute: every enabled handler of that kind on the object. True when one ran.
		internal static bool Execute<T>(GameObject go, BaseEventData data, Action<T, BaseEventData> call) where T : class, IEventSystemHandler
		{
			var handlers = Handlers<T>(go);
			foreach (var h in handlers)
			{
				try { call(h, data); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Length > 0;
		}
		static bool Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
		{
			return Execute<T>(go, (BaseEventData)data, (h, d) => call(h, (PointerEventData)d));
		}

		static T[] Handlers<T>(GameObject go) where T : class
		{
			if (go == null || !go.activeInHierarchy) return new T[0];
			return go.GetComponents(typeof(T)).Where(c => !(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled).Cast<T>().ToArray();
		}

		// Unity's ExecuteEvents.GetEventHandler: the object or its nearest ancestor with such a handler.
		static GameObject HandlerOf<T>(GameObject go) where T : class
		{
			for (var t = go == null ? null : go.transform; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Length > 0) return t.gameObject;
			return null;
		}

		static GameObject Bubble<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
		{
			var target = HandlerOf<T>(go);
			Send(target, data, call);
			return target;
		}

		// Active, and not under a CanvasGroup that lets rays through (which Unity's raycast would miss).
		static bool Hittable(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			for (var t = go.transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.blocksRaycasts) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}

		/// <summary>Unity's GraphicRaycaster: the topmost hittable UI object whose Graphic's rect holds that screen point (UI world units are screen pixels), or null.</summary>
		public static GameObject Hit(Vector2 screenPos)
		{
			GameObject hit = null;
			int best = int.MinValue;
			foreach (var root in GameObject.s_All.Where(g => g.transform.parent == null).ToArray())
				foreach (var g in root.GetComponentsInChildren<UI.Graphic>())
				{
					var c = g.canvas;
					int order = c != null ? c.sortingOrder : 0;
					var rt = g.rectTransform;
					if (order < best || !g.enabled || !g.raycastTarget || rt == null || !Hittable(g.gameObject) || !rt.rect.Contains(rt.InverseTransformPoint(screenPos))) continue;
					best = order;
					hit = g.gameObject;
				}
			return hit;
		}

		// Unity's raycast meets a UI object through its Graphics: on it or below it, one that takes raycasts.
		static bool OverUI(GameObject go)
		{
			return go != null && go.transform is RectTransform && go.GetComponentsInChildren<UI.Graphic>().Any(g => g.enabled && g.raycastTarget);
		}

		static PointerEventData Data
		{
			get { if (s_Data == null) s_Data = new PointerEventData(EventSystem.current); return s_Data; }
		}

		/// <summary>A left click on the object: PointerDown, PointerUp, PointerClick. False if the object can't be hit.</summary>
		public static bool Click(GameObject go)
		{
			if (!Hittable(go)) return false;
			var pos = (Vector2)Input.mousePosition;
			var d = new PointerEventData(EventSystem.current) { position = pos, pressPosition = pos, eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime };
			Press(go, d);
			Send<IPointerUpHandler>(d.pointerPress, d, (h, e) => h.OnPointerUp(e));
			if (d.pointerPress != null && d.pointerPress == HandlerOf<IPointerClickHandler>(go))
				Send<IPointerClickHandler>(d.pointerPress, d, (h, e) => h.OnPointerClick(e));
			return true;
		}

		/// <summary>Presses the left button at that screen point over the object (null: over nothing).</summary>
		public static void Down(GameObject go, Vector2 screenPos)
		{
			if (!Hittable(go)) go = null;
			Input.mousePosition = screenPos;
			EventSystem.PointerOverGameObject = OverUI(go);
			Input.SetMouseButton(0, true);
			var d = Data;
			d.delta = screenPos - d.position;
			d.position = d.pressPosition = screenPos;
			d.eligibleForClick = true;
			d.dragging = false;
			d.clickCount = 1;
			d.clickTime = Time.unscaledTime;
			Hover(go, d);
			Press(go, d);
			d.pointerDrag = HandlerOf<IDragHandler>(go);
		}

		static void Press(GameObject go, PointerEventData d)
		{
			var es = EventSystem.current;
			if (es != null && HandlerOf<ISelectHandler>(go) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, d);
			d.rawPointerPress = go;
			d.pointerPress = Bubble<IPointerDownHandler>(go, d, (h, e) => h.OnPointerDown(e)) ?? HandlerOf<IPointerClickHandler>(go);
		}

		/// <summary>Moves the pointer over the object: PointerExit/PointerEnter when it changes, BeginDrag/Drag while pressed.</summary>
		public static void Move(GameObject go, Vector2 screenPos)
		{
			if (!Hittable(go)) go = null;
			Input.mousePosition = screenPos;
			EventSystem.PointerOverGameObject = OverUI(go);
			var d = Data;
			d.delta = screenPos - d.position;
			d.position = screenPos;
			Hover(go, d);
			if (d.pointerDrag == null || !Input.GetMouseButton(0)) return;
			float threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 5f;
			if (!d.dragging && (d.pressPosition - screenPos).sqrMagnitude >= threshold * threshold)
			{
				Send<IBeginDragHandler>(d.pointerDrag, d, (h, e) => h.OnBeginDrag(e));
				d.dragging = true;
				if (d.pointerPress != d.pointerDrag)
				{
					Send<IPointerUpHandler>(d.pointerPress, d, (h, e) => h.OnPointerUp(e));
					d.eligibleForClick = false;
					d.pointerPress = null;
					d.rawPointerPress = null;
				}
			}
			if (d.dragging) Send<IDragHandler>(d.pointerDrag, d, (h, e) => h.OnDrag(e));
		}

		/// <summary>Releases the left button over the object: PointerUp, then PointerClick (released over what was pressed) or Drop, then EndDrag.</summary>
		public static void Up(GameObject go, Vector2 screenPos)
		{
			if (!Hittable(go)) go = null;
			Input.mousePosition = screenPos;
			EventSystem.PointerOverGameObject = OverUI(go);
			Input.SetMouseButton(0, false);
			var d = Data;
			d.delta = screenPos - d.position;
			d.position = screenPos;
			Send<IPointerUpHandler>(d.pointerPress, d, (h, e) => h.OnPointerUp(e));
			if (d.pointerPress != null && d.pointerPress == HandlerOf<IPointerClickHandler>(go) && d.eligibleForClick)
				Send<IPointerClickHandler>(d.pointerPress, d, (h, e) => h.OnPointerClick(e));
			else if (d.pointerDrag != null && d.dragging)
				Bubble<IDropHandler>(go, d, (h, e) => h.OnDrop(e));
			if (d.pointerDrag != null && d.dragging) Send<IEndDragHandler>(d.pointerDrag, d, (h, e) => h.OnEndDrag(e));
			d.eligibleForClick = d.dragging = false;
			d.pointerPress = d.rawPointerPress = d.pointerDrag = null;
			Hover(go, d);
		}

		// Unity's HandlePointerExitAndEnter: Exit up the old object's parents and Enter up the new one's, below their common parent.
		static void Hover(GameObject go, PointerEventData d)
		{
			if (s_Hover == null) s_Hover = null;
			if (go == s_Hover) return;
			Transform common = null;
			if (s_Hover != null && go != null)
				for (var t = s_Hover.transform; t != null && common == null; t = t.parent) if (go.transform.IsChildOf(t)) common = t;
			for (var t = s_Hover != null ? s_Hover.transform : null; t != null && t != common; t = t.parent)
				Send<IPointerExitHandler>(t.gameObject, d, (h, e) => h.OnPointerExit(e));
			s_Hover = go;
			d.pointerEnter = go;
			for (var t = go != null ? go.transform : null; t != null && t != common; t = t.parent)
				Send<IPointerEnterHandler>(t.gameObject, d, (h, e) => h.OnPointerEnter(e));
		}
	}
}
