// Stand-in for Unity's UnityEngine.Renderer and its MeshRenderer, SpriteRenderer and ParticleSystemRenderer: they draw nothing and keep what is set on them.
namespace UnityEngine {
	public class Renderer : Behaviour {
		Material m_shared;
		MaterialPropertyBlock m_block;

		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material sharedMaterial {
			get { return m_shared; }
			set { m_shared = value; }
		}

		// The renderer's own material: on a get while sharedMaterial is not yet this renderer's own, a copy of it named
		// "<name> (Instance)" is made and becomes the renderer's material (and its sharedMaterial), as Unity does; with no
		// material at all a blank one is made. A material assigned here becomes the renderer's own as it is.
		public Material material {
			get {
				if (m_shared == null || !ReferenceEquals(m_shared.m_owner, this)) {
					Material copy = m_shared != null ? new Material(m_shared) : new Material();
					copy.name = (m_shared != null ? m_shared.name : "Default-Material") + " (Instance)";
					copy.m_owner = this;
					m_shared = copy;
				}
				return m_shared;
			}
			set {
				m_shared = value;
				if (value != null) value.m_owner = this;
			}
		}

		// Fills the block with a copy of the values last given to SetPropertyBlock (empty if none).
		public void GetPropertyBlock(MaterialPropertyBlock properties) {
			properties.Clear();
			if (m_block != null) properties.copy_from(m_block);
		}

		// Keeps a copy of the block's values (null clears them).
		public void SetPropertyBlock(MaterialPropertyBlock properties) {
			if (properties == null) { m_block = null; return; }
			m_block = new MaterialPropertyBlock();
			m_block.copy_from(properties);
		}
	}

	public class MeshRenderer : Renderer {}

	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class ParticleSystemRenderer : Renderer {}
}
