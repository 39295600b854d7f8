namespace N_combat_path
{
	// a column of the level: a Game_Position without its height
	public struct XZ_Position
	{
		public int x;
		public int z;

		public XZ_Position(int x, int z)
		{
			this.x = x;
			this.z = z;
		}

		public static implicit operator XZ_Position(Game_Position position)
		{
			return new XZ_Position(position.x, position.z);
		}
	}
}
