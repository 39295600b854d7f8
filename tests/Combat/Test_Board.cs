/*
 * Builds a minimal combat scene without a scene file: create makes level data from column heights,
 * load wires up the components a Combat_Path needs and initializes them from that data, and
 * add_actor, travel, platform_prefab and slot make the pieces the combat tests place on it. set
 * writes private serialized fields by reflection and is used throughout. Callers create data, may
 * add blocked positions or slots to its lists, then call load before add_actor, which registers
 * with the Combat_Path singleton. UNITY_EDITOR is defined for this file only.
 */
#define UNITY_EDITOR
using System;
using System.Collections.Generic;
using System.Reflection;
using N_combat_path;
using UnityEngine;

/// <summary> A combat scene on a small block level, loaded the way Combat_Path loads one. </summary>
public static class Test_Board {

	public static void set(object target, string field, object value) {
		FieldInfo info = null;
		// GetField on a type does not return private fields declared on its base types, so the
		// search climbs BaseType from the runtime type until some class declares the field.
		for (Type type = target.GetType(); info == null; type = type.BaseType) {
			info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		}
		info.SetValue(target, value);
	}

	/// <summary> Level data whose block mesh has, in each column, blocks from the ground up to columns[z][x] (none below 0), plus any 'extra_blocks'. </summary>
	public static Combat_Path_Data create(int[][] columns, params Vector3[] extra_blocks) {
		Player_Loop.reset();
		// The block definition is just a unit quad on top, at y + 0.5 and facing up, split into
		// two triangles both of face 0.
		Block_Definition cube = ScriptableObject.CreateInstance<Block_Definition>();
		set(cube, "m_vertices", new[] { new Vector3(-0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.5f, -0.5f) });
		set(cube, "m_normals", new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up });
		set(cube, "m_triangles", new[] { 0, 1, 2, 0, 2, 3 });
		set(cube, "m_triangle_faces", new[] { 0, 0 });

		Block_Mesh_Level mesh = ScriptableObject.CreateInstance<Block_Mesh_Level>();
		Environment_Info environment = ScriptableObject.CreateInstance<Environment_Info>();
		set(environment, "m_texture_dimensions", new Vector2(2, 2));
		set(environment, "m_material_entries", new[] { new Environment_Info.Material_Entry { top_index = 0, side_index = 1 } });
		mesh.set_environment_info(environment);
		// Width comes from the first row and depth from the row count, so every row is taken to be
		// as long as the first.
		mesh.update_dimensions(new Vector3(columns[0].Length, 9, columns.Length));
		for (int z = 0; z < columns.Length; ++z) {
			for (int x = 0; x < columns[z].Length; ++x) {
				// y runs to the column value inclusive: 0 gives one block whose top is stood on at
				// y = 0, 3 gives four, and -1 leaves the column empty.
				for (int y = 0; y <= columns[z][x]; ++y) {
					mesh.add_block(new Vector3(x, y, z), cube, 0, Block_Mesh_Level.E_Block_Rotation.EBR_South);
				}
			}
		}
		// Extra blocks use the same cube and material 0 as the columns.
		foreach (Vector3 block in extra_blocks) {
			mesh.add_block(block, cube, 0, Block_Mesh_Level.E_Block_Rotation.EBR_South);
		}

		Combat_Path_Data data = ScriptableObject.CreateInstance<Combat_Path_Data>();
		data.block_mesh = mesh;
		data.light_data = new Base_Level.Light_Data();
		// Every list starts empty rather than null, so tests can Add blocked positions, slots or
		// gadgets before load.
		data.block_inhabit_positions = new List<Game_Position>();
		data.block_target_positions = new List<Game_Position>();
		data.block_projectile_positions = new List<Game_Position>();
		data.block_push_up_positions = new List<Game_Position>();
		data.block_push_right_positions = new List<Game_Position>();
		data.block_push_down_positions = new List<Game_Position>();
		data.block_push_left_positions = new List<Game_Position>();
		data.platform_slots = new List<Combat_Path_Data.Platform_Slot_Data>();
		data.gadgets = new List<Combat_Path_Data.Gadget_Data>();
		return data;
	}

	/// <summary> The scene objects of a combat path, then the level and its platforms loaded from 'data' as Combat_Path.set_data and initialize do. </summary>
	public static Combat_Path load(Combat_Path_Data data) {
		GameObject scene = new GameObject("combat");
		// The GameObject stays inactive while components are added and their private references
		// set, so Unity runs their activation callbacks only at SetActive(true), with everything
		// already wired.
		scene.SetActive(false);
		Base_Level level = scene.AddComponent<Base_Level>();
		set(level, "m_scene_light", scene.AddComponent<Light>());
		Block_Mesh_Renderer renderer = new GameObject("level_mesh").AddComponent<Block_Mesh_Renderer>();
		set(renderer, "m_default_material", new Material());
		set(renderer, "m_occluding_material", new Material());
		set(level, "m_mesh_renderer", renderer);
		set(level, "m_doodad_controller", renderer.gameObject.AddComponent<Doodad_Controller>());
		Tile_Cap_Controller caps = scene.AddComponent<Tile_Cap_Controller>();
		set(caps, "m_tile_cap_prefabs", new[] { new GameObject("tile_cap").AddComponent<Tile_Cap>() });
		set(caps, "m_collider_anchor", scene.transform);
		set(scene.AddComponent<Combat_Camera>(), "m_camera_mode_definitions", Array.CreateInstance(typeof(Combat_Camera).GetNestedType("Camera_Mode_Definition", BindingFlags.Public | BindingFlags.NonPublic), 0));
		Combat_Path combat_path = scene.AddComponent<Combat_Path>();
		Gadget_Controller gadgets = scene.AddComponent<Gadget_Controller>();
		set(combat_path, "m_gadget_controller", gadgets);
		set(combat_path, "m_buff_controller", scene.AddComponent<Buff_Controller>());
		Platform_Controller platforms = scene.AddComponent<Platform_Controller>();
		set(combat_path, "m_platform_controller", platforms);
		scene.SetActive(true);

		// set_data comes first; the volume triggers are then set to an empty list, and the light,
		// the level, the platforms and the gadgets are initialized from the same data.
		combat_path.set_data("test_level", data);
		set(combat_path, "m_volume_triggers", new List<Combat_Path_Data.Volume_Trigger_Data>());
		level.set_light_data(data.light_data);
		level.initialize(data);
		platforms.initialize(data.platform_slots);
		gadgets.initialize(data.gadgets);
		return combat_path;
	}

	public static Actor add_actor(Game_Position position, E_team team, E_Direction facing = E_Direction.Up) {
		Actor actor = new GameObject("actor").AddComponent<Actor>();
		// No character definition is passed, so the actor has only what the board gives it: team,
		// position, facing and a model whose m_transform is its own transform.
		actor.initialize(null, true);
		set(actor, "m_team", team);
		Actor_Model model = new GameObject("model").AddComponent<Actor_Model>();
		set(model, "m_transform", model.transform);
		actor.set_position(position);
		actor.set_facing(facing);
		actor.set_model(model);
		// Registers with whichever Combat_Path was loaded last, so load must come first.
		Combat_Path.GS().EDITOR_add_actor(actor);
		return actor;
	}

	/// <summary> The travel params of a movement package of 'type' with the given fields ("m_move_speed", 3, ...) set. </summary>
	public static Movement_Package.Travel_Params travel(E_Movement_Package_Type type, params object[] fields) {
		Movement_Package package = ScriptableObject.CreateInstance<Movement_Package>();
		set(package, "m_type", type);
		// fields alternates name and value; m_type is written before any of them.
		for (int i = 0; i < fields.Length; i += 2) {
			set(package, (string)fields[i], fields[i + 1]);
		}
		return package.get_params();
	}

	public static Platform platform_prefab(int height) {
		Platform prefab = new GameObject("raft").AddComponent<Platform>();
		set(prefab, "m_height", height);
		return prefab;
	}

	public static Combat_Path_Data.Platform_Slot_Data slot(string id, Game_Position position, E_Direction direction, Platform platform, params Platform_Slot_Effect[] effects) {
		// The effects array is copied into a new list, so a call with no effects gives an empty
		// list, not null.
		return new Combat_Path_Data.Platform_Slot_Data { id = id, position = position, direction = direction, platform_to_spawn = platform, effects = new List<Platform_Slot_Effect>(effects) };
	}

	public static Game_Position at(int x, int y, int z) {
		return new Game_Position(x, y, z);
	}
}
