/*
 * Shows one of two facing bars for an actor, or a neutral bar if the actor's character definition
 * ignores facing modifiers. The choice depends on the actor's facing and which quarter of a full
 * turn the active camera's yaw falls in, so the bar matches the view as the camera rotates. It is
 * checked every LateUpdate once set_actor has been called.
 */
using N_combat_path;
using UnityEngine;

public class UI_Facing_Indicator : MonoBehaviour {

    /// <summary>
    /// Indexed by the actor's facing as an int (row) and the camera yaw quarter (column). Both
    /// indices must be between 0 and 3.
    /// </summary>
    private static E_Facing_Bar[][] FACING_CAMERA_INTERVAL_MAP = new E_Facing_Bar[][]{   new E_Facing_Bar[]{E_Facing_Bar.EFB_Top, E_Facing_Bar.EFB_Bottom, E_Facing_Bar.EFB_Bottom ,E_Facing_Bar.EFB_Top},
                                                                                         new E_Facing_Bar[]{E_Facing_Bar.EFB_Bottom, E_Facing_Bar.EFB_Top ,E_Facing_Bar.EFB_Top ,E_Facing_Bar.EFB_Bottom},
                                                                                         new E_Facing_Bar[]{E_Facing_Bar.EFB_Top, E_Facing_Bar.EFB_Top ,E_Facing_Bar.EFB_Bottom ,E_Facing_Bar.EFB_Bottom},
                                                                                         new E_Facing_Bar[]{E_Facing_Bar.EFB_Bottom, E_Facing_Bar.EFB_Bottom ,E_Facing_Bar.EFB_Top ,E_Facing_Bar.EFB_Top}  };

    private enum E_Facing_Bar{
        EFB_Top = 0,
        EFB_Bottom  = 1
    }

    [SerializeField]
    private GameObject m_no_facing_bar;

    [SerializeField]
    private GameObject m_top_facing_bar;

    [SerializeField]
    private GameObject m_bottom_facing_bar;

    private Actor m_owner;
    
    public void set_actor(Actor actor) {
        m_owner = actor;
    }

    private void LateUpdate() {
        if(m_owner != null) {
            // Actors that ignore facing always show the neutral bar, whatever the camera angle.
            if(m_owner.get_character_definition().get_ignore_facing_modifiers()) {
                m_no_facing_bar.SetActive(true);
                m_top_facing_bar.SetActive(false);
                m_bottom_facing_bar.SetActive(false);
                return;
            }
            var camera_transform = Camera_Controller.GS().get_active_camera_transform();
            var rot = camera_transform.rotation.eulerAngles;
            // eulerAngles.y lies between 0 and 360, so integer division by 90 gives 0 to 3. For
            // example, 135 degrees gives column 1.
            var rotation_interval = ((int)rot.y) / 90;
            var facing_selection = FACING_CAMERA_INTERVAL_MAP[(int)m_owner.get_facing()][rotation_interval];
            if(facing_selection == E_Facing_Bar.EFB_Top) {
                m_no_facing_bar.SetActive(false);
                m_top_facing_bar.SetActive(true);
                m_bottom_facing_bar.SetActive(false);
            } else {
                m_no_facing_bar.SetActive(false);
                m_top_facing_bar.SetActive(false);
                m_bottom_facing_bar.SetActive(true);
            }
        }
    }

}
