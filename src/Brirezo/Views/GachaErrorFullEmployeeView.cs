using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// ガチャ エラー 補充可能数超え ビュー
	/// </summary>
	public class GachaErrorFullEmployeeView : Brirezo.Core.View
	{
		/// <summary>閉じるボタン</summary>
		public Button closeButton;

		/// <summary>合成ボタン</summary>
		public Button composeButton;

		/// <summary>解雇ボタン</summary>
		public Button layoffButton;

		/// <summary>解雇可能数</summary>
		public NumericText quantity;

		/// <summary>所持可能数</summary>
		public NumericText maxQuantity;
	}
}
