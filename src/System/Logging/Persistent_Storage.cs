/*
 * Saves and loads named key/value containers as text files in a persist folder under Unity's
 * persistent data path. save asks the container for a Generic_Data_Store and writes a UTC
 * timestamp line followed by one "name $ value |" line per entry. load parses such a file back
 * into a fresh store, stamps it with the saved time and hands it to the container's
 * load_from_data. Failures are reported as false rather than thrown. The iterator walks entries in
 * insertion order, with typed getters that parse the stored strings.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

namespace N_application {
	
	public static class Persistent_Storage {

		// Base folder is created when dumping state
		private static string C_PERSISTENT_STORAGE_PATH = Application.persistentDataPath + "/persist/";
		
		/// <summary>
		/// With these, name "hp" and value 10 are written as "hp $ 10 |" followed by CRLF.
		/// </summary>
		private static readonly string C_MIDLINE_DELIMITER = " $ ";
		private static readonly string C_ENDLINE_DELIMITER = " |";
		private static readonly string C_NEWLINE = "\r\n";

		/// <summary>
		/// Null values are written as this marker, and on load a stored value equal to it becomes
		/// null again.
		/// </summary>
		private static readonly string NULL_VALUE = "<NULL>";

		private static string VALID_CONTAINER_NAME_CHARACTERS = "_0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";


		#region PUBLIC_METHODS
		public static bool save(string container_name, Persistent_Storage_Container container){
			Stream output_stream = null;
			StreamWriter output_stream_writer = null;
			bool return_value = true;
			try{

				// If the folder does not exist, then create it
				if(Directory.Exists(C_PERSISTENT_STORAGE_PATH) == false){
					Directory.CreateDirectory(C_PERSISTENT_STORAGE_PATH);
				}
				
				try{
					// FileMode.Create truncates any existing file, so a failed write can leave a
					// partial file behind.
					output_stream = File.Open (C_PERSISTENT_STORAGE_PATH + container_name, FileMode.Create);
					output_stream_writer = new StreamWriter (output_stream);

					DateTime now = DateTime.Now;
					// ToBinary on the UTC time round-trips through DateTime.FromBinary in load.
					long now_64 = now.ToUniversalTime().ToBinary();
					output_stream_writer.Write(now_64.ToString() + C_NEWLINE);

					Generic_Data_Store container_data = container.get_data_to_persist ();
					Generic_Data_Store.Iterator data_iterator = container_data.get_iterator();
					while(data_iterator.is_finished() == false){
						Data_Entry data;
						data = data_iterator.get_next_entry();
						
						string temp = data.name + C_MIDLINE_DELIMITER;
						if(data.value == null){
							temp += NULL_VALUE;
						}
						else{
							string data_to_string = data.value.ToString();
							temp += data_to_string;
						}
						temp += C_ENDLINE_DELIMITER + C_NEWLINE;
						output_stream_writer.Write(temp);
					}
					
					output_stream_writer.Flush();
				} 
				catch(Exception e){
					return_value = false;
				}
				finally{
					if(output_stream_writer != null){
						output_stream_writer.Close();
					}
					if(output_stream != null){
						output_stream.Close();
					}
				}
			}
			catch(Exception e){
				return_value = false;
			}

			return return_value;
		}

		public static void erase(string container_name){
			try{
				if (Directory.Exists (C_PERSISTENT_STORAGE_PATH) == true) {
					string path_to_container = Path.Combine(C_PERSISTENT_STORAGE_PATH, container_name);
					// Deleting a file that does not exist does not throw, and any other error is
					// swallowed.
					File.Delete(path_to_container);
				}
			}
			catch(Exception e){

			}
		}

		public static bool load(string container_name, Persistent_Storage_Container container){
			try{
				if(Directory.Exists (C_PERSISTENT_STORAGE_PATH) == true){
					string path_to_container = Path.Combine(C_PERSISTENT_STORAGE_PATH, container_name);
					if(File.Exists(path_to_container) == true){
						Stream input_stream = null;
						StreamReader input_stream_reader = null;
						
						DateTime last_persisted_date = DateTime.MinValue;
						Generic_Data_Store container_data = new Generic_Data_Store();
						string[] split_strings = {C_MIDLINE_DELIMITER};
						try{
							input_stream = File.Open(path_to_container, FileMode.Open);
							input_stream_reader = new StreamReader(input_stream);
							
							// The timestamp line is optional, and an empty one leaves
							// DateTime.MinValue. A malformed one throws into the inner catch,
							// which stops reading.
							if(!input_stream_reader.EndOfStream){
								string date_as_string = input_stream_reader.ReadLine();
								if(string.IsNullOrEmpty(date_as_string) == false){
									
									long date_as_64 = Int64.Parse(date_as_string);
									last_persisted_date = DateTime.FromBinary(date_as_64);
								}
							}
							
							string buffer = string.Empty;
							// ReadLine strips line breaks, so lines without " |" get CRLF added
							// back and keep accumulating until one does. Lines "note $ a" and "b
							// |" become name "note" with value "a" CRLF "b". Text after " |" on
							// that line is dropped.
							while(!input_stream_reader.EndOfStream){
								buffer += input_stream_reader.ReadLine();
								int index = buffer.IndexOf(C_ENDLINE_DELIMITER);
								if(index == -1){
									buffer += C_NEWLINE;
								}
								else{
									string temp = buffer.Remove(index);
									string[] data = temp.Split(split_strings, StringSplitOptions.RemoveEmptyEntries);
									// A line with no value yields an empty string. With
									// RemoveEmptyEntries, a line like " $ x" yields the name "x"
									// and an empty value.
									string value = data.Length > 1 ? data[1] : string.Empty;
									
									if(value == NULL_VALUE){
										container_data.add_entry(data[0], null);
									}
									else{
										container_data.add_entry(data[0], value);
									}
									buffer = string.Empty;
								}
							}
						}
						catch(Exception e){
						}
						finally{
							if(input_stream_reader != null){
								input_stream_reader.Close();
							}
							if(input_stream != null){
								input_stream.Close();
							}
						}
						container_data.set_time_last_persisted(last_persisted_date);
						// The container's own result decides success.
						return container.load_from_data(container_data);
					}
				}
			}
			catch(Exception e){}

			// Reached when the folder or file is missing or an exception escaped.
			return false;
		}
		#endregion

		#region IO_METHODS
		private static bool is_valid_container_name(string container_name){
			for(int i = 0; i < container_name.Length; ++i){
				bool was_valid = false;
				for(int j = 0; j < VALID_CONTAINER_NAME_CHARACTERS.Length; ++j){
					// Each character must appear in the allowed set, and an empty name passes.
					if(VALID_CONTAINER_NAME_CHARACTERS.IndexOf(container_name[i]) != -1){
						was_valid = true;
						break;
					}
				}
				if(was_valid == false){
					return false;
				}
			}
			return true;
		}
		#endregion

		public struct Data_Entry{
			public Data_Entry(string name, object value){
				this.name = name;
				this.value = value;
			}
			public string name;
			public object value;
		}
		
		/// <summary>
		/// A struct that holds its list by reference. Copies made after the first add_entry share
		/// entries, but a copy taken while the list is still null does not see later additions.
		/// </summary>
		public struct Generic_Data_Store{

			private List<Data_Entry> m_data;
			private System.DateTime m_time_last_persisted;

			public System.DateTime get_time_last_persisted(){
				return m_time_last_persisted;
			}

			public void set_time_last_persisted(System.DateTime time_last_persisted){
				m_time_last_persisted = time_last_persisted;
			}

			public bool is_initialized(){
				// Also false for an allocated but empty list.
				return m_data != null && m_data.Count > 0;
			}
			
			public uint get_entry_count(){
				if(m_data != null){
					return (uint)m_data.Count;
				}
				return 0;
			}
			
			public void add_entry(string name, object value){
				if(m_data == null){
					m_data = new List<Data_Entry>();
				}
				m_data.Add(new Data_Entry(name, value));
			}
			
			public void add_data_store(Generic_Data_Store new_store){
				if(m_data == null){
					m_data = new List<Data_Entry>();
				}
				
				Iterator iter = new_store.get_iterator();
				while(iter.is_finished() == false){
					Data_Entry entry = iter.get_next_entry();
					add_entry(entry.name, entry.value);
				}
			}
			
			public Iterator get_iterator(){
				return new Iterator(this);
			}
			
			
			public struct Iterator{
				public Iterator(Generic_Data_Store data_store){
					m_index = -1;
					m_data_store = data_store;
				}
				
				public bool is_finished(){
					// The index starts at -1, so with three entries the iterator is finished after
					// three get_next calls. Check this before each get_next, because reading past
					// the end throws.
					return m_data_store.m_data == null || m_index >= (m_data_store.m_data.Count - 1);
				}
				
				public Data_Entry get_next_entry(){
					++m_index;
					return m_data_store.m_data[m_index];
				}
				
				public bool get_next_value_bool(){
					++m_index;
					bool return_value = false;
					try{
						// Only a FormatException becomes false. A non-string or null value, or a
						// failing cast, still throws.
						return_value = bool.Parse((string)m_data_store.m_data[m_index].value);
					}catch(FormatException e){
					}
					return return_value;
				}
				
				public int get_next_value_int(){
					++m_index;
					int return_value = 0;
					try{
						// Unparsable text gives 0. Overflow and other exceptions are not caught.
						return_value = int.Parse((string)m_data_store.m_data[m_index].value);
					}catch(FormatException e){
					}
					return return_value;
				}
				
				public uint get_next_value_uint(){
					++m_index;
					uint return_value = 0;
					try{
						return_value = uint.Parse((string)m_data_store.m_data[m_index].value);
					}catch(FormatException e){
					}
					return return_value;
				}
				
				public string get_next_value_string(){
					++m_index;
					string return_value = null;
					try{
						// Returns null for entries loaded from the NULL marker.
						return_value = (string)m_data_store.m_data[m_index].value;
					}catch(FormatException e){
					}
					return return_value;
				}

				public object get_next_value(){
					++m_index;
					return m_data_store.m_data[m_index].value;
				}

				private int m_index;
				Generic_Data_Store m_data_store;
			}
		}

	}
}
