/*
 * Keeps the scene light and the per-group sprite materials used during effect playback, and sorts
 * actor sprite renderers into a target group and an others group so each group can be recolored.
 * initialize must run before the other methods, because it creates the renderer lists and the
 * material copies. prepare_effects_playback refills both lists from the actor roster, and the set_
 * methods then write shader properties through property blocks. In the editor, initialize also
 * adds the renderers assigned in the EDITOR_ arrays to the lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
  /// <summary>
  /// ExecuteInEditMode makes Awake and OnDestroy run in the editor too, not only in play mode.
  /// </summary>
  [ExecuteInEditMode]
  public class Effects_Controller : MonoBehaviour
  {
    [SerializeField]
    private Light m_scene_light;
    /// <summary>
    /// Captured by initialize; set_normalized_scene_light_intensity interpolates away from this
    /// value.
    /// </summary>
    private float m_scene_light_default_intensity;

    [SerializeField]
    private Material m_source_actor_material;
    [SerializeField]
    private Material m_target_actors_material;
    [SerializeField]
    private Material m_others_material;

    [SerializeField]
    private SpriteRenderer EDITOR_source_renderer;
    [SerializeField]
    private SpriteRenderer[] EDITOR_target_renderers;
    [SerializeField]
    private SpriteRenderer[] EDITOR_other_renderers;

    /// <summary>
    /// Awake always overwrites this, while initialize sets it only when it is still null.
    /// </summary>
    private static Effects_Controller m_singleton;
    /// <summary>
    /// Copies made with Instantiate in initialize, so the serialized material assets stay
    /// untouched; OnDestroy destroys them.
    /// </summary>
    private Material m_source_actor_material_instance;
    private Material m_target_actors_material_instance;
    private Material m_others_material_instance;
    private List<SpriteRenderer> other_renderers;
    private List<SpriteRenderer> target_renderers;

    // Accessors
    public static Effects_Controller GS()
    {
      return(m_singleton);
    }

    public Material get_default_sprite_material()
    {
      // Null until initialize has created the copy.
      return(m_others_material_instance);
    }

    // Initialization
    [ContextMenu("Initialize default values")]
    public void initialize()
    {
      if(m_singleton == null) {
        m_singleton = this;
      }

      if(m_scene_light != null) {
        m_scene_light_default_intensity = m_scene_light.intensity;
      }

      m_source_actor_material_instance = Instantiate(m_source_actor_material);
      m_target_actors_material_instance = Instantiate(m_target_actors_material);
      m_others_material_instance = Instantiate(m_others_material);

      if(target_renderers == null) {
        target_renderers = new List<SpriteRenderer>();
      }

      if(other_renderers == null) {
        other_renderers = new List<SpriteRenderer>();
      }

      // Application.isEditor is also true in play mode inside the editor.
      if(Application.isEditor == true) {
        if(EDITOR_target_renderers != null && EDITOR_target_renderers.Length > 0) {
          foreach(SpriteRenderer _renderer in EDITOR_target_renderers) {
            target_renderers.Add(_renderer);
          }
        }
        
        if(EDITOR_other_renderers != null && EDITOR_other_renderers.Length > 0) {
          foreach(SpriteRenderer _renderer in EDITOR_other_renderers) {
            other_renderers.Add(_renderer);
          }
        }
      }
    }

    public void prepare_effects_playback(Actor source_actor, List<Actor> target_actors)
    {
      List<Actor> all_actors = Combat_Path.GS().get_actor_list();

      // Remove the source_actor from the total to get a list of "other" sprites
      if(source_actor != null) {
        all_actors.Remove(source_actor);
      }

      // Set the target actors' list
      target_renderers.Clear();
      if(target_actors != null) {
        foreach(Actor _actor in target_actors) {
          Actor_Model _model = _actor.get_model();
          if(_model != null) {
            SpriteRenderer _sprite_renderer = _model.get_sprite_renderer();
            // A null sprite renderer can still be added here; the set_ methods skip null entries.
            target_renderers.Add(_sprite_renderer);
          }
          // A target is taken out of the others group even when it has no model.
          all_actors.Remove(_actor);
        }
      }

      // Set the other renderers list
      other_renderers.Clear();
      foreach(Actor _actor in all_actors) {
        Actor_Model _model = _actor.get_model();
        if(_model != null) {
          SpriteRenderer _sprite_renderer = _model.get_sprite_renderer();
          other_renderers.Add(_sprite_renderer);
        }
      }
    }

    // Actions
    public void set_normalized_scene_light_intensity(float normalized_intensity, float target_intensity)
    {
      // Lerp clamps the factor to 0..1: default 1.0, target 0.2 and factor 0.5 give 0.6.
      m_scene_light.intensity = Mathf.Lerp(m_scene_light_default_intensity, target_intensity, normalized_intensity);
    }

    public void set_targets_replacement_color(float replace_factor, Color replace_color)
    {
      foreach(SpriteRenderer _target in target_renderers) {
        if(_target != null) {
          MaterialPropertyBlock _block = new MaterialPropertyBlock();
          // Reading the renderer's current block first keeps other per-renderer properties; only
          // the two replace properties are overwritten, and the shared material is not modified.
          _target.GetPropertyBlock(_block);

          _block.SetFloat("_ReplacePercent", replace_factor);
          _block.SetColor("_ReplaceColor", replace_color);

          _target.SetPropertyBlock(_block);
        }
      }
    }

    public void set_others_replacement_color(float replace_factor, Color replace_color)
    {
      // Same per-renderer property block update as for targets, applied to the others group.
      foreach(SpriteRenderer _target in other_renderers) {
        if(_target != null) {
          MaterialPropertyBlock _block = new MaterialPropertyBlock();
          _target.GetPropertyBlock(_block);

          _block.SetFloat("_ReplacePercent", replace_factor);
          _block.SetColor("_ReplaceColor", replace_color);

          _target.SetPropertyBlock(_block);
        }
      }
    }

    // Update
    private void Awake()
    {
      // Each instance claims the singleton on Awake, so the last one to wake is the one GS
      // returns.
      m_singleton = this;
    }

    private void OnDestroy()
    {
      if(m_source_actor_material_instance != null) {
        Destroy(m_source_actor_material_instance);
      }

      if(m_target_actors_material_instance != null) {
        Destroy(m_target_actors_material_instance);
      }
      
      if(m_others_material_instance != null) {
        Destroy(m_others_material_instance);
      }
    }
  };
};
