/*
 * Holds the food shop screen's controls: needed and owned food, the selected amount and its magic
 * cost, plus and minus steppers, purchase and item buttons, and a header with a close button.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class ResourceFoodShopView : Core.View
	{
		/* 必要フードリソース数 */
		public Text foodNeedCount;
		/* 所持フードリソース数 */
		public Text foodHaveCount;
		/* 購入するフードの数 */
		public Text buyCount;
		/* 必要マジック数 */
		public Text magicNeedCount;
		/* マイナスボタン */
		public Button minusButton;
		/* プラスボタン */
		public Button plusButton;
		/* リプレイスボタン */
		public Button replaceButton;
		/* ポップアップヘッダー */
		public PopupHeader header;
		/* ItemButton */
		public Button ItemButton;
	}
}
