// Stand-in for Unity's UnityEngine.Mesh, MeshFilter and CombineInstance: vertex data kept in arrays, and CombineMeshes doing the real merge.
using System.Collections.Generic;

namespace UnityEngine {
	// The arrays are copied in and out, as Unity does. Assigning null empties a channel. As in Unity, a normals, uv or colors array
	// whose length is not the vertex count, or triangles that are not whole or point past the vertices, are refused with an error.
	public sealed class Mesh : Object {
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];

		public Mesh() {}

		public Vector3[] vertices { get { return copy(m_vertices); } set { m_vertices = copy(value); } }
		public Vector3[] normals { get { return copy(m_normals); } set { if (fits(value, "normals")) m_normals = copy(value); } }
		public Vector2[] uv { get { return copy(m_uv); } set { if (fits(value, "uv")) m_uv = copy(value); } }
		public Color[] colors { get { return copy(m_colors); } set { if (fits(value, "colors")) m_colors = copy(value); } }

		public int[] triangles {
			get { return copy(m_triangles); }
			set {
				int[] t = copy(value);
				if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
				foreach (int i in t) {
					if (i < 0 || i >= m_vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
				}
				m_triangles = t;
			}
		}

		public void Clear() {
			m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_colors = new Color[0]; m_triangles = new int[0];
		}

		// Replaces this mesh by all the given meshes, each one's vertices moved by its transform matrix (normals turned by it and
		// renormalised), triangles renumbered after the vertices before them. A channel some of the meshes lack is filled with
		// zero (white for colors) for their vertices; a channel none of them has stays empty.
		public void CombineMeshes(CombineInstance[] combine) {
			bool any_normals = false, any_uv = false, any_colors = false;
			foreach (CombineInstance ci in combine) {
				if (ci.mesh == null) continue;
				any_normals |= ci.mesh.m_normals.Length > 0;
				any_uv |= ci.mesh.m_uv.Length > 0;
				any_colors |= ci.mesh.m_colors.Length > 0;
			}
			List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<Color> colors = new List<Color>();
			List<int> triangles = new List<int>();
			foreach (CombineInstance ci in combine) {
				Mesh m = ci.mesh;
				if (m == null) continue;
				int first = vertices.Count;
				for (int i = 0; i < m.m_vertices.Length; ++i) {
					vertices.Add(ci.transform.MultiplyPoint3x4(m.m_vertices[i]));
					if (any_normals) normals.Add(i < m.m_normals.Length ? ci.transform.MultiplyVector(m.m_normals[i]).normalized : Vector3.zero);
					if (any_uv) uv.Add(i < m.m_uv.Length ? m.m_uv[i] : Vector2.zero);
					if (any_colors) colors.Add(i < m.m_colors.Length ? m.m_colors[i] : Color.white);
				}
				foreach (int t in m.m_triangles) triangles.Add(first + t);
			}
			m_vertices = vertices.ToArray(); m_normals = normals.ToArray(); m_uv = uv.ToArray(); m_colors = colors.ToArray(); m_triangles = triangles.ToArray();
		}

		bool fits<T>(T[] value, string channel) {
			if (value == null || value.Length == 0 || value.Length == m_vertices.Length) return true;
			Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
			return false;
		}

		static T[] copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
	}

	public struct CombineInstance {
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	// mesh: the filter's mesh; reading it when none is set makes a new empty one.
	public sealed class MeshFilter : Behaviour {
		Mesh m_mesh;
		public Mesh mesh {
			get { if (m_mesh == null) m_mesh = new Mesh(); return m_mesh; }
			set { m_mesh = value; }
		}
	}
}
