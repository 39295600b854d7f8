/*
 * Collects in one static class the string keys that name dialogue details, such as the situation,
 * the current social hub or combat path and the acquired-ally flags.
 */
using UnityEngine;
using N_criteria_shared;
using N_player_progress_data;

namespace N_dialogue
{
	/// <summary>
	/// The keys are static readonly fields rather than constants, so they can't serve as case
	/// labels in a switch.
	/// </summary>
	public static class C_Detail_Attribute {
		//Detail assignment is reliant on these values.
		public static readonly string CHECKPOINT
			= "checkpoint";

		/// <summary>
		/// Given the cinematic id as its value, together with situation set to cinematic, before
		/// combat path cinematic dialogue is resolved.
		/// </summary>
		public static readonly string CINEMATIC
			= "cinematic";

		/// <summary>
		/// Before resolving dialogue, Dialogue_System sets this to the start trigger, leaving a
		/// social hub, leaving by time travel, cinematic or leaving a combat path.
		/// </summary>
		public static readonly string SITUATION
			= "situation";

        public static readonly string CURRENT_COMBAT_PATH
            = "current_combat_path";

        public static readonly string CURRENT_SOCIAL_HUB
            = "current_social_hub";

        /// <summary>
        /// Holds the destination hub id when leaving a social hub.
        /// </summary>
        public static readonly string NEXT_SOCIAL_HUB 
			= "next_social_hub";

        /// <summary>
        /// Same text as the literal that String_Dialogue_Chunk searches its criteria and details
        /// for, so the two must change together.
        /// </summary>
        public static readonly string REPLY_ID
			= "reply_id";

		/// <summary>
		/// These keys start with a capital letter, unlike the others; criterion names are matched
		/// by string hash code, which is case-sensitive.
		/// </summary>
		public static readonly string NEPHELE_IN_PARTY
			= "Nephele_in_party";

		public static readonly string BRASIDAS_IN_PARTY
			= "Brasidas_in_party";

		public static readonly string SCYLAX_IN_PARTY
			= "Scylax_in_party";

		public static readonly string STORY_MAP_SOCIAL_HUB_ID 
			= "story_map_social_hub_id";

		public static readonly string STORY_MAP_SOURCE_SOCIAL_HUB_ID
			= "story_map_source_social_hub_id";

		public static readonly string STORY_MAP_DESTINATION_SOCIAL_HUB_ID 
			= "story_map_destination_social_hub_id";

		public static readonly string STORY_MAP_DESTINATION_COMBAT_PATH_ID 
			= "story_map_destination_combat_path_id";

		public static readonly string STORY_MAP_LEAVING_FOR 
			= "story_map_leaving_for";

		/// <summary>
		/// Each acquired-ally key is set to 1 only when progress data reports that ally as
		/// acquired; set_up_super_permanent_details leaves it unset otherwise.
		/// </summary>
		public static readonly string ACQUIRED_AGESILAUS
			= "acquired_agesilaus";

		public static readonly string ACQUIRED_JACKAL
			= "acquired_jackal";

		public static readonly string ACQUIRED_MAKARIOS
			= "acquired_makarios";

		public static readonly string ACQUIRED_NYX
			= "acquired_nyx";

		public static readonly string ACQUIRED_POLLUX
			= "acquired_pollux";

		public static readonly string ACQUIRED_XENOPHON
			= "acquired_xenophon";

		/// <summary>
		/// Holds the acquired ally count as an int, so criteria can compare it with the less or
		/// greater operations.
		/// </summary>
		public static readonly string ACQUIRED_ALLY_COUNT
			= "acquired_ally_count";

		public static readonly string HAS_USED_NARRATIVE_MAP_TIME_TRAVEL
			= "has_used_narrative_map_time_travel";

		/// <summary>
		/// Set to true or false in set_up_super_permanent_details, unlike the time travel key
		/// above, which is only set when true.
		/// </summary>
		public static readonly string HAS_SEEN_EPILOGUES
			= "has_seen_epilogues";

		public static readonly string OBJECT_TYPE
			= "object type";

		public static readonly string PERSON_TYPE
			= "person";

		public static readonly string NAME
			= "name";

		/// <summary>
		/// The constant's name differs from its text: data must use unlock_path and lock_path.
		/// </summary>
		public static readonly string UNLOCK_LEVEL
			= "unlock_path";

		public static readonly string LOCK_LEVEL
			= "lock_path";

		public static readonly string ACTIVATE_OBJECT
			= "activate_object";

		public static readonly string DEACTIVATE_OBJECT
			= "deactivate_object";

		public static readonly string ACTIVATE_SPEAKER
			= "activate_speaker";

		public static readonly string DEACTIVATE_SPEAKER
			= "deactivate_speaker";

		public static readonly string FADE_TO_COLOR
			= "fade_to_color";

		public static readonly string FADE_FROM_COLOR
			= "fade_from_color";

		public static readonly string FIRE_EVENT
			= "fire_event";

		public static readonly string HIDE_PORTRAIT
			= "hide_portrait";

		public static readonly string SHOW_TUTORIAL
			= "show_tutorial";

		public static readonly string FORCE_CHARACTER_ALIGNMENT
			= "force_character";

		public static readonly string ADD_PARTY_MEMBER
			= "add_party_member";

		public static readonly string ADD_ALLY
			= "add_ally";

		public static readonly string USED_TIME_TRAVEL
			= "used_time_travel";

		public static readonly string PLAY_EPILOGUES
			= "play_epilogues";

		public static readonly string QUEUE_JUMP_TO_ATHENS_AGORA
			= "queue_jump_to_athens_agora";

		public static readonly string QUEUE_JUMP_TO_TITLE_SCREEN
			= "queue_jump_to_title_screen";

		public static readonly string FORCE_SELECT_LABYRINTH_PATH_SH2
			= "force_select_labyrinth_sh2";

		public static readonly string FORCE_SELECT_LABYRINTH_PATH_SH5
			= "force_select_labyrinth_sh5";

		public static readonly string USE_EPILOGUE_TEXTBOXES
			= "use_epilogue_textboxes";

		public static readonly string USE_DEFAULT_TEXTBOXES
			= "use_default_textboxes";

		public static readonly string UNLOCK_ACHIEVEMENT
			= "unlock_achievement";

        public static readonly string HIDE_SKIP_BUTTON
            = "hide_skip_button";
    }
}
