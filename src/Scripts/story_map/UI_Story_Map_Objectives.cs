using UnityEngine;
using N_player_progress_data;

// Which objectives of a visited combat path are complete: one icon per Player_Progress_Data.E_Objective_Type (main, bonus, hard).
public class UI_Story_Map_Objectives : MonoBehaviour
{
    [SerializeField]
    private UI_Objective_Icon[] m_icons;

    public void initialize(string combat_path_id)
    {
        for(int i = 0; i < m_icons.Length; ++i)
        {
            m_icons[i].set_filled(Player_Progress_Data.get_active().is_objective_complete(combat_path_id, (Player_Progress_Data.E_Objective_Type)i));
        }
    }

    public void set_visible(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
