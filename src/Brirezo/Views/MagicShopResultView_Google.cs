/*
 * Google Play result popup widgets, the same fields as the generic result view: name text, confirm
 * and close.
 */
using Brirezo.Components;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class MagicShopResultView_Google : Brirezo.Core.View
	{
		public Text itemName;
		public Button confirmButton;
		public Button closeButton;
	}
}
