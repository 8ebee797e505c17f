using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Or.UI;
using Or.Serialization;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Views
{
	/// <summary>
	/// Scene references for the men's bath screen. Every field is set in the inspector, and the
	/// action reads them without null checks.
	/// </summary>
	public class Event16102801MenBathTopView : Brirezo.Core.View
	{
		//背景LWF
		public LWFPX LWF_BG01 = null;

		public LWFPX LWF_BG02 = null;

		//キャラプレハブ
		public GameObject BathCharaObj = null;

		/// <summary>
		/// キャラRoot : ライバル
		/// </summary>
		public Transform RivalRoot = null;

		/// <summary>
		/// キャラRoot : モンスター
		/// </summary>
		public Transform MonsterRoot = null;

		/// <summary>
		/// キャラタップボタン : ライバル
		/// </summary>
		public Button RivalButton = null;

		/// <summary>
		/// キャラタップボタン : モンスター
		/// </summary>
		public Button MonsterButton = null;

		/// <summary>
		/// モンスターに近付くボタン
		/// </summary>
		public Button ListenButton = null;

		//フェード演出
		public BathUIFader ui_fader = null;

		//テキスト全般
		public BathChatUI ui_chat = null;

		//スタッフアイコン
		public GameObject staffIconObj = null;
		/// <summary>
		/// There must be at least one root per entry in bathing_list, in display order.
		/// </summary>
		public Transform[] staffIconRoots = null;

		//PopupHeader
		public PopupHeader header = null;
	}
}
