/*
 * Builds a textured ribbon mesh along a reposition path and animates it. initialize() turns the
 * segments into quads: one for a straight segment, or two arching over a raised midpoint for a
 * curve. V coordinates advance along the path so the texture continues in phase from one segment
 * to the next. Each frame, Update() scrolls the texture and sets its alpha from two curves,
 * looping over the translate curve's last key time. reset() hides the renderer and empties the
 * mesh, is_active() reports whether the renderer is shown, and OnDestroy() frees the mesh and
 * material instance.
 */
using UnityEngine;

using System.Collections.Generic;

namespace N_combat_path {

//#//////////////////////////////////////////////////////////////////////////##//
//#//////////////////////////////////////////////////////////////////////////##//

public class Reposition_Path_Visualizer : MonoBehaviour
{

////////////////////////

	private const float C_UNIT = 0.75f;
	/// <summary>
	/// Full ribbon width; the sideways vector is scaled to half of it on each side.
	/// </summary>
	[SerializeField] private float m_width;

	/// <summary>
	/// Height of a curve's midpoint above the higher of its two endpoints.
	/// </summary>
	[SerializeField] private float m_crest_offset = 2f;
	/// <summary>
	/// Added to every world position returned by Base_Level.
	/// </summary>
	[SerializeField] private Vector3 m_vertex_offset;

	[SerializeField] private MeshFilter m_mesh_filter;
	[SerializeField] private MeshRenderer m_renderer;
	[SerializeField] private AnimationCurve m_translate_curve;
	[SerializeField] private AnimationCurve m_alpha_curve;

	/// <summary>
	/// Created in Awake and destroyed in OnDestroy.
	/// </summary>
	private Mesh m_mesh;
	/// <summary>
	/// Time into the animation loop, wrapped in Update.
	/// </summary>
	private float m_lifetime;

////////////////////////

	private void Awake()
	{
		m_mesh = new Mesh();
		m_mesh_filter.mesh = m_mesh;
		m_renderer.sortingLayerName = "Default";
		m_renderer.sortingOrder = 2;
	}

	private void Update()
	{
		m_lifetime += Time.deltaTime;

		// Wraps time by the last key of the translate curve: with a last key at 1.0, a lifetime of
		// 1.03 becomes 0.03.
		if (m_lifetime > m_translate_curve.keys[m_translate_curve.length - 1].time)
			m_lifetime -= m_translate_curve.keys[m_translate_curve.length - 1].time;

		m_renderer.material.mainTextureOffset = new Vector2(0f, m_translate_curve.Evaluate(m_lifetime));

		// Renderer.material returns a per-renderer instance, which OnDestroy destroys.
		Color color = m_renderer.material.GetColor("_TintColor");
		color.a = m_alpha_curve.Evaluate(m_lifetime);
		m_renderer.material.SetColor("_TintColor", color);
	}

	private void OnDestroy()
	{
		Destroy(m_mesh);
		Material material = m_renderer.material;
		m_renderer.material = null;
		Destroy(material);
	}

////////////////////////

	public bool is_active()
	{
		return m_renderer.enabled;
	}

	public void initialize(List<Reposition_Path_Segment> segments)
	{
		m_lifetime = 0f;

		// Each straight segment adds 4 vertices and each curve adds 8; other types add none and
		// are also skipped when vertices are filled, so the arrays match.
		int vertex_count = 0;
		foreach (Reposition_Path_Segment segment in segments)
		{
			if (Reposition_Path_Segment.E_Type.ET_Straight == segment.type)
				vertex_count += 4;

			else if (Reposition_Path_Segment.E_Type.ET_Curve == segment.type)
				vertex_count += 8;
		}

		Vector3[] vertices = new Vector3[vertex_count];
		Vector3[] normals = new Vector3[vertex_count];
		Vector2[] uvs = new Vector2[vertex_count];
		// Six indices per quad: one straight plus one curve gives 12 vertices, 3 quads and 18
		// indices.
		int[] triangles = new int[vertex_count / 4 * 6];

		// One horizontal direction, from the first source to the last destination, is used for the
		// whole ribbon; the list must not be empty. If the path ends directly above its start, the
		// direction is zero and the ribbon has no width.
		Vector3 direction = (Vector3)segments[segments.Count - 1].destination -
			(Vector3)segments[0].source;
		direction.y = 0f;
		direction = direction.normalized;

		Vector3 up_vector = Vector3.up;

		// With direction (0,0,1), the cross product with up is (-1,0,0), and a width of 1 scales
		// it to (-0.5,0,0).
		Vector3 right = Vector3.Cross(direction, up_vector);
		right = right.normalized * 0.5f * m_width;

		int index = 0;
		int tri_index = 0;
		float uv_y = 0f;

		foreach (Reposition_Path_Segment segment in segments)
		{
			if (Reposition_Path_Segment.E_Type.ET_Straight == segment.type)
			{
				Vector3 start_vertex =
					Base_Level.GS().get_world_position(segment.source) + m_vertex_offset;
				Vector3 end_vertex =
					Base_Level.GS().get_world_position(segment.destination) + m_vertex_offset;
				// Level segments face up; segments that change height use the path direction as
				// their normal.
				Vector3 normal = (segment.source.y == segment.destination.y ? up_vector : direction);

				int side_distance = Game_Position.RectilinearDistance(segment.source, segment.destination);
				int tile_distance = (int)Game_Position.Delta(segment.source, segment.destination).magnitude;
				float uv_y_offset = (float)tile_distance;
				// Halves the V span when the rectilinear distance is 0, so a tile_distance of 3
				// spans 1.5.
				if (0 == side_distance)
					uv_y_offset /= 2f;

				// The vertex order is start-left, start-right, end-left, end-right, and the two
				// triangles below use that order.
				vertices[index] = start_vertex - right;
				normals[index] = normal;
				uvs[index++] = new Vector2(0f, uv_y);
				vertices[index] = start_vertex + right;
				normals[index] = normal;
				uvs[index++] = new Vector2(1f, uv_y);
				vertices[index] = end_vertex - right;
				normals[index] = normal;
				uvs[index++] = new Vector2(0f, uv_y + uv_y_offset);
				vertices[index] = end_vertex + right;
				normals[index] = normal;
				uvs[index++] = new Vector2(1f, uv_y + uv_y_offset);

				triangles[tri_index++] = index - 4;
				triangles[tri_index++] = index - 1;
				triangles[tri_index++] = index - 3;
				triangles[tri_index++] = index - 4;
				triangles[tri_index++] = index - 2;
				triangles[tri_index++] = index - 1;

				// An odd tile_distance on a halved segment leaves half a repeat over, so uv_y
				// shifts by 0.5 and wraps above 1 to keep the next segment in phase.
				if (0 == side_distance && 1 == tile_distance % 2)
				{
					uv_y = uv_y + 0.5f;
					if (uv_y > 1f) uv_y--;
				}
			}  // End of if

			else if (Reposition_Path_Segment.E_Type.ET_Curve == segment.type)
			{
				Vector3 source = Base_Level.GS().get_world_position(segment.source) + m_vertex_offset;
				Vector3 destination = Base_Level.GS().get_world_position(segment.destination) + m_vertex_offset;
				Vector3 middle = 0.5f * (source + destination);
				// Raises the midpoint above the higher endpoint so the ribbon arcs over the step
				// between them.
				middle.y = (source.y > destination.y ? source.y : destination.y) + m_crest_offset;

				int quad_begin = index;
				float quad_uv_offset = Vector3.Distance(source, middle) / C_UNIT;

				vertices[index] = source - right;
				uvs[index++] = new Vector2(0f, uv_y);
				vertices[index] = source + right;
				uvs[index++] = new Vector2(1f, uv_y);
				vertices[index] = middle - right;
				uvs[index++] = new Vector2(0f, uv_y + quad_uv_offset);
				vertices[index] = middle + right;
				uvs[index++] = new Vector2(1f, uv_y + quad_uv_offset);
				// Only the fractional part of the span carries over: a span of 2.3 starting at 0
				// leaves uv_y at 0.3.
				uv_y += quad_uv_offset - (int)quad_uv_offset;
				quad_uv_offset = Vector3.Distance(middle, destination) / C_UNIT;

				vertices[index] = middle - right;
				uvs[index++] = new Vector2(0f, uv_y);
				vertices[index] = middle + right;
				uvs[index++] = new Vector2(1f, uv_y);
				vertices[index] = destination - right;
				uvs[index++] = new Vector2(0f, uv_y + quad_uv_offset);
				vertices[index] = destination + right;
				uvs[index++] = new Vector2(1f, uv_y + quad_uv_offset);
				uv_y += quad_uv_offset - (int)quad_uv_offset;

				// Keeps the running V start within the 0 to 1 range.
				if (uv_y > 1f) uv_y -= (int)uv_y;

				triangles[tri_index++] = quad_begin;
				triangles[tri_index++] = quad_begin + 3;
				triangles[tri_index++] = quad_begin + 1;
				triangles[tri_index++] = quad_begin;
				triangles[tri_index++] = quad_begin + 2;
				triangles[tri_index++] = quad_begin + 3;

				quad_begin += 4;
				triangles[tri_index++] = quad_begin;
				triangles[tri_index++] = quad_begin + 3;
				triangles[tri_index++] = quad_begin + 1;
				triangles[tri_index++] = quad_begin;
				triangles[tri_index++] = quad_begin + 2;
				triangles[tri_index++] = quad_begin + 3;
			}  // End of else if
		}  // End of for

		m_mesh.vertices = vertices;
		m_mesh.normals = normals;
		m_mesh.uv = uvs;
		m_mesh.triangles = triangles;

		// Showing the renderer makes is_active() return true.
		m_renderer.enabled = true;
	}

	/// <summary>
	/// Hides the ribbon and empties the mesh; initialize() can rebuild it.
	/// </summary>
	public void reset()
	{
		m_renderer.enabled = false;

		m_mesh.triangles = null;
		m_mesh.normals = null;
		m_mesh.uv = null;
		m_mesh.vertices = null;
	}
}  // End of class Reposition_Path_Visualizer

//#//////////////////////////////////////////////////////////////////////////##//
//#//////////////////////////////////////////////////////////////////////////##//

}  // End of namespace N_combat_path
