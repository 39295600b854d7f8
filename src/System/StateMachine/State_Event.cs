/*
 * Events passed to State_Machine.fire_event, identified by an integer type().
 */
namespace N_application {
	public interface State_Machine_Event{
		int type();
	}
}
