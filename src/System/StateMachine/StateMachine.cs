using UnityEngine;
using System.Collections.Generic;

namespace N_application{

	public class State_Machine {

		#region CONSTRUCTIONS
		public State_Machine(){
			m_root = null;
			m_active_states = new List<State> ();
		}
		#endregion

		public void set_root(State state){
			m_root = state;
		}

		public bool is_state_type_active(System.Type state_type) {
			for(int i = m_active_states.Count - 1; i >= 0; --i) {
				if(state_type.IsInstanceOfType(m_active_states[i])) {
					return true;
				}
			}
			return false;
		}

		/// <summary>  Polled once per cycle to update the state of the machine. </summary>
		public void update(){
			for (int i = 0; i < m_active_states.Count; ++i) {
				if (m_active_states[i].get_is_started() == false) {
					m_active_states[i].start_wrapper();
				}
				m_active_states[i].update ();
			}
		}

		// Fire events down each child until the bottom of the tree is reached or an event is expressly stopped from firing
		public void fire_event(State_Machine_Event sm_event, object args = null){
			for(int i = m_active_states.Count - 1; i >= 0; --i){
				bool was_consumend = m_active_states[i].on_event(sm_event, args);
				if(was_consumend == true) {
					break;
				}
			}
		}

		// Check to see if the desired state is under the current state
		//   If so then go down the path till we get there.
		//   If not then we need to exit down the path till we exit out to the parent level.
		//   Currently active and target state are in seperate state "regions"
		public void go_to_state(System.Type state_type, object args = null){
			List<State> next_active_states = new List<State>();
			List<State> to_remove = new List<State> ();
			Stack<State> frontier = new Stack<State>();
			frontier.Push (m_root);
			while(frontier.Count > 0) {
				State state = frontier.Pop();
				// Remove any states that will end up being orphans in the next state
				to_remove.Clear();
				for(int i = 0; i < next_active_states.Count; ++i) {
					State next_active_state = next_active_states[i];
					if(IsChildOf(next_active_state, state) == false) {
						to_remove.Add(next_active_state);
					}
				}
				for(int i = 0; i < to_remove.Count; ++i) {
					next_active_states.Remove(to_remove[i]);
				}
				// Consider if the next state is under this branch, if it is, stop traversing now
				//   but collect the nodes on the way up
				next_active_states.Add(state);
				if (state.GetType().Equals(state_type)) {
					break;
				}
				for(int i = 0; i < state.m_children.Count; ++i) {
					frontier.Push(state.m_children[i]);
				}
			}

			frontier.Clear();

			// Shut down any states that are now inactive
			for(int i = m_active_states.Count - 1; i >= 0; --i) {
				if(next_active_states.IndexOf(m_active_states[i]) == -1) {
					m_active_states[i].on_exit();
					m_active_states.RemoveAt(i);
				}
				else {
					next_active_states.Remove(m_active_states[i]);
				}
			}
			// Enter any inactive states that are now active
			for(int i = 0; i < next_active_states.Count; ++i) {
				next_active_states[i].on_enter_wrapper(args);
				m_active_states.Add(next_active_states[i]);
			}
		}

		private bool IsChildOf(State parent, State test) {
			if(parent == test) {
				return true;
			}
			for(State test_parent = test.m_parent; test_parent != null; test_parent = test_parent.m_parent) {
				if(test_parent == parent) {
					return true;
				}
			}
			return false;
		}


		#region DATA
		private State m_root;
		private List<State> m_active_states;
		#endregion
	}
}
