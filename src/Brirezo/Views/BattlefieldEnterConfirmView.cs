/*
 * Holds the scene references for the enter confirmation popup: close and enter buttons, the level
 * name text and the effect player.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
	using Brirezo.Helpers;
	using Brirezo.Components;
	using Brirezo.Components.UI;
	using UnityEngine;
	using UnityEngine.UI;
	using Or.UI;

	public class BattlefieldEnterConfirmView : View {
		public Button closeButton;
		public Button enterButton;
		public Text levelName;
		public LWFPlayer player;
    }
}
