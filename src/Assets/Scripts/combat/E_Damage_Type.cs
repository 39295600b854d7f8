namespace N_combat_path
{
	public enum E_Damage_Type
	{
		None,
		Physical,
		Piercing,
		Magic,
		Ethereal
	}
}
