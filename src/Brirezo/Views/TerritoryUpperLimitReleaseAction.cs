using System.Collections;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Net;
using Or.DI;
using Brirezo.Services;
using Or.Serialization;
using UnityEngine.UI;
using UnityEngine;
using Brirezo.Types;

namespace Brirezo.Views
{
	/// <summary>
	/// Confirms a capacity upgrade paid with magic stones, or sends the player to the stone shop.
	/// </summary>
	public class TerritoryUpperLimitReleaseAction : Action<TerritoryUpperLimitReleaseView>
	{
		private Args m_args;
		private UserResource m_userResource;


		#region PopupAction

		/// <summary>
		/// Arguments wrapper.
		/// </summary>
		public new class Args : ActionArgs
		{
			/// <summary>
			/// 天啓先取得
			/// </summary>
			public readonly JsonDictionary researchInfo;

			/// <summary>
			/// Initializes a new instance of the <see cref="Args"/> class.
			/// </summary>
			/// <param name="researchInfo">Research info.</param>
			public Args (JsonDictionary researchInfo)
			{
				this.researchInfo = researchInfo;
			}
		}

		/// <summary>
		/// Raises the view load event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			// Initialized is run here and again after the shop closes, so the resource state is
			// read fresh each time.
			this.m_args = eventData.args as Args;
			Initialized ();
			yield break;
		}

		/// <summary>
		/// Raises the view add event.
		/// </summary>
		private void OnViewAdd ()
		{
			SetListener ();
		}

		/// <summary>
		/// 画面初期化
		/// </summary>
		private void Initialized(){
			this.m_userResource = this.engine.user.resource;
			SetUpperLimitRelease ();
		}
			
		/// <summary>
		/// Tips設定
		/// ※キャラか部隊（グランデか）で判定
		/// </summary>
		private void SetUpperLimitRelease ()
		{
			// Research id 9001 selects the character-limit text layout. Every other id uses the
			// party layout.
			if ((int)this.m_args.researchInfo ["next"] ["research_id"] == 9001) {
				SetCharaUpperLimitRelease ();
			} else {
				SetPartyUpperLimitRelease ();
			}
		}

		/// <summary>
		/// キャラ上限開放
		/// </summary>
		private void SetCharaUpperLimitRelease ()
		{
			// This only changes which button is shown. The confirm button stays wired in either
			// case.
			if (this.m_userResource.magic >= (int)this.m_args.researchInfo ["next"] ["need_magic"]) {
				view.SelectOkMagic ();
			} else {
				view.SelectNgMagic ();
			}

			view.SetTextsChara (this.m_args.researchInfo, this.m_userResource);
		}

		/// <summary>
		/// 部隊の上限解放
		/// </summary>
		private void SetPartyUpperLimitRelease ()
		{
			if (this.m_userResource.magic >= (int)this.m_args.researchInfo ["next"] ["need_magic"]) {
				view.SelectOkMagic ();
			} else {
				view.SelectNgMagic ();
			}
			
			view.SetTextsParty (this.m_args.researchInfo, this.m_userResource);
		}

		#endregion PopupAction
		#region UI Callbacks


		/// <summary>
		/// UIボタン系リスナー登録
		/// </summary>
		void SetListener ()
		{
			view.entryUpperLimitReleaseButton.GetComponent<Button> ().onClick.AddListener(()=>{this.OnClickEntryUpperLimitReleaseButton();});
			view.closeButton.onClick.AddListener(()=>{this.OnClickCloseButton();});
			view.buyButton.onClick.AddListener(()=>{this.OnClickSpBuyButton();});
		}

		/// <summary>
		/// 確認ボタンクリック
		/// </summary>
		void OnClickEntryUpperLimitReleaseButton ()
		{
			// The cost sent is the one shown on screen, taken from researchInfo["next"].
			TerritoryResearch ((int)this.m_args.researchInfo ["next"] ["need_magic"]);
		}

		/// <summary>
		/// 領地研究のAPI
		/// </summary>
		/// <param name="needMagic">Need magic.</param>
		private void TerritoryResearch(int needMagic){
			this.engine.rpc.Call (Commands.Territory.Research (
				(int)m_args.researchInfo ["next"] ["research_id"],
				(int)m_args.researchInfo ["next"] ["level"],
				needMagic),
				OnRpcTerritoryResearch);
		}

		/// <summary>
		/// Raises the rpc territory research event.
		/// </summary>
		/// <param name="result">Result.</param>
		private void OnRpcTerritoryResearch(JsonObject result){
			// The popup closes whatever the result holds, including failures.
			RemoveSelf();
		}

		// 閉じるボタン.
		private void OnClickCloseButton ()
		{
			RemoveSelf ();
		}



		/// <summary>
		/// マジ石ショップ購入ボタンクリック
		/// </summary>
		private void OnClickSpBuyButton ()
		{
			// The App Store build uses its own shop. Both paths re-read resources when the shop
			// closes, so the OK or NG state updates.
			if (this.engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE) {
				this.dispatcher.AddPopupAction<AppleShopAction>(null, null, (ActionResult r) =>
					{
						Initialized();
					});
			}
			else {
				this.dispatcher.AddPopupAction<MagicShopAction>(null, null, (ActionResult r) =>
					{
						Initialized();
					});
			}
		}

		#endregion UI Callbacks
	}
}
