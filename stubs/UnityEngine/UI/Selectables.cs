// Stand-in for Unity's UI controls (UnityEngine.UI Selectable, Button, Slider, Scrollbar, Dropdown): values kept and clamped, change events fired.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	// Like Unity's, takes pointer down/up/enter/exit itself, so a press on it does not reach handlers further up.
	public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// Interactable itself and not under a CanvasGroup that is set not interactable (up to one that ignores the groups above it).
		public virtual bool IsInteractable() {
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent) {
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>()) {
					if (group.enabled && !group.interactable) return false;
					if (group.enabled && group.ignoreParentGroups) return true;
				}
			}
			return true;
		}

		/// <summary>
		/// Empty in this stub, so a press changes no selection or visual state, unlike Unity's
		/// Selectable, which does both when it is interactable.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData) {
			// Any pointer button clicks in this stub, unlike Unity's Button, which ignores a click
			// that is not the left button.
			if (!isActiveAndEnabled || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Slider : Selectable {
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue = 0f;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
		public virtual float value { get { return m_Value; } set { Set(value); } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		void Set(float input) {
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable {
		[SerializeField] float m_Value;

		/// <summary>
		/// Only clamps in this stub; Unity's Scrollbar also fires its onValueChanged when the value
		/// changes.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public class Dropdown : Selectable {
		[Serializable]
		public class OptionData {
			[SerializeField] string m_Text;

			public OptionData(string text) { m_Text = text; }

			public string text { get { return m_Text; } set { m_Text = value; } }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] Text m_CaptionText;
		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

		// The Text showing the chosen option's text.
		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Index of the chosen option, kept within the options; a change is shown and reported.
		public int value {
			get { return m_Value; }
			set {
				if (value == m_Value || m_Options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void RefreshShownValue() {
			if (m_CaptionText == null) return;
			m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
		}

		public void AddOptions(List<string> options) {
			foreach (string s in options) m_Options.Add(new OptionData(s));
			RefreshShownValue();
		}

		public void ClearOptions() {
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}
	}
}
