/*
 * Holds the scene references for the gacha select screen: where envelopes appear, the balloon, the
 * fairy layer with its message window and buttons, the LWF effect players, and three sprite arrays
 * for envelope variants. It has no behaviour of its own, and every member is a public field that
 * the inspector fills.
 */
using Or.Serialization;
using Or.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Models;
using Brirezo.Queries;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Types;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;
using DG.Tweening;

namespace Brirezo.Views {
	public class GachaSelectView : Brirezo.Core.View {
		
		// エンベロープが発生する場所
		public GameObject Envelope;
		public GameObject envelopes;
		// チョココロン
		public GameObject balloon;
		// 妖精、メッセージウィンドウ、決定ボタン関連
		public GameObject FairyLayer;
		public LWFPlayer lwfPlayer;
		public GameObject messageWindow;
		public Button fairyScreenButton;
		// 妖精演出関連
		public GachaBG backGround;
		public Button redrawButton;
		public UnityEngine.UI.Image BlackScreen;
		
		// エンベロープ出現演出
		public LWFPX lwfpxBG;
		// 妖精演出（初めての演出）
		public LWFPX lwfpxFirstEF;

		// 演出ボタンのエフェクト
		public GameObject lwfpxButtonEF_Obj;

		// 演出ボタンのエフェクトTransform
		public Transform lwfefTrans;
		
		// sprite
		public Sprite[] spr_Envelope;
		public Sprite[] spr_EnvelopeRich;
		public Sprite[] spr_EnvelopeEx;
	}
}
