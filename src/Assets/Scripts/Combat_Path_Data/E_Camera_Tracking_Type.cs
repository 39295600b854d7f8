/*
 * Camera tracking modes: none, or focusing on the target's space.
 */
namespace N_combat_path
{
	public enum E_Camera_Tracking_Type
	{
		NONE,
		ECTT_Focus_Target_Space
	}
}
