/*
 * Drives the secretary character on the My Page screen: it fetches the secretary card over RPC,
 * loads its picture and voice clips, and plays voices on greetings, on taps and on a timer while
 * the screen is idle. The fetch must come first, because getSecretary stores the previous card IDs
 * that the image and voice loaders compare against to skip reloading an unchanged card. The last
 * greeting time is kept in user settings so the morning and night greetings each play once per
 * window. A failed voice fetch clears m_isSecretaryVoice, which silences every voice path here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.DI;
using UniLinq;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Views.Mypage;

namespace Brirezo.Components {
	public class MypageSecretary : MonoBehaviour,IService {
		private const float VOICE_TIME = 180f;
		private const float THREE_VOICE_TIME = 120f;
		public event System.Action SecretaryAnimationCompleteEvent;

		private string[] BASIC_CLICK_VOICES = new string[]{"v004","v015","v016"};

		/*
		 * secretary
		 */

		private UserStatus m_status;
		public Image secretaryImage;
		public Button secretaryEnterButton;
		public CharaAnimation CharaAnim;

		private JsonDictionary m_secretaryCard;             //美咲カードデータ

		/// <summary>
		/// Card IDs and voice count from the previous load, compared on the next load to decide
		/// whether the image and voices must be fetched again.
		/// </summary>
		private int m_beforeVoiceCardID=0;
		private int m_beforeImageCardID=0;
		private int m_beforeVoiceCount=0;
		private bool m_beforeIsSpectacle=false;

		private int m_secretaryClickCount = 0;                  //美咲ボタンのクリック数
		/// <summary>
		/// Value of m_VoiceUpdateTimer when the idle voice last played; zero means the shorter
		/// follow-up interval is not running yet.
		/// </summary>
		private float m_threeTimer = 0f;

		private JsonCollection m_voices;

		private List<string> m_clickVoiceList;
		private bool m_isSecretaryVoice = true;
		private bool m_voice_wait = false;

		public void setVoiceWait(bool _isVoiceWait){
			m_voice_wait = _isVoiceWait;
		}

		//ボイスの時間
		private float m_VoiceUpdateTimer=0;

		private bool m_isVoiceUpdate = true;

		//updateの時によぶアップデートデリゲード
		void Update() {
			VoiceUpdate ();
		}

		/*
		 * ほんとはAwakeよびたいけど。。。
		 */
		public void SetListener() {
			this.secretaryEnterButton.OnClickAsObservable ().Subscribe (_ =>  {
				SecretaryAnimation();
			});
		}

		/*
		 * 美咲取得の流れ
		 * 
		 * 受信成功のイベント(美咲,絵,ボイス)=スタート
		 * LoadSecretary
		 * 
		 * 1、美咲カードデータ取り出し
		 * 2、絵締め キャラ
		 * 3、秘書の発言
		 * 
		 */
		public IEnumerator getSecretary() {
			
			// These are saved before the new card replaces m_secretaryCard, so the loaders that
			// follow can detect a changed card.
			if (m_secretaryCard != null) {
				m_beforeVoiceCardID = getSecretaryVoiceCardId ();
				m_beforeImageCardID = getSecretaryImageCardId ();
			}
			Engine engine = Container.Get<Engine>();
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Deck.GetSecretary(), response);
			setSecretaryCard((JsonDictionary)response.result);
		}

		void setSecretaryCard(JsonDictionary _json){
			m_secretaryCard = _json;
		}

		//Voice取得
		private int getSecretaryVoiceCardId(){
			int secCardId = 0;
			JsonDictionary dic = null;
			if (m_secretaryCard != null) {
				// When the card has an "original" entry, its card_id supplies the voices, while
				// the image always uses the top-level card_id, so the two IDs can differ.
				if (m_secretaryCard.ContainsKey ("original")) {
					dic = (JsonDictionary)m_secretaryCard ["original"];
				} else {
					dic = m_secretaryCard;
				}
				if (dic.ContainsKey ("card_id")) {
					secCardId = (int)dic ["card_id"];
				}
			}
			return secCardId;
		}
		//Image取得
		private int getSecretaryImageCardId(){
			int secCardId = 0;
			JsonDictionary dic = null;
			if (m_secretaryCard != null) {
				dic = m_secretaryCard;
				if (dic.ContainsKey ("card_id")) {
					secCardId = (int)dic ["card_id"];
				}
			}
			return secCardId;
		}

		public IEnumerator LoadSecretary() {
			// Order matters: the fetch sets the card that both loaders read.
			yield return StartCoroutine (getSecretary ());
			yield return LoadSecretaryImage ();
			yield return StartCoroutine (LoadSecretaryVoice ());
		}

		/*
		 * ボイスの読み込み
		 */

		private IEnumerator LoadSecretaryVoice() {
			m_isSecretaryVoice = true;
			Engine engine = Container.Get<Engine>();
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(CardBook.GetCardsVoices(new int[]{ getSecretaryVoiceCardId() }),response);
			JsonDictionary dic = (JsonDictionary)response.result;
			if (dic == null) {
				m_isSecretaryVoice = false;
				yield break;
			}
			m_voices = (JsonCollection)dic[getSecretaryVoiceCardId().ToString()];

			//ボイス再生。クリックとイベント毎

			//前と違うカードだったらボイスを読み込む
			bool isReload = false;
			// A count of zero means nothing has been loaded yet, so the first call always loads.
			// Later calls reload only if the card or its voice count changed, and otherwise keep
			// the old click voice list.
			if (m_beforeVoiceCount > 0) {
				if (m_beforeVoiceCount != m_voices.Count) {
					isReload = true;
				}
				if (m_beforeVoiceCardID != getSecretaryVoiceCardId ()) {
					isReload = true;
				}
				if (!isReload) {
					yield break;
				} 
			}
			m_beforeVoiceCount = m_voices.Count;

			int[] secretaryCardId = new int[]{ getSecretaryVoiceCardId() };
			// v031 is requested only when the card's voice list contains it.
			if (m_voices.Where ((JsonObject i) => (string)i == "v031").FirstOrDefault () != null) {
				yield return Container.Get<SoundService> ().Voice.LoadVoiceWait (secretaryCardId,
					new string[] {
						"v001", "v003", "v004", "v005", "v015", "v016", "v021", "v024", "v025", "v028","v031"
					});
			} else {
				yield return Container.Get<SoundService> ().Voice.LoadVoiceWait (secretaryCardId,
					new string[]{
						"v001", "v003", "v004", "v005", "v015", "v016", "v021", "v024", "v025", "v028"
					});
			}

			int voiceListCounter = 0;
			m_clickVoiceList = new List<string> ();
			// Matches the basic click voices in order while walking the card's list. For [v001,
			// v004, v015, v016] the result is v004, v015, v016, but for [v015, v004] only v004 is
			// taken, since v015 is only looked for after v004 has matched.
			for (int i = 0; i < m_voices.Count; i++) {
				if (m_voices [i].ToString () == BASIC_CLICK_VOICES [voiceListCounter]) {
					m_clickVoiceList.Add (BASIC_CLICK_VOICES [voiceListCounter]);
					voiceListCounter++;
					if (voiceListCounter >= BASIC_CLICK_VOICES.Length) {
						break;
					}
				}
			}
		}

		/*
		 * 
		 * 画像の読み込み
		 */

		public Coroutine LoadSecretaryImage() {
			//前と違うカードだったら画像を読み込む
			bool isReload = false;
			// A missing sprite forces a load; otherwise the image reloads only when the card or
			// the spectacles effect has changed since the last load.
			if (this.secretaryImage.sprite != null) {
				if (m_beforeImageCardID != getSecretaryImageCardId ()) {
					isReload = true;
				}
				if (m_beforeIsSpectacle != CheckItemSpectacles ()) {
					isReload = true;
				}
				if (!isReload) {
					// Returning null lets callers yield on the result, which waits a single frame.
					return null;
				}
			}

			ParallelRequest charaTask = new ParallelRequest();
			string imageUri = SelectSecretaryImageUri ();
			charaTask.LoadBundleAssetAsync<Sprite> (imageUri, (path, sprite) => {SetSecretaryImage(sprite);});

			return charaTask.RequestWait (null);
		}

		private void SetSecretaryImage(Sprite sprite){
			this.secretaryImage.sprite = sprite;
			this.secretaryImage.gameObject.SetActive (true);
			// Alpha zero keeps the new picture invisible until SecretaryFadeIn or UsedItem raises
			// it.
			this.secretaryImage.color = new Color(1f,1f,1f,0f);
		}

		//アイテム鑑賞スペクタが有効かどうか（スペクタがメガネになる）
		private bool CheckItemSpectacles () {
			Engine engine = Container.Get<Engine>();
			m_status = engine.user.status;
			// Effect 4 on the user status selects the alternate picture in
			// SelectSecretaryImageUri.
			return m_status.HasEffect (4);
		}

		private string SelectSecretaryImageUri () {
			if (CheckItemSpectacles ()) {
				// Recorded here so the next LoadSecretaryImage can tell whether the effect has
				// changed.
				m_beforeIsSpectacle = true;
				return ImageHelper.GetCharaDamagedFullPath (getSecretaryImageCardId());
			} else {
				m_beforeIsSpectacle = false;
				return ImageHelper.GetCharaFullPath (getSecretaryImageCardId());
			}
		}

		//秘書カードのボイスを再生する
		public void PlaySecretaryCardVoice (UserStatus _status,TutorialService _tutorial,string _prevViewName) {
			// Picks at most one voice, in priority order: morning greeting, night greeting, return
			// from battle, then the default start-up voice once tutorials are finished.
			if (!m_isSecretaryVoice)
				return;
			SoundService soundService = Container.Get<SoundService> ();
			//起動時一度だけ起動朝一番に「おはよう」
			if (soundService.Voice.isLoadVoice (getSecretaryVoiceCardId (), "v024")) {
				// Dashes in the server time are replaced with slashes before parsing.
				DateTime requestAt = DateTime.Parse (_status.requestAt.Replace ("-", "/"));
				if (IsMorningFirstLogin (requestAt, _tutorial)) {
					if (m_voice_wait)
						return;
					soundService.Voice.Play (getSecretaryVoiceCardId (), "v024", true);
					//LastMypageReqestTimeを確認のためにアップデートする
					Engine engine = Container.Get<Engine> ();
					// Storing the request time is what keeps this greeting from repeating; when
					// m_voice_wait returns early, neither the voice nor this time is recorded.
					engine.userSettings.lastMypageRequestTime = requestAt.ToString ();	//DBにあげる
					return;
				}
			}
			//起動時一度だけ起動夜「お疲れ様」
			if (soundService.Voice.isLoadVoice (getSecretaryVoiceCardId (), "v025")) {
				DateTime requestAt = DateTime.Parse (_status.requestAt.Replace ("-", "/"));
				if (IsNightVoice (requestAt, _tutorial)) {
					if (m_voice_wait)
						return;
					soundService.Voice.Play (getSecretaryVoiceCardId (), "v025", true);
					//LastMypageReqestTimeを確認のためにアップデートする
					Engine engine = Container.Get<Engine> ();
					engine.userSettings.lastMypageRequestTime = requestAt.ToString ();	//DBにあげる
					return;
				}
			}
			//戦闘から戻ってきたとき
			if (_prevViewName =="battle") {
				if (m_voice_wait)
					return;
				string _voice="v003";
				soundService.Voice.Play (getSecretaryVoiceCardId (), _voice, true);
				return;
			}
			//各種チュートリアルが終わった後から
			if ( ! _tutorial.exists ) {
				if (m_voice_wait)
					return;
				//起動時ボイス用ボイスIDのリスト
				string _voice="v001";

				if (m_voices.Where ((JsonObject i) => (string)i == "v031").FirstOrDefault () != null) {
					// Range(0, 1000) yields 0 to 999, so values up to 400 pick v031 in 401 cases
					// out of 1000.
					if (UnityEngine.Random.Range (0,1000) <= 400) {
						_voice = "v031";
					}
				}

				soundService.Voice.Play (getSecretaryVoiceCardId (), _voice, true);
				return;
			}
		}

		//その日の一番最初のマイページ起動（4時以降のみ）
		private bool IsMorningFirstLogin(DateTime requestAt,TutorialService _tutorial) {
			// The morning window runs from 04:00 up to and including 10:00:00 on the request's
			// day.
			DateTime LimitDate = new DateTime (requestAt.Year, requestAt.Month, requestAt.Day, 10, 0, 0);

			if (!_tutorial.exists && requestAt.Hour >= 4 && requestAt.CompareTo (LimitDate) <= 0) {
				Engine engine = Container.Get<Engine> ();
				if (string.IsNullOrEmpty (engine.userSettings.lastMypageRequestTime)) {
					return true;
				}
				DateTime lastMypageReqestAt = DateTime.Parse (engine.userSettings.lastMypageRequestTime);
				//日付が同じじゃなければ過去の日付ならTrue
				if (requestAt.Day != lastMypageReqestAt.Day || (lastMypageReqestAt.Hour < 4 && lastMypageReqestAt.Hour >= 10 && lastMypageReqestAt.Second > 0)) {
					return true;
				}
			}
			return false;
		}

		//その夜のボイスか
		private bool IsNightVoice(DateTime requestAt,TutorialService _tutorial) {
			Engine engine = Container.Get<Engine> ();
			//N時以降
			if (!_tutorial.exists && requestAt.Hour >= 22) {
				if (string.IsNullOrEmpty (engine.userSettings.lastMypageRequestTime)) {
					return true;
				}
				DateTime lastMypageReqestAt = DateTime.Parse (engine.userSettings.lastMypageRequestTime);
				//おととい以降でないことの確認
				if (lastMypageReqestAt.Hour < 22 || lastMypageReqestAt.Day != requestAt.Day) {
					return true;
				}
			}
			//日付を超えてから４時まで
			if (!_tutorial.exists && requestAt.Hour >= 0 && requestAt.Hour < 4) {
				if (string.IsNullOrEmpty (engine.userSettings.lastMypageRequestTime)) {
					return true;
				}
				DateTime lastMypageReqestAt = DateTime.Parse (engine.userSettings.lastMypageRequestTime);
				//日付をまたいでの確認
				if (lastMypageReqestAt.Day != requestAt.Day) {
					// Between 00:00 and 03:59, a stored time on the previous day at 22:00 or later
					// counts as already greeted. A request at 01:00 on the 6th with a stored 23:00
					// on the 5th gives false; a stored 20:00 on the 5th gives true.
					if (requestAt.Day - 1 != lastMypageReqestAt.Day || lastMypageReqestAt.Hour < 22) {
						return true;
					}
				}
			}
			return false;
		}

		public void VoiceUpdateStop() {
			m_isVoiceUpdate = false;
			// Clearing both timers makes the idle voices count again from zero after
			// VoiceUpdateStart.
			m_VoiceUpdateTimer = 0;
			m_threeTimer = 0;
		}

		public void VoiceUpdateStart() {
			m_isVoiceUpdate = true;
		}

		private void VoiceUpdate() {
			//停止されていたら動かない
			if (m_voice_wait)
				return;
			if (!m_isSecretaryVoice)
				return;
			if (m_isVoiceUpdate) {
				float prevTimer = m_VoiceUpdateTimer;
				m_VoiceUpdateTimer += Time.deltaTime;
				//3分おきにボイス圧勝
				if (Mathf.Floor (m_VoiceUpdateTimer / VOICE_TIME) > Mathf.Floor (prevTimer / VOICE_TIME)) {
					m_threeTimer = m_VoiceUpdateTimer;
					Container.Get<SoundService>().Voice.Stop();
					Container.Get<SoundService>().Voice.Play (getSecretaryVoiceCardId(),"v005",true);
					//「ボイス放置」ミッションのアップデート
					UserSettingsService pSettingsService = Container.Get<UserSettingsService> ();
					// Mute or zero voice volume skips only the achievement call; the voice above
					// has already started.
					if (pSettingsService.mute || pSettingsService.voiceVolume == 0) {
						return;
					}
					Engine engine = Container.Get<Engine>();
					engine.rpc.CallWait(Achievement.OnWaitingVoice());
				} else if (m_threeTimer != 0f && Mathf.Floor ((m_VoiceUpdateTimer - m_threeTimer) / THREE_VOICE_TIME) > Mathf.Floor ((prevTimer - m_threeTimer) / THREE_VOICE_TIME)) {
					Container.Get<SoundService>().Voice.Stop();
					Container.Get<SoundService>().Voice.Play (getSecretaryVoiceCardId(),"v021",true);
				}
			}
		}

		public void SecretaryAnimation() {
			CharaAnim.SecretaryAnimationStart();
			if (!m_isSecretaryVoice)
				return;
			// m_clickVoiceList stays null until a voice load completes, so taps before then only
			// animate.
			if (m_clickVoiceList != null) {
				//美咲ボタンを３回押して警告ボイス
				m_secretaryClickCount++;
				string _voice=string.Empty;
				bool isLoadVoice = false;
				// Every third tap tries v028; if that clip is not loaded for the card, a random
				// basic click voice plays instead.
				if (m_secretaryClickCount % 3 == 0) {
					m_secretaryClickCount = 0;
					_voice = "v028";
					isLoadVoice = Container.Get<SoundService> ().Voice.isLoadVoice (getSecretaryVoiceCardId (), _voice);
				}
				if (!isLoadVoice) {
					int rnd = 0;
					rnd = UnityEngine.Random.Range (0, m_clickVoiceList.Count);
					_voice = m_clickVoiceList [rnd];
				}
				Container.Get<SoundService> ().Voice.Stop();
				Container.Get<SoundService> ().Voice.Play (getSecretaryVoiceCardId(), _voice, true);
			}
		}

		public void SecretaryFadeIn() {
			iTween.ColorTo (this.gameObject,iTween.Hash ("a", 1f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
			// MoveBy has no movement values here and acts as a 0.5-second timer whose oncomplete
			// calls SecretaryAnimationComplete by name, so renaming that method breaks the event.
			iTween.MoveBy (this.gameObject,iTween.Hash ("time", 0.5f, "oncomplete", "SecretaryAnimationComplete"));
		}

		private void SecretaryAnimationComplete(){
			if (SecretaryAnimationCompleteEvent != null) {
				SecretaryAnimationCompleteEvent ();
			}
		}

		//アイテム使用時に再読み込みして更新するためのイベント
		public IEnumerator UsedItem() {
			// Same order as LoadSecretary, but wrapped in the loading modal, and the picture is
			// made fully opaque directly instead of fading in.
			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(getSecretary());
			yield return LoadSecretaryImage();
			yield return StartCoroutine (LoadSecretaryVoice ());
			//美咲出現
			this.secretaryImage.color = new Color(1f,1f,1f,1f);
			Container.Get<ModalService>().CloseLoading(false);
		}

	}
}
