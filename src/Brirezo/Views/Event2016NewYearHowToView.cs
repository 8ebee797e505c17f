/*
 * Holds the popup header and a lazily loaded image for a how-to screen.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class Event2016NewYearHowToView : Brirezo.Core.View 
	{
		public PopupHeader header;
		public ImageLazyLoader image;
	}
}
