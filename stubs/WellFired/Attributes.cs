// Stand-in for the WellFired uSequencer event attributes: editor markers only, the stand-in reads none of them.
using System;

namespace WellFired {
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class USequencerEventAttribute : Attribute {
		public USequencerEventAttribute(string eventPath) {}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class USequencerFriendlyNameAttribute : Attribute {
		public USequencerFriendlyNameAttribute(string friendlyName) {}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class USequencerEventHideDurationAttribute : Attribute {}
}
