using UnityEngine;
using System;
using System.Collections.Generic;

using N_game;
using N_combat_path;

public class Actor : MonoBehaviour
{
	public static E_team get_enemy_team(E_team team) 
	{
		return team == E_team.player ? E_team.enemy_npc : E_team.player;
	}

    private static readonly string C_ROLE_FIGHTER_SPRITE_NAME = "fighter_icon";

    private static readonly string C_ROLE_ARCHER_SPRITE_NAME = "archer_icon";

    private static readonly string C_ROLE_ROGUE_SPRITE_NAME = "rogue_icon";

    private static readonly string C_ROLE_BRUTE_SPRITE_NAME = "brute_icon";

    private static readonly string C_ROLE_MAGE_SPRITE_NAME = "mage_icon";

    public static string get_role_sprite_name(E_Role role)
    {
        switch (role)
        {
            case E_Role.ER_Fighter: return C_ROLE_FIGHTER_SPRITE_NAME;
            case E_Role.ER_Archer: return C_ROLE_ARCHER_SPRITE_NAME;
            case E_Role.ER_Rogue: return C_ROLE_ROGUE_SPRITE_NAME;
            case E_Role.ER_Brute: return C_ROLE_BRUTE_SPRITE_NAME;
            case E_Role.ER_Mage: return C_ROLE_MAGE_SPRITE_NAME;
            default: return null;
        }
    }

	public static int compare_by_position(Actor a, Actor b)
	{
		Game_Position pos_a = a.get_position();
		Game_Position pos_b = b.get_position();
		
		if (pos_a.x < pos_b.x) return -1;
		if (pos_a.x == pos_b.x) return pos_a.y - pos_b.y;
		return 1;
	}
	
	
	public void initialize(Character_Definition definition, bool do_shallow_initialization = false)
	{
		m_definition = definition;
		
		// Initializing to alive forces all AI to get an initial ActivationState.
		m_is_alive = true;
		
		if(!do_shallow_initialization)
		{
			m_hitpoints = get_max_hitpoints();

			// clean up old instances of the buff controller
			if(m_combat_resource_package != null)
			{
				UnityEngine.Object.DestroyImmediate(m_combat_resource_package);
				m_combat_resource_package = null;
			}

			m_combat_resource_package = UnityEngine.Object.Instantiate(m_combat_resource_package_prefab) as Combat_Resource_Package;
			m_combat_resource_package.transform.parent = this.transform;
		

			refresh_abilities_from_definition();

			// Create and set up the AI controller and add it to the actor
			if(m_ai == null && m_ai_prefab != null)
			{
				GameObject ai_obj 	= (GameObject)GameObject.Instantiate(m_ai_prefab.gameObject);
				ai_obj.transform.parent = transform;
				m_ai = ai_obj.GetComponent<Ai>();
				m_ai.set_actor(this);	
			}
		
		}
		
		

		
		
	}
	
	public void set_name(string name) 
	{ 
		m_name = name;
		this.gameObject.name = name; // make sure it shows up in inspector
	}
	
	public string get_name(){ return m_name;}
	
	public string get_UI_display_name()
	{
		return m_definition.get_UI_display_name();
	}
	
	public void set_position(Game_Position position) 
	{
		m_position = position;
	}
	
	public void commit_position_change(bool is_final_position)
	{
		// notify the model of the new world position
		m_model.set_position(Base_Level.GS().get_world_position(m_position));
		
		// and the event system
		if(Event_System.GS() != null)
		{
			Event_Listener.event_actor_position_modified position_change_event =
				new Event_Listener.event_actor_position_modified((Actor)this, m_position, is_final_position);
			Event_System.GS().notify_actor_position_modified(ref position_change_event);	
		}

		// and the level's volume triggers
		Combat_Path.GS().test_volume_triggers(this);
	}
	
	public Game_Position get_position()
	{
		return m_position;
	}
	
	public void set_facing(E_Direction dir) 
	{
		m_facing = dir;
	}
	
	public E_Direction get_facing()
	{
		return m_facing;
	}
	
	public E_team get_team()
	{
		return m_team;
	}
	
	public bool is_ally(Actor actor)  
	{
		return m_team == actor.get_team();
	}
	public bool is_enemy(Actor actor) 
	{
		return m_team != actor.get_team();
	}
	
	public bool get_requires_fate_step()
	{
		return m_requires_fate_step;
	}
	
	public E_Role get_role()
	{
		return m_role;
	}
	
	public float get_height()
	{
		return 2 * Base_Level.get_block_size().y;
	}
	
	// returns whether or not an attack with targetable_team could
	// reasonably hit the target actor from the source actor.
	static public bool test_targetable_team(Actor source_actor, E_Targetable_Team targetable_team, Actor target_actor)
	{
		// null targets are only hit by neutral attacks
		if(target_actor == null || !target_actor.is_alive())
		{
			if(targetable_team == E_Targetable_Team.none || targetable_team == E_Targetable_Team.any_or_none || 
			   targetable_team == E_Targetable_Team.self_or_none || targetable_team == E_Targetable_Team.other_or_none)
				return true;
			else 
				return false;
		}
	
		// nothing can hit the none 
		if(targetable_team == E_Targetable_Team.none) 
			return false;
		
		// self only attacks can only target one person (by definition)
		if(targetable_team == E_Targetable_Team.self_or_none) 
			if(target_actor != source_actor)
				return false;
		
		// if it needs to be from a different team and it is, then no, return false
		if(targetable_team == E_Targetable_Team.other || targetable_team == E_Targetable_Team.other_or_none) 
			if(target_actor.get_team() == source_actor.get_team())
				return false;
		
		// if it needs to be on the source team but it is not, then return false
		if(targetable_team == E_Targetable_Team.self) 
			if(target_actor.get_team() != source_actor.get_team())
				return false;

		// if we made it through all of those checks AND there's an actor, then that
		// means the actor is valid and we should return true
		return true;
	}

	 // Returns the sprite representing the player's actor
    public Sprite get_portrait_sprite() { 
        return m_portrait_sprite; 
    }
	
	public Actor_Model get_model()
	{
		return m_model;
	}
	
	public void set_model(Actor_Model model)
	{
		m_model = model;
		// Fixes issue with models not being parented under the Cache object.
        // This fixes issue where actor would not correctly pair its active status flag with the activity state of its model.
		if(model != null)
		{
			model.gameObject.transform.parent = gameObject.transform;
			model.gameObject.transform.localPosition = Vector3.zero;
			model.gameObject.transform.localRotation = Quaternion.identity;
			m_model.set_position(Base_Level.GS().get_world_position(m_position));
		}
	}

	
	public Character_Definition get_character_definition()
	{
		return m_definition;
	}
	
	public Ability_Info get_movement_ability_info()
	{
		return m_ability_infos[0];
	}

	public Ability_Info[] get_abilities()
	{
		return m_ability_infos;
	}
	
	public Ability_Info get_local_ability()
	{
		// dont' bother to check actors that aren't part of the game
		if(m_position != Game_Position.INVALID)
		{
			Local_Ability ability = Base_Level.GS().get_local_ability(m_position);
			if(ability != null)
				return ability.get_ability_info();
		}
		
		return null;
	}
	

	
	public Combat_Resource_Package get_combat_resource_package() 
	{
		return m_combat_resource_package;
	}
	
	public bool is_alive()
	{
		return m_is_alive;
	}
	public bool is_killed()
	{
		return m_is_killed;
	}
	
	
	public bool is_overkilled()
	{
		return m_is_overkilled;
	}
	
	public void set_overkilled()
	{
		m_is_overkilled = true;
	}
	
	public int get_health()
	{
		return m_hitpoints;
	}
	
	public void set_health(int health)
	{
		m_hitpoints = health;
	}
	
	public Ai get_ai()
	{
		return m_ai;
	}
	
	public uint get_combo_count()
	{
		return m_combo_count;
	}
	
	public void increment_combo_count()
	{
		m_combo_count += 1;
	}
	
	public uint get_combo_bonus_damage()
	{
		return (uint)m_combo_bonus_damage;
	}
	
	
		
	public uint get_bounce_damage()
	{
		return m_bounce_damage;
	}
	
	public void set_bounce_damage(uint new_damage)
	{
		m_bounce_damage = new_damage;
	}
	
	// Determines the actor's actual max_hit_point value after all buffs, debuffs,
	// and other attribute modifiers are applied.
	// This is the value that should be used to populate HP bars and other effects.
	public int get_max_hitpoints()
	{
		if(m_max_hitpoints != null)
		{
			return m_max_hitpoints.eval();
		}
		else
		{
			return m_default_max_hitpoints;
		}
	}
	
	public void set_max_hitpoints(Scaling_Value new_max_hitpoints)
	{
		m_max_hitpoints = new_max_hitpoints;
	}
	
	public void set_max_hitpoints(int new_max_hitpoints)
	{
		m_max_hitpoints = null;
		m_default_max_hitpoints = new_max_hitpoints;
	}
	
	
	public bool can_move()
	{
		bool rooted = Combat_Path.GS().get_buff_controller().actor_has_buff_category(this, Buff.E_Buff_Category.EBC_Rooted);
		bool stunned = Combat_Path.GS().get_buff_controller().actor_has_buff_category(this, Buff.E_Buff_Category.EBC_Stunned);
		bool is_immoveable = Combat_Path.GS().get_buff_controller().actor_has_buff_category(this, Buff.E_Buff_Category.EBC_Immoveable);
		
		return !rooted && !stunned && !is_immoveable;
	}

	// Can be used by actors performing movement to determine when they should 
	// play a blocked movement animation.
	public bool can_be_moved()
	{
		bool immoveable = Combat_Path.GS().get_buff_controller().actor_has_buff_category(
			this, N_combat_path.Buff.E_Buff_Category.EBC_Immoveable);
		
		return !immoveable;
	}
	
	// Able to use abilities and do things that involve active executions
	public bool can_take_action()
	{
		bool stunned = Combat_Path.GS().get_buff_controller().actor_has_buff_category(this, Buff.E_Buff_Category.EBC_Stunned);
		return !stunned;
	}
	
	public List<N_combat_path.Buff.E_Buff_Category> get_applied_buff_categories()
	{
		return Combat_Path.GS().get_buff_controller().get_applied_buff_categories_for_actor(this);
	}
	
	public void refresh_resources()
	{
		m_combat_resource_package.refresh();
		m_combo_count = 0;
	}
	
	public void end_turn()
	{
	}
	
	public void on_actor_died()
	{
		m_is_killed = true;
		m_model.set_visible(false);
		Particle particle = Particle_Controller.GS().spawn(m_definition.get_death_effect_particle(), this);
		Actor_Model particle_model = particle.GetComponent<Actor_Model>();
		if(!particle_model.get_is_initialized()) 
		{ 
			particle_model.initialize();
		}
		m_temp_model_swap_on_death = m_model;
		m_model = particle_model;
	}
	
	// removes an actor from the game world without actually destroying it
	// this means it could be returned later to the game.
	public void remove_from_game_world()
	{	
		m_is_killed = true;
		m_is_alive = false;
		set_health(0);
		
		Event_Listener.event_actor_removed removed_event = new Event_Listener.event_actor_removed(this);
		Event_System.GS().notify_actor_removed(ref removed_event);
        
		if(m_temp_model_swap_on_death != null)
		{
			if(Platform_Controller.GS().has_platform_at_position(get_position()))
			{
                Platform platform = Platform_Controller.GS().get_platform_at_position(get_position());
                platform.attach_model(m_model.gameObject);
			}	
			m_model = m_temp_model_swap_on_death;
		}
		
		set_position(Game_Position.INVALID);
		m_model.set_visible(false);
		
		// destroy the ai, if we have one
		if(m_ai != null)
		{
			GameObject.Destroy(m_ai.gameObject);
			m_ai = null;
		}
	}
	
	

	/* Ability methods   */
	
	
	// Add the given ability to the next available ability slot
	public void add_ability(Ability_Info ability)
	{
		bool  ability_added = false;
		for(int i = 0; i < m_ability_infos.Length; ++i)
		{
			if(m_ability_infos[i] == null)
			{
				m_ability_infos[i] = ability;
				ability_added = true;
				break;
			}
		}
	}
	
	// Remove all abilities
	public void remove_all_abilities()
	{
		for(int i = 0; i < m_ability_infos.Length; ++i)
		{
			m_ability_infos[i] = null;
		}
	}
	
	// Remove a specific ability
	public void remove_ability(Ability_Info ability)
	{
		if(m_ability_infos != null)
		{
			for(int i = 0; i < m_ability_infos.Length; ++i)
			{
				if(m_ability_infos[i] == ability)
				{
					m_ability_infos[i] = null;
				}
			}
		}
	}
	
	
	public void refresh_abilities_from_definition()
	{
		remove_all_abilities();

		// load regular abilities (in order from deck of abilities
		Ability_Info[] ability_set = m_definition.get_primary_ability_set(false);
		if(ability_set != null)
		{
			for(int i = 0; i < ability_set.Length; i++)
        	{
				if(ability_set[i] != null && ( ability_set[i].get_ability(this) != null || ability_set[i].get_is_visible_in_ability_picker()) )
				{
					add_ability( ability_set[i]  );
				}
			}
		}
	}
	
	public void set_ability_set(Ability_Info[] ability_set)
	{
		for(int i = 0; i < m_ability_infos.Length; ++i)
		{
			m_ability_infos[i] = null;
		}
		
		for(int i = 0; i < ability_set.Length; ++i)
		{
			m_ability_infos[i] = ability_set[i];
		}
	}
	
	
	public void add_source_pre_adjustment_damage_callback(General_Damage_Effect.Adjust_Damage_Callback adc)
	{
		modify_damage_callbacks(ref m_source_pre_adjustment_damage_callbacks, true, adc);
	}
	
	public void remove_source_pre_adjustment_damage_callback(General_Damage_Effect.Adjust_Damage_Callback adc) 
	{
		modify_damage_callbacks(ref m_source_pre_adjustment_damage_callbacks, false, adc);
	}
	
	public void add_source_post_adjustment_damage_callback(General_Damage_Effect.Adjust_Damage_Callback adc)
	{
		modify_damage_callbacks(ref m_source_post_adjustment_damage_callbacks, true, adc);
	}
	
	public void remove_source_post_adjustment_damage_callback(General_Damage_Effect.Adjust_Damage_Callback adc) 
	{
		modify_damage_callbacks(ref m_source_post_adjustment_damage_callbacks, false, adc);
	}
	
	public void add_target_pre_adjustment_damage_callback(General_Damage_Effect.Adjust_Damage_Callback adc) 
	{
		modify_damage_callbacks(ref m_target_pre_adjustment_damage_callbacks, true, adc);
	}
	
	public void remove_target_pre_adjustment_damage_callback(General_Damage_Effect.Adjust_Damage_Callback adc)
	{
		modify_damage_callbacks(ref m_target_pre_adjustment_damage_callbacks, false, adc);
	}
	
	public void add_target_post_adjustment_damage_callback(General_Damage_Effect.Adjust_Damage_Callback adc)
	{
		modify_damage_callbacks(ref m_target_post_adjustment_damage_callbacks, true, adc);
	}
	
	public void remove_target_post_adjustment_damage_callback(General_Damage_Effect.Adjust_Damage_Callback adc)
	{
		modify_damage_callbacks(ref m_target_post_adjustment_damage_callbacks, false, adc);
	}

	public void process_source_pre_adjustment_damage_callbacks(ref Damage_Calculator.Damage_Calculation damage)
	{
		process_damage_adjustment_callbacks(ref damage, m_source_pre_adjustment_damage_callbacks);
	}
	
	public void process_target_pre_adjustment_damage_callbacks(ref Damage_Calculator.Damage_Calculation damage)
	{
		process_damage_adjustment_callbacks(ref damage, m_target_pre_adjustment_damage_callbacks);
	}

	public void process_source_post_adjustment_damage_callbacks(ref Damage_Calculator.Damage_Calculation damage)
	{
		process_damage_adjustment_callbacks(ref damage, m_source_post_adjustment_damage_callbacks);
	}
	
	public void process_target_post_adjustment_damage_callbacks(ref Damage_Calculator.Damage_Calculation damage)
	{
		process_damage_adjustment_callbacks(ref damage, m_target_post_adjustment_damage_callbacks);
	}
	
	private void modify_damage_callbacks(ref SafeModificationList<General_Damage_Effect.Adjust_Damage_Callback> adc_list, 
		bool add_or_remove, General_Damage_Effect.Adjust_Damage_Callback adc)
	{
		if(adc_list == null)
		{
			adc_list = new SafeModificationList<General_Damage_Effect.Adjust_Damage_Callback>();
		}
		
		if(add_or_remove == true)
		{
			adc_list.Add(adc);
		}
		else if(add_or_remove == false)
		{
			adc_list.Remove(adc);
		}
	}
	
	private void process_damage_adjustment_callbacks(ref Damage_Calculator.Damage_Calculation damage, SafeModificationList<General_Damage_Effect.Adjust_Damage_Callback> adc_list)
	{
		if(adc_list == null)
		{
			return;
		}
		
		adc_list.iteration_start();
		while(adc_list.iteration_has_next())
		{
			General_Damage_Effect.Adjust_Damage_Callback adc = adc_list.iteration_next();
			adc(ref damage);
		}
		adc_list.iteration_end();
	}
	

	
	[SerializeField]
	private string				m_name;

	
	[SerializeField]
	private E_team				m_team;
	
	[SerializeField]
	private E_Role				m_role;

	/// The model instance controlling the Actor's visual representation in the scene.
	private Actor_Model			m_model;

	/// The Definition containing the visual and other customizable characteristics for the Actor.
	private Character_Definition m_definition;
	
	// Portrait image which represents the Actor in older battles.
	// This matches the default outfit colors, but is not the same as the outfit the character is currently wearing.
	[SerializeField]
	private Sprite			m_portrait_sprite;
	
	// The Actor's col, row, depth of their current position.
	[SerializeField]
	private Game_Position		m_position;
	
	public int 					m_hitpoints;
	
	private uint				m_combo_count;
	
	
	public E_Direction		m_facing;

	[SerializeField]
	private bool 					m_requires_fate_step = true;
	
	[SerializeField] 
	private int						m_default_max_hitpoints;
	[SerializeField]
	private Scaling_Value			m_max_hitpoints;
	[SerializeField]
	private int						m_combo_bonus_damage;
	
	// the actor is defined for attack purposes by defense types wich are tied to buffs
	public E_Defense_Type[]			m_defensive_types;
	
    [SerializeField] 
	private uint					m_bounce_damage = 5;

	

	/// Prefab instance used when instantiating the Actor's combat handler.
	[SerializeField]
	private Combat_Resource_Package	m_combat_resource_package_prefab;
	
	/// The instance responsible for controlling an Actor's combat abilities and animations.
	private Combat_Resource_Package	m_combat_resource_package;
	
	// List of ability scriptable objects.  
	// First entry is movement ability.
	// Combat abilities are added to the list in order as they are acquired.
    [SerializeField]
	private Ability_Info[]		m_ability_infos;
	
	[SerializeField]
	private Ai					m_ai_prefab;

	/// Instance responsible for controlling the Actor's combat AI, initialized if applicable.
	private Ai 					m_ai;
	
	// true when the actor is on the board
	private bool m_is_alive;


	// true when the actor has been killed
	private bool m_is_killed;
	
	// true when killed and the overkill bonus 
	private bool m_is_overkilled;
	
	// lists of modifier callback functions.
	private SafeModificationList<General_Damage_Effect.Adjust_Damage_Callback> 
		m_source_pre_adjustment_damage_callbacks;
	private SafeModificationList<General_Damage_Effect.Adjust_Damage_Callback> 
		m_source_post_adjustment_damage_callbacks;
	
	private SafeModificationList<General_Damage_Effect.Adjust_Damage_Callback> 
		m_target_pre_adjustment_damage_callbacks;
	private SafeModificationList<General_Damage_Effect.Adjust_Damage_Callback> 
		m_target_post_adjustment_damage_callbacks;
	
	private Actor_Model m_temp_model_swap_on_death;
}
