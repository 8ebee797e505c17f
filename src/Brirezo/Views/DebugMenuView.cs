/*
 * Holds the debug menu's buttons; DebugMenuAction subscribes to most of them when the view loads.
 */
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class DebugMenuView : Brirezo.Core.View {
		public Button closeButton;
		public Button testLwfButton;
		public Button sampleButton;
		public Button deleteCacheButton;
		public Button openingMovieButton;
		public Button titleButton;
		public Button changeFrameRateButton;
		public Button paymentTestButton;
		public Button debugGuestIdSettingButton;
		public Button linkageButton;
		public Button assetLoadButton;
		public Button testBattleButton;
		public Button testScenarioButton;
		public Button testPaymentButton;
		public Button testSkeletonButton;
	}
}
