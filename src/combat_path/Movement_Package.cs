/*
 * Asset describing how something may travel across the board: distances, height limits, direction
 * restrictions, blocking rules and height-based cost modifiers, all set in the Unity inspector.
 * Callers work on snapshots rather than the asset: get_params copies every serialized value into a
 * fresh Travel_Params, which can be altered, copied again or inverted without touching the shared
 * asset. Adding a setting means adding the serialized field, copying it in both Travel_Params
 * constructors and, if it depends on direction, handling it in get_inverse.
 */
using UnityEngine;
using System;
using Sort_Key = System.Int32;

namespace N_combat_path {
    public class Movement_Package : ScriptableObject, ISerializationCallbackReceiver { 

        #region travel params

        public enum E_Inhabitant_Passing_Allowance {

            None, 
            One, 
            Any
        }

        /// <summary>
        /// Plain mutable snapshot of a Movement_Package. Each field mirrors the serialized member
        /// of the same name without the m_ prefix, and nothing here checks ranges.
        /// </summary>
        public class Travel_Params {

            public int                          move_speed;
            public int                          minimum_distance;
            public int                          max_ascent;
            public int                          max_descent;
            public int                          max_ascent_per_step;
            public int                          max_descent_per_step;
            public E_Movement_Package_Type      type;
            public bool                         check_height_delta_per_step;
            public bool                         allow_source_as_target;
            public bool                         requires_source_can_move;
            public bool                         requires_source_can_be_moved;
            public bool                         straight_line_only;
            public bool                         eight_way_line_only;
            public bool                         ignore_inhabitant;
            public bool                         empty_position_is_visitable;
            public bool                         is_blocked_by_gadgets;
            public bool                         is_blocked_by_enemies;
            public bool                         is_blocked_by_immoveable_actors;
            public bool                         requires_inhabitable_path;
            public bool                         requires_targetable_path;
            public bool                         requires_flight_passable_path;
            public bool                         requires_pushable_path;
            public bool                         AI_add_full_turn_movement_for_neutral_obstacles;
            public bool                         is_flat_shot;
            public float                        initial_movement_bonus_on_descent;
            public float                        movement_bonus_per_unit_descent;
            public float                        initial_movement_penalty_on_ascent;
            public float                        movement_penalty_per_unit_ascent;
            public E_Inhabitant_Passing_Allowance inhabitant_passing_allowance;
            public bool                         ignore_terrain;
            public float                        source_actor_height_factor;
            public float                        obstacle_radius_check_block_height_factor;
            public bool                         traverse_inhabitants_for_free;
            public E_Targetable_Team            actor_team_to_target;

            /// <summary>
            /// Copies the asset field by field. Any field left out here keeps its C# default (0,
            /// false or the enum's zero value) in every snapshot.
            /// </summary>
            public Travel_Params(Movement_Package source) {

                move_speed                                      = source.m_move_speed;
                minimum_distance                                = source.m_minimum_distance;
                max_ascent                                      = source.m_max_ascent;
                max_descent                                     = source.m_max_descent;
                max_ascent_per_step                             = source.m_max_ascent_per_step;
                max_descent_per_step                            = source.m_max_descent_per_step;
                type                                            = source.m_type;
                check_height_delta_per_step                     = source.m_check_height_delta_per_step;
                allow_source_as_target                          = source.m_allow_source_as_target;
                requires_source_can_move                        = source.m_requires_source_can_move;
                requires_source_can_be_moved                    = source.m_requires_source_can_be_moved;
                straight_line_only                              = source.m_straight_line_only;
                eight_way_line_only                             = source.m_eight_way_line_only;
                ignore_inhabitant                               = source.m_ignore_inhabitant;
                empty_position_is_visitable                     = source.m_empty_position_is_visitable;
                is_blocked_by_gadgets                           = source.m_is_blocked_by_gadgets;
                is_blocked_by_enemies                           = source.m_is_blocked_by_enemies;
                is_blocked_by_immoveable_actors                 = source.m_is_blocked_by_immoveable_actors;
                requires_inhabitable_path                       = source.m_requires_inhabitable_path;
                requires_targetable_path                        = source.m_requires_targetable_path;
                requires_flight_passable_path                   = source.m_requires_flight_passable_path;
                requires_pushable_path                          = source.m_requires_pushable_path;
                AI_add_full_turn_movement_for_neutral_obstacles = source.m_AI_add_full_turn_movement_for_neutral_obstacles;
                is_flat_shot                                    = source.m_is_flat_shot;
                initial_movement_bonus_on_descent               = source.m_initial_movement_bonus_on_descent;
                movement_bonus_per_unit_descent                 = source.m_movement_bonus_per_unit_descent;
                initial_movement_penalty_on_ascent              = source.m_initial_movement_penalty_on_ascent;
                movement_penalty_per_unit_ascent                = source.m_movement_penalty_per_unit_ascent;
                inhabitant_passing_allowance                    = source.m_inhabitant_passing_allowance;
                ignore_terrain                                  = source.m_ignore_terrain;
                source_actor_height_factor                      = source.m_source_actor_height_factor;
                obstacle_radius_check_block_height_factor       = source.m_obstacle_radius_check_block_height_factor;
                traverse_inhabitants_for_free                   = source.m_traverse_inhabitants_for_free;
                actor_team_to_target                            = source.m_actor_team_to_target;
            }

            /// <summary>
            /// Copy constructor used by get_inverse, so changing the inverse's int, float and bool
            /// fields leaves the original untouched.
            /// </summary>
            public Travel_Params(Travel_Params source) {

                move_speed                  = source.move_speed;
                minimum_distance            = source.minimum_distance;
                max_ascent                  = source.max_ascent;
                max_descent                 = source.max_descent;
                max_ascent_per_step         = source.max_ascent_per_step;
                max_descent_per_step        = source.max_descent_per_step;
                type                        = source.type;
                check_height_delta_per_step = source.check_height_delta_per_step;
                allow_source_as_target      = source.allow_source_as_target;
                requires_source_can_move    = source.requires_source_can_move;
                requires_source_can_be_moved = source.requires_source_can_be_moved;
                straight_line_only          = source.straight_line_only;
                eight_way_line_only         = source.eight_way_line_only;
                ignore_inhabitant           = source.ignore_inhabitant;
                empty_position_is_visitable = source.empty_position_is_visitable;
                is_blocked_by_gadgets = source.is_blocked_by_gadgets;
                is_blocked_by_enemies = source.is_blocked_by_enemies;
                is_blocked_by_immoveable_actors = source.is_blocked_by_immoveable_actors;
                requires_inhabitable_path   = source.requires_inhabitable_path;
                requires_targetable_path    = source.requires_targetable_path;
                requires_flight_passable_path = source.requires_flight_passable_path;
                requires_pushable_path      = source.requires_pushable_path;
                AI_add_full_turn_movement_for_neutral_obstacles = source.AI_add_full_turn_movement_for_neutral_obstacles;
                is_flat_shot                = source.is_flat_shot;
                initial_movement_bonus_on_descent = source.initial_movement_bonus_on_descent;
                movement_bonus_per_unit_descent = source.movement_bonus_per_unit_descent;
                initial_movement_penalty_on_ascent = source.initial_movement_penalty_on_ascent;
                movement_penalty_per_unit_ascent = source.movement_penalty_per_unit_ascent;
                inhabitant_passing_allowance = source.inhabitant_passing_allowance;
                ignore_terrain = source.ignore_terrain;
                source_actor_height_factor = source.source_actor_height_factor;
                obstacle_radius_check_block_height_factor = source.obstacle_radius_check_block_height_factor;
                traverse_inhabitants_for_free = source.traverse_inhabitants_for_free;
                actor_team_to_target = source.actor_team_to_target;
            }

            /// <summary>
            /// Builds the parameters for travel in the opposite direction. The ascent and descent
            /// limits trade places, both the totals and the per-step values, and move_speed drops
            /// by minimum_distance. For example, move_speed 5, minimum_distance 2, max_ascent 1 and
            /// max_descent 3 give move_speed 3, max_ascent 3 and max_descent 1. minimum_distance
            /// and the bonus and penalty floats stay as they are.
            /// </summary>
            public Travel_Params get_inverse() {
                Travel_Params inverse = new Travel_Params(this);
                inverse.move_speed -= minimum_distance;
                inverse.max_ascent = max_descent;
                inverse.max_descent = max_ascent;
                inverse.max_ascent_per_step = max_descent_per_step;
                inverse.max_descent_per_step = max_ascent_per_step;
                return inverse;
            }

            /// <summary>
            /// True when either line restriction is set, including when both are set.
            /// </summary>
            public bool is_direction_restricted() {
                return straight_line_only || eight_way_line_only;
            }
        }

        #endregion
//-------------------------------------------------------------------------------------
        #region members

        [SerializeField] private int m_move_speed                               = 0;
        /// <summary>
        /// Every integer limit starts at 0 in a new asset, so distances and height limits only take
        /// effect once set in the inspector.
        /// </summary>
        [SerializeField] private int m_minimum_distance                         = 0;
        [SerializeField] private int m_max_ascent                               = 0;
        [SerializeField] private int m_max_descent                              = 0;
        [SerializeField] private int m_max_ascent_per_step                      = 0;
        [SerializeField] private int m_max_descent_per_step                     = 0;
        /// <summary>
        /// m_type has no initializer, so a new asset starts at that enum's zero value. The same
        /// holds for m_actor_team_to_target.
        /// </summary>
        [SerializeField] private E_Movement_Package_Type m_type;
        /// <summary>
        /// Per-step height checking is the only bool that starts true; every other bool here starts
        /// false.
        /// </summary>
        [SerializeField] private bool m_check_height_delta_per_step             = true;
        [SerializeField] private bool m_allow_source_as_target                  = false;
        [SerializeField] private bool m_requires_source_can_move                = false;
        [SerializeField] private bool m_requires_source_can_be_moved            = false;
        [SerializeField] private bool m_straight_line_only                      = false;
        [SerializeField] private bool m_eight_way_line_only                     = false;
        [SerializeField] private bool m_ignore_inhabitant                       = false;
        [SerializeField] private bool m_empty_position_is_visitable             = false;
        [SerializeField] private bool m_is_blocked_by_gadgets                   = false;
        [SerializeField] private bool m_is_blocked_by_enemies                   = false;
        [SerializeField] private bool m_is_blocked_by_immoveable_actors         = false;
        [SerializeField] private bool m_requires_inhabitable_path               = false;
        [SerializeField] private bool m_requires_targetable_path                = false;
        [SerializeField] private bool m_requires_flight_passable_path           = false;
        [SerializeField] private bool m_requires_pushable_path                  = false;
        [SerializeField] private bool m_AI_add_full_turn_movement_for_neutral_obstacles = false;
        [SerializeField] private bool m_is_flat_shot                            = false;
        /// <summary>
        /// The default cost modifiers are an initial bonus of 1.0 when descending and an initial
        /// penalty of -1.0 when ascending, with both per-unit terms at 0.
        /// </summary>
        [SerializeField] private float m_initial_movement_bonus_on_descent      = 1.0f;
        [SerializeField] private float m_movement_bonus_per_unit_descent        = 0.0f;
        [SerializeField] private float m_initial_movement_penalty_on_ascent     = -1.0f;
        [SerializeField] private float m_movement_penalty_per_unit_ascent       = 0.0f;
        /// <summary>
        /// Starts at Any rather than at the enum's first value, None.
        /// </summary>
        [SerializeField] private E_Inhabitant_Passing_Allowance m_inhabitant_passing_allowance = E_Inhabitant_Passing_Allowance.Any;
        [SerializeField] private bool m_ignore_terrain                          = false;

        [SerializeField] private float m_source_actor_height_factor             = 0.0f;
        [SerializeField] private float m_obstacle_radius_check_block_height_factor = 0.0f;

        [SerializeField] private bool m_traverse_inhabitants_for_free           = false;

        [SerializeField] private E_Targetable_Team m_actor_team_to_target;

        #endregion
//-------------------------------------------------------------------------------------
        #region methods

        public Travel_Params get_params() { return new Travel_Params(this); }

        #region ISerializationCallbackReceiver implementation

        public void OnBeforeSerialize() {
        }
        
        public void OnAfterDeserialize() {
        }

        #endregion
        
        #endregion
    }
}
