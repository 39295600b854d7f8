// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, Image, Text, Mask, CanvasScaler): components that keep what is set on them; Text lays itself out monospace.
using System;

namespace UnityEngine.UI {
	public abstract class Graphic : MonoBehaviour {
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return ui_rect(this); } }

		// UI components live on a RectTransform (Unity requires one); a plain Transform is swapped for one on first use.
		internal static RectTransform ui_rect(Component c) {
			RectTransform rt = c.transform as RectTransform;
			return (object)rt != null ? rt : (RectTransform)c.gameObject.AddComponent(typeof(RectTransform));
		}
	}

	public class Image : Graphic {
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		// Would size the rect to the sprite's pixel size; the stand-in's sprites have no pixels, so the size is kept.
		public virtual void SetNativeSize() { }
	}

	public class Text : Graphic {
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[SerializeField] bool m_RichText = true;
		TextGenerator m_TextCache;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }

		// The layout of the current text in the current rect (relative to the pivot, y up).
		public TextGenerator cachedTextGenerator {
			get {
				if (m_TextCache == null) m_TextCache = new TextGenerator();
				m_TextCache.populate(m_Text, m_FontSize, m_RichText, rectTransform.rect);
				return m_TextCache;
			}
		}
	}

	public class Mask : MonoBehaviour {
		public RectTransform rectTransform { get { return Graphic.ui_rect(this); } }
	}

	public class CanvasScaler : MonoBehaviour { }
}

namespace UnityEngine {
	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Behaviour {
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;
		[SerializeField] bool m_IgnoreParentGroups;

		// Selectables under a group that is not interactable are not interactable.
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		// Pointer events do not reach objects under a group that does not block raycasts.
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
		// The groups above this one have no effect on what is under it.
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
	}
}
