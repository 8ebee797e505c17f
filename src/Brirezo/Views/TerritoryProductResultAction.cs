/*
 * Shows the result popup after an equipment item has been produced in the territory. OnViewLoad
 * hides the UI and makes three RPC calls in turn: one for the secretary, one for its voice and one
 * for the material inventory. It then fills in the equipment details, checks whether the same
 * product can be made again, loads voices and the result animation, and finally shows the UI.
 * OnViewAdd plays a voice chosen by the result's plus value, starts the animation if one was
 * attached and wires the close, produce and lock buttons. Producing calls the territory produce
 * RPC and then opens either an error popup or the produce animation popup. The lock button toggles
 * the server lock and mirrors it locally.
 */
using Or.DI;
using Or.Serialization;
using System.Collections;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Helpers;
using System.Linq;

namespace Brirezo.Views
{
	public class TerritoryProductResultAction : Action<TerritoryProductResultView>
	{
		/// <summary>
		/// Set in OnViewLoad and read by every later step.
		/// </summary>
		private Args m_args;
		/// <summary>
		/// Material inventory, which SetDetails reads to check material needs.
		/// </summary>
		private JsonCollection m_items;
		private JsonDictionary m_secretary;
		/// <summary>
		/// Starts unlocked, which matches the "unlock" key set in OnViewLoad; it is not read from
		/// the server.
		/// </summary>
		private bool m_locked = false;
		/// <summary>
		/// Cleared when the voice RPC returns null, which turns off loading and playback of the
		/// secretary voice.
		/// </summary>
		private bool m_isSecretaryVoice = true;


		#region PopupAction

		/// <summary>
		/// Arguments wrapper.
		/// </summary>
		public new class Args : ActionArgs
		{
			/// <summary>
			/// resultInfo holds the produced equipment, and selectProductInfo holds the product's
			/// need_* costs, need_materials and product_id.
			/// </summary>
			public readonly JsonDictionary resultInfo;
			public readonly JsonDictionary selectProductInfo;

			public Args (JsonDictionary resultInfo, JsonDictionary	selectProductInfo)
			{
				this.resultInfo = resultInfo;
				this.selectProductInfo = selectProductInfo;
			}
		}

		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			TerritoryProductResultView v = this.view;
			// The UI stays hidden until all data is loaded and is shown again near the end of this
			// method.
			v.UI.SetActive (false);
			v.LockIcon.SetActive (false);
			v.LockButton.gameObject.GetComponent<Components.UI.ImageSelector> ().selectedKey = "unlock";

			this.m_args = eventData.args as Args;

			// One response object is reused for each CallWait below, so each result is read right
			// after its own call, before the next call overwrites it.
			RpcService.Response response = this.engine.rpc.ObtainResponse ();

			yield return this.engine.rpc.CallWait (Commands.Deck.GetSecretary (), response);

			this.m_secretary = (JsonDictionary)response.result;

			v.equipImg.gameObject.GetComponent<Helpers.ImageLazyLoader> ()
				.Load (ImageHelper.GetEquipmentIconPath ((int)this.m_args.resultInfo["icon_id"]));
			v.jobIcon.Initialize ((int)this.m_args.resultInfo ["job_id"]);
			v.equipName.text = (string)this.m_args.resultInfo ["equipment_name"];

			// 装備ステータス表示
			v.normalStatus.SetEquipStatus (m_args.resultInfo);

			// Returns 0 when there is no secretary card_id, and the voice request is still sent
			// with that id.
			int m_secretaryVoiceCardId = getSecretaryVoiceCardId ();
			//秘書からの音声
			yield return this.engine.rpc.CallWait (CardBook.GetCardsVoices (new int[] {m_secretaryVoiceCardId}), response);

			// ここはGetCardsVoices受け取ってから
			JsonDictionary dic = (JsonDictionary)response.result;
			// 秘書カードが分かるようにダメだった場合はfalse

			if (dic == null) {
				// The fairy voices are still loaded and played when this is false.
				this.m_isSecretaryVoice = false;
			}

			yield return this.engine.rpc.CallWait (ItemBox.GetMaterialItemsAll (false), response);
			this.m_items = (JsonCollection)response.result;

			// Runs after the materials call, because SetDetails looks up items in m_items.
			yield return StartCoroutine(SetDetails ());

			//音声の読み込み
			yield return StartCoroutine (LoadVoices ());

			// The result animation is loaded only when "effects" exists; otherwise the effect
			// section is hidden.
			if (this.m_args.resultInfo.ContainsKey ("effects")) {
				yield return StartCoroutine (LoadEquipmentMakeResultAnimation ());
			} else {
				v.effectTitle.SetActive (false);
				v.effectStatus.gameObject.SetActive (false);
			}

			// 特殊効果
			v.specialEffectText.text = GetSpecialEffectText (this.m_args.resultInfo);

			// スキルあり
			if (this.m_args.resultInfo.ContainsKey ("front_skill")) {
				v.frontSkill.text = (string)this.m_args.resultInfo ["front_skill"] ["skill_name"];
			} else {
				v.frontSkills.SetActive (false);
			}

			if (this.m_args.resultInfo.ContainsKey ("back_skill")) {
				v.backSkill.text = (string)this.m_args.resultInfo ["back_skill"] ["skill_name"];
			} else {
				v.backSkills.SetActive (false);
			}

			// TIPSの表示は最後に表示
			v.UI.SetActive (true);

			// 装備適正を表示する（レベルが1以上の場合だけ）
			var isShowProficiency = this.m_args.resultInfo.ContainsKey("proficiency") && int.Parse((string)this.m_args.resultInfo["proficiency"]["before"]["level"]) > 0;
			v.proficiency.SetActive (isShowProficiency);
			if (isShowProficiency) {
				v.proficiencyGauge.SetStatus (
					new JsonDictionary(this.m_args.resultInfo["proficiency"]["before"].dictionary),
					new JsonDictionary(this.m_args.resultInfo["proficiency"]["after"].dictionary)
				);
			}

			Container.Get<TutorialService> ().OnCheckPoint ();
		}

		/// <summary>
		/// 秘書の音声IDを取得する
		/// </summary>
		/// <returns>The secretary voice card identifier.</returns>
		int getSecretaryVoiceCardId(){
			// Reads card_id from the "original" sub-dictionary when it exists, so
			// {original:{card_id:12}} gives 12; a missing secretary or card_id gives 0.
			int secretaryVoiceId = 0;
			JsonDictionary secretary = null;
			if (this.m_secretary != null) {
				if (this.m_secretary.ContainsKey ("original")) {
					secretary = (JsonDictionary)this.m_secretary ["original"];
				} else {
					secretary = this.m_secretary;
				}
				if (secretary.ContainsKey ("card_id")) {
					secretaryVoiceId = (int)secretary ["card_id"];
				}
			}
			return secretaryVoiceId;
		}

		/// <summary>
		/// 特殊効果テキスト取得
		/// </summary>
		string GetSpecialEffectText(JsonDictionary equipment) {
			// When neither key exists, the special-effect panel is hidden and an empty string is
			// returned.
			if (!equipment.ContainsKey ("anti_features") && !equipment.ContainsKey("anti_elements")) {
				this.view.specialEffect.SetActive (false);
				return string.Empty;
			}

			// This runs after OnViewLoad's effects branch, so the effect title shows here even if
			// that branch hid it.
			this.view.effectTitle.SetActive (true);
			this.view.specialEffect.SetActive (true);

			string key = string.Empty;
			string nameKey = string.Empty;
			string effectKey = "effect_value";

			// anti_features is checked first, so when both keys exist only features are shown.
			if (equipment.ContainsKey ("anti_features")) {
				key = "anti_features";
				nameKey = "anti_feature_name";
				view.spEFparam.setTypeText(SpecialEffectParams.EffectTypes.anti_features);
			} else if (equipment.ContainsKey("anti_elements")) {
				key = "anti_elements";
				nameKey = "anti_element_name";
				view.spEFparam.setTypeText(SpecialEffectParams.EffectTypes.anti_elements);
			}

			if (equipment[key].IsDictionary) {
				var name = (string)(equipment[key].dictionary[nameKey]);
				var effectValue = (string)(equipment[key].dictionary [effectKey]);
				return name + "＋" + effectValue + "%";
			}else if (equipment[key].IsCollection){
				if (equipment[key].collection.Count != 0) {
					var buf = string.Empty;
					for (int i = 0; i < equipment [key].collection.Count; i++) {
						var name = (string)equipment [key].collection [i].dictionary [nameKey];
						var effectValue = (string)equipment [key].collection [i].dictionary [effectKey];
						if (i == 0) {
							buf = name + "＋" + effectValue + "%";
						} else {
							buf = buf + "　" + name + "＋" + effectValue + "%";
						}
					}
					return buf;
				} else {
					// An empty collection hides the panel, the same as a missing key.
					this.view.specialEffect.SetActive (false);
					return string.Empty;
				}
			} else {
				this.view.specialEffect.SetActive (false);
				return string.Empty;
			}
		}

		private IEnumerator LoadVoices()
		{
			// The secretary lines v017 and v018 are loaded only when the voice lookup succeeded,
			// while the fairy lines v013 and v014 are always loaded.
			if (this.m_isSecretaryVoice) {
				//秘書
				yield return Container.Get<SoundService>().Voice.LoadVoiceWait(new int[]{getSecretaryVoiceCardId()}, new []{"v017", "v018"}, null);
			}
			//妖精
			yield return Container.Get<SoundService>().Voice.LoadFairyVoiceWait(new []{"v013", "v014"}, null);
		}

		IEnumerator LoadEquipmentMakeResultAnimation() {
			var dic = (JsonDictionary)this.m_args.resultInfo ["effects"];
			this.view.effectStatus.Initialize (dic);

			var player = view.player;
			player.Load ("lwf/sp_equipment_make_result.lwfdata/sp_equipment_make_result");

			string movieClipName = null;
			// The number of effect entries chooses the clip: 1, 2 and 3 map to normal, good and
			// very good; any other count leaves movieClipName null, and null is passed to
			// AttachMovie.
			switch (dic.Count) {
			case 1:
				movieClipName = "equipment_make_result_nomal";
				break;
			case 2:
				movieClipName = "equipment_make_result_good";
				break;
			case 3:
				movieClipName = "equipment_make_result_verygood";
				break;
			}

			player.AttachMovie (movieClipName, null);

			yield break;
		}

		private IEnumerator SetDetails()
		{
			Brirezo.Models.UserResource r = this.engine.user.resource;
			bool isDisableProduce = false;
			// Any base resource below its need turns off the produce button.
			if ((long)m_args.selectProductInfo ["need_food"] > r.food) {
				isDisableProduce = true;
			}
			if (r.wood < (long)m_args.selectProductInfo ["need_wood"]) {
				isDisableProduce = true;
			}
			if (r.stone < (long)m_args.selectProductInfo ["need_stone"]) {
				isDisableProduce = true;
			}
			if (r.iron < (long)m_args.selectProductInfo ["need_iron"]) {
				isDisableProduce = true;
			}
			if (r.money < (long)m_args.selectProductInfo ["need_money"]) {
				isDisableProduce = true;
			}

			// Materials are matched by item_id compared as strings; a missing item or a too-small
			// quantity turns off production, and the loop stops at the first shortfall.
			foreach (JsonDictionary items in (JsonCollection)m_args.selectProductInfo ["need_materials"]) {
				JsonDictionary item = (JsonDictionary)m_items.Where(i=>i["item_id"].ToString()==(string)items["item_id"]).FirstOrDefault();
				if (item == null) {
					isDisableProduce = true;
					break;
				}
				if ((int)item ["quantity"] < (int)items ["quantity"]) {
					isDisableProduce = true;
					break;
				}
			}
			view.productButton.interactable = !isDisableProduce;

			yield break;
		}

		private void OnViewAdd ()
		{
			PlayVoice();
			// currentMovie is set only when LoadEquipmentMakeResultAnimation attached a clip.
			if (view.player.currentMovie != null) {
				StartCoroutine (PlayEquipmentMakeResultAnimation ());
			}

			this.view.closeButton.onClick.AddListener(()=>{this.OnClickCloseButton();});
			this.view.productButton.onClick.AddListener(()=>{this.OnClickProductButton();});
			this.view.LockButton.onClick.AddListener(()=>{this.OnClickLockButton();});
		}

		IEnumerator PlayEquipmentMakeResultAnimation(){
			// After a 0.2 second pause, the clip plays from frame 0.
			yield return new WaitForSeconds (0.2f);

			var player = view.player;
			player.currentMovie.GotoAndPlay (0);

			bool flg = false;
			while (!flg) {
				// The stamp sound is played on every frame the clip spends on frames 24–25; the
				// loop stops the clip and ends once currentFrame reaches totalFrames.
				if (player.currentMovie.currentFrame >= 24 &&
				    player.currentMovie.currentFrame <= 25) {
					Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.STAMP,true);
				}
				if (player.currentMovie.currentFrame >= player.currentMovie.totalFrames) {
					player.currentMovie.Stop ();
					flg = true;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Produceの結果により、音声再生
		/// </summary>
		private void PlayVoice(){

			// A plus of 2 plays fairy line v014. A plus of 3 or more plays secretary line v017
			// when main_card is true and the voice is available, or fairy line v013 otherwise.
			// Below 2, nothing plays.
			if ((int)this.m_args.resultInfo ["plus"] >= 2 &&
				(int)this.m_args.resultInfo ["plus"] < 3) {
				
				//妖精
				Container.Get<SoundService>().Voice.PlayFairy("v014",true);

			} else if ((int)this.m_args.resultInfo ["plus"] >= 3) {
				if (this.m_secretary != null && this.m_secretary.ContainsKey ("main_card") &&(bool)this.m_secretary ["main_card"] && this.m_isSecretaryVoice) {
					//秘書
					Container.Get<SoundService>().Voice.Play(getSecretaryVoiceCardId(),"v017",true);
				} else {
					//妖精
					Container.Get<SoundService>().Voice.PlayFairy("v013",true);
				}
			}
		}

		#endregion PopupAction

		#region UI Callbacks

		// 閉じるボタン.
		private void OnClickCloseButton ()
		{
			// The broadcast is sent before this popup removes itself.
			this.dispatcher.BroadcastEvent ("OnRemoveProductResult");
			this.RemoveSelf ();
		}

		// 製作ボタン.
		private void OnClickProductButton ()
		{
			// Turned off to block repeat taps while the request runs; it is not turned back on
			// here.
			view.productButton.interactable = false;

			// Only base resources go into the request; materials are not included.
			var needItems = (JsonDictionary)Json.Deserialize ("{}");
			needItems.AddObject ("money", this.m_args.selectProductInfo ["need_money"]);
			needItems.AddObject ("food", this.m_args.selectProductInfo ["need_food"]);
			needItems.AddObject ("wood", this.m_args.selectProductInfo ["need_wood"]);
			needItems.AddObject ("stone", this.m_args.selectProductInfo ["need_stone"]);
			needItems.AddObject ("iron", this.m_args.selectProductInfo ["need_iron"]);
			TerritoryProduce (needItems);
		}

		/// <summary>
		/// 領地の製造
		/// </summary>
		/// <param name="dic">Dic.</param>
		private void TerritoryProduce(JsonDictionary dic){
			this.engine.rpc.Call (Commands.Territory.Produce ((int)m_args.selectProductInfo ["product_id"], dic),
				OnRpcTerritoryProduce);
		}

		/// <summary>
		/// Raises the rpc territory produce event.
		/// </summary>
		/// <param name="result">Result.</param>
		private void OnRpcTerritoryProduce(JsonObject result){
			var json = (JsonDictionary)result;
			// The error path is taken when the result is not a dictionary and its integer value is
			// negative.
			if (json == null && (int)result < 0) {
				var args = new TerritoryEquipMakeErrorPopupAction.Args (result);
				// The add callback broadcasts a global removal event, and this popup removes
				// itself when the error popup returns a result.
				this.dispatcher.AddPopupAction<TerritoryEquipMakeErrorPopupAction> (args,
					(Action a) => {
						this.dispatcher.BroadcastEvent ("OnGlobalProductResultRemove");
					},
					(ActionResult r) => {
						this.RemoveSelf ();
					});
				return;
			}
			// On success, the animation popup gets the result and the product info, and this popup
			// closes.
			var animArgs = new TerritoryProduceAnimationAction.Args((JsonDictionary)result, m_args.selectProductInfo);
			this.dispatcher.AddPopupAction<TerritoryProduceAnimationAction>(animArgs);
			this.RemoveSelf ();
		}

		// ロックボタン.
		private void OnClickLockButton ()
		{
			StartCoroutine(SetLockOrUnlock());
		}

		/// <summary>
		/// ロック設定
		/// </summary>
		/// <returns>The lock or unlock.</returns>
		private IEnumerator SetLockOrUnlock ()
		{
			// A loading modal covers the RPC; the response is not inspected, and local state flips
			// once the call returns.
			Container.Get<ModalService> ().OpenLoading ();
			RpcService.Response response = this.engine.rpc.ObtainResponse ();
			// The stored state picks the direction: a locked item is unlocked, and an unlocked
			// item is locked.
			if (this.m_locked) {
				yield return this.engine.rpc.CallWait (EquipmentBox.Unlock (new long[] { (long)this.m_args.resultInfo ["equipment_seq_id"] }), response);
				this.m_locked = false;
				this.view.LockIcon.SetActive (false);
				this.view.LockButton.gameObject.GetComponent<Components.UI.ImageSelector> ().selectedKey = "unlock";
			} else {
				yield return this.engine.rpc.CallWait (EquipmentBox.Lock (new long[] { (long)this.m_args.resultInfo ["equipment_seq_id"] }), response);
				this.m_locked = true;
				this.view.LockIcon.SetActive (true);
				this.view.LockButton.gameObject.GetComponent<Components.UI.ImageSelector> ().selectedKey = "lock";
			}
			Container.Get<ModalService> ().CloseLoading (false);
		}

		#endregion UI Callbacks
	}
}
