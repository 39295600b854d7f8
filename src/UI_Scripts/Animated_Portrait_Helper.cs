/*
 * Maps a speaker's portrait name and one of four on-screen slots to the position and scale that
 * portrait should rest at. Names are matched case-insensitively within each slot. Any name not
 * listed for that slot, including null or empty, gets the slot's default. The conversation
 * controller calls this to animate portraits to their resting place, and also to work out the
 * off-screen point for exit slides after shifting x outward. Left slots use negative x and right
 * slots positive x, and secondary slots sit farther from centre than primary ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Animated_Portrait_Helper 
{

    /// <summary>
    /// Returns a new keyframe by value. A negative x in the returned scale mirrors the portrait
    /// horizontally while keeping its size.
    /// </summary>
    public static Animated_Portrait.Portrait_Keyframe  get_target_scale_and_position(string portrait_name, 
                                                                                     E_Portrait_Slots   slot)
    {
        // A null name becomes an empty string so that ToLower below cannot throw. The empty name
        // matches no case and takes each slot's default.
        if (portrait_name == null)
        {
            portrait_name = string.Empty;
        }

        // The keyframe is a struct built in place, and every field is set here before the switch.
        // A slot value outside the four handled cases therefore returns unit scale at the origin
        // with zero overshoot.
        Animated_Portrait.Portrait_Keyframe portrait;
        portrait.scale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
        portrait.position = UnityEngine.Vector3.zero;
        // No branch below changes overshoot_scale, so every returned keyframe carries zero.
        portrait.overshoot_scale = 0f;

        switch (slot)
        {

            // Left primary rests around x = -400, closer to centre than left secondary at about
            // -750.
            case E_Portrait_Slots.EPS_LEFT_PRIMARY:
                // Lower-casing makes the lookup case-insensitive, so "Diona" and "diona" reach the
                // same case. Spaces are not trimmed, so multi-word names such as "king agesilaus"
                // must match with exactly one inner space and no padding.
                switch (portrait_name.ToLower())
                {
                    // Both variants of this name share one placement.
                    case "brasidas_noshield":
                    case "brasidas":
                        portrait.position = new UnityEngine.Vector3(-420, -300, 0);
                        portrait.scale = new UnityEngine.Vector3(1.1f, 1.1f, 1.0f);
                        break;
                    case "diona":
                        portrait.position = new UnityEngine.Vector3(-416, -300, 0);
                        // A negative x scale of -1 mirrors the image at normal size.
                        portrait.scale = new UnityEngine.Vector3(-1.0f, 1.0f, 1.0f);
                        break;
                    case "nephele":
                        portrait.position = new UnityEngine.Vector3(-400, -300, 0);
                        portrait.scale = new UnityEngine.Vector3(-1.0f, 1.0f, 1.0f);
                        break;
                    case "scylax":
                        portrait.position = new UnityEngine.Vector3(-510, -225, 0);
                        portrait.scale = new UnityEngine.Vector3(-1.0f, 1.0f, 1.0f);
                        break;
                    case "scylax_blue":
                        portrait.position = new UnityEngine.Vector3(-510, -225, 0);
                        portrait.scale = new UnityEngine.Vector3(-1.0f, 1.0f, 1.0f);
                        break;
                    case "diona_epilogue":
                        portrait.position = new UnityEngine.Vector3(-433, -300, 0);
                        break;
                    // A scale of 1.25 is both mirrored and enlarged, and the raised y of -180
                    // compensates for the larger image.
                    case "king agesilaus":
                        portrait.position = new UnityEngine.Vector3(-410, -180, 0);
                        portrait.scale = new UnityEngine.Vector3(-1.25f, 1.25f, 1.0f);
                        break;
                    case "the jackal":
                        portrait.position = new UnityEngine.Vector3(-400f, -182f, 0f);
                        portrait.scale = new UnityEngine.Vector3(1f, 1f, 1f);
                        break;
                    case "makarios":
                        portrait.position = new UnityEngine.Vector3(-400f, -290f, 0f);
                        portrait.scale = new UnityEngine.Vector3(1.1f, 1.1f, 1f);
                        break;
                    case "nyx":
                        portrait.position = new UnityEngine.Vector3(-400f, -300f, 0f);
                        break;
                    case "pollux":
                        portrait.position = new UnityEngine.Vector3(-366f, -280f, 0f);
                        portrait.scale = new UnityEngine.Vector3(1f, 1f, 1f);
                        break;
                    case "xenophon":
                        portrait.position = new UnityEngine.Vector3(-510f, -260f, 0f);
                        portrait.scale = new UnityEngine.Vector3(1.1f, 1.1f, 1f);
                        break;
                    // Unlisted names keep unit scale and stand at (-400, -300).
                    default:
                        portrait.position = new UnityEngine.Vector3(-400, -300, 0);
                        break;
                }
                break;
            // Left secondary holds the previous left speaker once a new party speaker takes the
            // primary slot. The controller also places the incoming speaker at this slot's target
            // first, so the incoming speaker slides from here to the primary position.
            case E_Portrait_Slots.EPS_LEFT_SECONDARY:
                switch(portrait_name.ToLower())
                {
                    case "diona":
                        portrait.position = new UnityEngine.Vector3(-750, -300, 0);
                        portrait.scale = new UnityEngine.Vector3(-0.92f, 0.92f, 1.0f);
                        break;
                    case "nephele":
                        portrait.position = new UnityEngine.Vector3(-750, -300, 0);
                        portrait.scale = new UnityEngine.Vector3(-0.92f, 0.92f, 1.0f);
                        break;
                    case "king agesilaus":
                        portrait.position = new UnityEngine.Vector3(-750, -210, 0);
                        portrait.scale = new UnityEngine.Vector3(-1.1f, 1.1f, 1.0f);
                        break;
                    case "brasidas_noshield":
                    case "brasidas":
                        portrait.position = new UnityEngine.Vector3(-700, -300, 0);
                        portrait.scale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
                        break;
                    case "scylax":
                        portrait.position = new UnityEngine.Vector3(-800, -250, 0);
                        portrait.scale = new UnityEngine.Vector3(-0.92f, 0.92f, 1.0f);
                        break;
                    case "scylax_blue":
                        portrait.position = new UnityEngine.Vector3(-800, -250, 0);
                        portrait.scale = new UnityEngine.Vector3(-0.92f, 0.92f, 1.0f);
                        break;
                    // Unlisted names shrink to 0.92 without mirroring. Most listed names here use
                    // -0.92, which is the same size but mirrored.
                    default:
                        portrait.position = new UnityEngine.Vector3(-750, -300, 0);
                        portrait.scale = new UnityEngine.Vector3(0.92f, 0.92f, 1.0f);
                        break;
                }
                break;
            // Right primary is the single active slot for right-side speakers, resting around x =
            // 400.
            case E_Portrait_Slots.EPS_RIGHT_PRIMARY:
                switch (portrait_name.ToLower())
                {
                    // Both spellings map to one placement here. The left slots list only "king
                    // agesilaus", so plain "agesilaus" takes the default on the left.
                    case "agesilaus":
                    case "king agesilaus":
                        portrait.position = new Vector3(400f, -180f, 0f);
                        portrait.scale = new Vector3(1.25f, 1.25f, 1.0f);
                        break;
                    case "artaxerxes":
                        portrait.position = new Vector3(400f, -250f, 0f);
                        portrait.scale = new Vector3(1.1f, 1.1f, 1.0f);
                        break;
                    case "brasidas_noshield":
                    case "brasidas":
                        portrait.position = new Vector3(530f, -300f, 0f);
                        portrait.scale = new Vector3(1.1f, 1.1f, 1.0f);
                        break;
                    case "callias":
                        portrait.position = new Vector3(400f, -255f, 0f);
                        break;
                    case "circe":
                        portrait.position = new Vector3(470f, -300f, 0f);
                        portrait.scale = new Vector3(-1.1f, 1.1f, 1.0f);
                        break;
                    case "cyrus":
                        portrait.position = new Vector3(400f, -300f, 0f);
                        portrait.scale = new Vector3(1.15f, 1.15f, 1.0f);
                        break;
                    case "epaminondas":
                        portrait.position = new Vector3(380f, -315f, 0f);
                        portrait.scale = new Vector3(1.1f, 1.1f, 1.0f);
                        break;
                    case "king evagoras":
                        portrait.position = new Vector3(400f, -240f, 0f);
                        break;
                    case "gaia":
                        portrait.position = new Vector3(460f, -300f, 0f);
                        // 1.5 is the largest scale in the table. The x of 460 shifts the bigger
                        // image farther right than the default of 400.
                        portrait.scale = new Vector3(1.5f, 1.5f, 1.0f);
                        break;
                    case "hakor":
                        portrait.position = new Vector3(370f, -260f, 0f);
                        break;
                    case "the jackal":
                        portrait.position = new Vector3(320f, -220f, 0f);
                        portrait.scale = new Vector3(-1f, 1f, 1f);
                        break;
                    case "lysander":
                        portrait.position = new Vector3(550f, -120f, 0f);
                        break;
                    case "makarios":
                        portrait.position = new Vector3(400f, -290f, 0f);
                        portrait.scale = new Vector3(1.1f, 1.1f, 1f);
                        break;
                    case "oracle":
                        portrait.position = new Vector3(335f, -175f, 0f);
                        portrait.scale = new Vector3(-1.05f, 1.05f, 1f);
                        break;
                    case "pittacus":
                        portrait.position = new Vector3(330f, -300f, 0f);
                        portrait.scale = new Vector3(1.1f, 1.1f, 1f);
                        break;
                    case "plato":
                        portrait.position = new Vector3(400f, -260f, 0f);
                        break;
                    case "pollux":
                        portrait.position = new Vector3(370f, -280f, 0f);
                        portrait.scale = new Vector3(-1f, 1f, 1f);
                        break;
                    case "scylax":
                        portrait.position = new Vector3(400f, -225f, 0f);
                        break;
                    case "scylax_blue":
                        portrait.position = new Vector3(400f, -225f, 0f);
                        break;
                    case "sisyphus":
                        portrait.position = new Vector3(400f, -220f, 0f);
                        portrait.scale = new Vector3(1.05f, 1.05f, 1f);
                        break;
                    case "socrates":
                        portrait.position = new Vector3(380f, -300f, 0f);
                        portrait.scale = new Vector3(-1f, 1f, 1f);
                        break;
                    case "xenophon":
                        portrait.position = new Vector3(540f, -260f, 0f);
                        portrait.scale = new Vector3(1.1f, 1.1f, 1f);
                        break;
                    // Unlisted names keep unit scale at (400, -300), mirroring the left primary
                    // default.
                    default:
                        portrait.position = new Vector3(400, -300, 0);
                        break;
                }
                break;
            // Right secondary has only a default case, so every name, known or not, gets (800,
            // -300) at unit scale.
            case E_Portrait_Slots.EPS_RIGHT_SECONDARY:
                switch(portrait_name.ToLower())
                {

                default:
                    portrait.position = new UnityEngine.Vector3(800, -300, 0);
                    break;
                }
                break;
        }

        // For example, ("Nyx", EPS_LEFT_PRIMARY) is lowered to "nyx" and returns position (-400,
        // -300, 0) with scale (1, 1, 1).
        return portrait;
    }
}
