/*
 * Strips each configured buff from the actor on the effect tile. The timeline does not remove the
 * buffs straight away. It waits at time 0 for the source and the target to be in place, then adds
 * a clip that calls process when the timeline plays.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Remove_Buff_Effect : Effect
    {
        [SerializeField] Buff[  ] m_buffs_to_remove = null;

        public override bool process( Actor source_actor, Game_Position ability_target_tile, Game_Position effect_tile )
        {
            base.process( source_actor, ability_target_tile, effect_tile );

            Actor inhabitant = Base_Level.GS().get_inhabitant( effect_tile );
            // An empty effect tile is skipped, so nothing is removed.
            if( inhabitant != null )
            {
                foreach( Buff buff in m_buffs_to_remove )
                {
                    Combat_Path.GS().get_buff_controller().remove_buff( buff, inhabitant );
                }
            }
            return false;
        }

        public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_tile, Game_Position effect_tile, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
        {
            N_application.Timeline effect_timeline = new N_application.Timeline();

            dependencies.add_specific_actor_dependency( 0, source_actor, source_actor.get_position() );
            dependencies.add_specific_actor_dependency( 0, Base_Level.GS().get_inhabitant( effect_tile ), effect_tile );

            // This clip calls process at playback, so the buffs come off at that moment and not
            // while the timeline is being built.
            effect_timeline.add_clip( 0, new Process_Game_Logic_Clip( this, source_actor, ability_target_tile, effect_tile ) );

            return effect_timeline;
        }

    }
} // end N_combat_path namespace
