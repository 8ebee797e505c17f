/*
 * View for the top sample: a lazily loaded character icon, a palette sprite rendered into a sprite
 * renderer, and three navigation buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class SampleTopView : Brirezo.Core.View
	{
		public Brirezo.Components.UI.Image lazyLoadIcon;
		public PaletteSprite paletteSprite;
		public SpriteRenderer sprite;
		public Button openPopupButton;
		public Button changeViewButton;
		public Button changeIconButton;
	}
}
