using UnityEngine;
using System.Collections.Generic;

namespace N_application{
	
	public abstract class State {

		#region CONSTRUCTORS
		public State(){
			m_children = new List<State> ();
			m_parent = null;
			m_is_started = false;
		}
		
		public State(State_Machine state_machine) : this(){
			m_state_machine = state_machine;
		}
		#endregion

		public bool get_is_started(){
			return m_is_started;
		}

		/// <summary> Add the specified state. </summary>
		/// <param name="state"> The state to add.</param>
		public void add_child(State state){
			m_children.Add(state);
			state.m_parent = this;
		}

		protected virtual void on_enter(object args = null){}
		public void on_enter_wrapper(object args = null){
			m_is_started = false;
			on_enter(args);
		}
		
		protected virtual void start(){}
		public void start_wrapper(){
			start ();
			m_is_started = true;
		}

		/// <summary> Polled once per cycle to update the state. </summary>
		public virtual void update(){}

		/// <summary> Optionally consume the specified state machine event.</summary>
		/// <param name="state_machine_event"> The event to be delt with, no action by default.</param>
		/// <returns> True if the event was handled and should not be broadcast to other states, false otherwise.</returns>
		public virtual bool on_event(State_Machine_Event sm_event, object args = null) {
			return false;
		}

		/// <summary> When the state is deactivated, this method is called. </summary>
		public virtual void on_exit(){}


		#region DATA
		public List<State> m_children;
		public State m_parent;

		protected State_Machine m_state_machine;
		private bool m_is_started;
		#endregion
	}
}
