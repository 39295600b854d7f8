/*
 * Loads translation tables from text resources into a lazily created singleton, keyed by table id
 * and then entry id. Lookups fall back to the id itself. In the file format, a non-comment line
 * starts an entry as its key. Following non-comment lines are joined into its value, and a line
 * beginning with ';' closes the entry. Blank lines are skipped. Each public static method first
 * ensures the instance exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

namespace N_application {
	public class String_Table {

		// Singleton
		private static String_Table m_self_reference;
		private String_Table() {
			m_string_map = new Dictionary<string, Dictionary<string, string>>();
		}
		
		// Initializing methods
		private static void verify_initialization(){
			if(m_self_reference == null){
				m_self_reference = new String_Table();
			}
		}
		
		public static void load_string_table(string table_id, string path){
			verify_initialization();

			Dictionary<string, string> translations = String_Table_Serializer.load_string_table(path);
			// Dictionary.Add throws if table_id is already present, so each id can be loaded only
			// once.
			m_self_reference.m_string_map.Add(table_id, translations);
		}
		
		// Lookup methods
		public static bool contains_entry_for_id(string table_id, string id){
			verify_initialization();
			if(m_self_reference.m_string_map.ContainsKey(table_id)){
				return m_self_reference.m_string_map[table_id].ContainsKey(id);
			}
			return false;
		}

		public static string look_up(string table_id, string id){
			verify_initialization();
			if(contains_entry_for_id(table_id, id)){
				return m_self_reference.m_string_map[table_id][id];
			}
			// A missing table or entry returns the id: look_up("ui", "TITLE") with no such entry
			// yields "TITLE".
			return id;
		}
		
		// Data access methods
		private Dictionary<string, Dictionary<string, string>> m_string_map;
	}
	
	public class String_Table_Serializer {

		public String_Table_Serializer() {}

		private const char COMMENT_DELIMITER = ';';

		public static Dictionary<string, string> load_string_table(string path){
			Dictionary<string, string> result = new Dictionary<string, string> ();

			TextAsset text_asset = null;
			StringReader string_reader = null;
			try{
				text_asset = Resources.Load (path, typeof(TextAsset)) as TextAsset;
				// A missing resource or a duplicate key ends parsing in the catch. The catch
				// discards the error and returns the entries read so far.
				string_reader = new StringReader (text_asset.ToString ());
				string line = null;
				string key = null;
				string current_value = null;
				while ((line = string_reader.ReadLine ()) != null) {

					if(line.Length == 0) continue;
					if(line[0] != ';'){
						if(key == null) {
							key = line;
						}
						else{
							// Continuation lines join with no separator, so "Hello" then "world"
							// become "Helloworld".
							current_value += line;
						}
					}

					// comment indicates we are done reading
					else{
						// An entry is stored only once it has both a key and at least one value
						// line.
						if(key != null && current_value != null){
							result.Add(key, current_value);
							key = null;
							current_value = null;
						}
					}

				}
				// Stores the last entry when the file ends without a closing ';' line.
				if(key != null && current_value != null){
					result.Add(key, current_value);
				}
			}
			catch(Exception e){}
			finally{
				string_reader = null;
				Resources.UnloadAsset (text_asset);
				text_asset = null;
			}
			return result;
		}
	}
}
