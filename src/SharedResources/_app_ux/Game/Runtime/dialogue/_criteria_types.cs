/*
 * Holds one dialogue detail as an attribute checksum, an int value and a temporary flag, and can
 * be built from an id, from a String_Detail, or as a copy of another detail.
 */
using System.IO;

namespace N_criteria_shared
{
	public class detail
	{
		private attribute_id m_attribute_id;
		//these need to have data types that can't be changed to eliminate boxing, hence the type int
		private int m_data;
		private bool m_temporary = true;
		
		public detail( attribute_id id )
		{
			m_attribute_id = id;
			m_data = 0;
			m_temporary = true;
		}
		
		public detail( String_Detail string_detail )
		{
			// Only the hash code of the attribute name is kept, and the criteria system turns the
			// string value into an int.
			m_attribute_id.name_checksum = string_detail.m_attribute.GetHashCode();
			m_data = N_criteria_system.Criteria_System.convert_attribute_string_to_data( string_detail.m_value );
			m_temporary = string_detail.get_temporary_as_bool();
		}
		
		public detail( detail other_detail )
		{
			m_attribute_id = other_detail.m_attribute_id;
			
			m_data = other_detail.m_data;
			
			m_temporary = other_detail.m_temporary;
		}
		
		public attribute_id get_attribute_id()
		{
			return m_attribute_id;
		}
		
		public bool get_temporary()
		{
			return m_temporary;
		}
		
		public void set_value( int new_value )
		{
			m_data = new_value;
		}

		public void set_temporary( bool new_temporary_value )
		{
			m_temporary = new_temporary_value;
		}
		
		public int get_value()
		{
			return m_data;
		}
		
		/// <summary>
		/// Writes the checksum, the value and the temporary flag as three lines, in that order.
		/// </summary>
		public void save( StreamWriter writer )
		{
			writer.WriteLine( m_attribute_id.name_checksum );
			writer.WriteLine( m_data );
			writer.WriteLine( m_temporary );
		}

		public override string ToString()
		{
			return ( string.Empty + m_attribute_id.name_checksum + " -- " + m_data + " -- " + m_temporary );
		}
	}
}
