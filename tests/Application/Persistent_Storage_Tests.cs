/*
 * Round-trips entries through Persistent_Storage with a test container. Its get_data_to_persist
 * copies its list into a data store, and its load_from_data refills the list from the store's
 * iterator. The tests check what a saved container loads back as, and that loading an erased or
 * never-saved name fails.
 */
using System.Collections.Generic;
using System.IO;
using N_application;
using Xunit;

public class Persistent_Storage_Tests {

	private class Entries_Container : Persistent_Storage_Container {
		public List<KeyValuePair<string, object>> m_entries = new List<KeyValuePair<string, object>>();

		public override Persistent_Storage.Generic_Data_Store get_data_to_persist() {
			Persistent_Storage.Generic_Data_Store data = new Persistent_Storage.Generic_Data_Store();
			foreach (KeyValuePair<string, object> entry in m_entries) {
				data.add_entry(entry.Key, entry.Value);
			}
			return data;
		}

		public override bool load_from_data(Persistent_Storage.Generic_Data_Store data) {
			// The list is cleared first, so after a load it holds just the stored entries, in the
			// order the iterator gives them.
			m_entries.Clear();
			Persistent_Storage.Generic_Data_Store.Iterator iterator = data.get_iterator();
			while (iterator.is_finished() == false) {
				Persistent_Storage.Data_Entry entry = iterator.get_next_entry();
				m_entries.Add(new KeyValuePair<string, object>(entry.name, entry.value));
			}
			// The result is whether the store held loaded data.
			return data.is_initialized();
		}
	}

	[Fact]
	public void saved_entries_load_back_as_text_in_order_with_nulls_and_multiline_values() {
		Test_Setup.ensure();
		Entries_Container saved = new Entries_Container();
		saved.m_entries.Add(new KeyValuePair<string, object>("count", 3));
		saved.m_entries.Add(new KeyValuePair<string, object>("flag", true));
		saved.m_entries.Add(new KeyValuePair<string, object>("nothing", null));
		saved.m_entries.Add(new KeyValuePair<string, object>("line", "first\r\nsecond"));
		Assert.True(Persistent_Storage.save("round_trip", saved));

		Entries_Container loaded = new Entries_Container();
		Assert.True(Persistent_Storage.load("round_trip", loaded));
		Assert.Equal(new[] { "count", "flag", "nothing", "line" }, loaded.m_entries.ConvertAll(e => e.Key));
		// Values come back as text: 3 becomes "3" and true becomes "True", while null stays null
		// and the CR LF inside the last value survives.
		Assert.Equal(new object[] { "3", "True", null, "first\r\nsecond" }, loaded.m_entries.ConvertAll(e => e.Value));

	}

	[Fact]
	public void loading_an_erased_or_missing_container_fails_and_leaves_it_untouched() {
		Test_Setup.ensure();
		Entries_Container saved = new Entries_Container();
		saved.m_entries.Add(new KeyValuePair<string, object>("a", 1));
		Persistent_Storage.save("to_erase", saved);
		Persistent_Storage.erase("to_erase");

		Entries_Container loaded = new Entries_Container();
		loaded.m_entries.Add(new KeyValuePair<string, object>("kept", 2));
		Assert.False(Persistent_Storage.load("to_erase", loaded));
		Assert.False(Persistent_Storage.load("never_saved", loaded));
		// The kept entry still being the only one shows that neither failed load replaced the
		// list.
		Assert.Single(loaded.m_entries);
	}
}
