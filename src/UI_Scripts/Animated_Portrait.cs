/*
 * Drives a character portrait's transform through a timed move-and-scale, from wherever it
 * currently sits to a target keyframe, using unscaled real time. A caller sets m_is_exit_animation
 * if wanted, calls setup_animation, then calls update once per frame. update interpolates position
 * and scale in a straight line and layers an extra x/y scale wobble on top: springy on entry, a
 * linear ramp on exit. A timed finish or force_finish_animation snaps to the target, while reset
 * and set_pos_and_scale write the transform directly without animating.
 */
using UnityEngine;
using System;

/**
 * An instance of Animated_Portrait can be used as a convenient means to play an animation over
 * some duration on a character portrait.
 */
public class Animated_Portrait
{
    public enum E_Motion_Type
    {
        EMT_OVERSHOOT = 0,
        EMT_LINEAR
    }

    /**
     * A Portrait_Keyframe can be used to describe multiple distinct properties of a portrait at
     * a given key frame in an animation.
     */
    public struct Portrait_Keyframe
    {
        public Vector3 scale;
        public float overshoot_scale;
        public Vector3 position;
    }

    /**
     * Creates a new instance of an Animated_Portrait.
     * 
     * Parameter: portrait: The portrait managed by this animated portrait
     */
    public Animated_Portrait(UI_Character_Portrait portrait)
    {
        m_portrait = portrait;
        // reset reaches into m_portrait.transform, so the portrait must be non-null by this point;
        // m_anim is set here because reset leaves it alone.
        m_anim = E_Portrait_Anim.EPA_APPEAR;
        reset();
    }

    /**
     * Setup the current animation. This will reset any previous animation events.
     * 
     * Parameter: target_kf: The targeted keyframe to animate the portrait toward before the end of
     * the animation.
     */
    public void setup_animation(Portrait_Keyframe target_kf)
    {
        m_is_animating = true;
        // realtimeSinceStartup ignores Time.timeScale, so the animation still runs while game time
        // is paused or scaled.
        m_timer_start = UnityEngine.Time.realtimeSinceStartup;
        // The start point is taken from the current position and scale, so starting a new
        // animation mid-way continues from where the last one left off; m_prev_kf.overshoot_scale
        // is kept, and the linear exit curve reads it.
        m_prev_kf.position = m_position;
        m_prev_kf.scale = m_scale;
        m_target_kf = target_kf;
    }

    public void set_pos_and_scale(Portrait_Keyframe target_kf)
    {
        // Writes the keyframe straight to the transform without touching m_is_animating, so a
        // running animation overwrites these values on its next update.
        m_position = target_kf.position;
        m_scale = target_kf.scale;
        m_portrait.transform.localPosition = m_position;
        m_portrait.transform.localScale = m_scale;
    }
    
    /**
     * Immediately reset animation values to their defaults.
     */
    public void reset()
    {
        m_portrait_name = null;
        m_is_animating = false;
        m_position = new Vector3();
        m_prev_kf.position = new Vector3();
        m_scale = new Vector3(1f, 1f, 1f);
        m_prev_kf.scale = new Vector3(1f, 1f, 1f);
        m_prev_kf.overshoot_scale = 0f;
        // Copying m_prev_kf makes the target identical to the start (origin, unit scale, no
        // overshoot), so nothing moves until setup_animation supplies a real target.
        m_target_kf = m_prev_kf;
        m_portrait.transform.localPosition = m_position;
        m_portrait.transform.localScale = m_scale;
        m_portrait.set_sprite(null);
        m_is_exit_animation = false;
    }

    /**
     * Animates the portrait. Must be called every frame.
     */
    public void update()
    {
        if(m_is_animating)
        {
            // Progress is elapsed time over the 0.6 s duration; for example, 0.3 s in gives 0.5.
            float time_animating = UnityEngine.Time.realtimeSinceStartup - m_timer_start;
            float percentage_animation_complete = time_animating / C_ANIMATION_DURATION;

            // Finishing snaps to the target and writes the transform without any overshoot, so the
            // portrait ends exactly on the keyframe.
            if (time_animating >= C_ANIMATION_DURATION)
            {
                m_position = m_target_kf.position;
                m_scale = m_target_kf.scale;
                m_is_animating = false;
                m_is_exit_animation = false;

                // Set the animation to appear so that the character appears immediately after
                // this off-screen animation completes.

                m_anim = E_Portrait_Anim.EPA_APPEAR;
                m_portrait.transform.localPosition = m_position;
                m_portrait.transform.localScale = m_scale;
            }
            else
            {
                // Straight-line interpolation: with prev x 0, target x 100 and 0.3 s elapsed, x =
                // 0 + 0.3 * 100 / 0.6 = 50.
                m_position = m_prev_kf.position + time_animating * ((m_target_kf.position - m_prev_kf.position) / C_ANIMATION_DURATION);
                m_scale = m_prev_kf.scale + time_animating * ((m_target_kf.scale - m_prev_kf.scale) / C_ANIMATION_DURATION);
            }

            // Checked again because the completion branch above may have just cleared the flag, in
            // which case the transform already holds the final values.
            if(m_is_animating)
            {
                // The exit curve ramps the wobble toward the target keyframe's overshoot over the
                // first half, then holds it; the entry curve overshoots over the first 30% and
                // then settles toward zero.
                if(m_is_exit_animation)
                {
                    m_prev_kf.overshoot_scale = get_interpolated_overshoot_scale(E_Motion_Type.EMT_LINEAR, 
                                                                                 0.5f,
                                                                                 m_target_kf.overshoot_scale,
                                                                                 percentage_animation_complete);
                }
                else
                {
                    m_prev_kf.overshoot_scale = get_interpolated_overshoot_scale(E_Motion_Type.EMT_OVERSHOOT,
                                                                                 0.3f,
                                                                                 0f,
                                                                                 percentage_animation_complete);
                }

                m_portrait.transform.localPosition = m_position;
                // Overshoot only widens x and y, leaving z at the interpolated scale;
                // m_prev_kf.overshoot_scale carries the current wobble value from frame to frame.
                m_portrait.transform.localScale = m_scale + new Vector3(m_prev_kf.overshoot_scale, m_prev_kf.overshoot_scale, 0f);

            }
        }
    }

    /**
     * This method forces the current animation to complete immediately
     */
    public void force_finish_animation()
    {
        // Unlike a timed finish, this leaves m_is_exit_animation and m_anim unchanged, and the
        // snap drops any overshoot.
        if (m_is_animating)
        {
            m_position = m_target_kf.position;
            m_scale = m_target_kf.scale;
            m_portrait.transform.localPosition = m_position;
            m_portrait.transform.localScale = m_scale;
            
            m_is_animating = false;
        }
    }

    private float get_interpolated_overshoot_scale(E_Motion_Type motion_type,
                                                   float overshoot_portion,
                                                   float overshoot_final_value,
                                                   float percentage_animation_complete)
    {
        float interpolated_value = 0.0f;
        float overshoot_acceleration = 0.0f;
        float overshoot_time = overshoot_portion;

        switch (motion_type)
        {
            case E_Motion_Type.EMT_OVERSHOOT:
                // Quadratic ease-in up to overshoot_portion, then 0.15 * 2^(-8p) * cos(7 * (t -
                // half the ramp time)), a decaying oscillation. With portion 0.3, acceleration =
                // 0.15 / 0.09 ≈ 1.667; at p = 0.3 (t = 0.18 s) the value is 1.667 * 0.0324 * 0.5 ≈
                // 0.027, and just after, 0.15 * 2^-2.4 * cos(0.63) ≈ 0.023.
                overshoot_acceleration = C_MAX_OVERSHOOT_VALUE / (0.5f * (overshoot_portion * C_ANIMATION_DURATION));
                if (percentage_animation_complete <= overshoot_portion)
                {
                    interpolated_value = (overshoot_acceleration * Mathf.Pow((percentage_animation_complete * C_ANIMATION_DURATION), 2.0f) * 0.5f);
                }
                else
                {
                    interpolated_value = C_MAX_OVERSHOOT_VALUE * (Mathf.Pow(2.0f, (-8f * ((percentage_animation_complete * C_ANIMATION_DURATION) / C_ANIMATION_DURATION))) *
                                                                  Mathf.Cos(((percentage_animation_complete * C_ANIMATION_DURATION) - (0.5f * overshoot_portion * C_ANIMATION_DURATION)) * 7.0f));
                }
                break;
            case E_Motion_Type.EMT_LINEAR:
                if (percentage_animation_complete <= overshoot_portion)
                {
                    // The rate is recomputed each frame from m_prev_kf.overshoot_scale, which
                    // update overwrites with this method's result, so the start value shifts as
                    // the ramp runs; past overshoot_portion the result is held at
                    // overshoot_final_value.
                    m_overshoot_acceleration = (overshoot_final_value - m_prev_kf.overshoot_scale) / (overshoot_portion * C_ANIMATION_DURATION);
                    interpolated_value = (m_overshoot_acceleration * (percentage_animation_complete * C_ANIMATION_DURATION));
                }
                else
                {
                    interpolated_value = overshoot_final_value;
                }
                break;
        }

        return interpolated_value;
    }

    /// <summary>
    /// Cleared by reset and not otherwise read or written in this class.
    /// </summary>
    public string m_portrait_name;

    /// <summary>
    /// Set to EPA_APPEAR on construction and after each timed finish; this class never reads it.
    /// </summary>
    public E_Portrait_Anim m_anim;

    public UI_Character_Portrait m_portrait;

    private float m_timer_start;

    private Vector3 m_position;

    private Vector3 m_scale;

    private Boolean m_is_animating;

    /// <summary>
    /// Chooses the overshoot curve in update; cleared by a timed finish and by reset, but not by
    /// force_finish_animation.
    /// </summary>
    public bool m_is_exit_animation;

    /// <summary>
    /// Start point of the current animation; its overshoot_scale also holds the current wobble
    /// value written by update.
    /// </summary>
    private Portrait_Keyframe m_prev_kf;

    private Portrait_Keyframe m_target_kf;

    /// <summary>
    /// Written and read only inside the linear branch of get_interpolated_overshoot_scale.
    /// </summary>
    private float m_overshoot_acceleration;

    private const float C_ANIMATION_DURATION = 0.6f;

    private const float C_MAX_OVERSHOOT_VALUE = 0.15f;
}
