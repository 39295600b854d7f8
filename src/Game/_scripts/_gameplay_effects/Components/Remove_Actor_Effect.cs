 
/*
 * Removes the actor standing on the effect tile by adding a single removal clip at time 0, with no
 * dependencies and no position events.
 */
namespace N_combat_path
{
    public class Remove_Actor_Effect : Effect
    {
        public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
        {
            N_application.Timeline effect_timeline = new N_application.Timeline();

            Actor target_actor = Base_Level.GS().get_inhabitant( effect_position );

            Remove_Actor_Clip clip = new Remove_Actor_Clip( target_actor );
            effect_timeline.add_clip( 0, clip );

            return effect_timeline;
        }
    }
} // end N_combat_path namespace
