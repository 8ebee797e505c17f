using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	using Brirezo.Components;
	/// <summary>
	/// Buttons and header of the summer event menu.
	/// </summary>
	public class SummerFes2015View : Brirezo.Core.View
	{
		public Button shootingButton;
		public Button tradeButton;
		public Button eventInfoButton;

		public PopupHeader header;
		public Button homeButton;

		public Button shootingBannerButton;
		public Button tradeBannerButton;
		public Button questButton;
	}
}
