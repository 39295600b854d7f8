/*
 * Slides and turns a platform from one slot to another over a timed clip, carrying its inhabitant
 * actor and the gadgets that follow the platform. on_enter must run first: it takes the platform
 * out of the source slot and records the gadgets at that position, and both process and on_exit
 * rely on these. process moves only models, interpolating the position and the shorter rotation on
 * each tick. on_exit commits the logical state: the destination slot, the actor's position and
 * facing, and the gadget positions. on_undo puts the platform, inhabitant and gadget models back
 * at the source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
    public class Move_Platform_Clip : N_application.Timeline_Clip
    {
        /// <summary>
        /// Null until on_enter takes it from the source slot; on_undo restores nothing while it is
        /// still null.
        /// </summary>
        private Platform m_platform;
        /// <summary>
        /// May be null for an empty platform; every use checks for this.
        /// </summary>
        private Actor m_inhabitant;
        /// <summary>
        /// Gadgets at the source platform position when the clip starts. Only those whose info says
        /// they follow the platform are moved.
        /// </summary>
        private List<Gadget> m_gadgets;

        Platform_Slot m_source_slot;
        Platform_Slot m_destination_slot;

        int m_travel_time;
        bool m_has_played_sound;

        public Move_Platform_Clip(Actor inhabitant, Platform_Slot source, Platform_Slot destination, float travel_time)
        {
            m_inhabitant = inhabitant;
            m_source_slot = source;
            m_destination_slot = destination;
            // Seconds converted to whole milliseconds, so 1.5 becomes 1500.
            m_travel_time = (int)(1000 * travel_time);
            m_has_played_sound = false;
        }

        public override E_Type get_type()
        {
            return E_Type.Duration;
        }

        public override int get_duration()
        {
            return m_travel_time;
        }

        /// <summary>
        /// Scales the stored duration in place, so 1500 ms at 0.5 becomes 750. Calling it twice
        /// multiplies the scales together.
        /// </summary>
        public void apply_cinematic_time_scale(float time_scale)
        {
            m_travel_time = (int)(m_travel_time * time_scale);
        }

        public override void on_enter()
        {
            Game_Position gadget_position = m_source_slot.get_platform_position();
            m_gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(gadget_position);
            m_platform = m_source_slot.get_platform();
            // The source slot is emptied as the move starts; the destination slot is filled only
            // in on_exit.
            m_source_slot.set_platform(null);
        }

        public override void process(float t_start, float t_end)
        {
            Game_Position source_position = m_source_slot.get_position();
            Game_Position destination_position = m_destination_slot.get_position();

            Vector3 source_position_world = Base_Level.GS().get_world_position(source_position);
            Vector3 dest_position_world = Base_Level.GS().get_world_position(destination_position);

            Vector3 position = Vector3.Lerp(source_position_world, dest_position_world, t_end);
            m_platform.set_position(position);

            //Platform rotation
            E_Direction source_direction = m_source_slot.get_direction();
            E_Direction dest_direction = m_destination_slot.get_direction();
            float source_rotation = 0.0f;
            // Up, Right, Down and Left map to 0, 90, 180 and 270 degrees. The destination switch
            // below uses the same mapping.
            switch (source_direction)
            {
                case E_Direction.Up:
                    source_rotation = 0.0f;
                    break;
                case E_Direction.Down:
                    source_rotation = 180.0f;
                    break;
                case E_Direction.Left:
                    source_rotation = 270.0f;
                    break;
                case E_Direction.Right:
                    source_rotation = 90.0f;
                    break;
            }
            float dest_rotation = 0.0f;
            switch (dest_direction)
            {
                case E_Direction.Up:
                    dest_rotation = 0.0f;
                    break;
                case E_Direction.Down:
                    dest_rotation = 180.0f;
                    break;
                case E_Direction.Left:
                    dest_rotation = 270.0f;
                    break;
                case E_Direction.Right:
                    dest_rotation = 90.0f;
                    break;
            }
            float rotation =source_rotation;
            // Rotation is changed only when the slots face different ways. Delta360 is the gap
            // going from the source angle up to the destination, Deltan360 the gap going down, and
            // the smaller one is taken. Example: Left (270) to Up (0) gives 90 against 270, so
            // dest becomes 360 and t_end 0.5 yields 315.
            if (source_direction != dest_direction)
            {
                // Handle rotating to be correct based on direction to destination direction
                float Delta360 = ((360 + dest_rotation) - source_rotation) % 360;
                float Deltan360 = ((360 + source_rotation) - dest_rotation) % 360;
                if (Delta360 < Deltan360)
                {
                    if (source_rotation > dest_rotation)
                    {
                        dest_rotation += 360;
                    }
                    rotation = Mathf.Lerp(source_rotation, dest_rotation, t_end) % 360;
                }
                else
                {
                    // Turning downward: the source is raised by 360 when needed, so Up (0) to Left
                    // (270) lerps from 360 to 270. A half turn has equal gaps and also takes this
                    // branch.
                    if (dest_rotation > source_rotation)
                    {
                        source_rotation += 360;
                    }
                    rotation = Mathf.Lerp(source_rotation, dest_rotation, t_end) % 360;
                }
                m_platform.set_rotation(rotation);
            }

            Vector3 inhabitant_position = position;
            // The inhabitant and the following gadgets ride on the platform's top: its height in
            // blocks times the block height, above the platform position.
            if (m_platform.get_height() > 0)
            {
                inhabitant_position += new Vector3(0, m_platform.get_height() * Base_Level.get_block_size().y, 0);
            }
            if (m_inhabitant != null)
            {
                Actor_Model m_inhabitant_model = m_inhabitant.get_model();
                m_inhabitant_model.set_position(inhabitant_position);
            }

            if (m_gadgets != null && m_gadgets.Count > 0)
            {
                foreach (Gadget gadget in m_gadgets)
                {
                    if (gadget.get_gadget_info().get_follows_platform())
                    {
                        Combat_Path.GS().get_gadget_controller().move_gadget_model(gadget, inhabitant_position);
                    }
                }
            }

            if (Application.isPlaying)
            {
                // The move sound plays once, on the first tick whose t_start is above 0, and, like
                // the camera call, only in play mode.
                if (m_platform.get_move_audio_clip() != null && !m_has_played_sound && t_start > 0)
                {
                    m_platform.get_sound_event_helper().play_clip(m_platform.get_move_audio_clip());
                    m_has_played_sound = true;
                }
                Combat_Path.GS().get_combat_camera().set_dynamic_focus_object(m_platform.gameObject, Combat_Camera.E_Camera_Priority.ECP_Actor_Involuntary_Movement);
            }
        }
        public override void on_exit()
        {            
            // Logical commit: the destination slot receives the platform, and the inhabitant's
            // game position becomes the destination platform position.
            m_destination_slot.set_platform(m_platform);
            if (m_inhabitant != null)
            {
                m_inhabitant.set_position(m_destination_slot.get_platform_position());
                m_inhabitant.commit_position_change(true);

                // When the slots face different ways, the inhabitant's facing turns by the same
                // number of clockwise steps as the platform, so it keeps its facing relative to
                // the platform.
                if (m_source_slot.get_direction() != m_destination_slot.get_direction())
                {
                    E_Direction facing = m_inhabitant.get_facing();
                    int CW_rotations = Base_Level.get_CW_rotations_between(m_source_slot.get_direction(), m_destination_slot.get_direction());
                    for (int i = 0; i < CW_rotations; i++)
                    {
                        facing = Base_Level.get_next_direction_CW(facing);
                    }
                    m_inhabitant.set_facing(facing);
                }
            }


            if (m_gadgets != null && m_gadgets.Count > 0)
            {
                foreach (Gadget gadget in m_gadgets)
                {
                    if (gadget.get_gadget_info().get_follows_platform())
                    {
                        // Here the gadgets are moved logically to the destination; process moved
                        // only their models.
                        Combat_Path.GS().get_gadget_controller().move_gadget(gadget, m_destination_slot.get_platform_position());
                    }
                }
            }

            if (Application.isPlaying)
            {
                Combat_Path.GS().get_combat_camera().remove_dynamic_focus_object(m_platform.gameObject);
            }
        }

        /// <summary>
        /// Reverses the move. The destination slot is cleared only when one of its effects points
        /// back at the source slot: a rotate effect with the source id, or a multi-step translate
        /// whose last step is the source. When m_platform is null, nothing else is restored.
        /// </summary>
        public void on_undo()
        {
            foreach (Platform_Slot_Effect effect in m_destination_slot.get_effects())
            {
                if (effect.type == E_Platform_Slot_Effect_Type.EPSET_Rotate)
                {
                    if (effect.slot_id == m_source_slot.get_id())
                    {
                        m_destination_slot.set_platform(null);
                    }
                }
                else if (effect.type == E_Platform_Slot_Effect_Type.EPSET_Translate_Multi)
                {
                    if (effect.translate_multi_steps[effect.translate_multi_steps.Count - 1].slot_id == m_source_slot.get_id())
                    {
                        m_destination_slot.set_platform(null);
                    }
                }
            }
            if (m_platform != null)
            {
                Game_Position source_position = m_source_slot.get_position();
                Vector3 position = Base_Level.GS().get_world_position(source_position);
                m_platform.set_position(position);

                //Move back to old position
                E_Direction source_direction = m_source_slot.get_direction();
                float source_rotation = 0.0f;
                switch (source_direction)
                {
                    case E_Direction.Up:
                        source_rotation = 0.0f;
                        break;
                    case E_Direction.Down:
                        source_rotation = 180.0f;
                        break;
                    case E_Direction.Left:
                        source_rotation = 270.0f;
                        break;
                    case E_Direction.Right:
                        source_rotation = 90.0f;
                        break;
                }
                m_platform.set_rotation(source_rotation);

                m_source_slot.set_platform(m_platform);

                Vector3 inhabitant_position = position;
                if (m_platform.get_height() > 0)
                {
                    inhabitant_position += new Vector3(0, m_platform.get_height() * Base_Level.get_block_size().y, 0);
                }
                if (m_inhabitant != null)
                {
                    Actor_Model m_inhabitant_model = m_inhabitant.get_model();
                    m_inhabitant_model.set_position(inhabitant_position);
                    // Facing is turned back only if the inhabitant still stands on the destination
                    // platform position, using the clockwise steps from the destination direction
                    // back to the source direction.
                    if (m_inhabitant.get_position() == m_destination_slot.get_platform_position())
                    {
                        if (m_source_slot.get_direction() != m_destination_slot.get_direction())
                        {
                            E_Direction facing = m_inhabitant.get_facing();
                            int CW_rotations = Base_Level.get_CW_rotations_between(m_destination_slot.get_direction(), m_source_slot.get_direction());
                            for (int i = 0; i < CW_rotations; i++)
                            {
                                facing = Base_Level.get_next_direction_CW(facing);
                            }
                            m_inhabitant.set_facing(facing);
                        }
                    }
                    m_inhabitant.set_position(m_source_slot.get_platform_position());
                    m_inhabitant.commit_position_change(true);
                }

                if (m_gadgets != null && m_gadgets.Count > 0)
                {
                    foreach (Gadget gadget in m_gadgets)
                    {
                        if (gadget.get_gadget_info().get_follows_platform())
                        {
                            // Only the gadget models are moved back, to the platform's top at the
                            // source.
                            Combat_Path.GS().get_gadget_controller().move_gadget_model(gadget, inhabitant_position);
                        }
                    }
                }
            }
        }
    }
}
