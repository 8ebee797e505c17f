/*
 * Holds the talk popup's scene references: the message window, name labels, arrow, click area,
 * text animator and full character image. Its text property returns the animator's current text.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class Event16102801TalkPopupView : Brirezo.Core.View
	{
		//テキスト表示窓
		public GameObject MessageWindowRoot = null;
		//フルキャラ名前
		public Text WindowName = null;
		public Text WindowHonerName = null;
		//矢印
		public BathArrow WindowArrow = null;
		//クリック領域
		public Button m_clickableArea;
		//テキストプレイヤー
		public Brirezo.Components.UI.TextAnimator m_textAnimator;
		//ライバル妖精全体図
		public UnityEngine.UI.Image CharaFullImage = null;

		public string text
		{ get { return m_textAnimator.text; } }
	}
}
