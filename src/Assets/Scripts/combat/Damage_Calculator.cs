/*
 * Works out how much damage an attack deals by applying layered modifiers to a base amount, and
 * classifies how damage types match up against defense types. A Damage_Calculation value collects
 * every modifier, and adjust_damage_for_types picks one handler per defense type and runs it once
 * for each damage type, all changing the same struct through ref. compute_final_damage then turns
 * the collected modifiers into a whole number. get_matchup_result sends a fixed probe amount
 * through the same path and compares the result. Further helpers compare the attacker's position
 * with the target's facing and with terrain height.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Damage_Calculator
    {
        /// <summary>
        /// Handlers take the calculation by ref because it is a struct, so without ref their
        /// changes would land on a copy and be lost.
        /// </summary>
        public delegate void Adjust_Damage_Function(ref Damage_Calculation damage_modifier, E_Damage_Type damage_type);

        public struct Damage_Calculation
        {
            uint initial_damage_to_apply;
            General_Damage_Effect damage_effect;
            Actor source_actor;

            /// <summary>
            /// multiply_modifier compounds by product, while add_multiply_modifier sums from 1. For
            /// example, two updates of 1.5 give 2.25 here, but two add-multiply updates of +0.5
            /// give 2.0.
            /// </summary>
            float multiply_modifier;
            float add_multiply_modifier;
            int add_modifier;

            /// <summary>
            /// The deferred pair is applied after add_modifier, so it also scales the flat bonus.
            /// </summary>
            float deferred_multiply_modifier;
            float deferred_add_multiply_modifier;

            /// <summary>
            /// When set, this overrides every other modifier, and no method clears it.
            /// </summary>
            bool is_zero_damage;

            public Damage_Calculation(uint initial_damage_to_apply, General_Damage_Effect damage_effect, Actor source_actor)
            {
                this.initial_damage_to_apply = initial_damage_to_apply;
                this.damage_effect = damage_effect;
                this.source_actor = source_actor;

                // Every multiplier starts at 1 and the flat bonus at 0, so a fresh calculation
                // returns the initial damage unchanged.
                add_modifier = 0;
                multiply_modifier = 1.0f;
                add_multiply_modifier = 1.0f;
                deferred_multiply_modifier = 1.0f;
                deferred_add_multiply_modifier = 1.0f;

                is_zero_damage = false;
            }
            public General_Damage_Effect get_damage_effect()
            {
                return damage_effect;
            }
            public Actor get_source_actor()
            {
                return source_actor;
            }
            public void set_to_zero()
            {
                is_zero_damage = true;
            }
            public void update_multiply_modifier(float new_multiply_modifier)
            {
                multiply_modifier *= new_multiply_modifier;
            }
            public void update_add_multiply_modifier(float new_add_multiply_modifier)
            {
                add_multiply_modifier += new_add_multiply_modifier;
                // The sum is floored at 0 so that negative contributions cannot flip the sign of
                // the damage.
                add_multiply_modifier = Mathf.Max(0.0f, add_multiply_modifier);
            }
            public void update_add_modifier(int new_add_modifier)
            {
                add_modifier += new_add_modifier;
            }
            public void update_deferred_multiply_modifier(float new_multiply_modifier)
            {
                deferred_multiply_modifier *= new_multiply_modifier;
            }
            public void update_deferred_add_multiply_modifier(float new_add_multiply_modifier)
            {
                deferred_add_multiply_modifier += new_add_multiply_modifier;
                deferred_add_multiply_modifier = Mathf.Max(0.0f, deferred_add_multiply_modifier);
            }
            /// <summary>
            /// Worked trace with initial 100, multiply 1.5, add-multiply 1.0, add 10 and deferred
            /// multiply 0.5: 100*1.5 = 150, +10 = 160, *0.5 = 80. Negative totals are clamped to 0
            /// before the cast, and the cast drops any fraction, so 80.9 becomes 80.
            /// </summary>
            public uint compute_final_damage()
            {
                if (is_zero_damage)
                {
                    return 0;
                }
                float result_damage = initial_damage_to_apply;

                result_damage *= multiply_modifier * add_multiply_modifier;
                result_damage += add_modifier;
                result_damage *= deferred_multiply_modifier * deferred_add_multiply_modifier;
                result_damage = Mathf.Max(0.0f, result_damage);

                uint computed_damage = (uint)result_damage;
                return computed_damage;
            }
        }

        /// <summary>
        /// Light defense leaves the calculation unchanged for every damage type.
        /// </summary>
        public static void adjust_damage_for_light(ref Damage_Calculation damage, E_Damage_Type damage_type)
        {
        }
        /// <summary>
        /// Armored halves physical damage and doubles magic damage through the deferred multiplier,
        /// so these act after flat bonuses. Piercing, ethereal and any other value pass through
        /// unchanged.
        /// </summary>
        public static void adjust_damage_for_armored(ref Damage_Calculation damage, E_Damage_Type damage_type)
        {
            switch (damage_type)
            {
                case E_Damage_Type.Physical:
                    damage.update_deferred_multiply_modifier(0.5f);
                    break;
                case E_Damage_Type.Piercing:
                    break;
                case E_Damage_Type.Magic:
                    damage.update_deferred_multiply_modifier(2.0f);
                    break;
                case E_Damage_Type.Ethereal:
                    break;
            }
        }
        /// <summary>
        /// Ethereal defense cancels physical and piercing damage entirely and leaves magic and
        /// ethereal damage untouched.
        /// </summary>
        public static void adjust_damage_for_ethereal(ref Damage_Calculation damage, E_Damage_Type damage_type)
        {
            switch (damage_type)
            {
                case E_Damage_Type.Physical:
                    damage.set_to_zero();
                    break;
                case E_Damage_Type.Piercing:
                    damage.set_to_zero();
                    break;
                case E_Damage_Type.Magic:
                    break;
                case E_Damage_Type.Ethereal:
                    break;
            }
        }
        /// <summary>
        /// Gaia cancels damage of any type.
        /// </summary>
        public static void adjust_damage_for_gaia(ref Damage_Calculation damage, E_Damage_Type damage_type)
        {
            damage.set_to_zero();
        }
        /// <summary>
        /// Super Spartan halves every listed type except piercing.
        /// </summary>
        public static void adjust_damage_for_super_spartan(ref Damage_Calculation damage, E_Damage_Type damage_type)
        {
            switch (damage_type)
            {
                case E_Damage_Type.Physical:
                    damage.update_deferred_multiply_modifier(0.5f);
                    break;
                case E_Damage_Type.Piercing:
                    break;
                case E_Damage_Type.Magic:
                    damage.update_deferred_multiply_modifier(0.5f);
                    break;
                case E_Damage_Type.Ethereal:
                    damage.update_deferred_multiply_modifier(0.5f);
                    break;
            }
        }

        /// <summary>
        /// The calculation is built with a null effect and a null actor, which none of the handlers
        /// shown read. Example: Physical against Armored gives 50 &lt; 100, so Negative; Magic
        /// against Armored gives 200, so Positive; any type against Light stays at 100, so Neutral.
        /// </summary>
        public static E_Matchup_Result get_matchup_result(E_Damage_Type damage_type, E_Defense_Type defense_type)
        {
            uint low_damage = 100;
            Damage_Calculation damage = new Damage_Calculation(low_damage, null, null);
            adjust_damage_for_types(ref damage, new E_Damage_Type[] { damage_type }, new E_Defense_Type[] { defense_type });
            uint final_damage = damage.compute_final_damage();
            if (final_damage > low_damage)
            {
                return E_Matchup_Result.EMR_Positive;
            }
            else if (final_damage < low_damage)
            {
                return E_Matchup_Result.EMR_Negative;
            }
            else
            {
                return E_Matchup_Result.EMR_Neutral;
            }
        }

        /// <summary>
        /// Each defense type's handler runs once per damage type, so effects stack. Physical plus
        /// Magic against Armored gives 0.5 * 2.0 = 1.0 overall, and any zeroing handler wins
        /// outright. Empty arrays leave the calculation unchanged.
        /// </summary>
        public static void adjust_damage_for_types(ref Damage_Calculation damage, E_Damage_Type[] damage_types, E_Defense_Type[] defense_types)
        {
            foreach (E_Defense_Type defense_type in defense_types)
            {
                Adjust_Damage_Function damage_function;
                switch (defense_type)
                {
                    case E_Defense_Type.Light:
                        damage_function = new Adjust_Damage_Function(Damage_Calculator.adjust_damage_for_light);
                        break;
                    case E_Defense_Type.Armored:
                        damage_function = new Adjust_Damage_Function(Damage_Calculator.adjust_damage_for_armored);
                        break;
                    case E_Defense_Type.Ethereal:
                        damage_function = new Adjust_Damage_Function(Damage_Calculator.adjust_damage_for_ethereal);
                        break;
                    case E_Defense_Type.Gaia:
                        damage_function = new Adjust_Damage_Function(Damage_Calculator.adjust_damage_for_gaia);
                        break;
                    case E_Defense_Type.SuperSpartan:
                        damage_function = new Adjust_Damage_Function(Damage_Calculator.adjust_damage_for_super_spartan);
                        break;
                    default:
                        // Unrecognized defense types skip the inner loop, because damage_function
                        // would otherwise be unassigned there.
                        continue;
                }
                foreach (E_Damage_Type damage_type in damage_types)
                {
                    damage_function(ref damage, damage_type);
                }
            }
        }

        /// <summary>
        /// The hit counts as frontal when the direction from the target to the attacker equals the
        /// target's facing.
        /// </summary>
        public static bool is_front_damage(Game_Position source_position, Actor target)
        {
            E_Direction direction_to_attacker = Base_Level.get_direction_to_position(target.get_position(), source_position);
            E_Direction target_direction = target.get_facing();
            return target_direction == direction_to_attacker;
        }

        /// <summary>
        /// The hit counts as from behind when the direction to the attacker is the reverse of the
        /// target's facing.
        /// </summary>
        public static bool is_behind_damage(Game_Position source_position, Actor target)
        {
            E_Direction direction_to_attacker = Base_Level.get_direction_to_position(target.get_position(), source_position);
            E_Direction target_direction = target.get_facing();
            return target_direction == Base_Level.get_reverse_direction(direction_to_attacker);
        }

        public static bool is_above_damage(Game_Position source_position, Game_Position target_position)
        {
            int source_height = Base_Level.GS().get_height(source_position);
            int target_height = Base_Level.GS().get_height(target_position);
            // The comparison is strict, so equal heights count as neither above nor below.
            return (source_height - target_height > 0);
        }
        public static bool is_below_damage(Game_Position source_position, Game_Position target_position)
        {
            int source_height = Base_Level.GS().get_height(source_position);
            int target_height = Base_Level.GS().get_height(target_position);
            return (source_height - target_height < 0);
        }
    }

    /// <summary>
    /// Pairs a modifier type with the matchup result it applies to.
    /// </summary>
    public struct Effect_Output_Modifier
    {
        public E_Modifier_Type type;
        public E_Matchup_Result result;

        public Effect_Output_Modifier(E_Modifier_Type type, E_Matchup_Result result)
        {
            this.type = type;
            this.result = result;
        }
    }
}
