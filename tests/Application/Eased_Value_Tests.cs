/*
 * Steps an EasedValue by hand: it starts at its start value, follows the easing, holds the end
 * value, finishes only after its duration is passed, and returns to the start on reset.
 */
using Xunit;

public class Eased_Value_Tests {

	[Fact]
	public void value_follows_the_easing_between_start_and_end_and_finishes_after_its_duration() {
		EasedValue value = new EasedValue(Ease.FromType(EaseType.QuadIn), 100, 10.0f, 30.0f);
		Assert.Equal(10.0f, value.evaluate(), 3);

		value.update_time_with_delta(50);
		// Halfway, QuadIn gives 0.5² = 0.25 of the way: 10 + 0.25 × 20 = 15.
		Assert.Equal(15.0f, value.evaluate(), 3);

		value.update_time_with_delta(50);
		Assert.Equal(30.0f, value.evaluate(), 3);
		Assert.False(value.is_finished());

		value.update_time_with_delta(25);
		Assert.True(value.is_finished());
		Assert.Equal(30.0f, value.evaluate(), 3);

		value.reset();
		Assert.Equal(10.0f, value.evaluate(), 3);
	}
}
