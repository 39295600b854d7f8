/*
 * Turns criterion text into the ints that criteria compare: attribute names become their string
 * hash code, and values become their parsed int or, when not an integer, their hash code.
 * Criteria_System is a singleton created on the first GS() call.
 */
using UnityEngine;
using N_criteria_interal;
using N_criteria_shared;
using N_dialogue_internal;

namespace N_criteria_system
{
	public class Criteria_System
	{
		private static Criteria_System m_self_reference;
		
		private Criteria_System()
		{
		}
		
		public static Criteria_System GS()
		{
			if( m_self_reference == null )
				m_self_reference = new Criteria_System();
			return m_self_reference;
		}
		
		public attribute_id get_attribute_id( string attribute_name )
		{
			attribute_id attribute_info;
			attribute_info.name_checksum = attribute_name.GetHashCode();
			return attribute_info;
		}
		
		public static int convert_attribute_string_to_data(string attribute_as_string)
		{
			int converted_value;
			
			//if the value isn't an int, hashcode it
			if( !int.TryParse( attribute_as_string, out converted_value ) )
			{
				return attribute_as_string.GetHashCode();
			}
			else
				return converted_value;			
		}
	}
}
