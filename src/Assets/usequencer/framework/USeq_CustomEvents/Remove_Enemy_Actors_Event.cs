/*
 * When fired in play mode, goes through the combat path's actor list. Each actor on the team
 * m_team_to_remove, which is enemy NPCs by default, is removed from the combat path and then has
 * its GameObject destroyed.
 */
using UnityEngine;
using WellFired;
using N_combat_path;


[USequencerEventHideDuration]
[USequencerFriendlyName("Remove Actors")]
[USequencerEvent("Hellenica/Actors/Remove Actors")]
public class Remove_Enemy_Actors_Event : USEventBase
{
    [SerializeField] private E_team m_team_to_remove = E_team.enemy_npc;

    public Remove_Enemy_Actors_Event()
    {
        this.FireOnSkip = true;
    }

    public override void FireEvent()
    {       	
        if(Application.isPlaying)
        {
            foreach(Actor v_actor in Combat_Path.GS().get_actor_list())
            {
                if(v_actor.get_team() == m_team_to_remove)
                {
                    Combat_Path.GS().remove_actor(v_actor);
                    GameObject.Destroy(v_actor.gameObject);
                }
            }
        }
    }

    public override void ProcessEvent(float time_since_fire_event)
    {

    }
}
