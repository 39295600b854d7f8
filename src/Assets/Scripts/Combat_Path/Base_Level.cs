/*
 * Holds the loaded combat level's board: the standable positions, the blocking rules that the
 * level data sets on them, and the grid and world geometry helpers. set_mesh gathers the block
 * mesh's valid positions into a list, a set and per-column lists, and sets up the renderer and
 * doodads. initialize then copies the data's blocked positions into one set per rule. Positions
 * are the static ones plus the top of every platform slot that holds a platform, asked of
 * Platform_Controller on each query. A static reference set in Awake lets static helpers such as
 * get_game_position reach the instance, and inhabitants are found by scanning Combat_Path's actor
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path {
	// The board of the loaded level: the standable positions of its block mesh and platforms, what stands on them and the rules the level data sets on them.
	public class Base_Level : MonoBehaviour {
		/// <summary>
		/// Values that set_light_data copies onto the scene light; should_use_shadows picks soft
		/// shadows or none.
		/// </summary>
		[Serializable]
		public class Light_Data {
			public Color color;
			public float intensity;
			public Vector3 rotation;
			public float shadow_strength;
			public bool should_use_shadows;
		}

		/// <summary>
		/// A quarter turn, pi / 2, about 1.5708.
		/// </summary>
		public static readonly float k_angle_90_in_radians = 0.5f * Mathf.PI;
		/// <summary>
		/// Static and public, so one size serves every level; it scales grid to world in
		/// get_world_position and world back to grid in get_game_position, and at Vector3.one a
		/// block is one world unit.
		/// </summary>
		public static Vector3 m_block_size = Vector3.one;

		// surface of a full block: the tiles of the level are its heights, rounded up from half a block below
		private const float C_FLAT_SURFACE_HEIGHT = 0.5f;
		private static readonly Vector2 C_TILE_CENTER = new Vector2(0.5f, 0.5f);

		[SerializeField] private Light m_scene_light;
		[SerializeField] private Block_Mesh_Renderer m_mesh_renderer;
		[SerializeField] private Doodad_Controller m_doodad_controller;

		/// <summary>
		/// Set in Awake and cleared in OnDestroy. get_game_position reads it, so calling that
		/// before Awake or after destruction throws a NullReferenceException.
		/// </summary>
		private static Base_Level m_self_reference;

		/// <summary>
		/// Filled by set_mesh; every position query below needs it.
		/// </summary>
		private Block_Mesh_Level m_mesh;
		private List<Game_Position> m_static_positions;
		/// <summary>
		/// The same positions as the list, for constant-time membership tests in is_valid_position
		/// and get_world_position.
		/// </summary>
		private HashSet<Game_Position> m_static_position_set;
		/// <summary>
		/// Keyed by (x, 0, z), so all the heights of a column share one list.
		/// </summary>
		private Dictionary<Game_Position, List<Game_Position>> m_static_columns;

		/// <summary>
		/// Positions listed here are blocked; the get_is_ methods return the negation. All four are
		/// null until initialize runs.
		/// </summary>
		private HashSet<Game_Position> m_block_inhabit;
		private HashSet<Game_Position> m_block_target;
		private HashSet<Game_Position> m_block_projectile;
		private Dictionary<E_Direction, HashSet<Game_Position>> m_block_push;

		/// <summary>
		/// At most one ability per position; registering again replaces it.
		/// </summary>
		private Dictionary<Game_Position, Local_Ability> m_local_abilities = new Dictionary<Game_Position, Local_Ability>();

		void Awake() {
			m_self_reference = this;
		}

		void OnDestroy() {
			m_self_reference = null;
		}

		public static Base_Level GS() {
			return m_self_reference;
		}

		// INITIALIZATION ------------------------------------------------------------------------------
		public void set_mesh(Block_Mesh_Level mesh) {
			// Must run before initialize's rules are used, since every position query reads these
			// collections.
			m_mesh = mesh;
			m_static_positions = mesh.get_valid_game_positions();
			m_static_position_set = new HashSet<Game_Position>(m_static_positions);
			m_static_columns = new Dictionary<Game_Position, List<Game_Position>>();
			foreach (Game_Position position in m_static_positions) {
				// The y of the key is zeroed to group positions by column; each list keeps the
				// mesh's order and is sorted only in get_valid_positions_in_column.
				Game_Position column = new Game_Position(position.x, 0, position.z);
				if (!m_static_columns.ContainsKey(column)) {
					m_static_columns[column] = new List<Game_Position>();
				}
				m_static_columns[column].Add(position);
			}
			m_mesh_renderer.initialize(mesh);
			// The controller is reset first, before the new level's sprites are set and each of
			// its doodads is created.
			m_doodad_controller.reset();
			m_doodad_controller.set_doodad_sprites(mesh.get_environment_info().get_doodad_sprites());
			foreach (Doodad_Instance_Data doodad in mesh.get_doodad_data()) {
				m_doodad_controller.create_doodad(doodad);
			}
		}

		public void initialize(Combat_Path_Data data) {
			// The data's lists are copied into sets; a position listed twice counts once.
			m_block_inhabit = new HashSet<Game_Position>(data.block_inhabit_positions);
			m_block_target = new HashSet<Game_Position>(data.block_target_positions);
			m_block_projectile = new HashSet<Game_Position>(data.block_projectile_positions);
			m_block_push = new Dictionary<E_Direction, HashSet<Game_Position>>();
			// Only the four compass directions get a set, so get_is_pushable accepts only these
			// four.
			m_block_push[E_Direction.Up] = new HashSet<Game_Position>(data.block_push_up_positions);
			m_block_push[E_Direction.Right] = new HashSet<Game_Position>(data.block_push_right_positions);
			m_block_push[E_Direction.Down] = new HashSet<Game_Position>(data.block_push_down_positions);
			m_block_push[E_Direction.Left] = new HashSet<Game_Position>(data.block_push_left_positions);
		}

		// LIGHT AND LOOK ------------------------------------------------------------------------------
		public Light get_scene_light() {
			return m_scene_light;
		}

		public void set_light_data(Light_Data light_data) {
			m_scene_light.color = light_data.color;
			m_scene_light.intensity = light_data.intensity;
			m_scene_light.transform.localRotation = Quaternion.Euler(light_data.rotation);
			// Soft shadows, or none; shadow_strength is applied either way.
			m_scene_light.shadows = light_data.should_use_shadows ? LightShadows.Soft : LightShadows.None;
			m_scene_light.shadowStrength = light_data.shadow_strength;
		}

		public void set_level_tint(float tint) {
			m_mesh_renderer.set_tint(tint);
		}

		// Shows the occluding material on the visual groups that stand between the camera and a living actor.
		public void force_visibility_test() {
			// Collects the visual group of every non-empty block found on a line from a living
			// actor towards the camera.
			HashSet<int> occluding_groups = new HashSet<int>();
			// Half a block back along the camera's view, towards the camera.
			Vector3 step = -0.5f * Camera.main.transform.forward;
			Vector3 dimensions = m_mesh.get_dimensions();
			// Twice the level's diagonal, so the march spans about one diagonal; for dimensions
			// (10, 4, 10) the magnitude is about 14.7, giving 29 steps of half a block, 14.5
			// blocks.
			int step_count = (int)(2.0f * dimensions.magnitude);
			foreach (Actor actor in Combat_Path.GS().get_actor_list()) {
				if (!actor.is_alive()) {
					continue;
				}
				// The march starts halfway up the actor above its tile's world position.
				Vector3 point = get_world_position(actor.get_position()) + new Vector3(0.0f, 0.5f * actor.get_height(), 0.0f);
				for (int i = 0; i < step_count; ++i) {
					point += Vector3.Scale(step, m_block_size);
					// Each coordinate is rounded to the nearest block index; indices outside the
					// level are skipped by the bounds test that follows.
					Vector3 block = new Vector3(Mathf.Round(point.x / m_block_size.x), Mathf.Round(point.y / m_block_size.y), Mathf.Round(point.z / m_block_size.z));
					if (block.x >= 0 && block.y >= 0 && block.z >= 0 && block.x < dimensions.x && block.y < dimensions.y && block.z < dimensions.z &&
						m_mesh.get_block_id(block) != Block_Mesh_Level.DEFAULT_ID) {
						occluding_groups.Add(m_mesh.get_block_visual_group(block));
					}
				}
			}
			// Each active group is shown normally unless some actor's line crossed it.
			foreach (int visual_group in m_mesh_renderer.get_active_visual_group_indices()) {
				m_mesh_renderer.set_visual_group_visibility(visual_group, !occluding_groups.Contains(visual_group));
			}
		}

		// POSITIONS -----------------------------------------------------------------------------------
		public List<Game_Position> get_static_game_positions() {
			// The field itself is returned, not a copy, so a caller that changes it changes the
			// board.
			return m_static_positions;
		}

		// static positions and the tops of the platforms in their slots
		public List<Game_Position> get_game_positions() {
			// A fresh list: the static positions first, then the tops of the occupied platform
			// slots.
			List<Game_Position> positions = new List<Game_Position>(m_static_positions);
			positions.AddRange(get_platform_positions());
			return positions;
		}

		public bool is_valid_position(Game_Position position) {
			// Platforms are asked on each call, so a platform that moves changes the answer at
			// once.
			return m_static_position_set.Contains(position) || Platform_Controller.GS().has_platform_at_position(position);
		}

		public int get_height(Game_Position position) {
			return position.y;
		}

		public bool get_is_inhabitable(Game_Position position) {
			return !m_block_inhabit.Contains(position);
		}

		public bool get_is_targetable(Game_Position position) {
			return !m_block_target.Contains(position);
		}

		public bool get_is_projectile_passable(Game_Position position) {
			return !m_block_projectile.Contains(position);
		}

		// whether something on 'position' may be pushed off it towards 'direction'
		public bool get_is_pushable(Game_Position position, E_Direction direction) {
			// Keyed only by Up, Right, Down and Left; any other direction finds no key and throws
			// a KeyNotFoundException.
			return !m_block_push[direction].Contains(position);
		}

		public Block_Mesh_Level.E_Block_Surface_Type get_block_surface_type_for_position(Game_Position position) {
			return m_mesh.get_block_surface_type((Vector3)position);
		}

		public Quaternion get_block_rotation_for_position(Game_Position position) {
			return m_mesh.get_quaternion_for_rotation(m_mesh.get_block_rotation((Vector3)position));
		}

		// bottom to top
		public List<Game_Position> get_valid_positions_in_column(XZ_Position column) {
			// For example, static positions at heights 0 and 2 and a platform at height 1 in one
			// column give [0, 1, 2].
			List<Game_Position> positions = new List<Game_Position>();
			List<Game_Position> static_positions;
			if (m_static_columns.TryGetValue(new Game_Position(column.x, 0, column.z), out static_positions)) {
				positions.AddRange(static_positions);
			}
			foreach (Game_Position position in get_platform_positions()) {
				if (position.x == column.x && position.z == column.z) {
					positions.Add(position);
				}
			}
			positions.Sort((a, b) => a.y.CompareTo(b.y));
			return positions;
		}

		public Game_Position get_highest_game_position(XZ_Position column) {
			List<Game_Position> positions = get_valid_positions_in_column(column);
			// The last entry is the highest, since the list is sorted by y; an empty column gives
			// INVALID.
			return positions.Count > 0 ? positions[positions.Count - 1] : Game_Position.INVALID;
		}

		public List<Game_Position> get_valid_adjacent_positions(Game_Position position, E_Direction direction) {
			// The direction's offset moves one column, with Up as +z and Right as +x.
			return get_valid_positions_in_column(Game_Position.unsafe_add(position, get_direction_offset(direction)));
		}

		// the highest position of the adjacent column that is no higher than 'max_height'
		public Game_Position get_highest_valid_adjacent_position(Game_Position position, E_Direction direction, int max_height) {
			// The list runs bottom to top, so each passing entry replaces the one before; with
			// heights [0, 2, 5] and max_height 3, the result is 2. INVALID if none passes.
			Game_Position result = Game_Position.INVALID;
			foreach (Game_Position adjacent in get_valid_adjacent_positions(position, direction)) {
				if (get_height(adjacent) <= max_height) {
					result = adjacent;
				}
			}
			return result;
		}

		// the position of the adjacent column nearest in height
		public Game_Position get_closest_valid_adjacent_position(Game_Position position, E_Direction direction) {
			Game_Position result = Game_Position.INVALID;
			foreach (Game_Position adjacent in get_valid_adjacent_positions(position, direction)) {
				// Only a strictly closer height replaces the result, so a tie keeps the lower one;
				// from height 2 with neighbours [1, 3], the result is 1.
				if (result == Game_Position.INVALID || Mathf.Abs(adjacent.y - position.y) < Mathf.Abs(result.y - position.y)) {
					result = adjacent;
				}
			}
			return result;
		}

		// the nearest inhabitable position nobody stands on, 'position' itself included
		public Game_Position get_closest_empty_position(Game_Position position) {
			Game_Position result = Game_Position.INVALID;
			float best_distance = float.MaxValue;
			foreach (Game_Position candidate in get_game_positions()) {
				// The full 3D distance, so height counts; a tie keeps the earlier candidate,
				// statics before platforms.
				float distance = Game_Position.Delta(position, candidate).magnitude;
				if (distance < best_distance && get_is_inhabitable(candidate) && !get_has_inhabitant(candidate)) {
					result = candidate;
					best_distance = distance;
				}
			}
			return result;
		}

		// the columns a straight line from 'source' to 'destination' passes over, in order, both ends included
		public List<XZ_Position> get_discrete_line_positions(Game_Position source, Game_Position destination) {
			// From (0, 0) to (3, 1), step_count is 3 and the columns are (0, 0), (1, 0), (2, 1),
			// (3, 1); equal ends give one column.
			List<XZ_Position> columns = new List<XZ_Position>();
			int dx = destination.x - source.x;
			int dz = destination.z - source.z;
			int step_count = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dz));
			for (int i = 0; i <= step_count; ++i) {
				columns.Add(get_line_column(source, dx, dz, step_count, i));
			}
			return columns;
		}

		// as the line, carried on past 'target' to the edge of the level
		public List<XZ_Position> get_discrete_ray_positions(Game_Position source, Game_Position target) {
			List<XZ_Position> columns = new List<XZ_Position>();
			int dx = target.x - source.x;
			int dz = target.z - source.z;
			int step_count = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dz));
			// A ray without a direction would never leave the level, so only the source column is
			// returned.
			if (step_count == 0) {
				columns.Add(source);
				return columns;
			}
			Vector3 dimensions = m_mesh.get_dimensions();
			// Steps past step_count extrapolate the same line; it stops at the first column
			// outside the level's x and z range. From (0, 0) towards (1, 0) in a level four wide,
			// it gives (0, 0) to (3, 0) and stops at (4, 0).
			for (int i = 0; ; ++i) {
				XZ_Position column = get_line_column(source, dx, dz, step_count, i);
				if (column.x < 0 || column.z < 0 || column.x >= dimensions.x || column.z >= dimensions.z) {
					return columns;
				}
				columns.Add(column);
			}
		}

		public Vector3 get_world_position(Game_Position position) {
			// The tile's center, so a tile's world x runs from x - 0.5 to x + 0.5 blocks.
			return get_world_position(position, C_TILE_CENTER);
		}

		// 'sub_tile_position' runs from (0, 0) to (1, 1) across the tile, x along x and y along z; the height follows the block's surface there
		public Vector3 get_world_position(Game_Position position, Vector2 sub_tile_position) {
			// a position without a block of the mesh under it (platforms, air): the middle of its block, where a platform stands, its tile cap half a block up
			float height = 0.0f;
			if (m_static_position_set.Contains(position)) {
				height = m_mesh.get_sub_tile_height((Vector3)position, sub_tile_position);
			}
			// At the center (0.5, 0.5) the x and z offsets cancel, giving (x, y + height, z)
			// scaled by the block size.
			return Vector3.Scale(new Vector3(position.x + sub_tile_position.x - 0.5f, position.y + height, position.z + sub_tile_position.y - 0.5f), m_block_size);
		}

		// the tile whose surface holds 'world_position', INVALID when it is not a position of the level
		public static Game_Position get_game_position(Vector3 world_position) {
			// The inverse of get_world_position: x and z are rounded, and y is rounded up after
			// taking away half a block, so a world height of 1.2 gives ceil(0.7) = 1 while 0.5
			// gives 0.
			Game_Position position = new Game_Position(Mathf.RoundToInt(world_position.x / m_block_size.x),
													   Mathf.CeilToInt(world_position.y / m_block_size.y - C_FLAT_SURFACE_HEIGHT),
													   Mathf.RoundToInt(world_position.z / m_block_size.z));
			return m_self_reference.is_valid_position(position) ? position : Game_Position.INVALID;
		}

		public static Vector3 get_block_size() {
			return m_block_size;
		}

		// INHABITANTS ---------------------------------------------------------------------------------
		public Actor get_inhabitant(Game_Position position) {
			// A linear scan that skips dead actors and returns the first living one on the
			// position.
			foreach (Actor actor in Combat_Path.GS().get_actor_list()) {
				if (actor.is_alive() && actor.get_position() == position) {
					return actor;
				}
			}
			return null;
		}

		public bool get_has_inhabitant(Game_Position position) {
			return get_inhabitant(position) != null;
		}

		// damage_per_height for each level fallen from 'source' (raised by 'additional_height') down to 'destination'
		public int calculate_fall_damage(int damage_per_height, Game_Position source, Game_Position destination, int additional_height = 0) {
			// With 5 damage per height, a source at height 4 raised by 1 and a destination at 2
			// fall 3 levels, for 15 damage; a level move or a climb gives 0.
			int fall_height = get_height(source) + additional_height - get_height(destination);
			return fall_height > 0 ? damage_per_height * fall_height : 0;
		}

		// LOCAL ABILITIES -----------------------------------------------------------------------------
		public void register_local_ability(Game_Position position, Local_Ability_Info info, bool is_dynamic) {
			// Any ability already on the position is removed first, so its reset runs before the
			// new one takes the slot.
			unregister_local_ability(position);
			Local_Ability local_ability = new Local_Ability();
			local_ability.init(position, info, is_dynamic);
			m_local_abilities[position] = local_ability;
		}

		public void unregister_local_ability(Game_Position position) {
			Local_Ability local_ability;
			if (m_local_abilities.TryGetValue(position, out local_ability)) {
				// reset runs before removal, on every ability that leaves the board.
				local_ability.reset();
				m_local_abilities.Remove(position);
			}
		}

		public Local_Ability get_local_ability(Game_Position position) {
			Local_Ability local_ability;
			// Without a registration, TryGetValue leaves the type's default value.
			m_local_abilities.TryGetValue(position, out local_ability);
			return local_ability;
		}

		public List<Local_Ability> get_dynamic_local_abilities() {
			List<Local_Ability> dynamic_abilities = new List<Local_Ability>();
			// A new list on each call, in the dictionary's order.
			foreach (Local_Ability local_ability in m_local_abilities.Values) {
				if (local_ability.get_is_dynamic()) {
					dynamic_abilities.Add(local_ability);
				}
			}
			return dynamic_abilities;
		}

		// DIRECTIONS ----------------------------------------------------------------------------------
		// Up is +z, Right is +x; along the larger of the two deltas, z on a tie; INVALID within one column
		public static E_Direction get_direction_to_position(Game_Position source, Game_Position destination) {
			// For example, (0, 0) to (3, 1) gives Right and (0, 0) to (2, 2) gives Up.
			int dx = destination.x - source.x;
			int dz = destination.z - source.z;
			if (Mathf.Abs(dx) > Mathf.Abs(dz)) {
				return dx > 0 ? E_Direction.Right : E_Direction.Left;
			}
			if (dz != 0) {
				return dz > 0 ? E_Direction.Up : E_Direction.Down;
			}
			return E_Direction.INVALID;
		}

		public static int get_horizontal_distance(Game_Position source, Game_Position destination) {
			return Game_Position.RectilinearDistance(source, destination);
		}

		public static E_Direction get_reverse_direction(E_Direction direction) {
			switch (direction) {
				case E_Direction.Up:
					return E_Direction.Down;
				case E_Direction.Down:
					return E_Direction.Up;
				case E_Direction.Left:
					return E_Direction.Right;
				case E_Direction.Right:
					return E_Direction.Left;
				default:
					return E_Direction.INVALID;
			}
		}

		// clockwise seen from above: Up, Right, Down, Left
		public static E_Direction get_next_direction_CW(E_Direction direction) {
			switch (direction) {
				case E_Direction.Up:
					return E_Direction.Right;
				case E_Direction.Right:
					return E_Direction.Down;
				case E_Direction.Down:
					return E_Direction.Left;
				case E_Direction.Left:
					return E_Direction.Up;
				default:
					return E_Direction.INVALID;
			}
		}

		public static int get_CW_rotations_between(E_Direction source, E_Direction destination) {
			int rotations = 0;
			// Capped at four, so a direction that the clockwise cycle never reaches, such as
			// INVALID, gives 4; Up to Left gives 3.
			for (E_Direction direction = source; direction != destination && rotations < 4; direction = get_next_direction_CW(direction)) {
				++rotations;
			}
			return rotations;
		}

		// the facing after walking 'path': its last step across columns
		public static E_Direction compute_expected_facing(Path path, E_Direction current_facing) {
			// Walks back from the last step; steps within one column give INVALID and are skipped,
			// and a path with fewer than two positions keeps current_facing.
			for (int i = path.m_positions.Count - 1; i > 0; --i) {
				E_Direction direction = get_direction_to_position(path.m_positions[i - 1], path.m_positions[i]);
				if (direction != E_Direction.INVALID) {
					return direction;
				}
			}
			return current_facing;
		}

		// the middle of the tile's edge towards 'direction'
		public static Vector2 get_sub_tile_position_for_direction(E_Direction direction) {
			switch (direction) {
				case E_Direction.Up:
					return new Vector2(0.5f, 1.0f);
				case E_Direction.Down:
					return new Vector2(0.5f, 0.0f);
				case E_Direction.Left:
					return new Vector2(0.0f, 0.5f);
				case E_Direction.Right:
					return new Vector2(1.0f, 0.5f);
				default:
					return C_TILE_CENTER;
			}
		}

		/// <summary>
		/// Up is Vector3.forward (+z) and Right is +x, matching get_direction_to_position.
		/// </summary>
		private static Vector3 get_direction_offset(E_Direction direction) {
			switch (direction) {
				case E_Direction.Up:
					return Vector3.forward;
				case E_Direction.Down:
					return Vector3.back;
				case E_Direction.Left:
					return Vector3.left;
				case E_Direction.Right:
					return Vector3.right;
				default:
					return Vector3.zero;
			}
		}

		// HELPERS -------------------------------------------------------------------------------------
		private List<Game_Position> get_platform_positions() {
			List<Game_Position> positions = new List<Game_Position>();
			foreach (Platform_Slot slot in Platform_Controller.GS().get_platform_slots()) {
				// Empty slots add nothing.
				if (slot.get_platform() != null) {
					positions.Add(slot.get_platform_position());
				}
			}
			return positions;
		}

		private static XZ_Position get_line_column(Game_Position source, int dx, int dz, int step_count, int step) {
			// A zero-length line has no steps to divide by, so it stays at the source.
			if (step_count == 0) {
				return source;
			}
			// Halves round away from zero, so lines are symmetric: dx 1 over two steps gives +1 at
			// the middle step, and dx -1 gives -1.
			return new XZ_Position(source.x + (int)Math.Round((double)dx * step / step_count, MidpointRounding.AwayFromZero),
								   source.z + (int)Math.Round((double)dz * step / step_count, MidpointRounding.AwayFromZero));
		}
	}
}
