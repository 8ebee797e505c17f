/*
 * Runs the event screen. On load it fetches the event state over RPC, waits for asset bundles and
 * BGMs, copies the state into fields and wires view events. It then shows the how-to popup on
 * first access, or goes straight to the Xmas talk. Entering oil with a positive count sends a
 * second RPC. Its reply updates sleepiness, quantity and epilogue and plays an oil animation
 * chosen by rarity. When that animation ends, a callback chain runs: the balloon, then either the
 * item popup, or a fade-out, prologue window, talk popup, fade-in, epilogue window and item popup.
 * The chain ends by resetting the oil control.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Services;
using Brirezo.Commands;
using Or.Serialization;
using Or.DI;
using Or.UI;

namespace Brirezo.Views
{
    public class Event16120901Action : Action<Event16120901View>
    {
		/// <summary>
		/// Values are passed by setLWFBG as the background animation's clip index.
		/// </summary>
		private enum BG_params
		{
			NORMAL,
			XMAS,
		}

		public enum oilEffectLvParams
		{
			none,
			oil_s,
			oil_m,
			oil_l,
		}

		/// <summary>
		/// Set when the service platform is the App Store; loadAssetCeoIcon reads it, so it has to
		/// be set before that load starts.
		/// </summary>
		private bool m_isIOS;

		/// <summary>
		/// Filled by setEventStatus from the status RPC; a key missing from the reply leaves the
		/// field's previous value.
		/// </summary>
		private bool m_is_first_access;
		private bool m_is_Xmas;
		/// <summary>
		/// Kept between replies so SetHangDown can compare a new level with the old one; setSleepLv
		/// clamps it to 0 to 3 for display.
		/// </summary>
		private int m_sleepiness_level;
		private int m_quantity;
		private int m_min_material;
		private int m_max_material;
		/// <summary>
		/// Together with m_is_Xmas these make isXmasTalk true; OnItemGet clears them, so the
		/// special talk plays at most once per load.
		/// </summary>
		private JsonDictionary m_Xmas_talk_data;
		private JsonCollection m_Xmas_item;
		/// <summary>
		/// Talk handed to TalkAction, taken from the Xmas data or from the latest oil reply.
		/// </summary>
		private JsonDictionary m_talks;
		/// <summary>
		/// Latest oil reply; it stays null until the first oil entry, which lets ItemGetInit and
		/// OnPrologueFinish tell an oil result from the Xmas talk.
		/// </summary>
		private JsonDictionary m_HangDownOil;
		/// <summary>
		/// Set only when the last oil reply raised the sleepiness level; baloonID then names the
		/// balloon to show.
		/// </summary>
		private bool isBaloon;
		private string baloonID = string.Empty;
		private string m_EpilogueMsg = string.Empty;
		/// <summary>
		/// After the balloon, picks between the talk path and the direct item popup; after the
		/// fade-in, picks between the epilogue and nothing.
		/// </summary>
		private bool m_isTalk = false;
		private LWFPX dreaminEffect;

		/// <summary>
		/// Click lock taken by BTResetInit and released by BTReset after 0.3 seconds.
		/// </summary>
		private bool isClickBT = false;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			JsonDictionary event_16120901;
			Brirezo.Services.RpcService.Response response;
			response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(
				Event16120901.Get(),
				response
			);
			event_16120901 = (JsonDictionary)response.result;
			if(engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				m_isIOS = true;
			}
			// Bundles and BGMs are awaited before the status is applied and the animations are
			// initialized; the icon path depends on m_isIOS set just above.
			yield return StartCoroutine(loadAssetImages());
			yield return StartCoroutine(loadAssetCeoIcon());
			yield return StartCoroutine(loadAsset());
			yield return StartCoroutine(loadSounds());
			var titleImagePath = ImageHelper.GetEventImagePath( 16120901, "title", ImageHelper.EventImageTypes.PNG);
			view.titleImage.GetComponent<spriteLazyLoader>().Load(titleImagePath);
			// Must run before OIL.Init and setSleepLv, which read the quantity, material bounds
			// and sleepiness level it fills.
			setEventStatus(event_16120901);
			LwfInit();
			SetListener();
			view.OIL.Init(m_quantity,m_max_material,m_min_material);
			view.Fader.ResetAlpha(false);
			view.UIFader.ResetAlpha(true);
			setSleepLv();
			engine.sound.Bgm.Play("candle");
			// On first access the how-to popup opens first and starts the Xmas talk when closed;
			// otherwise the talk starts directly.
			if (m_is_first_access) {
				HowToInit(m_is_first_access);
			} else {
				XmasSpecialTalkInit();
			}
		}

		private void HowToInit(bool _isFirst = false)
		{
			Event16120901HowToPopupAction.Args args;
			args = new Event16120901HowToPopupAction.Args(_isFirst);
			dispatcher.AddPopupAction<Event16120901HowToPopupAction>(args,null,r => {
				// Only the first-access popup continues to the Xmas talk; when opened from the
				// button it just closes.
				if (_isFirst) {
					XmasSpecialTalkInit();
				}
			},true,null);
		}

		private void CamsActive(bool _isActive)
		{
			view.Cams.SetActive(_isActive);
		}

		#region Status
		private void setEventStatus(JsonDictionary _event)
		{
			// Cleared first so a reply without these keys leaves them null rather than holding
			// earlier values; items or epilogue given as null also stay null.
			m_Xmas_talk_data = null;
			m_Xmas_item = null;
			m_EpilogueMsg = null;
			foreach(var data in _event)
			{
				if(data.Key == "is_first_access")
				{
					m_is_first_access = (bool)_event["is_first_access"];
				}
				if(data.Key == "sleepiness_level")
				{
					m_sleepiness_level = (int)_event["sleepiness_level"];
				}
				if(data.Key == "quantity")
				{
					m_quantity = (int)_event["quantity"];
				}
				if(data.Key == "min_material")
				{
					m_min_material = (int)_event["min_material"];
				}
				if(data.Key == "max_material")
				{
					m_max_material = (int)_event["max_material"];
				}
				if(data.Key == "is_Xmas")
				{
					m_is_Xmas = (bool)_event["is_Xmas"];
				}
				if(data.Key == "talk_data")
				{
					m_Xmas_talk_data = (JsonDictionary)_event["talk_data"];
				}
				if(data.Key == "items" && _event["items"] != null)
				{
					m_Xmas_item = _event["items"].collection;
				}
				if(data.Key == "epilogue" && _event["epilogue"] != null)
				{
					m_EpilogueMsg = (string)_event["epilogue"];
				}

			}
		}

		private bool isXmasTalk()
		{
			bool b = false;
			// All three are needed, so clearing the data or the items in OnItemGet turns the
			// special talk off.
			if (m_is_Xmas && m_Xmas_talk_data != null && m_Xmas_item != null) {
				b = true;
			}
			return b;
		}

		private void LwfInit()
		{
			view.LWF_BG.Init();
			view.LWF_SLEEP_LV.Init();
			// ON！オイル！
			view.LWF_OIL.FinalizeEvent += OnOilEffect;
			// OnOilEffect is attached once here; each oil reply replays this animation through
			// SetHangDown.
			view.LWF_OIL.Init();
			setLWFBG();
		}

		private void setLWFBG()
		{
			if (m_is_Xmas) {
				view.LWF_BG.ChangeMC((int)Event16120901Action.BG_params.XMAS);
			} else {
				view.LWF_BG.ChangeMC((int)Event16120901Action.BG_params.NORMAL);
			}
		}

		private void setSleepLv()
		{
			var param = m_sleepiness_level;
			// Clamps to the display's range: a level of 5 shows clip 3, a level of -1 shows clip
			// 0.
			if (param <= 0) { param = 0; }
			if (param >= 3) { param = 3; }
			view.LWF_SLEEP_LV.ChangeMC(param);
		}
		#endregion

		#region Init
		private void SetListener()
		{
			view.OIL.OilEnterEvent += OnOilEnter;
			view.Baloon_Loader.FinalizeEvent += OnMessageBaloonFinalize;
			view.ChatWindow.FinalizeEvent += OnMessageWindowFinish;
			view.Fader.FinalizeEvent += OnFadeFinish;
			view.UIFader.FinalizeEvent += OnUIFadeFinish;

			view.HowToButton.onClick.AddListener(OnClickHowToButton);
			view.QuestButton.onClick.AddListener(OnClickQuestButton);
			view.header.homeButton.onClick.AddListener(OnClickHomeButton);
		}

		private void XmasSpecialTalkInit()
		{
			if (!isXmasTalk()) {
				return;
			}
			// Blocks UI raycasts during the one-second wait; OnUIFadeFinish turns them back on
			// after the closing UI fade-out.
			view.UIFader.setRaycast(false);
			// Stopping by name before starting keeps a single pending wait if this is called
			// twice.
			StopCoroutine("SpecialTalkWait");
			StartCoroutine("SpecialTalkWait");
		}

		private IEnumerator SpecialTalkWait()
		{
			yield return new WaitForSeconds(1);
			XmasSpecialTalk();
		}

		private void XmasSpecialTalk()
		{
			StopCoroutine("SpecialTalkWait");
			if (isXmasTalk()) {
				m_isTalk = false;
				if (m_Xmas_talk_data != null) {
					m_talks = m_Xmas_talk_data;
					// Only talk data with a scenes key starts the talk: the scene fades out
					// without the dream effect, since isXmasTalk is true, and OnFadeFinish follows
					// with the prologue, while the UI fades in with raycasts blocked.
					if(m_talks.ContainsKey("scenes")){
						m_isTalk = true;
						FadeInit(false);
						view.UIFader.Init(true);
						view.UIFader.setRaycast(false);
					}
				}
			}
		}
		#endregion
		#region event
		// ASでの処理実施
		public void OnOilEnter(int _Count)
		{
			// A zero or negative count sends nothing to the server.
			if (_Count > 0) {
				HangDownInit(_Count);
			}
		}

		// サーバーとの通信
		private void HangDownInit(int _Count)
		{
			StopCoroutine("HangDown");
			StartCoroutine(HangDown(_Count));
		}

		private IEnumerator HangDown(int _Count)
		{
			// Blocks UI input until the reply flow ends with the UI fade-out in OnItemGet.
			view.UIFader.setRaycast(false);

			JsonDictionary res;
			RpcService.Response response;
			response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(
				Event16120901.HangDownOil(_Count),
				response
			);
			res = response.result.dictionary;
			// Kept for the later steps; OnOilEffect, ItemGetInit and OnPrologueFinish read it
			// after the animation ends.
			m_HangDownOil = res;
			SetHangDown();
		}

		private void SetHangDown()
		{
			if (m_HangDownOil == null) {
				return;
			}
			// ステータス
			if(m_HangDownOil.ContainsKey("result")){

			}
			if(m_HangDownOil.ContainsKey("sleepiness_level")){
				// The old level is kept to detect a rise: going from 1 to 2 with n = 3 gives
				// baloonID "baloon_0203", while an equal or lower level shows no balloon.
				int param = m_sleepiness_level;
				m_sleepiness_level = (int)m_HangDownOil["sleepiness_level"];
				isBaloon = false;
				baloonID = string.Empty;
				if (m_sleepiness_level > param) {
					// Integer Range excludes the upper bound, so n is 1 to 4.
					var n = UnityEngine.Random.Range(1, 5);
					if (n <= 1) {
						n=1;
					}
					if (n >= 4) {
						n = 4;
					}
					baloonID = "baloon_0" + m_sleepiness_level.ToString () + "0" + n;
					isBaloon = true;
				}
			}
			if(m_HangDownOil.ContainsKey("quantity")){
				m_quantity = (int)m_HangDownOil["quantity"];
			}
			if(m_HangDownOil.ContainsKey("epilogue")){
				m_EpilogueMsg = (string)m_HangDownOil["epilogue"];
			}
			// オイルLWF
			// OnOilEffectで受けて処理開始
			if(m_HangDownOil.ContainsKey("rarity")){
				// An empty rarity string counts as 0; otherwise the string is parsed as an
				// integer.
				int rarity = 0;
				if ((string)m_HangDownOil["rarity"] != string.Empty && m_HangDownOil["rarity"] != null) {
					rarity = int.Parse( (string)m_HangDownOil["rarity"] );
				}
				// Both lists are built in step: every rarity starts with entry 7 and the HANGDOWN
				// sound; 0 and 1 add 35 with SHINING_WEAK or SHINING_DURING; 2 adds 35 and 36 with
				// SHINING_STRENGTH_1 and PRIZE; other values add nothing.
				List<int> lvs = new List<int>();
				List<SystemSoundType.Codes> SE_list = new List<SystemSoundType.Codes>();
				lvs.Add(7);
				SE_list.Add(SystemSoundType.Codes.EVENT16120901_HANGDOWN);
				switch (rarity)
				{
				case 0:
					lvs.Add(35);
					SE_list.Add(SystemSoundType.Codes.EVENT16120901_SHINING_WEAK);
					break;
				case 1:
					lvs.Add(35);
					SE_list.Add(SystemSoundType.Codes.EVENT16120901_SHINING_DURING);
					break;
				case 2:
					lvs.Add(35);
					lvs.Add(36);
					SE_list.Add(SystemSoundType.Codes.EVENT16120901_SHINING_STRENGTH_1);
					SE_list.Add(SystemSoundType.Codes.PRIZE);
					break;
				}
				view.LWF_OIL.setSounds(lvs.ToArray(),SE_list.ToArray());
				// The rarity also picks the clip; the animation's finalize event, attached in
				// LwfInit, continues the flow in OnOilEffect.
				view.LWF_OIL.ChangeMC(rarity);
				view.LWF_OIL.PlayEndAction_Init();
			}
		}

		// オイルLWFの再生終了を受けて発火
		public void OnOilEffect(string MovieClipName = "")
		{
			// m_isTalk is reset for each reply, and only talk data with a scenes key turns on the
			// talk path; both branches continue at MessageBaloonInit.
			m_isTalk = false;
			if(m_HangDownOil.ContainsKey("talk_data") && m_HangDownOil["talk_data"] != null){
				m_talks = (JsonDictionary)m_HangDownOil["talk_data"];
				if(m_talks.ContainsKey("scenes")){
					m_isTalk = true;
					MessageBaloonInit();
					return;
				}
			}
			MessageBaloonInit();
		}

		private void ItemGetInit()
		{
			// Equipment wins when a reply has both items and equipments; with no oil reply the
			// Xmas items are used, and a null result makes the popup show placeholder text.
			JsonCollection items = null;
			if (m_HangDownOil != null) {
				if (m_HangDownOil.ContainsKey ("items") && m_HangDownOil ["items"] != null && m_HangDownOil ["items"].collection.Count > 0) {
					items = m_HangDownOil ["items"].collection;
				}
				if (m_HangDownOil.ContainsKey ("equipments") && m_HangDownOil ["equipments"] != null && m_HangDownOil ["equipments"].collection.Count > 0) {
					items = m_HangDownOil ["equipments"].collection;
				}
			} else {
				if (m_Xmas_item != null) {
					items = m_Xmas_item;
				}
			}
			Event16120901ItemGetAction.Args args;
			args = new Event16120901ItemGetAction.Args(items);
			// Closing the popup runs OnItemGet, which resets the oil control.
			dispatcher.AddPopupAction<Event16120901ItemGetAction>(args,null,r => {
				OnItemGet();
			},true,null);
		}

		private void MessageBaloonInit()
		{
			// Without a talk the sleepiness display updates now; with one it updates later in
			// OnTalkFinish.
			if (!m_isTalk) {
				setSleepLv();
			}
			if (isBaloon) {
				view.Baloon_Loader.Init(baloonID);
			} else {
				// With no balloon the next step runs at once, as if a balloon had finished.
				OnMessageBaloonFinalize(true);
			}
		}

		public void OnMessageBaloonFinalize(bool _isFinalize)
		{
			if (!m_isTalk) {
				ItemGetInit();
			} else {
				// The talk path fades the scene out, and OnFadeFinish follows that with the
				// prologue window.
				FadeInit(false);
				view.UIFader.Init(true);
				view.UIFader.setRaycast(false);
			}
		}

		public void OnUIFadeFinish(bool _isFadeIn)
		{
			// Raycasts come back only once the UI has faded out, which ends the block set during
			// the oil or Xmas flow.
			if (!_isFadeIn) {
				view.UIFader.setRaycast (true);
			}
		}

		private void FadeInit(bool _isFadeIn)
		{
			// Fading in reactivates the cameras that GoPrologue hid; fading out without the Xmas
			// talk also spawns the dream effect.
			if (_isFadeIn) {
				view.Cams.SetActive(true);
				view.UIRootFader.ResetAlpha (true);
			}else {
				if (!isXmasTalk()) {
					InDreaminEffect();
				}
			}
			view.Fader.Init(_isFadeIn);
		}

		private void InDreaminEffect()
		{
			if (dreaminEffect != null) {
				dreaminEffect = null;
			}
			// Each call makes a new copy of the prefab under DreaminRoot, centred by a zero
			// anchored position; OnDreamin deletes it when its animation ends.
			GameObject dream = GameObject.Instantiate (view.LWF_DREAMIN_Obj);
			dream.transform.SetParent (view.DreaminRoot);
			dream.GetComponentInChildren<RectTransform> ().anchoredPosition3D = Vector3.zero;
			dreaminEffect = dream.GetComponent<LWFPX>();
			dreaminEffect.FinalizeEvent += OnDreamin;
			int[] lvs = {1};
			SystemSoundType.Codes[] SE_list = {SystemSoundType.Codes.EVENT16120901_DREAM};
			dreaminEffect.setSounds(lvs,SE_list);
			dreaminEffect.Init ();
			dreaminEffect.PlayEndAction_Init();
		}

		public void OnDreamin(string MovieClipName = "")
		{
			if (dreaminEffect != null) {
				dreaminEffect.Delete ();
			}
		}

		public void OnFadeFinish(bool _isFadeIn)
		{
			// After a fade-in the epilogue follows only on the talk path, 0.8 seconds later; after
			// a fade-out the prologue window opens.
			if (_isFadeIn) {
				if (!m_isTalk) {
					
				} else {
					StopCoroutine("EpilogueWait");
					StartCoroutine(EpilogueWait(0.8f));
				}
			} else {
				GoPrologue();
			}
		}

		private IEnumerator EpilogueWait(float _waitTime)
		{
			bool isWaiting = true;
			float timer = 0f;
			// Adds frame time once per frame until the wait has elapsed.
			while (isWaiting) {
				timer += Time.deltaTime;
				if (timer >= _waitTime) {
					isWaiting = false;
				}
				yield return null;
			}
			GoEpilogue();
		}

		private void GoEpilogue()
		{
			view.ChatWindow.gameObject.SetActive (true);
			view.ChatWindow.InitText (MessageWindow.returnStrParams.Epilogue, m_EpilogueMsg);
			// Cleared after being shown, so the next epilogue has to come from a later oil reply.
			m_EpilogueMsg = string.Empty;
		}

		private void GoPrologue()
		{
			string param = string.Empty;
			// The Xmas talk always uses window_05; otherwise window_01 to window_04 is picked at
			// random.
			if (isXmasTalk()) {
				param = "window_05";
			} else {
				var n = UnityEngine.Random.Range(1, 5);
				if (n <= 1) {
					n=1;
				}
				if (n >= 4) {
					n = 4;
				}
				param = "window_0" + n.ToString();
			}
			view.Cams.SetActive(false);
			view.ChatWindow.gameObject.SetActive (true);
			view.ChatWindow.Init (MessageWindow.returnStrParams.Prologue,param);
		}

		// 会話終了時
		public void OnTalkFinish()
		{
			FadeInit(true);
			setSleepLv();
		}
		// チャットウィンドウ会話終了時
		public void OnMessageWindowFinish(string _next)
		{
			view.ChatWindow.gameObject.SetActive (false);
			// The window reports which text it finished; any other value only closes the window.
			if (_next == view.ChatWindow.getReturnStr (MessageWindow.returnStrParams.Prologue)) {
				OnPrologueFinish();
			} else if (_next == view.ChatWindow.getReturnStr (MessageWindow.returnStrParams.Epilogue)) {
				OnEpilogueFinish();
			}
		}
		// プロローグ終了時
		private void OnPrologueFinish ()
		{
			view.UIRootFader.ResetAlpha(false);
			// The flag passed to TalkAction comes from the oil reply's viewed value; with no oil
			// reply it is false for the Xmas talk and true otherwise.
			bool b = true;
			if (m_HangDownOil != null) {
				b = (bool)m_HangDownOil["viewed"];
			} else {
				if (isXmasTalk()) {
					b = false;
				}
			}
			TalkAction.Args args;
			args = new TalkAction.Args(m_talks, b);
			dispatcher.AddPopupAction<TalkAction>(args,null,r => {
				// Restarts the candle BGM after the talk, then fades the scene back in.
				engine.sound.Bgm.Play("candle",false);
				OnTalkFinish();
			},true,new NullableColor(0,0,0,0));
		}

		// エピローグ終了時
		private void OnEpilogueFinish()
		{
			ItemGetInit();
		}

		private void OnItemGet()
		{
			// Clearing the Xmas data makes isXmasTalk false from here on, so the special talk and
			// the window_05 prologue are not repeated.
			if (isXmasTalk()) {
				m_Xmas_talk_data = null;
				m_Xmas_item = null;
				m_EpilogueMsg = null;
			}
			// Resets the oil control with the latest quantity and the material bounds from load,
			// then fades the UI out, which turns raycasts back on.
			view.OIL.Reset(m_quantity, m_max_material, m_min_material);
			view.UIFader.Init(false);
		}
		#endregion

		#region button
		private void OnClickHowToButton()
		{
			if (BTResetInit ()) {
				HowToInit (false);
			}
		}

		private void OnClickHomeButton()
		{
			if (BTResetInit ()) {
				dispatcher.MoveAction<MypageAction>(null);
			}
		}

		public void OnClickQuestButton()
		{
			if (BTResetInit ()) {
				engine.userSettings.lastQuestMode = "quest";
				engine.userSettings.currentQuestTab = "special";
				dispatcher.MoveAction<QuestAction>(new QuestAction.Args(true));
			}
		}

		private bool BTResetInit()
		{
			// The first click starts a 0.3-second lock and returns true; clicks during the lock
			// return false and do nothing.
			if (!isClickBT) {
				isClickBT = true;
				StopCoroutine ("BTReset");
				StartCoroutine ("BTReset");
				return true;
			}
			return false;
		}

		private IEnumerator BTReset()
		{
			float timer = 0f;
			bool isTimer = true;
			while (isTimer) {
				timer += Time.deltaTime;
				if (timer >= 0.3f) {
					timer = 0f;
					isTimer = false;
				}
				yield return null;
			}
			BTResetFinalize();
		}
			
		private void BTResetFinalize()
		{
			StopCoroutine ("BTReset");
			isClickBT = false;
		}
		#endregion

		private IEnumerator loadAsset()
		{
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("LwfdatasEvent/16120901/");
			req.Request();
			while (!req.isDone) yield return null;
		}

		private IEnumerator loadAssetImages()
		{
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("EventImages/16120901");
			req.Request();
			while (!req.isDone) yield return null;
		}

		public IEnumerator loadAssetCeoIcon()
		{
			int id = 21000100;
			// Fixed id under Characters/, with _everyone appended on App Store builds.
			string loadPath = "Characters/" + id;
			if (m_isIOS) {
				loadPath += "_everyone";
			}
			yield return loadIconAsset(loadPath);
		}

		private IEnumerator loadIconAsset(string _path = "")
		{
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync(_path);
			req.Request();
			while (!req.isDone) yield return null;
		}

		private IEnumerator loadSounds()
		{
			// Preloads the candle and conversation BGMs through the sound service from the
			// container.
			var sound = Container.Get<SoundService>();
			yield return StartCoroutine(sound.loadBGMs(new[] {
				"candle",
				"conversation"
			}));
		}
    }

}
