using UnityEngine;


namespace N_combat_path
{
// Used to store mutable state during pathfinding.
// Passed around because recursive overall process and some operations required both high-level information about the query
// as well as lower-level listenings as the recursive steps are processed.
public struct Pathfind_Query
{
	#region Member_Fields
	public bool ignore_inhabitant;
	public Vector3 travel_direction;
	public int number_inhabitants_passed;
	public int number_spaces_moved;
	private Movement_Package.Travel_Params travel_params;
	private Actor owner;
	#endregion // Member_Fields

	#region Member_Constructors
	public Pathfind_Query(Actor owner, Movement_Package.Travel_Params travel_params)
	{
		this.owner = owner;
		this.travel_params = travel_params;
		this.ignore_inhabitant = travel_params.ignore_inhabitant;
		this.travel_direction = Vector3.zero;
		this.number_inhabitants_passed = 0;
		this.number_spaces_moved = 0;
	}
	#endregion // Member_Constructors

	#region Accessors
	public Movement_Package.Travel_Params get_params()
	{
		return this.travel_params;
	}

	public Actor get_owner()
	{
		return this.owner;
	}
	#endregion // Accessors
}

}//end of namespace N_combat_path
