/*
 * Holds the single confirm button of the cache clear result popup.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
	using Brirezo.Helpers;
	using Brirezo.Components;
	using Brirezo.Components.UI;
	using UnityEngine;
	using UnityEngine.UI;

	public class CacheClearConfirmPopupView : View
    {
		public Button confirmButton;
	}
}
