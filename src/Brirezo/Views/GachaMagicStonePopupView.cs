/*
 * Two alternative windows that GachaMagicStonePopupAction toggles: the use window with the cost
 * plus accept and cancel buttons, and the purchase window with the cost, the current balance,
 * purchase and cancel.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// ガチャ魔晶石ポップアップビュー
	/// </summary>
	public class GachaMagicStonePopupView : Brirezo.Core.View
	{
		public GameObject usePopupWindow;
		public NumericText usePopupWindow_quantity;
		public Button usePopupWindow_acceptButton;
		public Button usePopupWindow_cancelButton;

		public GameObject purchasePopupWindow;
		public NumericText purchasePopupWindow_quantity;
		public NumericText purchasePopupWindow_currentQuantity;
		public Button purchasePopupWindow_purchaseButton;
		public Button purchasePopupWindow_cancelButton;
	}
}
