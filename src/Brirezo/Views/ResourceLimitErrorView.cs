/*
 * View holding the popup header and the one button its action wires to close.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class ResourceLimitErrorView : Brirezo.Core.View
	{
		public PopupHeader header;
		public Button button;
	}
}
