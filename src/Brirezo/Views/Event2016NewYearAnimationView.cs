/*
 * References a back image and three LWF players, for the character, shine and white layers, all
 * set in the inspector.
 */
using UnityEngine;
using Brirezo.Core;
using Or.UI;

namespace Brirezo.Views
{
	public class Event2016NewYearAnimationView : Brirezo.Core.View
	{
		public GameObject backImg;
		public LWFPlayer charaPlayer;
		public LWFPlayer shinePlayer;
		public LWFPlayer whitePlayer;
	}
}
