/*
 * Lifts an actor's model straight up and back down over a fixed-length timeline clip. The world
 * position of the actor's tile is read once at construction. Each process tick adds a vertical
 * offset to it, scaled by the knock-up height, the block height and the arc curve sampled at the
 * clip's end time. A push reaction is queued on entry and idle on exit, and the combat camera
 * follows the actor as involuntary movement.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Knock_Up_Actor_Model_Clip : N_application.Timeline_Clip
    {
        private Actor m_actor;
        private int m_knock_up_height;
        private AnimationCurve m_arc_animation_curve;
        private Vector3 m_start_position;

        public Knock_Up_Actor_Model_Clip(Actor actor, int knock_up_height, AnimationCurve arc_animation_curve)
        {
            m_actor = actor;
            m_knock_up_height = knock_up_height;
            m_arc_animation_curve = arc_animation_curve;
            // The base is read once here, so moving the actor's logical position after
            // construction does not move the arc; process changes only y relative to this point.
            m_start_position = Base_Level.GS().get_world_position(m_actor.get_position());
        }

        public override E_Type get_type()
        {
            return E_Type.Duration;
        }

        /// <summary>
        /// Example: height 1 gives 500 ms and height 4 gives 500 + 68 * 3 = 704 ms. A height of 0
        /// gives 432 ms.
        /// </summary>
        public override int get_duration()
        {
            // .5 seconds + a little extra for each tile of knock up height (otherwise fast
            // knock ups look silly).
            return 500 + (68 * (m_knock_up_height - 1));
        }

        public override void on_enter()
        {
            if (m_actor.get_model().has_movement_animations())
            {
                m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_push_reaction);
            } 
        }

        public override void process(float t_start, float t_end)
        {
            // t_end is the clip's progress. With height 2, a block height of 1 and a curve value
            // of 0.5, the model sits 1 unit above the start. Only the curve's shape decides
            // whether the model lands back at the start height.
            float y_delta = m_knock_up_height * Base_Level.m_block_size.y * m_arc_animation_curve.Evaluate(t_end);
            m_actor.get_model().transform.localPosition = m_start_position + new Vector3(0.0f, y_delta, 0.0f);
            // Registered again on every tick, at involuntary-movement priority.
            Combat_Path.GS().get_combat_camera().set_dynamic_focus_object(m_actor.gameObject, Combat_Camera.E_Camera_Priority.ECP_Actor_Involuntary_Movement);
        }
        public override void on_exit()
        {
            // Idle is not queued when idle or a hit reaction is already active, so a hit reaction
            // that began during the knock-up keeps playing.
            if (m_actor.get_model().has_movement_animations() &&
                m_actor.get_model().is_animation_active(Actor_Model.E_Animation_Type.EAT_idle) == false &&
                m_actor.get_model().is_animation_active(Actor_Model.E_Animation_Type.EAT_hit_reaction) == false)
            {
                m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_idle);
            }
        }

        public override string ToString()
        {
            return "Knock Up Actor Model Clip for " + m_actor.get_name();
        }
    }
}
