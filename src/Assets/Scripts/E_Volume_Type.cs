/*
 * Volume channels: master, music, sound effects, and a master fade.
 */
namespace N_game
{
	public enum E_Volume_Type
	{
		EVT_Master,
		EVT_Music,
		EVT_SFX,
		EVT_Master_Fade
	}
}
