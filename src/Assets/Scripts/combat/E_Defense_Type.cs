namespace N_combat_path
{
	public enum E_Defense_Type
	{
		Normal,
		Light,
		Armored,
		Ethereal,
		Gaia,
		SuperSpartan
	}
}
