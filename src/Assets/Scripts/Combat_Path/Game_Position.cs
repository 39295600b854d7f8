using UnityEngine;

namespace N_combat_path
{
	[System.Serializable]
	public struct Game_Position
	{
		public static readonly Game_Position INVALID = new Game_Position(-1, -1, -1);

		public int x;
		public int y;
		public int z;

		public Game_Position(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static bool operator ==(Game_Position a, Game_Position b)
		{
			return a.x == b.x && a.y == b.y && a.z == b.z;
		}

		public static bool operator !=(Game_Position a, Game_Position b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Game_Position && this == (Game_Position)other;
		}

		public override int GetHashCode()
		{
			return (x * 397 ^ y) * 397 ^ z;
		}

		public static explicit operator Vector3(Game_Position position)
		{
			return new Vector3(position.x, position.y, position.z);
		}

		// from 'source' to 'destination', height included
		public static Vector3 Delta(Game_Position source, Game_Position destination)
		{
			return (Vector3)destination - (Vector3)source;
		}

		// steps on the ground grid (x, z): positions in one column are 0 apart
		public static int RectilinearDistance(Game_Position a, Game_Position b)
		{
			return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.z - b.z);
		}

		// no check that the result is a position of the level
		public static Game_Position unsafe_add(Game_Position position, Vector3 offset)
		{
			return new Game_Position(position.x + Mathf.RoundToInt(offset.x), position.y + Mathf.RoundToInt(offset.y), position.z + Mathf.RoundToInt(offset.z));
		}
	}
}
