/*
 * Screen fields the action fills: the gained experience, the card panels and the next button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Views.Event16102801;

namespace Brirezo.Views
{
	public class Event16102801WomenBathInResultView : Brirezo.Core.View
	{
		public NumericText exp;
		public Event16102801UnitPanels unitPanels;
		public Button nextButton;
	}
}
