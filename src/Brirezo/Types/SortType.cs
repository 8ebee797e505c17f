/*
 * Sort keys numbered from LEVEL at 0 through CARD_NO at 5.
 */
namespace Brirezo.Types
{
	public enum SortType
	{
		LEVEL,
		RARITY,
		CARD_SEQ_ID,
		ASSIGN,
		CARD_NAME,
		CARD_NO
	}
}
