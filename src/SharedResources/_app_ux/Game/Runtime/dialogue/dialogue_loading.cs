/*
 * Defines the text forms of dialogue data, String_Criterion, String_Detail and
 * String_Dialogue_Chunk, along with criteria_container and the marker tokens that bound sections
 * of the source text. Each data class offers a copy constructor that duplicates its strings and
 * nested lists. A chunk can report its reply id, from its criteria as a number or from its details
 * as text, and its conversation name, taken from its details before its criteria.
 */
using System.Collections.Generic;
using N_criteria_shared;


//These are types used to load dialogue trees from text files.
//They are not fast, so they should only be used during loading.
//A consuming class like a backend_dialogue_controller should load
//some String_Dialogue_Chunks, then convert that container into
//its optimized forms for playing.
/////////////////////////////////////////////
namespace N_criteria_shared
{
	/// <summary>
	/// Holds a chunk's string criteria; their order carries no meaning for Equals.
	/// </summary>
	public class criteria_container
	{
		public List< String_Criterion > m_list;

		public criteria_container()
		{
			m_list = new List< String_Criterion >();
		}

		/// <summary>
		/// Deep copy: every criterion is copied, so edits to one container's criteria don't reach
		/// the other.
		/// </summary>
		public criteria_container( criteria_container container_to_copy )
		{
			m_list = new List< String_Criterion >();
			foreach( String_Criterion criterion in container_to_copy.m_list )
			{
				m_list.Add( new String_Criterion( criterion ) );
			}
		}

		/// <summary>
		/// Counts must match, then each criterion here needs an equal one anywhere in other;
		/// presence alone counts, so [a, a] compared with [a, b] returns true. This overload
		/// doesn't override object.Equals, so List.Contains and dictionaries don't use it.
		/// </summary>
		public bool Equals( criteria_container other )
		{
			if( m_list.Count != other.m_list.Count )
				return false;

			foreach( String_Criterion criterion in m_list )
			{
				bool found = false;
				foreach( String_Criterion other_criterion in other.m_list )
				{
					if( criterion.Equals( other_criterion ) )
						found = true;
				}

				if( !found )
					return false;
			}
			return true;
		}
	}

    /// <summary>
    /// Marker tokens that bound the sections of a dialogue source text.
    /// </summary>
    public class FILE_LOADING_CONSTANTS
    {
        public const string BEGIN_DIALOGUE_TEXT = "|BeGiN DiAlOgUe|";
        public const string END_DIALOGUE_TEXT = "|End DiAlOgUe|";

        public const string BEGIN_CRITERIA_TEXT = "|BeGiN CrItErIa|";
        public const string END_CRITERIA_TEST = "|EnD CrItErIa|";

		public const string BEGIN_DETAILS = "|BeGiN DeTaIlS";
		public const string END_DETAILS = "|EnD DeTaIlS";

        public const string BEGIN_STRAND = "(|BeGiN StRaNd|)";
        public const string END_STRAND = "(|EnD StRaNd|)";

        public const string BEGIN_STRAND_PATHS = "|BeGiN StRaNd PaThS|"; //short lived token so that we don't remove all of the spaces when we read in the path
        public const string END_STRAND_PATHS = "|EnD StRaNd PaThS|";
        public const string TARGET_STRAND_MARKER = "<<Target Strand>>";

        public const string BEGIN_PATH = "|BeGiN pAtH|";
        public const string END_PATH = "|EnD pATh|";

        public const string BEGIN_COMBAT_PATH = "|BeGiN cOmBaT pAtH|";
        public const string END_COMBAT_PATH = "|EnD cOmBaT pAtH|";

        public const string BEGIN_NARRATIVE_MAP_DESCRIPTION = "|BeGiN nArRaTiVe MaP dEsCrIpTiOn|";
        public const string END_NARRATIVE_MAP_DESCRIPTION = "|EnD nArRaTiVe MaP dEsCrIpTiOn|";
    }

	/// <summary>
	/// Raw criterion as read from text; Criterion later hashes the name and parses or hashes the
	/// value.
	/// </summary>
	public class String_Criterion
	{
		public string 				m_attribute_name;
		public E_criterion_operation m_operation;
		public string 				m_string_value;

		/// <summary>
		/// Always uses equals; other operations must be assigned to m_operation afterwards.
		/// </summary>
		public String_Criterion( string attribute, string string_value )
		{
			m_attribute_name = attribute;
			m_operation = E_criterion_operation.equals;
			m_string_value = string_value;
		}
		
		public String_Criterion( String_Criterion criterion_to_copy )
		{
			// string.Copy throws on null, so both the name and the value must be set before
			// copying.
			m_attribute_name = string.Copy(criterion_to_copy.m_attribute_name);
			m_operation = criterion_to_copy.m_operation;
			m_string_value = string.Copy(criterion_to_copy.m_string_value);
		}

		/// <summary>
		/// Field-by-field ordinal comparison; a null other throws.
		/// </summary>
		public bool Equals( String_Criterion other )
		{
            if ( m_attribute_name == other.m_attribute_name )
            {
                if ( m_operation == other.m_operation )
                {
                    if ( m_string_value == other.m_string_value )
                    {
                        return true;
                    }
                }
            }
			return false;
		}
	}
	
	
	/// <summary>
	/// Detail as read from text; the temporary flag stays as the text true or false until
	/// get_temporary_as_bool reads it.
	/// </summary>
	public class String_Detail
	{
		public string m_attribute;
		public string m_value;
		public string m_temporary;
		
		public String_Detail()
		{
			m_attribute = "attribute name";
			m_value = "value";
			m_temporary = "true";
		}
		
		public String_Detail( string attribute, string string_value, string temporary )
		{
			m_attribute = attribute;
			m_value = string_value;
			
			// The comparison ignores case, so TRUE or False pass; any other text only logs an
			// error and is stored anyway.
			if( string.Compare( temporary, "true", true ) != 0 && string.Compare( temporary, "false", true ) != 0 )
				UnityEngine.Debug.LogError( "Invalid arguement in \"temporary\" field of string detail contructor" );
			m_temporary = temporary;
		}
		
		public String_Detail( String_Detail string_detail_to_copy )
		{
			m_attribute = string.Copy(string_detail_to_copy.m_attribute);
			m_value = string.Copy(string_detail_to_copy.m_value);
			m_temporary = string.Copy(string_detail_to_copy.m_temporary);
		}

		/// <summary>
		/// Case-insensitive: FALSE gives false, while text such as yes logs an error and also gives
		/// false, so it reads as not temporary.
		/// </summary>
		public bool get_temporary_as_bool()
		{
			if( string.Compare( m_temporary, "true", true) == 0 )
				return true;
			else if( string.Compare( m_temporary, "false", true ) == 0 )
				return false;
			
			UnityEngine.Debug.LogError( "invalid string value for \"temporary\" in string detail's get_temporary_as_bool" );
			return false;
		}
	}
	
	/// <summary>
	/// One dialogue line in text form: title, speaker, optional interaction text and line text,
	/// plus its criteria and details.
	/// </summary>
	public class String_Dialogue_Chunk
	{
		public string m_title;
		public string m_speaker;
        public string m_interaction_text;
		public string m_text;
		
		public criteria_container 			m_criteria;
		public List< String_Detail >		m_details;

		public String_Dialogue_Chunk()
		{
			m_title = "enter dialogue title";
			m_speaker = "enter speaker"; // can be empty or null if irrelevant
            m_interaction_text = null;
			m_text = "add dialogue text";
			
			m_criteria = new criteria_container();
			m_details = new List< String_Detail>();
		}
		
		/// <summary>
		/// Strings are null-checked because string.Copy throws on null; criteria and details are
		/// deep-copied through their own copy constructors, which don't check.
		/// </summary>
		public String_Dialogue_Chunk( String_Dialogue_Chunk chunk_to_copy )
		{
			if( chunk_to_copy.m_title != null )
            	m_title = string.Copy( chunk_to_copy.m_title );
			else
				m_title = null;
			if( chunk_to_copy.m_speaker != null )
           		m_speaker = string.Copy( chunk_to_copy.m_speaker );
			else
				m_speaker = null;
            if (chunk_to_copy.m_interaction_text != null)
                m_interaction_text = string.Copy(chunk_to_copy.m_interaction_text);
			else				
                m_interaction_text = null;
			if( chunk_to_copy.m_text != null )
	    		m_text = string.Copy( chunk_to_copy.m_text );
			else
				m_text = null;
			
			m_criteria  = new criteria_container( chunk_to_copy.m_criteria );
			
			m_details = new List< String_Detail>();
			foreach( String_Detail string_detail in chunk_to_copy.m_details )
			{
				m_details.Add( new String_Detail( string_detail ) );
			}
		}
		
		//reply IDs were stored as criteria by the story writers, but now they're getting stored as details, so we need to retrieve them and store them locally.
		public uint get_reply_id_criterion()
		{
			// The first criterion named reply_id wins; Convert.ToUInt32 throws on non-numeric or
			// negative text, and 0 comes back when none exists, the same as an explicit 0.
			foreach( String_Criterion criterion in m_criteria.m_list )
			{
				if( criterion.m_attribute_name == "reply_id" )
					return System.Convert.ToUInt32( criterion.m_string_value );
			}
			
			return 0;
		}
		
		/// <summary>
		/// Returns the raw text of the first reply_id detail, or null when there is none.
		/// </summary>
		public string get_reply_id_detail()
		{
			foreach( String_Detail detail in m_details ) //the only chunks that should have responses, have tree id criteria, so we can assume that.
			{
				if( detail.m_attribute == "reply_id" )
					return detail.m_value;
			}
			
			return null;
		}

		/// <summary>
		/// Exact, case-sensitive match on conversation; the first match is returned, and null when
		/// absent.
		/// </summary>
		public String_Criterion get_conversation_criterion()
		{
			foreach(String_Criterion criterion in m_criteria.m_list) {
				if(criterion.m_attribute_name == "conversation") {
					return criterion;
				}
			}
			return null;
		}

		public String_Detail get_conversation_detail()
		{
			foreach(String_Detail detail in m_details) {
				if(detail.m_attribute == "conversation")
				{
					return detail;
				}
			}
			return null;
		}
		/// <summary>
		/// The detail wins over the criterion: detail market with criterion intro gives market,
		/// criterion intro alone gives intro, and neither gives null. A detail whose value is null
		/// also falls back to the criterion.
		/// </summary>
		public string get_conversation_for_replies() {
			string conversation_base_name = null;
			
			String_Detail str_detail = get_conversation_detail();
			if( str_detail != null) {
				conversation_base_name = str_detail.m_value;
			}

			if( conversation_base_name == null ) {
				String_Criterion str_crit = get_conversation_criterion();
				if( str_crit != null) {
					conversation_base_name = str_crit.m_string_value;
				}
			}
			
			return conversation_base_name;
		}
	}
}
