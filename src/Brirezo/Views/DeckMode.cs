namespace Brirezo.Views
{
	/// <summary>
	/// 用途ごとのデッキ番号。戦場は 0 番デッキで入場する（BattlefieldTopAction の Enter）。
	/// </summary>
	public static class DeckMode
	{
		public const int DECK_BATTLE_FIELD = 0;
	}
}
