namespace Brirezo.Views
{
	/// <summary>
	/// カードのレアリティ値（Card.rarity と比べる）。C までが通常カード、3 以上は進化素材以上。
	/// </summary>
	public static class CardRarityType
	{
		public const int C = 2;
	}
}
