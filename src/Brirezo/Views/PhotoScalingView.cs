/*
 * Scene references for the draggable photo popup.
 */
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class PhotoScalingView : Brirezo.Core.View
	{
		public Image image;
		public Button closeButton;
		public PhotoDragArea dragArea;
	}
}
