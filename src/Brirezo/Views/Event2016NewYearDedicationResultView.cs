/*
 * Holds the icon loader, the name and detail texts and the button of a dedication result screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class Event2016NewYearDedicationResultView : Brirezo.Core.View 
	{
		public ImageLazyLoader itemIcon;
		public Text itemName;
		public Text detail;
		public Button button;
	}
}
