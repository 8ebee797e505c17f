/*
 * Holds the confirm and cancel buttons of the cache clear question popup.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
	using Brirezo.Helpers;
	using Brirezo.Components;
	using Brirezo.Components.UI;
	using UnityEngine;
	using UnityEngine.UI;

	public class CacheClearPopupView : View
    {
		public Button confirmButton;
		public Button cancelButton;
	}
}
