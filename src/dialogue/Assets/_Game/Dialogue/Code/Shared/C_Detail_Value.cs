/*
 * Named string values used by dialogue details and party handling. detail_manager compares stored
 * detail values with GetHashCode of these strings, and add_to_party compares names with them
 * directly, so changing a string's text changes which stored values and names match it.
 */
namespace N_dialogue
{
	public static class C_Detail_Value
	{
		public static readonly string CINEMATIC = "cinematic";
		public static readonly string COMBAT_SCRIPTED = "combat_scripted";
		public static readonly string INTERACTING_WITH_OBJECT = "interacting with object";
		public static readonly string LEAVING_SOCIAL_HUB = "leaving_social_hub";
		public static readonly string LEAVING_SOCIAL_HUB_TIME_TRAVEL = "leaving_social_hub_TIME_TRAVEL";
		public static readonly string LEAVING_COMBAT_PATH = "leaving_combat_path";
		public static readonly string LEAVING_STONE_TIME_TRAVEL = "leaving_stone_TIME_TRAVEL";
		public static readonly string NARRATIVE_MAP_LOCATION = "narrative_map_location";
		public static readonly string GEOGRAPHIC_MAP_LOCATION = "geographic_map_location";
		public static readonly string START_TRIGGER = "start_trigger";
		/// <summary>
		/// Side values read by the hide-portrait and forced-alignment commands in detail_manager.
		/// </summary>
		public static readonly string LEFT = "left";
		public static readonly string RIGHT = "right";

		public static readonly string TUTORIAL_SOCIAL_HUB_INTRO = "sh_intro";
		
		/// <summary>
		/// Used as add_to_party's name key and, hashed, as the value of an add-party-member
		/// command.
		/// </summary>
		public static readonly string PARTY_MEMBER_NAME_NEPHELE = "Nephele";
		public static readonly string PARTY_MEMBER_NAME_BRASIDAS = "Brasidas";
		public static readonly string PARTY_MEMBER_NAME_SCYLAX = "Scylax";
		
		/// <summary>
		/// Passed as text through the string set_detail overload, both as a value and as the
		/// temporary flag, and hashed for the in-party check.
		/// </summary>
		public static readonly string TRUE = "true";
		public static readonly string FALSE = "false";

		public static readonly string ALLY_NAME_MAKARIOS		= "Makarios";
		public static readonly string ALLY_NAME_XENOPHON		= "Xenophon";
		public static readonly string ALLY_NAME_POLLUX			= "Pollux";
		public static readonly string ALLY_NAME_AGESILAUS		= "Agesilaus";
		public static readonly string ALLY_NAME_NYX				= "Nyx";
		public static readonly string ALLY_NAME_JACKAL			= "Jackal";

		/// <summary>
		/// Each value takes effect only through a matching branch in the unlock-achievement
		/// command; a value with no branch does nothing.
		/// </summary>
		public static readonly string ACHIEVEMENT_LEARNED_ARTAXERXES_HISTORY		= "learned_artaxerxes_history";
		public static readonly string ACHIEVEMENT_LEARNED_LYSITHEA_HISTORY			= "learned_lysithea_history";
		public static readonly string ACHIEVEMENT_LEARNED_SCYLAX_AGESILAUS_HISTORY	= "learned_scylax_agesilaus_history";
		public static readonly string ACHIEVEMENT_LEARNED_SCYLAX_SWORD_NAME			= "learned_scylax_sword_name";
		public static readonly string ACHIEVEMENT_RESCUED_TURTLE_BRASS				= "rescued_turtle_brass";
		public static readonly string ACHIEVEMENT_MAKARIOS_SHIP_NAME				= "makarios_ship_name";
		public static readonly string ACHIEVEMENT_THEBAN_RAILROAD					= "theban_railroad";
		public static readonly string ACHIEVEMENT_LUDDITE_CONVERSION_DIALOGUE		= "luddite_conversion_dialogue";
		public static readonly string ACHIEVEMENT_SOCRATES_LETTERS					= "socrates_letters";
	}
}
