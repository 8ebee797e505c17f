/*
 * Holds the talk screen's chat UI, background sprite and end button for an action to drive.
 */
namespace Brirezo.Views
{
	using Brirezo.AS;
	using Brirezo.Core;
	using Brirezo.Talk;
	using UnityEngine;
	using UnityEngine.UI;

	public class TalkView : View
	{
		public TalkChatUI chatUI;
		public Brirezo.AS.Sprite background;
		public Button endButton;
	}
}
