/*
 * Scene references for the sign popup.
 */
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class SignScalingView : Brirezo.Core.View
	{
		public Image sign;
		public Text honorName;
		public Text fullname;
		public Button closeButton;
	}
}
