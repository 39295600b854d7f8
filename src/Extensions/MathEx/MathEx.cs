/*
 * Models a projectile's vertical arc from its peak height (height_ratio times travel_distance) and
 * flight time, peaking at half the time and landing back at zero offset.
 */
namespace N_extensions{

	public static class MathEx{

		public static float get_projectile_initial_vertical_speed(float height_ratio, float travel_distance, float travel_time_seconds){
			return 4.0f * (height_ratio * travel_distance) / travel_time_seconds;
		}
		
		public static float get_projectile_vertical_acceleration(float height_ratio, float travel_distance, float travel_time_seconds){
			return -8.0f * (height_ratio * travel_distance) / (travel_time_seconds * travel_time_seconds);
		}

		/// <summary>
		/// Example: ratio 0.5, distance 4, time 2 give speed 4 and acceleration -4, so the offset
		/// is 2 at t=1 and 0 at t=2.
		/// </summary>
		public static float get_projectile_vertical_offset(float absolute_time, float initial_vertical_speed, float vertical_acceleration){
			return initial_vertical_speed * absolute_time + 0.5f * vertical_acceleration * absolute_time * absolute_time;
		}
	}
}
