/*
 * View for the child popup, exposing only the button that closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class SamplePopupChildView : Brirezo.Core.View
	{
		public Button button; 
	}
}
