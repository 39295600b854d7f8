/*
 * Stores a route as an ordered list of positions, start first and newest last.
 */
using System.Collections.Generic;

namespace N_combat_path
{
public class Path
{
	#region Fields
	public List<Game_Position> m_positions;
	#endregion // Fields

	#region Constructors
	public Path(Game_Position start_position)
		: this(null, start_position)
	{
	}

	/// <summary>
	/// Copies the previous path's positions into a new list, so extending this path leaves the
	/// previous one unchanged; each constructor adds one position, so a new path is never empty.
	/// </summary>
	public Path(Path previous_path, Game_Position new_position)
	{
		m_positions = new List<Game_Position>();
		if (previous_path != null)
		{
			m_positions.AddRange(previous_path.m_positions);
		}
		m_positions.Add(new_position);
	}
	#endregion //constructors

	#region Public_Methods
	public void add_position(Game_Position position)
	{
		m_positions.Add(position);
	}

	/// <summary>
	/// Both end methods need at least one position; removing the last one leaves an empty list.
	/// </summary>
	public void remove_last_position()
	{
		m_positions.RemoveAt(m_positions.Count - 1);
	}

	public Game_Position get_last_position()
	{
		return m_positions[m_positions.Count - 1];
	}
	#endregion //public_methods
}

}//end of namespace N_combat_path
