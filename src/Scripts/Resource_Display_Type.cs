/*
 * Enumerates display styles a resource can take; ERDT_None is zero.
 */
namespace N_combat_path
{
	public enum Resource_Display_Type
	{
		ERDT_None,
		ERDT_Simple_Consume,
		ERDT_Cooldown,
		ERDT_Rechargeable_Consume,
		ERDT_Combo_Counter
	}
}
