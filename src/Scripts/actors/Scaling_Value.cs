/*
 * Holds one serialized integer; eval() returns that integer unchanged.
 */
namespace N_combat_path
{
	[System.Serializable]
	public class Scaling_Value
	{
		public int value;

		public int eval()
		{
			return value;
		}
	}
}
