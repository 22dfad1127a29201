// Stand-in for Behaviors.Forms' PreserveAttribute: tells a linker to keep members that only
// bindings reach. Nothing here links, so it only carries its flag.
using System;

namespace Behaviors
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers { get; set; }
	}
}
