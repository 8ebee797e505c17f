/*
 * Scene objects the event screen drives: the background, sleepiness and oil animations, the oil
 * control, balloon and chat window, faders and buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.UI;

namespace Brirezo.Views
{
    public class Event16120901View : Brirezo.Core.View
    {
		public spriteLazyLoader titleImage;
		/// <summary>
		/// Hidden while the prologue window shows and reactivated when the scene fades back in.
		/// </summary>
		public GameObject Cams;
		// LWFPX
		public LWFPX LWF_BG;
		public LWFPX LWF_SLEEP_LV;
		public LWFPX LWF_OIL;
		public LWFPX LWF_DREAMIN;
		public OilControler OIL;
		// 吹き出しくん
		public BaloonLoader Baloon_Loader;
		// チャットウィンドウくん
		public MessageWindow ChatWindow;
		public ViewFader Fader;
		public ViewFader UIFader;
		public ViewFader UIRootFader;
		public Button HowToButton;
		public Button QuestButton;
		public PopupHeader header;
		// Prefab
		public GameObject LWF_DREAMIN_Obj;
		public Transform DreaminRoot;
    }
}
