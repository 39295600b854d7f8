// Stand-in for Unity's UnityEngine.Texture, Texture2D and Sprite: blank art placeholders with no pixels.
namespace UnityEngine {
	public class Texture : Object {
		protected Texture() {}
	}

	public class Texture2D : Texture {
		public Texture2D() {}
	}

	public sealed class Sprite : Object {
		public Sprite() {}
	}
}
