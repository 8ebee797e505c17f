/*
 * Bundles editor-assigned references for the battlefield map screen. They fall into groups: camera
 * and background, on-screen indicators and buttons, the deck selection controls, full-screen
 * ScreenEffects and LWF drop animations. The class carries no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.AS;
using Brirezo.Types;
using Brirezo.Views.BattlefieldMap;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Components.Battle;

namespace Brirezo.Views {
	
	public class BattlefieldMapView : Brirezo.Core.View {
		
		/// <summary>
		/// Exposed as public fields rather than serialized private ones, so any holder of the view
		/// reaches each part directly.
		/// </summary>
		public BattlefieldCamera battlefieldCamera;
		
		public BattlefieldBackground background;
		
		public Brirezo.AS.Sprite battlefieldCanvas;
		public BattlefieldRoundIndicator roundIndicator;
		public BuffIndicator buffIndicator;
		public Text areaName;
		public PrizeBoxesIndicator prizeBoxesIndicator;
		public RouteVisualizeButton routeVisualizeButton;
		public EscapeButton escapeButton;
		public FastforwardButton fastforwardButton;
		public Button resetButton;
		
		public CanvasGroup deckSelectorGroup;
		public DeckSelector deckSelector;
		public Button changeDeckButton;
		
		// effects
		public ScreenEffect startEffect;
		public ScreenEffect escapeEffect;
		public ScreenEffect encountEffect;
		public ScreenEffect meritEffect;
		public ScreenEffect demeritEffect;

		// LWF
		public UILWFObject dropGoldEffect;
		public UILWFObject dropSilverffect;
		public UILWFObject dropBronzeEffect;
	}
}
