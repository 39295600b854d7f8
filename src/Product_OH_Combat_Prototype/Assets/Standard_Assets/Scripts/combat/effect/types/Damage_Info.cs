/*
 * Serializable bundle of public settings for one application of damage: amount, types, category
 * and range, facing and height modifiers, resource-based scaling, and flags that switch off
 * modifiers and redirects or switch on hit reactions and UI display.
 */
namespace N_combat_path
{
	[System.Serializable]
	public class Damage_Info
	{
		public int damage_to_apply;
		/// <summary>
		/// An array, so one piece of damage can carry several damage types at once.
		/// </summary>
		public E_Damage_Type[] damage_types;
		public E_Damage_Category damage_category;
		public E_Damage_Range damage_range;
		public bool is_projectile_damage;

		public float behind_damage_multiplier;
		public float flanking_damage_multiplier;
		public float ascending_height_damage_mod;
		public float descending_height_damage_mod;
		public int distance_damage_mod;

		public string resource_to_scale_damage;
		public float resource_to_damage_ratio;
		public int[] explicit_resource_scaled_damage;

		public bool should_ignore_facing_modifiers;
		public bool should_ignore_height_modifiers;
		public bool should_ignore_redirects;
		public bool should_trigger_hit_reaction_animation;
		public bool should_be_reflected_in_ui;
	}
}
