/*
 * An enum with no named members, so its only value without a cast is the default 0.
 */
namespace N_application
{
	public enum E_Profiler_Event_Type
	{
	}
}
