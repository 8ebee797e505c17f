/*
 * View for the sample popup, with buttons that open a child popup and close it.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class SamplePopupView : Brirezo.Core.View
	{
		public Button openButton; 
		public Button closeButton; 
	}
}
