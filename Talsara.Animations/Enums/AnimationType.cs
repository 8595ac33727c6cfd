/*
 * Bit flags naming transform kinds; values are distinct bits, so they combine with bitwise OR.
 */
using System;

namespace Talsara.Animations.Enums
{
	[Flags]
	public enum AnimationType
	{
		None = 0,

		All = 1,

		Translation = 2,

		Scale = 8,

		Rotation = 4
	}
}
