// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the host's pointer gestures (click, hover, drag, press and release) delivered to handlers as Unity's event system does.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		// Unity's default pixelDragThreshold: a smaller move is a click, not a drag.
		const float drag_threshold = 10f;

		// Host API: press and release the pointer on target at Input.mousePosition. Pointer down goes to the first object
		// up the hierarchy that handles it, pointer up to the pressed object, and click when that is also the click handler.
		// Returns whether any handler received an event.
		public static bool click(GameObject target) { return gesture(target, Vector2.zero); }

		// Host API: the pointer entering (or leaving) target from empty space: sent to target and each of its parents.
		public static bool hover(GameObject target, bool entered) {
			target = in_front(target);
			if (!can_hit(target)) return false;
			PointerEventData data = pointer();
			bool handled = false;
			for (Transform t = target.transform; t != null; t = t.parent) {
				if (entered) handled |= execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
				else handled |= execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
			}
			return handled;
		}

		// Host API: press the pointer on target and hold it (pointer down to the first object up the hierarchy that handles it)...
		public static bool press(GameObject target) {
			target = in_front(target);
			if (!can_hit(target)) return false;
			PointerEventData data = pointer();
			s_held = execute_hierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			return s_held != null;
		}

		// ...and release it there: pointer up to the pressed object.
		public static bool release() {
			GameObject held = s_held;
			s_held = null;
			PointerEventData data = pointer();
			return held != null && execute<IPointerUpHandler>(held, h => h.OnPointerUp(data));
		}

		static GameObject s_held;

		// Host API: press on target at Input.mousePosition, move by delta, release. A move past the drag threshold
		// sends begin drag, drag (with this delta) and end drag to the drag handler; otherwise it is a click.
		public static bool drag(GameObject target, Vector2 delta) { return gesture(target, delta); }

		static bool gesture(GameObject target, Vector2 delta) {
			target = in_front(target);
			if (!can_hit(target)) return false;
			PointerEventData data = pointer();
			bool handled = false;
			GameObject down = execute_hierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			GameObject click_handler = event_handler<IPointerClickHandler>(target);
			GameObject press = down != null ? down : click_handler;
			GameObject drag_handler = event_handler<IDragHandler>(target);
			handled |= down != null;
			bool eligible_for_click = true, dragging = false;
			data.position = data.position + delta;
			data.delta = delta;
			if (drag_handler != null && delta.sqrMagnitude >= drag_threshold * drag_threshold) {
				execute<IBeginDragHandler>(drag_handler, h => h.OnBeginDrag(data));
				dragging = true;
				if (press != drag_handler) {
					if (press != null) handled |= execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
					eligible_for_click = false;
					press = null;
				}
				handled |= execute<IDragHandler>(drag_handler, h => h.OnDrag(data));
			}
			data.delta = Vector2.zero;
			if (press != null) handled |= execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
			if (press != null && press == click_handler && eligible_for_click) handled |= execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
			if (dragging) handled |= execute<IEndDragHandler>(drag_handler, h => h.OnEndDrag(data));
			return handled;
		}

		static PointerEventData pointer() {
			PointerEventData data = new PointerEventData(null);
			data.position = Input.mousePosition;
			data.delta = Vector2.zero;
			return data;
		}

		// A raycast reaches only active objects not under a CanvasGroup that lets rays through (up to a group that ignores the groups above it).
		static bool can_hit(GameObject target) {
			if (target == null) return false;
			bool groups = true;
			for (Transform t = target.transform; t != null; t = t.parent) {
				if (!t.gameObject.activeSelf) return false;
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>()) {
					if (groups && group.isActiveAndEnabled && !group.blocksRaycasts) return false;
					if (group.isActiveAndEnabled && group.ignoreParentGroups) groups = false;
				}
			}
			return true;
		}

		// The UI is raycast before the world, and in a canvas what is drawn later (later in hierarchy order) is in front: the pointer
		// on an object outside every canvas, or on UI drawn before a shown raycast target that covers its whole canvas (a blocker),
		// is on that target instead.
		static GameObject in_front(GameObject target) {
			if (target == null) return target;
			Canvas target_canvas = target.GetComponentInParent<Canvas>();
			foreach (UI.Graphic graphic in FindObjectsOfType(typeof(UI.Graphic))) {
				Canvas canvas = graphic.GetComponentInParent<Canvas>();
				RectTransform area = canvas == null ? null : canvas.transform as RectTransform;
				if ((object)area != null && graphic.isActiveAndEnabled && graphic.raycastTarget && can_hit(graphic.gameObject)
				  && graphic.rectTransform.rect.width >= area.rect.width && graphic.rectTransform.rect.height >= area.rect.height
				  && (target_canvas == null || canvas == target_canvas && drawn_before(target.transform, graphic.transform))) return graphic.gameObject;
			}
			return target;
		}

		// Hierarchy order: a parent before its children, each before its next sibling.
		static bool drawn_before(Transform a, Transform b) {
			List<int> a_order = hierarchy_order(a), b_order = hierarchy_order(b);
			for (int index = 0; index < a_order.Count && index < b_order.Count; index++)
				if (a_order[index] != b_order[index]) return a_order[index] < b_order[index];
			return a_order.Count < b_order.Count;
		}

		static List<int> hierarchy_order(Transform t) {
			List<int> order = new List<int>();
			for (; t != null; t = t.parent) order.Insert(0, t.GetSiblingIndex());
			return order;
		}

		static List<T> handlers<T>(GameObject go) where T : class {
			List<T> found = new List<T>();
			if (go == null) return found;
			foreach (Component c in go.GetComponents<Component>()) {
				T h = c as T;
				if (h == null) continue;
				Behaviour b = c as Behaviour;
				if (b == null || b.isActiveAndEnabled) found.Add(h);
			}
			return found;
		}

		// Like Unity, an exception in one handler is logged and the others still run.
		static bool execute<T>(GameObject go, Action<T> call) where T : class {
			List<T> found = handlers<T>(go);
			foreach (T h in found) {
				try { call(h); } catch (Exception e) { Debug.LogError(e); }
			}
			return found.Count > 0;
		}

		static GameObject event_handler<T>(GameObject target) where T : class {
			for (Transform t = target.transform; t != null; t = t.parent) {
				if (handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			}
			return null;
		}

		static GameObject execute_hierarchy<T>(GameObject target, Action<T> call) where T : class {
			for (Transform t = target.transform; t != null; t = t.parent) {
				if (execute<T>(t.gameObject, call)) return t.gameObject;
			}
			return null;
		}
	}
}
