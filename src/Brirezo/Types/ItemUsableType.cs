/*
 * Item usability values: UNUSABLE is zero, followed by CONSUMABLE and UNCONSUMABLE.
 */
namespace Brirezo.Types
{
	public enum ItemUsableType
	{
		UNUSABLE,
		CONSUMABLE,
		UNCONSUMABLE
	}
}
