using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// チュートリアルのガチャ報酬ビュー
	/// </summary>
	public class EndressGacha_EF1_PopupView : Brirezo.Core.View
	{

		/// <summary>ガチャのエフェクト</summary>
		public LWFPX effectLWF;

		/// <summary>タップエリア</summary>
		public Button tapArea;

		/// <summary>ポップアップヘッター</summary>
		public PopupHeader header;

	}
}
