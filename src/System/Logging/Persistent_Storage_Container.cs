namespace N_application {

	/// <summary> What Persistent_Storage saves and loads: a container turns its state into a data store and back. </summary>
	public abstract class Persistent_Storage_Container {

		/// <summary>
		/// What one implementation writes here, its load_from_data must read back.
		/// </summary>
		public abstract Persistent_Storage.Generic_Data_Store get_data_to_persist();

		public abstract bool load_from_data(Persistent_Storage.Generic_Data_Store data);
	}
}
