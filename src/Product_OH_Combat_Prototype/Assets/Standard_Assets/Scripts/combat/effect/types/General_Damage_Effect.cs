/*
 * Unity effect component that works out damage for the actor standing on a tile and applies it.
 * process starts a Damage_Calculation from get_effect_damage and lets the source's and target's
 * pre-adjustment callbacks change it. Normal damage then gets type, facing, height and distance
 * modifiers, while Collision damage is zeroed against Ethereal or Gaia defences. The target's
 * post-adjustment callbacks come next, then hitpoints drop and damage and death events go out. The
 * timeline methods schedule a Process_Damage_Override_Game_Logic_Clip that carries a fixed damage
 * value, and process_damage_override holds the override state that get_effect_damage reads for the
 * length of one process call.
 */
using UnityEngine;
using System.Collections.Generic;
using N_application;
using N_game;

namespace N_combat_path
{
    [AddComponentMenu("Game/Effects/Damage Effect")]
    public class General_Damage_Effect : Effect
    {
        /// <summary>
        /// Handler signature for changing a damage calculation in place; the ref parameter lets the
        /// handler's changes reach the caller's calculation.
        /// </summary>
        public delegate void Adjust_Damage_Callback(ref Damage_Calculator.Damage_Calculation damage);

        /// <summary>
        /// Per-effect tuning that every calculation in this class reads: damage amounts, type and
        /// category, and the flags and multipliers for facing, height, distance and resource
        /// scaling.
        /// </summary>
        [SerializeField] private Damage_Info m_damage_info;
        /// <summary>
        /// Temporary override value; it only matters while m_should_process_damage_override is
        /// true, which process_damage_override sets around a single process call and then clears.
        /// </summary>
        private uint m_temporary_damage_override = 0;
        private bool m_should_process_damage_override = false;

        //- Const
        private readonly float global_flanking_damage_multiplier = 0.3f;
        private readonly float global_behind_damage_multiplier = 0.5f;

        /// <summary>
        /// Melee height modifiers per level of height difference: attacking downward raises damage,
        /// attacking upward lowers it.
        /// </summary>
        private readonly float global_melee_descending_height_damage_mod = 0.25f;
        private readonly float global_melee_ascending_height_damage_mod = -0.25f;

        /// <summary>
        /// Same idea for projectile damage, with a smaller step per level.
        /// </summary>
        private readonly float global_ranged_descending_height_damage_mod = 0.085f;
        private readonly float global_ranged_ascending_height_damage_mod = -0.085f;



        //- Properties
        public bool get_should_ignore_redirects()
        {
            return m_damage_info.should_ignore_redirects;
        }

        //- Implementation
        public void Awake()
        {

        }

        /// <summary>
        /// Picks exactly one facing case. A front hit adds nothing; a hit from behind adds the
        /// global behind multiplier; any other angle counts as flanking. Only a behind hit whose
        /// effect has a nonzero behind_damage_multiplier returns true as a backstab, so a behind
        /// hit with that field at zero gets the global bonus but is not reported as a backstab.
        /// </summary>
        private bool adjust_damage_for_facing_modifiers(ref Damage_Calculator.Damage_Calculation damage,
                                                        Game_Position source_position,
                                                        Actor target)
        {
            bool is_backstab = false;
            if (Damage_Calculator.is_front_damage(source_position, target))
            {
            }
            else if (Damage_Calculator.is_behind_damage(source_position, target))
            {
                damage.update_add_multiply_modifier(global_behind_damage_multiplier);
                if (m_damage_info.behind_damage_multiplier != 0)
                {
                    damage.update_add_multiply_modifier(m_damage_info.behind_damage_multiplier);
                    is_backstab = true;
                }
            }
            else
            {
                damage.update_add_multiply_modifier(global_flanking_damage_multiplier);
                if (m_damage_info.flanking_damage_multiplier != 0)
                {
                    damage.update_add_multiply_modifier(m_damage_info.flanking_damage_multiplier);
                }
            }

            return is_backstab;
        }

        /// <summary>
        /// Height difference is source height minus target height. A nonzero descending or
        /// ascending mod on the effect replaces the global default, which is picked by whether the
        /// damage is a projectile.
        /// </summary>
        private void adjust_damage_for_height_modifiers(ref Damage_Calculator.Damage_Calculation damage,
                                                        Game_Position source_position,
                                                        Actor target)
        {
            int height_difference = Base_Level.GS().get_height(source_position) - Base_Level.GS().get_height(target.get_position());
            if (Damage_Calculator.is_above_damage(source_position, target.get_position()))
            {
                float height_modifier = m_damage_info.is_projectile_damage ? global_ranged_descending_height_damage_mod : global_melee_descending_height_damage_mod;
                if (m_damage_info.descending_height_damage_mod != 0)
                {
                    height_modifier = m_damage_info.descending_height_damage_mod;
                }

                // Example: a melee attacker two levels above gives 2 × 0.25 = 0.5 passed to the
                // multiply modifier.
                float damage_percent_modifier = height_difference * height_modifier;
                damage.update_add_multiply_modifier(damage_percent_modifier);
            }
            else if (Damage_Calculator.is_below_damage(source_position, target.get_position()))
            {
                float height_modifier = m_damage_info.is_projectile_damage ? global_ranged_ascending_height_damage_mod : global_melee_ascending_height_damage_mod;
                if (m_damage_info.ascending_height_damage_mod != 0)
                {
                    height_modifier = m_damage_info.ascending_height_damage_mod;
                }

                // Below the target the difference is negative, so -1 flips it to a positive level
                // count. Example: two levels below in melee gives -1 × -2 × -0.25 = -0.5.
                float damage_percent_modifier = -1 * height_difference * height_modifier;
                damage.update_add_multiply_modifier(damage_percent_modifier);
            }
        }

        /// <summary>
        /// Facing is skipped if either the effect or the target's character definition says to
        /// ignore it.
        /// </summary>
        private bool should_adjust_for_facing_modifiers(Actor target)
        {
            return (!m_damage_info.should_ignore_facing_modifiers && !target.get_character_definition().get_ignore_facing_modifiers());
        }

        private bool should_adjust_for_height_modifiers()
        {
            return (!m_damage_info.should_ignore_height_modifiers);
        }

        /// <summary>
        /// Applies facing, then height, then distance. It returns the backstab flag from the facing
        /// step, and false when facing is skipped.
        /// </summary>
        private bool adjust_damage_for_position(ref Damage_Calculator.Damage_Calculation damage,
                                                Game_Position source_position,
                                                Actor target)
        {
            bool is_backstab = false;
            //- position damage
            if (should_adjust_for_facing_modifiers(target))
            {
                is_backstab = adjust_damage_for_facing_modifiers(ref damage, source_position, target);
            }

            if (should_adjust_for_height_modifiers())
            {
                adjust_damage_for_height_modifiers(ref damage, source_position, target);
            }

            // Horizontal distance minus one, so an adjacent target (distance 1) gets no distance
            // modifier. At distance 3 the flat modifier is 2 × distance_damage_mod.
            int distance_from_target = Base_Level.get_horizontal_distance(source_position, target.get_position()) - 1;
            if(distance_from_target > 0)
            {
                int final_distance_modifier = distance_from_target * m_damage_info.distance_damage_mod;
                damage.update_add_modifier(final_distance_modifier);
            }
            return is_backstab;
        }

        /// <summary>
        /// Tile overload: finds whoever stands on the effect tile and hands off to the actor
        /// overload, which returns false when the tile is empty.
        /// </summary>
        public override bool process(Actor source_actor,
                                     Game_Position ability_target_tile,
                                     Game_Position effect_tile)
        {
            return(process(source_actor, ability_target_tile, Base_Level.GS().get_inhabitant(effect_tile)));
        }

        public bool process(Actor source_actor,
                                     Game_Position ability_target_tile,
                                     Actor target)
        {
            // With no target nothing happens, and base.process is not called either.
            if(target == null)
            {
                return false;
            }

            // The base effect is processed with the target's current position as the effect tile.
            base.process(source_actor, ability_target_tile, target.get_position());

            bool is_backstab = false;

            // Recorded before damage is applied, so the death handling further down only fires on
            // the transition from alive to dead.
            bool was_alive = (target.m_hitpoints > 0);
            
            uint base_damage = (uint)get_effect_damage(source_actor);
            Damage_Calculator.Damage_Calculation damage = new Damage_Calculator.Damage_Calculation(base_damage, this, source_actor);

            // A null source is allowed; its callbacks and all positional adjustments are skipped.
            if (source_actor != null)
            {
                source_actor.process_source_pre_adjustment_damage_callbacks(ref damage);
            }

            target.process_target_pre_adjustment_damage_callbacks(ref damage);

            // Only Normal damage gets type matchups and positional modifiers. Type matchups also
            // need both the effect's damage types and the target's defensive types to be non-null.
            if (m_damage_info.damage_category == E_Damage_Category.Normal)
            {
                if (m_damage_info.damage_types != null && target.m_defensive_types != null)
                {
                    Damage_Calculator.adjust_damage_for_types(ref damage, m_damage_info.damage_types, target.m_defensive_types);
                }

                if (source_actor != null)
                {
                    Game_Position position_to_use = source_actor.get_position();
                    // A source without a valid position gets no facing, height or distance
                    // adjustment.
                    if (position_to_use != Game_Position.INVALID)
                    {
                        is_backstab = adjust_damage_for_position(ref damage, position_to_use, target);
                    }
                }
            }

            // Collision damage is zeroed outright if any of the target's defensive types is
            // Ethereal or Gaia. Other categories get only the callbacks.
            if (m_damage_info.damage_category == E_Damage_Category.Collision && target.m_defensive_types != null)
            {
                for (int defense_type_index = 0; defense_type_index < target.m_defensive_types.Length; ++defense_type_index)
                {
                    if (target.m_defensive_types[defense_type_index] == E_Defense_Type.Ethereal ||
                       target.m_defensive_types[defense_type_index] == E_Defense_Type.Gaia)
                    {
                        damage.set_to_zero();
                        break;
                        //- Stop checking our defense types
                    }
                }
            }

            // Post-adjustment callbacks run after the zeroing, so they can still change the final
            // value.
            target.process_target_post_adjustment_damage_callbacks(ref damage);
            uint final_damage = damage.compute_final_damage();

            // Hitpoints are clamped at zero and never go negative.
            target.set_health(Mathf.Max(0, target.m_hitpoints - (int)(final_damage)));
            Event_Listener.event_damage_dealt event_damage;
            event_damage = new Event_Listener.event_damage_dealt();
            event_damage.source = source_actor;
            event_damage.target = target;
            event_damage.effect = this;
            event_damage.damage = final_damage;
            event_damage.initial_unmodified_damage = base_damage;
            event_damage.range = m_damage_info.damage_range;
            event_damage.category = m_damage_info.damage_category;
            // The event carries only the first damage type and first defensive type, with Physical
            // and Light as defaults when the arrays are null.
            event_damage.type = m_damage_info.damage_types != null ? m_damage_info.damage_types[0] : E_Damage_Type.Physical;
            event_damage.defense_type = target.m_defensive_types != null ? target.m_defensive_types[0] : E_Defense_Type.Light;
            event_damage.should_be_reflected_in_ui = m_damage_info.should_be_reflected_in_ui;
            event_damage.is_backstab = is_backstab;

            Event_System.GS().notify_damage_dealt(ref event_damage);

            // The combo count goes up only when at least one point of damage got through after all
            // modifiers.
            if (final_damage > 0)
            {
                target.increment_combo_count();
            }

            if (was_alive && target.m_hitpoints <= 0)
            {
                target.on_actor_died();

                Event_Listener.event_actor_died eva;
                eva = new Event_Listener.event_actor_died();
                eva.source = source_actor;
                eva.kill_effect = this;
                eva.target = target;
                eva.is_backstab = is_backstab;

                Event_System.GS().notify_actor_died(ref eva);

                // A player-team actor dying on the player's turn, killed by a player-team actor or
                // by no source at all, reports a kill-ally combat event.
                if(target.get_team() == E_team.player && Combat_Path.GS().get_active_team() == E_team.player)
                {
                    if (source_actor == null || source_actor.get_team() == E_team.player)
                    {
                        Game_Achievements.on_combat_event(Game_Achievements.E_Combat_Event.ECE_Kill_Ally);
                    }
                }
            }

			// Returns false in every case, whether or not damage was dealt or the target died.
			return false;
        }

        public override E_Damage_Type get_effect_damage_type()
        {
            return m_damage_info.damage_types[0];
        }

        /// <summary>
        /// Preview of the positional conditions, as labels only, with no numbers. Behind is checked
        /// before front here; anything neither behind nor front is labelled flanking, and front
        /// adds nothing. The list is empty if the source or target is null.
        /// </summary>
        public override List<Effect_Output_Modifier> get_output_modifiers(Actor source_actor,
                                                     Game_Position ability_target_position,
                                                     Game_Position effect_position)
        {
            List<Effect_Output_Modifier> ouput_modifiers = new List<Effect_Output_Modifier>();

            Actor target = Base_Level.GS().get_inhabitant(effect_position);
            if (source_actor != null && target != null)
            {
                //- position damage
                if (should_adjust_for_facing_modifiers(target))
                {
                    if (Damage_Calculator.is_behind_damage(source_actor.get_position(), target))
                    {
                        ouput_modifiers.Add(new Effect_Output_Modifier(E_Modifier_Type.EMT_Behind, E_Matchup_Result.EMR_Positive));
                    }
                    else if(!Damage_Calculator.is_front_damage(source_actor.get_position(), target))
                    {
                        ouput_modifiers.Add(new Effect_Output_Modifier(E_Modifier_Type.EMT_Flanking, E_Matchup_Result.EMR_Positive));
                    }
                }

                if (should_adjust_for_height_modifiers())
                {
                    if (Damage_Calculator.is_above_damage(source_actor.get_position(), target.get_position()))
                    {
                        ouput_modifiers.Add(new Effect_Output_Modifier(E_Modifier_Type.EMT_Above, E_Matchup_Result.EMR_Positive));
                    }
                    else if (Damage_Calculator.is_below_damage(source_actor.get_position(), target.get_position()))
                    {
                        // Below is the only case marked negative, which matches the negative
                        // ascending height modifiers.
                        ouput_modifiers.Add(new Effect_Output_Modifier(E_Modifier_Type.EMT_Below, E_Matchup_Result.EMR_Negative));
                    }
                }
            }
            return ouput_modifiers;
        }

        /// <summary>
        /// Precedence: an active override wins. Next comes resource scaling, used when the effect
        /// names a resource and the source has it. Otherwise damage_to_apply is returned.
        /// </summary>
        public override int get_effect_damage(Actor source_actor)
        {
            if(m_should_process_damage_override)
            {
                return (int)(m_temporary_damage_override);
            }

            if(!string.IsNullOrEmpty(m_damage_info.resource_to_scale_damage) && source_actor != null)
            {
                Combat_Resource resource = source_actor.get_combat_resource_package().get_resource(m_damage_info.resource_to_scale_damage);
                if (resource != null)
                {
                    // With an explicit table, resource amount n selects entry n-1. Example: table
                    // [10, 15, 20] with 2 stacks returns 15; 0 or 4 stacks fall back to
                    // damage_to_apply.
                    if (m_damage_info.explicit_resource_scaled_damage.Length > 0)
                    {
                        //- Gain 1 stack of resource, use index 0. aka: resource_to_use - 1
                        int index = (int)(resource.m_amount) - 1;
                        if (index >= 0 && index < m_damage_info.explicit_resource_scaled_damage.Length)
                        {
                            return m_damage_info.explicit_resource_scaled_damage[index];
                        }
                        else
                        {
                            return m_damage_info.damage_to_apply;
                        }
                    }
                    else
                    {
                        // Without a table, damage_to_apply is multiplied by the truncated product
                        // of amount and ratio. Example: 5 × (int)(3 × 0.5) = 5 × 1 = 5, and an
                        // amount of 0 gives 0 damage.
                        return m_damage_info.damage_to_apply * (int)(resource.m_amount * m_damage_info.resource_to_damage_ratio);
                    }
                }
            }
            return m_damage_info.damage_to_apply;
        }

        /// <summary>
        /// Registers time-0 dependencies on the source and on the tile's inhabitant, both at their
        /// current positions. It then adds the damage clip at time 0 with damage computed now, when
        /// the timeline is built, rather than when the clip runs.
        /// </summary>
        public override Timeline get_effect_timeline(Actor source_actor,
                                                     Game_Position ability_target_tile,
                                                     Game_Position effect_tile,
                                                     ref Actor_Position_Sequence position_sequence,
                                                     ref Timeline_Dependency_List dependencies)
        {
            Timeline t = new Timeline();
            
            if (source_actor != null)
            {
                dependencies.add_specific_actor_dependency(0, source_actor, source_actor.get_position());
            }
            dependencies.add_specific_actor_dependency(0, Base_Level.GS().get_inhabitant(effect_tile), effect_tile);
            t.add_clip(0, new Process_Damage_Override_Game_Logic_Clip(this, source_actor, effect_tile, (uint)get_effect_damage(source_actor)));
            // The hit reaction is appended after the damage clip and only when the tile has an
            // occupant. Without a source, Game_Position.INVALID is passed as the source position.
            if (m_damage_info.should_trigger_hit_reaction_animation)
            {
                Actor target = Base_Level.GS().get_inhabitant(effect_tile);
                if (target != null)
                {
                    Game_Position source_position = Game_Position.INVALID;
                    if (source_actor != null)
                    {
                        source_position = source_actor.get_position();
                    }
                    t.append_clip(new Animate_Actor_Model_Clip(target, source_position, Actor_Model.E_Animation_Type.EAT_hit_reaction, false, Actor_Model.E_Animation_Event.EAE_none));
                }
            }
            return t;
        }

        /// <summary>
        /// Same clips as get_effect_timeline, but the damage value comes from the caller and no
        /// dependencies are registered.
        /// </summary>
        public Timeline get_damage_override_effect_timeline(Actor source_actor,
                                                            Game_Position effect_tile,
                                                            uint damage_override)
        {
            Timeline t = new Timeline();
            t.add_clip(0, new Process_Damage_Override_Game_Logic_Clip(this, source_actor, effect_tile, damage_override));
            if (m_damage_info.should_trigger_hit_reaction_animation)
            {
                Actor target = Base_Level.GS().get_inhabitant(effect_tile);
                if (target != null)
                {
                    Game_Position source_position = Game_Position.INVALID;
                    if (source_actor != null)
                    {
                        source_position = source_actor.get_position();
                    }
                    t.append_clip(new Animate_Actor_Model_Clip(target, source_position, Actor_Model.E_Animation_Type.EAT_hit_reaction, false, Actor_Model.E_Animation_Event.EAE_none));
                }
            }
            return t;
        }

        public E_Damage_Range get_damage_range()
        {
            return m_damage_info.damage_range;
        }

        public bool get_is_projectile_damage()
        {
            return m_damage_info.is_projectile_damage;
        }

        /// <summary>
        /// Sets the override, runs the tile overload with effect_tile standing in as the ability
        /// target tile too, then clears the override. get_effect_damage therefore returns
        /// damage_override only during this call.
        /// </summary>
        public bool process_damage_override(Actor source_actor,
                                            Game_Position effect_tile,
                                            uint damage_override)
        {
            m_should_process_damage_override = true;
            m_temporary_damage_override = damage_override;
            // The result comes from process, which is false whether or not a target was hit.
            bool result = process(source_actor, effect_tile, effect_tile);
            m_should_process_damage_override = false;
            m_temporary_damage_override = 0;
            return result;
        }
    }
}
