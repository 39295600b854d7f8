using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
// Finds the positions an actor can reach with the travel params of a movement package, and the path to each.
// The package type sets how: EMPT_Neighbor walks from column to adjacent column, EMPT_Direct reaches straight across
// the columns between, EMPT_Actor reaches the positions whose inhabitant is of the team the package targets.
public class Pathfind
{
	#region Types
	private class Node
	{
		public Game_Position position;
		public float cost;
		public Pathfind_Query query;
		public Node parent;
	}
	#endregion // Types

	#region Fields
	private static readonly Vector3[] C_STRAIGHT_STEPS = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
	private static readonly Vector3[] C_EIGHT_WAY_STEPS = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left,
		new Vector3(1, 0, 1), new Vector3(1, 0, -1), new Vector3(-1, 0, -1), new Vector3(-1, 0, 1) };

	private static Pathfind m_self_reference;

	// the visitable positions of the last recalculation, with the path from its source to each
	private Dictionary<Game_Position, Path> m_paths = new Dictionary<Game_Position, Path>();
	#endregion // Fields

	#region Public_Methods
	public static Pathfind GS()
	{
		if (m_self_reference == null)
		{
			m_self_reference = new Pathfind();
		}
		return m_self_reference;
	}

	public void recalculate_paths(Game_Position source, Pathfind_Query query)
	{
		m_paths.Clear();
		Movement_Package.Travel_Params travel_params = query.get_params();
		Actor owner = query.get_owner();
		if ((travel_params.requires_source_can_move && !owner.can_move()) ||
			(travel_params.requires_source_can_be_moved && !owner.can_be_moved()))
		{
			return;
		}

		if (travel_params.allow_source_as_target)
		{
			m_paths[source] = new Path(source);
		}

		if (travel_params.type == E_Movement_Package_Type.EMPT_Neighbor)
		{
			walk(new List<Game_Position> { source }, Game_Position.INVALID, query);
			return;
		}

		foreach (Game_Position position in Base_Level.GS().get_game_positions())
		{
			if (position != source && is_in_reach(source, position, travel_params) &&
				(travel_params.type == E_Movement_Package_Type.EMPT_Actor || is_line_clear(source, position, query)) &&
				can_end_on(position, query))
			{
				m_paths[position] = new Path(new Path(source), position);
			}
		}
	}

	public List<Game_Position> get_visitable_positions()
	{
		return new List<Game_Position>(m_paths.Keys);
	}

	public bool is_visitable(Game_Position position)
	{
		return m_paths.ContainsKey(position);
	}

	public Path get_path_to_position(Game_Position position)
	{
		Path path;
		m_paths.TryGetValue(position, out path);
		return path;
	}

	public Path a_star_search(Game_Position start, Game_Position goal, Pathfind_Query query)
	{
		return a_star_search(new List<Game_Position> { start }, goal, query);
	}

	// The cheapest walk from any of 'starts' to 'goal' by the steps of the travel params, however far; null when there is none.
	public Path a_star_search(List<Game_Position> starts, Game_Position goal, Pathfind_Query query)
	{
		return walk(starts, goal, query);
	}

	public void invalidate_pathfinding_data()
	{
		m_paths.Clear();
	}
	#endregion // Public_Methods

	#region Private_Methods
	// Cheapest first from 'sources'. With a goal, returns the path to it; without (INVALID), the walk stays within
	// the move speed and the ascent, descent and distance bounds from its source, and records each position it may end on.
	private Path walk(List<Game_Position> sources, Game_Position goal, Pathfind_Query query)
	{
		Movement_Package.Travel_Params travel_params = query.get_params();
		bool is_bounded = goal == Game_Position.INVALID;
		Game_Position source = sources[0];
		HashSet<Game_Position>[] settled = { new HashSet<Game_Position>(), new HashSet<Game_Position>() };
		List<Node> open = new List<Node>();
		foreach (Game_Position start in sources)
		{
			open.Add(new Node { position = start, cost = 0.0f, query = query, parent = null });
		}

		while (open.Count > 0)
		{
			Node node = pop_cheapest(open, goal);
			// with one inhabitant allowed, having passed one already is another state of the same position
			int state = travel_params.inhabitant_passing_allowance == Movement_Package.E_Inhabitant_Passing_Allowance.One ? Mathf.Min(node.query.number_inhabitants_passed, 1) : 0;
			if (!settled[state].Add(node.position))
			{
				continue;
			}

			if (node.position == goal && can_end_on(goal, node.query))
			{
				return build_path(node);
			}
			if (is_bounded && node.parent != null && !m_paths.ContainsKey(node.position) &&
				get_distance(source, node.position, travel_params) >= travel_params.minimum_distance && can_end_on(node.position, node.query))
			{
				m_paths[node.position] = build_path(node);
			}

			Vector3[] steps = node.parent == null ? (travel_params.eight_way_line_only ? C_EIGHT_WAY_STEPS : C_STRAIGHT_STEPS)
				: (travel_params.is_direction_restricted() ? new Vector3[] { node.query.travel_direction } : C_STRAIGHT_STEPS);
			foreach (Vector3 step in steps)
			{
				XZ_Position column = new XZ_Position(node.position.x + (int)step.x, node.position.z + (int)step.z);
				foreach (Game_Position next in Base_Level.GS().get_valid_positions_in_column(column))
				{
					Pathfind_Query next_query = node.query;
					if (!is_height_step_allowed(node.position, next, travel_params) ||
						(is_bounded && (next.y - source.y > travel_params.max_ascent || source.y - next.y > travel_params.max_descent)) ||
						!can_enter(node.position, next, ref next_query))
					{
						continue;
					}
					float cost = node.cost + get_step_cost(node.position, next, query);
					if (is_bounded && cost > travel_params.move_speed)
					{
						continue;
					}
					next_query.travel_direction = step;
					open.Add(new Node { position = next, cost = cost, query = next_query, parent = node });
				}
			}
		}
		return null;
	}

	private static Node pop_cheapest(List<Node> open, Game_Position goal)
	{
		// steps down can be free, so the distance to the goal only breaks ties
		int best = 0;
		for (int i = 1; i < open.Count; ++i)
		{
			if (open[i].cost < open[best].cost ||
				(open[i].cost == open[best].cost && goal != Game_Position.INVALID &&
				 Game_Position.RectilinearDistance(open[i].position, goal) < Game_Position.RectilinearDistance(open[best].position, goal)))
			{
				best = i;
			}
		}
		Node node = open[best];
		open.RemoveAt(best);
		return node;
	}

	private static Path build_path(Node node)
	{
		List<Game_Position> positions = new List<Game_Position>();
		for (Node current = node; current != null; current = current.parent)
		{
			positions.Insert(0, current.position);
		}
		Path path = new Path(positions[0]);
		for (int i = 1; i < positions.Count; ++i)
		{
			path.add_position(positions[i]);
		}
		return path;
	}

	private static int get_distance(Game_Position source, Game_Position position, Movement_Package.Travel_Params travel_params)
	{
		int dx = Mathf.Abs(position.x - source.x);
		int dz = Mathf.Abs(position.z - source.z);
		return travel_params.eight_way_line_only ? Mathf.Max(dx, dz) : dx + dz;
	}

	// within the distance and height bounds of the travel params from 'source', on its lines when they are restricted
	private static bool is_in_reach(Game_Position source, Game_Position position, Movement_Package.Travel_Params travel_params)
	{
		int dx = Mathf.Abs(position.x - source.x);
		int dz = Mathf.Abs(position.z - source.z);
		if ((travel_params.straight_line_only && dx != 0 && dz != 0) ||
			(travel_params.eight_way_line_only && dx != 0 && dz != 0 && dx != dz))
		{
			return false;
		}
		int distance = get_distance(source, position, travel_params);
		return distance >= travel_params.minimum_distance && distance <= travel_params.move_speed &&
			position.y - source.y <= travel_params.max_ascent && source.y - position.y <= travel_params.max_descent;
	}

	private static bool is_height_step_allowed(Game_Position from, Game_Position to, Movement_Package.Travel_Params travel_params)
	{
		int ascent = to.y - from.y;
		return travel_params.ignore_terrain || !travel_params.check_height_delta_per_step ||
			(ascent <= travel_params.max_ascent_per_step && -ascent <= travel_params.max_descent_per_step);
	}

	// Whether a straight move from 'source' clears the tops of the columns it passes over and may enter 'destination'.
	private static bool is_line_clear(Game_Position source, Game_Position destination, Pathfind_Query query)
	{
		List<XZ_Position> columns = Base_Level.GS().get_discrete_line_positions(source, destination);
		Game_Position previous = source;
		for (int i = 1; i < columns.Count; ++i)
		{
			bool is_destination = i == columns.Count - 1;
			Game_Position top = is_destination ? destination : Base_Level.GS().get_highest_game_position(columns[i]);
			if (top == Game_Position.INVALID)
			{
				continue;
			}
			if ((!is_destination && query.get_params().is_flat_shot && top.y > source.y) || !can_enter(previous, top, ref query))
			{
				return false;
			}
			previous = top;
		}
		return true;
	}

	// The level's rules and the inhabitant of 'to' for a move onto it from 'from'; counts the inhabitants passed in 'query'.
	private static bool can_enter(Game_Position from, Game_Position to, ref Pathfind_Query query)
	{
		Movement_Package.Travel_Params travel_params = query.get_params();
		Base_Level level = Base_Level.GS();
		if ((travel_params.requires_inhabitable_path && !level.get_is_inhabitable(to)) ||
			(travel_params.requires_targetable_path && !level.get_is_targetable(to)) ||
			(travel_params.requires_flight_passable_path && !level.get_is_projectile_passable(to)) ||
			(travel_params.requires_pushable_path && !level.get_is_pushable(from, Base_Level.get_direction_to_position(from, to))) ||
			(travel_params.is_blocked_by_gadgets && Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(to).Count > 0))
		{
			return false;
		}

		Actor inhabitant = level.get_inhabitant(to);
		if (inhabitant == null || inhabitant == query.get_owner() || query.ignore_inhabitant)
		{
			return true;
		}
		if ((travel_params.is_blocked_by_enemies && inhabitant.is_enemy(query.get_owner())) ||
			(travel_params.is_blocked_by_immoveable_actors && !inhabitant.can_be_moved()) ||
			travel_params.inhabitant_passing_allowance == Movement_Package.E_Inhabitant_Passing_Allowance.None ||
			(travel_params.inhabitant_passing_allowance == Movement_Package.E_Inhabitant_Passing_Allowance.One && query.number_inhabitants_passed > 0))
		{
			return false;
		}
		++query.number_inhabitants_passed;
		return true;
	}

	// Nobody else stands there, or the query ignores inhabitants; for EMPT_Actor, someone of the targeted team stands there
	// (or nobody, when empty positions are visitable).
	private static bool can_end_on(Game_Position position, Pathfind_Query query)
	{
		Movement_Package.Travel_Params travel_params = query.get_params();
		Actor inhabitant = Base_Level.GS().get_inhabitant(position);
		bool is_occupied = inhabitant != null && inhabitant != query.get_owner();
		if (travel_params.type == E_Movement_Package_Type.EMPT_Actor)
		{
			return is_occupied ? Actor.test_targetable_team(query.get_owner(), travel_params.actor_team_to_target, inhabitant) : travel_params.empty_position_is_visitable;
		}
		return !is_occupied || query.ignore_inhabitant;
	}

	// One per step; the ascent penalties (negative) and descent bonuses of the travel params are taken off it.
	private static float get_step_cost(Game_Position from, Game_Position to, Pathfind_Query query)
	{
		Movement_Package.Travel_Params travel_params = query.get_params();
		Actor inhabitant = Base_Level.GS().get_inhabitant(to);
		bool is_occupied = inhabitant != null && inhabitant != query.get_owner();
		if (is_occupied && travel_params.traverse_inhabitants_for_free)
		{
			return 0.0f;
		}

		float cost = 1.0f;
		int ascent = to.y - from.y;
		if (!travel_params.ignore_terrain && ascent > 0)
		{
			cost -= travel_params.initial_movement_penalty_on_ascent + travel_params.movement_penalty_per_unit_ascent * ascent;
		}
		else if (!travel_params.ignore_terrain && ascent < 0)
		{
			cost -= travel_params.initial_movement_bonus_on_descent + travel_params.movement_bonus_per_unit_descent * -ascent;
		}
		if (is_occupied && travel_params.AI_add_full_turn_movement_for_neutral_obstacles && inhabitant.get_team() == E_team.neutral)
		{
			cost += travel_params.move_speed;
		}
		return Mathf.Max(0.0f, cost);
	}
	#endregion // Private_Methods
}

}//end of namespace N_combat_path
