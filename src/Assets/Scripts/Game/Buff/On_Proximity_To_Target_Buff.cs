/*
 * Keeps a second buff on the buff actor while it is within a rectilinear distance of a living
 * actor that is found by name when the buff is applied. The distance is retested when either of
 * the two actors spawns or finishes a move, and for every listed actor at each turn start. When
 * the named actor dies, the granted buff is dropped. The granted instance's handle is saved and
 * read back, then resolved by fix_up_buff_references after the load, so that remove_IMPL can still
 * find it.
 */
using UnityEngine;
using static N_application.Persistent_Storage;
using N_game;
using N_combat_path;

public class On_Proximity_To_Target_Buff : Buff
{
    [SerializeField] private string m_target_actor_name;
    [SerializeField] private int m_allowable_distance;
    [SerializeField] private Buff m_buff_to_apply;

    /// <summary>
    /// Looked up by name in apply_IMPL; while it is null, the proximity test and the death handler
    /// do nothing.
    /// </summary>
    private Actor m_target_actor;
    private Buff m_buff_instance;
    private uint m_reference_buff_handle;
    
    // data entries
    private static readonly string BUFF_REFERENCE = "reference";
    
    protected override void apply_IMPL()
    {
        m_target_actor = Combat_Path.GS().find_actor_by_name(m_target_actor_name);
        m_buff_instance = null;
    }

    protected override void remove_IMPL ()
    {
        reset_instance_buff();
    }
    
    public override bool requires_special_save_data() { return true; }
    public override void store_state_data(ref Generic_Data_Store data_store) {
        data_store.add_entry(BUFF_REFERENCE, (m_buff_instance != null) ? m_buff_instance.get_unique_handle() : uint.MaxValue);
    }
    
    public override void load_state_data(Generic_Data_Store.Iterator data_iterator)
    {
        m_reference_buff_handle = data_iterator.get_next_value_uint();
    }
    
    public override void fix_up_buff_references (Buff_Controller controller) {
        m_buff_instance = controller.get_buff_for_handle(m_reference_buff_handle);
    }
    
    public override void notify_begin_turn(ref Event_Listener.event_begin_turn ebt)
    {
        // Every actor is passed in, but perform_proximity_test ignores all actors except the buff
        // actor and the target. The same pair is therefore tested up to twice, with the same
        // result.
        foreach (Actor actor in Combat_Path.GS().get_actor_list()) {
            perform_proximity_test(actor);
        }
    }

    public override void notify_actor_spawned(ref Event_Listener.event_actor_spawned eas)
    {
        // Spawns of any actor arrive here; the filter in perform_proximity_test discards the
        // unrelated ones.
        perform_proximity_test(eas.actor);
    }

    public override void notify_actor_position_modified (ref Event_Listener.event_actor_position_modified eapm)
    {
        if (eapm.is_final_position) {
            perform_proximity_test(eapm.actor);
        }
    }

    public override void notify_actor_died (ref Event_Listener.event_actor_died ead)
    {
        // The granted buff is removed at once, because later tests return early for a dead target
        // and would not take it off.
        if (m_target_actor != null && m_target_actor == ead.target) {
            reset_instance_buff();
        }
    }

    private void perform_proximity_test(Actor test_actor)
    {
        if (m_target_actor != null && m_target_actor.is_alive()) {
            // A move by either actor can change the distance between them.
            if (m_buff_actor == test_actor || m_target_actor == test_actor) {
                int distance = Game_Position.RectilinearDistance(m_buff_actor.get_position(), m_target_actor.get_position());

                // The bound is inclusive: a distance of 3 with an allowance of 3 counts as in
                // range.
                bool within_proximity = distance <= m_allowable_distance;
                if (within_proximity && m_buff_instance == null) {
                    m_buff_instance = Combat_Path.GS().get_buff_controller().apply_buff(m_buff_to_apply, m_source_actor, m_buff_actor);
                }
                else if (!within_proximity && m_buff_instance != null) {
                    Combat_Path.GS().get_buff_controller().remove_buff(m_buff_instance);
                    m_buff_instance = null;
                }
            }
        }
    }

    private void reset_instance_buff()
    {
        if (m_buff_instance != null) {
            Combat_Path.GS().get_buff_controller().remove_buff(m_buff_instance);
            m_buff_instance = null;
        }
    }
}
