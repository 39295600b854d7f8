/*
 * Checks a hierarchical State_Machine using a small tree of states that write every lifecycle call
 * and every event into one shared list. Assertions then compare the exact order of those calls.
 * build makes a fresh tree for each test. Each test clears the list after its setup, so only the
 * step under test is compared.
 */
using System.Collections.Generic;
using N_application;
using Xunit;

public class State_Machine_Tests {

	/// <summary>
	/// The fixed type 7 is the trailing "7" in each logged event line.
	/// </summary>
	private struct Test_Event : State_Machine_Event {
		public int type() { return 7; }
	}

	/// <summary>
	/// Each override adds one log line. on_event returns m_consumes_events, and the machine uses
	/// that result to decide whether the event travels further up the tree.
	/// </summary>
	private class Recording_State : State {
		public Recording_State(string name, List<string> log, bool consumes_events = false) {
			m_name = name;
			m_log = log;
			m_consumes_events = consumes_events;
		}

		/// <summary>
		/// The args are added after a space only when they are non-null. For example,
		/// go_to_state(..., "args") logs "enter root args", while a call without args logs just
		/// "enter root".
		/// </summary>
		protected override void on_enter(object args = null) { m_log.Add("enter " + m_name + (args == null ? "" : " " + args)); }
		protected override void start() { m_log.Add("start " + m_name); }
		public override void on_exit() { m_log.Add("exit " + m_name); }
		public override bool on_event(State_Machine_Event sm_event, object args = null) {
			m_log.Add("event " + m_name + " " + sm_event.type());
			return m_consumes_events;
		}

		private string m_name;
		private List<string> m_log;
		private bool m_consumes_events;
	}

	private class Root_State : Recording_State { public Root_State(List<string> log) : base("root", log) {} }
	/// <summary>
	/// Menu_State is the only state that consumes events, so bubbling stops at menu and never
	/// reaches root while menu is active.
	/// </summary>
	private class Menu_State : Recording_State { public Menu_State(List<string> log) : base("menu", log, true) {} }
	private class Menu_Detail_State : Recording_State { public Menu_Detail_State(List<string> log) : base("detail", log) {} }
	private class Play_State : Recording_State { public Play_State(List<string> log) : base("play", log) {} }

	/// <summary>
	/// The tree is root with children menu and play, and detail under menu. All children are
	/// attached before set_root.
	/// </summary>
	private static State_Machine build(List<string> log) {
		State_Machine machine = new State_Machine();
		Root_State root = new Root_State(log);
		Menu_State menu = new Menu_State(log);
		menu.add_child(new Menu_Detail_State(log));
		root.add_child(menu);
		root.add_child(new Play_State(log));
		machine.set_root(root);
		return machine;
	}

	[Fact]
	public void going_to_a_nested_state_enters_its_ancestors_and_starts_them_on_the_next_update() {
		List<string> log = new List<string>();
		State_Machine machine = build(log);

		// Entering detail from nothing enters root, then menu, then detail, and passes the same
		// args to each. No start is logged yet.
		machine.go_to_state(typeof(Menu_Detail_State), "args");
		Assert.Equal(new[] { "enter root args", "enter menu args", "enter detail args" }, log);
		Assert.True(machine.is_state_type_active(typeof(Menu_State)));
		Assert.False(machine.is_state_type_active(typeof(Play_State)));

		log.Clear();
		// After two updates, each of the three states has logged start exactly once, root first.
		machine.update();
		machine.update();
		Assert.Equal(new[] { "start root", "start menu", "start detail" }, log);
	}

	[Fact]
	public void moving_to_a_sibling_branch_exits_the_old_branch_deepest_first_and_keeps_the_shared_root() {
		List<string> log = new List<string>();
		State_Machine machine = build(log);
		machine.go_to_state(typeof(Menu_Detail_State));
		log.Clear();

		// Leaving detail for play exits the states deepest first up to root, the shared ancestor.
		// Root is neither exited nor entered again.
		machine.go_to_state(typeof(Play_State));
		Assert.Equal(new[] { "exit detail", "exit menu", "enter play" }, log);
		Assert.True(machine.is_state_type_active(typeof(Root_State)));
		Assert.False(machine.is_state_type_active(typeof(Menu_Detail_State)));
	}

	[Fact]
	public void events_bubble_from_the_deepest_state_up_until_one_consumes_them() {
		List<string> log = new List<string>();
		State_Machine machine = build(log);
		machine.go_to_state(typeof(Menu_Detail_State));
		log.Clear();

		// detail returns false, so the event moves on to menu. menu returns true, so root is never
		// called.
		machine.fire_event(new Test_Event());
		Assert.Equal(new[] { "event detail 7", "event menu 7" }, log);

		machine.go_to_state(typeof(Play_State));
		log.Clear();
		// play does not consume the event, so it reaches root. root also returns false, and
		// nothing is above it.
		machine.fire_event(new Test_Event());
		Assert.Equal(new[] { "event play 7", "event root 7" }, log);
	}
}
