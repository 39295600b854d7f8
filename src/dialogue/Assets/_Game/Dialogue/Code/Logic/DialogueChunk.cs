/*
 * Represents one dialogue line: its text with a trailing // comment cut off, a speaker, optional
 * interaction text, trigger criteria and a detail_manager of details the line carries. Chunks are
 * built from a raw string or from a String_Dialogue_Chunk, whose criteria and details are
 * converted when it is constructed. match_details scores a chunk against a detail list by counting
 * passing criteria and returns -1 once a criterion has no detail or fails, while match_detail
 * checks a single detail.
 */
using System.Collections.Generic;
using N_criteria_shared;
using N_criteria_interal;
using N_criteria_system;
using N_dialogue;
using N_detail_manager;
using UnityEngine;

namespace N_dialogue_internal
{
	public class dialogue_chunk
	{
		public const string C_begin_comment_token = "//";

		private List<Criterion> m_trigger_criteria;

		public string m_dialogue;
		public string m_speaker;
		public string m_interaction_text;
		/// <summary>
		/// Filled by copy_string_details, which appends, so attributes repeated in the source data
		/// stay as separate entries.
		/// </summary>
		public detail_manager m_details_to_set;

		#region Constructors
		public dialogue_chunk( string dialogue_line )
		{
			m_dialogue = prune_comment( dialogue_line );
			m_trigger_criteria = new List<Criterion>();
			m_details_to_set = new detail_manager();
			m_interaction_text = null;
		}

		public dialogue_chunk( String_Dialogue_Chunk string_dialogue_chunk )
		{
			m_speaker = string_dialogue_chunk.m_speaker;
			m_dialogue = prune_comment( string_dialogue_chunk.m_text );
			m_trigger_criteria = new List<Criterion>();

			foreach( String_Criterion s_crit in string_dialogue_chunk.m_criteria.m_list )
			{
				m_trigger_criteria.Add( new Criterion( s_crit ) );
			}

			m_details_to_set = new detail_manager();
			m_details_to_set.copy_string_details( string_dialogue_chunk.m_details );
			m_interaction_text = string_dialogue_chunk.m_interaction_text;
		}

		#endregion Constructors

		#region Public functions
		/// <summary>
		/// The chunk starts with no criteria, no details and null interaction text.
		/// </summary>
		public static dialogue_chunk generate_dialogue_chunk( string speaker, string dialogue )
		{
			dialogue_chunk dc = new dialogue_chunk( dialogue );
			dc.m_speaker = speaker;
			return dc;
		}
		#endregion Public functions

		#region Private functions
		/// <summary>
		/// Word forms match ignoring case, symbol forms only exactly. Unknown text logs an error
		/// and falls back to equals, so a misspelled operator still builds an equality test.
		/// </summary>
		private E_criterion_operation parse_compare_type( string compare_string )
		{
			if( string.Equals( compare_string, "equals", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, "equal", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, "=" )
				|| string.Equals( compare_string, "==" ) )
			{
				return E_criterion_operation.equals;
			}
			else if( string.Equals( compare_string, "not equals", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, "not equal", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, "!=" ) )
			{
				return E_criterion_operation.not_equals;
			}
			else if( string.Equals( compare_string, "less than", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, "<" ) )
			{
				return E_criterion_operation.less_than;
			}
			else if( string.Equals( compare_string, "less than equal", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, "less equal", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, "<=" ) )
			{
				return E_criterion_operation.less_equal;
			}
			else if( string.Equals( compare_string, "greater than", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, ">" ) )
			{
				return E_criterion_operation.greater_than;
			}
			else if( string.Equals( compare_string, "greater than equal", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, "greater equal", System.StringComparison.OrdinalIgnoreCase )
				|| string.Equals( compare_string, ">=" ) )
			{
				return E_criterion_operation.greater_equal;
			}

			Debug.LogError( "Failed parsing compare string" );
			return E_criterion_operation.equals;
		}

		public string prune_comment( string dialogue_line )
		{
			int begin_comment = dialogue_line.IndexOf( C_begin_comment_token );
			// Cuts only when the token lies past index 0: "Hi // note" becomes "Hi " with its
			// trailing space, "// note" is kept whole because IndexOf returns 0, and text without
			// the token gives -1 and is unchanged.
			if( begin_comment > 0 )
			{
				return dialogue_line.Substring( 0, begin_comment );
			}

			return dialogue_line;
		}
		#endregion Private functions

		#region Public functions
		public void add_criterion( Criterion criterion_to_add )
		{
			m_trigger_criteria.Add( criterion_to_add );
		}

		public void add_criterion( string attribute_name, string compare_type, int int_value )
		{
			Criterion crit = new Criterion( Criteria_System.GS().get_attribute_id( attribute_name ) );
			crit.check( parse_compare_type( compare_type ), int_value );
			m_trigger_criteria.Add( crit );
		}

		/// <summary>
		/// True when any criterion on this detail's attribute accepts it; criteria on other
		/// attributes are not consulted.
		/// </summary>
		public bool match_detail( detail detail_to_match )
		{
			foreach( Criterion crit in m_trigger_criteria )
			{
				if( crit.has_attribute( detail_to_match.get_attribute_id() ) )
				{
					if( crit.resolve_relevant_detail( detail_to_match ) )
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Every criterion must find at least one detail on its attribute and every such detail
		/// must pass, else -1; each passing pair adds one. Criteria a == 1 and b &gt; 2 against
		/// details a=1, b=3 give 2, dropping b gives -1, and a chunk with no criteria scores 0
		/// against any list.
		/// </summary>
		public int match_details( List<detail> details_to_match )
		{
			int count = 0;

			foreach( Criterion crit in m_trigger_criteria )
			{
				bool has_attribute = false;
				foreach( detail detail_to_match in details_to_match )
				{
					if( crit.has_attribute( detail_to_match.get_attribute_id() ) )
					{
						has_attribute = true;

						if( crit.resolve_relevant_detail( detail_to_match ) )
						{
							count += 1;
						}
						else
						{
							return -1;
						}
					}
				}

				if( has_attribute == false )
				{
					return -1;
				}
			}

			return count;
		}

		/// <summary>
		/// Calls to this method are dropped in builds where DEBUG is not defined.
		/// </summary>
		[System.Diagnostics.Conditional( "DEBUG" )]
		public void match_details_and_log( List<detail> details_to_match )
		{
			int count = 0;

			foreach( Criterion crit in m_trigger_criteria )
			{
				bool has_attribute = false;
				foreach( detail detail_to_match in details_to_match )
				{
					if( crit.has_attribute( detail_to_match.get_attribute_id() ) )
					{
						has_attribute = true;

						if( crit.resolve_relevant_detail( detail_to_match ) )
						{
							count += 1;
						}
						else
						{
							return;
						}
					}
				}

				if( has_attribute == false )
				{
					return;
				}
			}

			return;
		}

		/// <summary>
		/// A chunk counts as a reply when any criterion tests the "reply_id" attribute, whatever
		/// value that criterion compares against.
		/// </summary>
		public bool is_reply()
		{
			foreach( Criterion crit in m_trigger_criteria )
			{
				if( crit.has_attribute( Criteria_System.GS().get_attribute_id( "reply_id" ) ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Leaves checkpoint_value as passed when a criterion tests the checkpoint attribute and
		/// sets it to -1 otherwise; in builds without DEBUG the calls are dropped and the caller's
		/// variable is never touched.
		/// </summary>
		[System.Diagnostics.Conditional( "DEBUG" )]
		public void get_checkpoint_value( ref int checkpoint_value )
		{
			foreach( Criterion crit in m_trigger_criteria )
			{
				if( crit.has_attribute( Criteria_System.GS().get_attribute_id( C_Detail_Attribute.CHECKPOINT ) ))
				{
					return;
				}
			}

			checkpoint_value = -1;
		}
		#endregion Public functions
	}
}
