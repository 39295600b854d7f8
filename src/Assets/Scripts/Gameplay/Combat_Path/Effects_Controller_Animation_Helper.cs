using UnityEngine;

namespace N_combat_path
{
    // Helper component for controlling Effects_Controller paramters from animation events
    // Note that, even though the underlying code for modifying these values isn't Unity-dependent,
    // they __cannot__ be modified as animation events, since they are primitives!
    [ExecuteInEditMode]    	// Allow this to run in the editor
    public class Effects_Controller_Animation_Helper : MonoBehaviour {

        private void LateUpdate()
        {
            if (m_is_animating_scene_light_intensity)
            {
                Effects_Controller.GS().set_normalized_scene_light_intensity(m_normalized_scene_light_intensity, m_target_scene_light_intensity);
            }

            if (m_is_animating_target_actors_color)
            {
                Effects_Controller.GS().set_targets_replacement_color(m_target_actors_replace_factor, m_target_actors_replace_color);
            }

            if (m_is_animating_others_color)
            {
                Effects_Controller.GS().set_others_replacement_color(m_others_replace_factor, m_others_replace_color);
            }
        }

        #region Members

        // Scene lighting
        [SerializeField]
        private bool m_is_animating_scene_light_intensity;
        [SerializeField]
        private float m_normalized_scene_light_intensity;
        [SerializeField]
        private float m_target_scene_light_intensity;

        // Target Actors
        [SerializeField]
        private bool m_is_animating_target_actors_color;
        [SerializeField]
        private float m_target_actors_replace_factor;
        [SerializeField]
        private Color m_target_actors_replace_color = Color.white;

        // Other Actors
        [SerializeField]
        private bool m_is_animating_others_color;
        [SerializeField]
        private float m_others_replace_factor;
        [SerializeField]
        private Color m_others_replace_color = Color.white;
        #endregion
    }
}
