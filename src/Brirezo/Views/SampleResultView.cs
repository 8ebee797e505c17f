/*
 * View for the result sample, exposing the back button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class SampleResultView : Brirezo.Core.View
	{
		public Button backButton;
	}
}
