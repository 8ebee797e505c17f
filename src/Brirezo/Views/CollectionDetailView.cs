/*
 * Scene references for the detail screen: the rotating slider whose current, next and previous
 * children hold detail pages, the close button and both arrows.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Or.UI;

namespace Brirezo.Views
{
	public class CollectionDetailView : Brirezo.Core.View
	{
		public FlexSliderRotationContent flexSliderContent;
		public Button closeButton;
		public GameObject leftArrow;
		public GameObject rightArrow;
	}
}
