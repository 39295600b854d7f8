/*
 * Points an AI-target buff, once the parent effect has applied it, at the actor on the ability's
 * target tile.
 */
namespace N_combat_path
{
    public class Ai_Decoy_Taunt_Effect : Apply_Buff_Effect
    {
        protected override void initialize_buff_instance(Buff buff_instance, Actor source_actor, Actor buff_actor, Actor ability_target_actor)
        {
            // With no actor on the target tile, no override is made.
            if (ability_target_actor != null)
            {
                if (buff_instance is Set_AI_Target_Buff)
                {
                    Set_AI_Target_Buff set_ai_target_buff = buff_instance as Set_AI_Target_Buff;
                    set_ai_target_buff.override_target(ability_target_actor);
                }
            }
        }
    }
}
