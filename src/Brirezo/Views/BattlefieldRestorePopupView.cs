/*
 * Holds the restart and return buttons that BattlefieldRestorePopupAction wires up. It has no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.AS;
using Brirezo.Types;
using Brirezo.Views.BattlefieldMap;
using Brirezo.Components.UI;
using Brirezo.Components.Battle;

namespace Brirezo.Views {
	
	public class BattlefieldRestorePopupView : Brirezo.Core.View {
		
		public Button restartButton;
		
		public Button returnButton;
	}
}
