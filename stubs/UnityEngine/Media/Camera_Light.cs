// Stand-in for Unity's UnityEngine.Camera, Light and LightShadows: plain state, and the camera's orthographic screen <-> world maths.
namespace UnityEngine {
	// Always an orthographic projection (the game's cameras are): the view box is orthographicSize high on either side of the
	// camera's axis and orthographicSize * aspect wide, aspect = pixelRect.width / pixelRect.height. Screen z is the distance
	// along the camera's forward. The camera's scale is ignored, as Unity does.
	public class Camera : Behaviour {
		Rect m_pixel_rect;
		bool m_has_pixel_rect;

		public Color backgroundColor { get; set; } = Color.black;
		public float orthographicSize { get; set; } = 5f;

		// The screen rectangle the camera draws into; follows the screen size until set.
		public Rect pixelRect {
			get { return m_has_pixel_rect ? m_pixel_rect : new Rect(0f, 0f, Screen.width, Screen.height); }
			set { m_pixel_rect = value; m_has_pixel_rect = true; }
		}

		// The first enabled camera on an active GameObject tagged "MainCamera".
		public static Camera main {
			get {
				foreach (Object o in FindObjectsOfType(typeof(Camera))) {
					Camera c = o as Camera;
					if (c != null && c.isActiveAndEnabled && c.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Rect r = pixelRect;
			float half_h = orthographicSize, half_w = half_h * r.width / r.height;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(r.x + (local.x / half_w + 1f) * 0.5f * r.width, r.y + (local.y / half_h + 1f) * 0.5f * r.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Rect r = pixelRect;
			float half_h = orthographicSize, half_w = half_h * r.width / r.height;
			Vector3 local = new Vector3(((position.x - r.x) / r.width * 2f - 1f) * half_w, ((position.y - r.y) / r.height * 2f - 1f) * half_h, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour {
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public LightShadows shadows { get; set; } = LightShadows.None;
		public float shadowStrength { get; set; } = 1f;
	}
}
