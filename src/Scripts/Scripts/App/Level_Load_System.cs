using System;
using System.Collections;
using System.Collections.Generic;
using N_combat_path;
using N_dialogue_resolution;
using N_social_hub;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace N_game
{
  // Loads the scene that Game_Map names for a level, hands the level its data once the scene is up, then tells the game state machine.
  // A combat path's data is the Combat_Path_Data asset of the same name under Directories.combat_path_data_path; a social hub's
  // conversations are the dialogue files under Directories.social_hubs_path named by its id and the universal social hub files.
  // The first level asked for in a scene that holds none (the title's cp_0_intro) is loaded beside it; any other replaces the open scenes.
  public class Level_Load_System : MonoBehaviour
  {
    private static Level_Load_System m_self_reference;
    private int m_level_scene_handle;

    public static Level_Load_System GS()
    {
      if (m_self_reference == null)
      {
        GameObject go = new GameObject("level_load_system");
        DontDestroyOnLoad(go);
        m_self_reference = go.AddComponent<Level_Load_System>();
      }

      return m_self_reference;
    }

    public void load_social_hub(string social_hub_id)
    {
      StartCoroutine(load_level(Game_Map.GS().get_social_hub_asset_name(social_hub_id), delegate
      {
        social_hub_info info = new social_hub_info();
        info.id = social_hub_id;
        info.story_paths = new List<Story_Path>();
        foreach (string combat_path_id in Game_Map.GS().get_social_hub_combat_paths(social_hub_id))
        {
          Story_Path path = new Story_Path();
          path.combat_path_id = combat_path_id;
          path.destination_social_hub_id = Game_Map.GS().get_combat_path_destination_social_hub_id(combat_path_id);
          info.story_paths.Add(path);
        }
        List<string> dialogue_file_names = new List<string>();
        dialogue_file_names.Add(social_hub_id);
        Social_Hub.append_universal_social_hub_dialogue_file_names(ref dialogue_file_names);
        foreach (string file_name in dialogue_file_names)
        {
          dialogue_resolution_system.GS().load_dialogue_chunks_and_set_initial_details(Directories.social_hubs_path + file_name);
        }
        Social_Hub.GS().preload(info);
      }));
    }

    public void load_combat_path(string combat_path_id)
    {
      string asset_name = Game_Map.GS().get_combat_path_asset_name(combat_path_id);
      StartCoroutine(load_level(asset_name, delegate
      {
        Combat_Path_Data data = Resources.Load(Directories.combat_path_data_path + asset_name, typeof(Combat_Path_Data)) as Combat_Path_Data;
        Combat_Path.GS().set_data(combat_path_id, data);
        Combat_Path.GS().initialize();
      }));
    }

    // The scene is built at the end of a frame (this one, or the next if no frame is running): its objects are awake two frames on.
    private IEnumerator load_level(string scene_name, Action on_scene_loaded)
    {
      bool open_scene_holds_no_level = SceneManager.GetActiveScene().handle != m_level_scene_handle;
      SceneManager.LoadScene(scene_name, open_scene_holds_no_level ? LoadSceneMode.Additive : LoadSceneMode.Single);
      yield return null;
      yield return null;

      m_level_scene_handle = SceneManager.GetActiveScene().handle;

      on_scene_loaded();
      Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.Level_Load_Complete));
    }
  }
}
