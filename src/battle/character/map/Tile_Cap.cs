/*
 * Drives one board tile cap: three mesh renderers act as independent overlay layers, and one
 * collider can be switched on or off. set_highlight turns on one layer and tints it without
 * clearing the others. To repaint a tile, call reset_highlights first and then one or more
 * set_highlight calls.
 */
using UnityEngine;

public class Tile_Cap : MonoBehaviour
{
//---------
// members
    [SerializeField] private MeshRenderer m_target_renderer;
    [SerializeField] private MeshRenderer m_ally_movement_renderer;
    [SerializeField] private MeshRenderer m_enemy_movement_renderer;
    [SerializeField] private Collider m_collider;

    [SerializeField] private Color ally_color;
    [SerializeField] private Color enemy_color;
    [SerializeField] private Color threat_color;
    [SerializeField] private Color target_color;
    [SerializeField] private Color alpha_color;
    [SerializeField] private Color debug_color;
    
//---------
// methods

    public void enable_collisions(bool enabled) { m_collider.enabled = enabled; }

    // highlights
    public void reset_highlights() { 
        m_target_renderer.enabled = false;
        m_ally_movement_renderer.enabled = false;
        m_enemy_movement_renderer.enabled = false;
    }

    public void set_highlight(E_Highlight_Type highlight) { 

        // Cases that share a renderer overwrite each other's tint. Attack and Enemy_Attack both
        // use threat_color, but on different layers. An enum value with no case leaves the cap
        // unchanged.
        switch(highlight) {
            case E_Highlight_Type.Movement:
            {
                m_ally_movement_renderer.enabled = true;
                // Reading .material gives this renderer its own material instance in Unity, so
                // tinting one cap does not recolour other caps built from the same prefab.
                m_ally_movement_renderer.material.color = ally_color;
                break;
            }
            case E_Highlight_Type.Attack:
            {
                m_target_renderer.enabled = true;
                m_target_renderer.material.color = threat_color;
                break;
            }
            case E_Highlight_Type.Target:
            {
                m_target_renderer.enabled = true;
                m_target_renderer.material.color = target_color;
                break;
            }
            case E_Highlight_Type.Enemy_Movement:
            {
                m_enemy_movement_renderer.enabled = true;
                m_enemy_movement_renderer.material.color = enemy_color;
                break;
            }
            case E_Highlight_Type.Enemy_Attack:
            {
                m_enemy_movement_renderer.enabled = true;
                m_enemy_movement_renderer.material.color = threat_color;
                break;
            }            case E_Highlight_Type.DEBUG:
            {
                m_target_renderer.enabled = true;
                m_target_renderer.material.color = debug_color;
                break;
            }
        }
    }
    
    /// <summary>
    /// Grey-scale variant on the target layer: red, green and blue are all set to alpha, so 0.5
    /// gives a mid grey.
    /// </summary>
    public void set_highlight(float alpha) {
        m_target_renderer.enabled = true;
        m_target_renderer.material.color = new Color(alpha, alpha, alpha, 255f);
    }
}
