using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Commands;
using Brirezo.Services;
using Or.Serialization;

namespace Brirezo.Views
{
	/// <summary>
	/// BOXの空きが足りないエラーポップアップのView.
	/// </summary>
	public class ItemBoxLimitErrorPopupView : Brirezo.Core.View
	{
		#region Properties
		
		/// <summary>
		/// ポップアップヘッダー.
		/// </summary>
		public PopupHeader header;
		
		/// <summary>
		/// 武器の空きが足りないエラー.
		/// </summary>
		public Text weaponCount;
		
		/// <summary>
		/// 防具の空きが足りないエラー.
		/// </summary>
		public Text armorCount;
		
		/// <summary>
		/// アクセサリーの空きが足りないエラー.
		/// </summary>
		public Text accessorieCount;
		
		/// <summary>
		/// アイテムの空きが足りないエラー.
		/// </summary>
		public Text itemCount;
		
		/// <summary>
		/// コスチュームの空きが足りないエラー.
		/// </summary>
		public Text costumeCount;
		
		/// <summary>
		/// 下部の「とじる」ボタン.
		/// </summary>
		public Button button;
		
		/// <summary>
		/// 武器、防具、アクセサリーのバルーンオブジェクト.
		/// </summary>
		public GameObject equipments;
		
		/// <summary>
		/// アイテム、コスチュームのバルーンオブジェクト.
		/// </summary>
		public GameObject items;

		/// <summary>
		/// 手持ちアイテムの名前
		/// </summary>
		public Text extra_item_title;
		/// <summary>
		/// Cell text and quantity label of the item balloon. The action fills all three extra_item
		/// texts from the type name when a rune, expander or item box is full.
		/// </summary>
		public Text extra_item_celltext;
		public Text extra_item_quantitytext;

		
		#endregion // Properties
	}
}
