using System;

namespace Talsara.Animations.Enums
{
	/// <summary>
	/// Scale is 3, the bits of All and Translation together, so a HasFlag test cannot tell Scale
	/// from that pair.
	/// </summary>
	[Flags]
	public enum AnimationType
	{
		None = 0,

		All = 1,

		Translation = 2,

		Scale = 3,

		Rotation = 4
	}
}
