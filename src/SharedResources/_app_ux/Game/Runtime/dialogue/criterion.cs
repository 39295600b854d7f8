/*
 * A Criterion tests a single detail: it holds an attribute checksum, an operation and an int
 * operand, and resolve_relevant_detail compares the operand with the detail's value. It is built
 * either from a loaded String_Criterion, with the name hashed and the value parsed or hashed
 * through Criteria_System, or from an attribute id, with check() setting the operation and operand
 * afterwards.
 */
using UnityEngine;
using N_criteria_shared;
using N_criteria_system;
using N_dialogue_internal;
using Input = UnityEngine.Input;
using Debug = System.Diagnostics.Debug;
using Object = System.Object;
using System.Diagnostics;

//This file contains criterion-related classes.
namespace N_criteria_interal
{
	public class Criterion
	{
		private attribute_id m_attribute_id;
		//these need to have data types that can't be changed to eliminate boxing, hence the type int
		private int m_data;
		
		private N_criteria_shared.E_criterion_operation m_operation;

		public Criterion(N_criteria_shared.attribute_id inc_attribute_id)
		{
			m_attribute_id = inc_attribute_id;
		}
		
		public Criterion(N_criteria_shared.String_Criterion string_criterion)
		{
			m_attribute_id.name_checksum = string_criterion.m_attribute_name.GetHashCode();
			m_operation = string_criterion.m_operation;
			m_data = N_criteria_system.Criteria_System.convert_attribute_string_to_data( string_criterion.m_string_value );
		}
		
		public void check( N_criteria_shared.E_criterion_operation operation, int int_value )
		{
			m_operation = operation;
            m_data = int_value;
		}
		
		public bool resolve_relevant_detail( detail detail_to_resolve )
		{	
			if( m_operation == N_criteria_shared.E_criterion_operation.equals )
				if( m_data == detail_to_resolve.get_value() )
					return true;
					
			if( m_operation == N_criteria_shared.E_criterion_operation.not_equals )
				if( m_data != detail_to_resolve.get_value() )
					return true;
		
			// The operand sits on the left, so less_than passes when the detail's value is below
			// m_data: operand 3 accepts a value of 2 and rejects 3.
			if( m_operation == N_criteria_shared.E_criterion_operation.less_than)
				if( m_data > detail_to_resolve.get_value() )
					return true;
			if( m_operation == N_criteria_shared.E_criterion_operation.less_equal )
				if( m_data >= detail_to_resolve.get_value() )
					return true;

			if( m_operation == N_criteria_shared.E_criterion_operation.greater_than )
				if( m_data < detail_to_resolve.get_value() )
					return true;
			if( m_operation == N_criteria_shared.E_criterion_operation.greater_equal )
				if( m_data <= detail_to_resolve.get_value() )
					return true;
			
			// Reached when the comparison fails or the operation is none of the six handled above.
			return false;
		}
		
		public bool has_attribute( N_criteria_shared.attribute_id a_id )
		{
				 return ( a_id == m_attribute_id );	
		}
		
		/// <summary>
		/// Calls are dropped from builds without the DEBUG symbol, leaving returned_value unchanged
		/// there.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public void get_value( ref int returned_value )
		{
			returned_value = m_data;
		}
	};
}
