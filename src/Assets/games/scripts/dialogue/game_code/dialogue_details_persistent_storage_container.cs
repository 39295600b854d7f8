/*
 * Saves and restores the dialogue detail state: the detail list of a detail manager and an
 * optional in-progress dialogue chunk with its own details. Before a save, a caller hands in the
 * manager through store_detail_manager and sets m_active_chunk. get_data_to_persist then writes
 * the chunk block followed by the manager's details as one flat sequence of entries.
 * load_from_data reads that sequence back in the same order, because the iterator is purely
 * positional. After a load, push_data installs a manager built from the restored one into the
 * dialogue resolution system.
 */
using UnityEngine;
using System.Collections.Generic;
using N_criteria_shared;
using N_detail_manager;
using N_dialogue_internal;
using N_dialogue_resolution;

namespace N_game
{
	public class Dialogue_Details_Persistent_Storage_Container : N_application.Persistent_Storage_Container
	{
		public dialogue_chunk m_active_chunk;
		
		private struct Dialogue_Details_Persistent_Data
		{
			public Dialogue_Details_Persistent_Data(detail_manager detail_manager)
			{
				m_detail_manager = detail_manager;
			}
			
			public detail_manager m_detail_manager;
		}
		
		Dialogue_Details_Persistent_Data m_data;
		
		public Dialogue_Details_Persistent_Storage_Container()
		{
			m_data.m_detail_manager = null;
			m_active_chunk = null;
		}
		
		#region persistence code
		
		private static readonly string COUNT = "count";
		
		private static readonly string DIALOGUE_LINE_STORED = "dialogue_line_stored";
		
		private static readonly string DIALOGUE_LINE_SPEAKER = "dialogue_line_speaker";
		
		private static readonly string DIALOGUE_LINE_TEXT = "dialogue_line_text";
		
		private static readonly string DETAIL_COUNT = "dialogue_line_detail_count";
		
		private static readonly string ATTRIBUTE = "attribute";
		
		private static readonly string VALUE = "value";
		
		private static readonly string TEMPORARY = "temp";
		
		private void write_dialogue_chunk( ref N_application.Persistent_Storage.Generic_Data_Store data )
		{
			if( m_active_chunk == null )
			{
				data.add_entry( DIALOGUE_LINE_STORED, false );
				return;
			}
			
			data.add_entry( DIALOGUE_LINE_STORED, true );
			// Writes a flag, then, only when a chunk is set, the speaker, the text, a detail count
			// and three entries per detail. For example, a chunk with 2 details produces 1 + 2 + 1
			// + 6 = 10 entries.
			data.add_entry( DIALOGUE_LINE_SPEAKER, m_active_chunk.m_speaker );
			data.add_entry( DIALOGUE_LINE_TEXT, m_active_chunk.m_dialogue );
			
			int detail_count = m_active_chunk.m_details_to_set.get_details().Count;
			data.add_entry( DETAIL_COUNT, detail_count );
			foreach( detail temp_detail in m_active_chunk.m_details_to_set.get_details() )
			{
				data.add_entry( ATTRIBUTE, temp_detail.get_attribute_id().name_checksum );
				data.add_entry( VALUE, temp_detail.get_value() );
				data.add_entry( TEMPORARY, temp_detail.get_temporary() );
			}
		}
		
		/// <summary>
		/// Consumes exactly the layout that write_dialogue_chunk produces. When the flag is false
		/// nothing more is read and m_active_chunk keeps its current value, which is null in a
		/// freshly constructed container.
		/// </summary>
		private void read_dialogue_chunk( ref N_application.Persistent_Storage.Generic_Data_Store.Iterator iterator )
		{
			bool dialogue_line_stored = iterator.get_next_value_bool();
			if( dialogue_line_stored )
			{
				// The constructor argument is empty because the speaker and the text are
				// overwritten straight from the stream.
				m_active_chunk = new dialogue_chunk( string.Empty );
				m_active_chunk.m_speaker = iterator.get_next_value_string();
				m_active_chunk.m_dialogue = iterator.get_next_value_string();
				
				int detail_count = iterator.get_next_value_int();
				for( int i = 0; i < detail_count; i++ )
				{
					int a = iterator.get_next_value_int();
					int v = iterator.get_next_value_int();
					bool t = iterator.get_next_value_bool();
					m_active_chunk.m_details_to_set.copy_detail( a, v, t );
				}
			}
		}
		
		public override N_application.Persistent_Storage.Generic_Data_Store get_data_to_persist()
		{
			N_application.Persistent_Storage.Generic_Data_Store data = new N_application.Persistent_Storage.Generic_Data_Store();
			
			write_dialogue_chunk( ref data );
			
			// store_detail_manager must have been called first, since the constructor leaves the
			// manager null.
			List<detail> detail_list = m_data.m_detail_manager.get_details();
			data.add_entry( COUNT, detail_list.Count );
			foreach( detail temp_detail in detail_list )
			{
				data.add_entry( ATTRIBUTE, temp_detail.get_attribute_id().name_checksum );
				data.add_entry( VALUE, temp_detail.get_value() );
				data.add_entry( TEMPORARY, temp_detail.get_temporary() );
			}
			
			return data;
		}
		
		/// <summary>
		/// An uninitialized store returns false without changing any state. Otherwise the chunk
		/// block is read first, because it was written first, and the details fill a newly created
		/// manager.
		/// </summary>
		public override bool load_from_data( N_application.Persistent_Storage.Generic_Data_Store data )
		{
			if( !data.is_initialized() )
			{
				return false;
			}
			
			N_application.Persistent_Storage.Generic_Data_Store.Iterator iterator = data.get_iterator();
			
			m_data = new Dialogue_Details_Persistent_Data();
			
			read_dialogue_chunk( ref iterator );
			
			m_data.m_detail_manager = new detail_manager();
			
			int detail_count = iterator.get_next_value_int();
			for( int i = 0; i < detail_count; i++ )
			{
				int a = iterator.get_next_value_int();
				int v = iterator.get_next_value_int();
				bool t = iterator.get_next_value_bool();
				m_data.m_detail_manager.copy_detail( a, v, t );
			}
			
			return true;
		}

		#endregion
		
		/// <summary>
		/// Keeps the reference that was passed in, so later changes to that manager show up in the
		/// next save.
		/// </summary>
		public void store_detail_manager( detail_manager current_detail_manager )
		{
			m_data = new Dialogue_Details_Persistent_Data( current_detail_manager );
		}
		
		public void push_data()
		{
			// Gives the system a new detail_manager constructed from the stored one, not the
			// stored instance itself.
			dialogue_resolution_system.GS().set_detail_manager( new detail_manager( m_data.m_detail_manager ) );
		}
	}
}
