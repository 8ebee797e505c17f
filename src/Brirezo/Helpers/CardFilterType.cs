/*
 * Card filter bit flags are powers of two, so they can be combined with bitwise OR, and None is
 * zero.
 */
using System;
namespace Brirezo.Helpers
{
	[Flags]
	public enum CardFilterType
	{
		None = 0,
		InDeck = 1,
		Assigned = 2,
		IsMainCard = 4,
		Locked = 8
	}
}
