/*
 * Holds the needed and owned magic labels and the purchase button, shown when owned magic is below
 * the cost.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using Brirezo.Models;
using Brirezo.Types;
using Brirezo.Components;
using Brirezo.Services;

namespace Brirezo.Views.ResourceFoodShop
{
	public class Shortage : MonoBehaviour
	{
		/* 必要マジック */
		public Text needMagicCount;
		/* 所持マジック */
		public Text haveMagicCount;
		/* 購入ボタン */
		public Button button;
	}
}
