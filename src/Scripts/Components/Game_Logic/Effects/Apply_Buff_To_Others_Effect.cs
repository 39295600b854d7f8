/*
 * When the source actor exists, applies one configured buff, for a set duration, to every living
 * actor on the configured team relative to the source. The source actor itself is included only
 * when the self flag is set. Each new buff instance goes through an overridable hook that also
 * receives the actor on the ability's target tile. The buff's categories are reported as the
 * effect's categories.
 */
using UnityEngine;
using System.Collections.Generic;

using N_combat_path;

public class Apply_Buff_To_Others_Effect : Effect
{
    [SerializeField]
    Buff m_buff_to_apply;

    [SerializeField]
    int m_duration;

    [SerializeField]
    E_Targetable_Team m_team_to_buff;

    [SerializeField]
    bool m_should_apply_to_self;

    public override bool process(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
    {
        base.process(source_actor, ability_target_position, effect_position);

        if (source_actor != null)
        {
            Buff_Controller buff_controller = Combat_Path.GS().get_buff_controller();
            foreach (Actor other_actor in Combat_Path.GS().get_actor_list())
            {
                // An actor must pass all three tests: it is alive, the team test passes against
                // the source, and it is either not the source or self-application is allowed.
                if (other_actor.is_alive() && Actor.test_targetable_team(source_actor, m_team_to_buff, other_actor) && (m_should_apply_to_self || other_actor != source_actor))
                {
                    Buff buff_instance = buff_controller.apply_buff(m_buff_to_apply, source_actor, other_actor, m_duration);
                    // The ability-target inhabitant may be null when the target tile is empty, and
                    // it is looked up again for each buffed actor.
                    initialize_buff_instance(buff_instance, source_actor, other_actor, Base_Level.GS().get_inhabitant(ability_target_position));
                }
            }
        }

        return false;
    }

	/// <summary>
	/// Does nothing here. A subclass can override it to set up each buff instance right after it is
	/// applied.
	/// </summary>
	protected virtual void initialize_buff_instance(Buff buff_instance, Actor source_actor, Actor buff_actor, Actor ability_target_actor)
	{

	}

    public override List<Buff.E_Buff_Category> get_effect_buff_categories()
    {
        List<Buff.E_Buff_Category> buff_categories = new List<Buff.E_Buff_Category>();
        // Copies the categories into a new list, so callers can change the result without touching
        // the buff's own list.
        buff_categories.AddRange(m_buff_to_apply.get_buff_categories());
        return buff_categories;
    }
}
