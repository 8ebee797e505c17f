/*
 * Transition kinds are none, full or half, with NONE as the default.
 */
namespace Brirezo.Types
{
	public enum TransitionType
	{
		NONE,
		FULL,
		HALF
	}
}
