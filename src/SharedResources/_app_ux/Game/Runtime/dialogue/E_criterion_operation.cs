/*
 * Six comparison kinds as enum members: equality, inequality and four orderings.
 */
namespace N_criteria_shared
{
	public enum E_criterion_operation
	{
		equals,
		not_equals,
		less_than,
		less_equal,
		greater_than,
		greater_equal
	}
}
