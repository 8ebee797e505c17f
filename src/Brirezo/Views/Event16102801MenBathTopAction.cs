/*
 * Runs the men's bath top screen of the event. On load it loads the event's asset bundle and asks
 * the server for the bath state: rival present, rival gift, monster present, the bathing staff
 * list and the message group ids. It then fetches the rival and staff talk data, spawns the
 * character prefabs and attaches listeners. A tap on the rival, the monster or the listen button
 * sets m_talkMode and starts a fade-out. When the fade-out ends, OnUIFadeOut opens the chat with
 * the stored talk data, or goes straight to Finish for the monster. When a talk ends, Finish sends
 * the matching completion call and shows an item popup if item_data came back. A per-mode finalize
 * step then refreshes data and fades back in, and OnUIFadeIn closes the loading modal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Components;
using Brirezo.Views;
using Brirezo.Helpers;
using Brirezo.Types;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views
{
	/// <summary>
	/// アクション : 男風呂 風呂トップ
	/// </summary>
	public class Event16102801MenBathTopAction : Brirezo.Core.Action<Event16102801MenBathTopView>
	{
		/// <summary>
		/// 風呂に入るタイプ : ライバル
		/// </summary>
		private bool m_is_rival = false;

		/// <summary>
		/// おみやげ : ライバル
		/// </summary>
		private bool m_is_rival_item = false;

		/// <summary>
		/// モンスター
		/// </summary>
		private bool m_is_monster = false;

		/// <summary>
		/// 風呂に入っているキャラリスト
		/// </summary>
		private JsonCollection m_bathing_list = null;

		/// <summary>
		/// キャラID
		/// </summary>
		private JsonCollection m_msg_group_ids = null;


		/// <summary>
		/// Spawned character instances; they stay null when the server reports no rival or no
		/// monster, and the click handlers return early on null.
		/// </summary>
		private GameObject m_Rival = null;
		private GameObject m_Monster = null;
		private BathChara m_bath_chara_rival = null;
		private BathChara m_bath_chara_monster = null;

		/// <summary>
		/// Set true by the finalize coroutines; once set, Finish skips the server call for that
		/// character and goes straight to finalize.
		/// </summary>
		private bool isGetItem_rival = false;
		private bool isGetItem_monster = false;

		/// <summary>
		/// The whole rival talk response is kept because ui_chat.TalkInit receives the full
		/// dictionary in rival mode.
		/// </summary>
		private JsonDictionary m_rival_talk = null;

		/// <summary>
		/// 入浴中のキャラカードID保管
		/// </summary>
		private string[] m_StaffIDs = null;

		/// <summary>
		/// LWFオブジェクト : スタッフ
		/// </summary>
		private BathSetStaffs[] m_bathStaffs = null;

		/// <summary>
		/// スタッフ会話
		/// </summary>
		private JsonDictionary m_staff_talk = null;

		/// <summary>
		/// キャラID
		/// </summary>
		private int m_ListenStaffTalkID = 0;

		/// <summary>
		/// Which interaction is in progress; it is set by the click handlers and read by
		/// OnUIFadeOut and Finish to pick the next step.
		/// </summary>
		public enum talkModes
		{
			NONE = 0,
			RIVAL = 1,
			MONSTER = 2,
			STAFF = 3
		}

		private talkModes m_talkMode = talkModes.NONE;

		/// <summary>
		/// プラットフォームがiOSであるか
		/// </summary>
		private bool m_isIOS = false;

		/// <summary>
		/// ボタン連打防止
		/// </summary>
		private bool isClickBT = false;

		/// <summary>
		/// ビュー読み込み
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// Frees assets that are no longer referenced before this screen's bundle is loaded.
			Resources.UnloadUnusedAssets();

			//プラットフォーム確認
			if (engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				// Only passed to ui_chat.Init to configure the chat text.
				m_isIOS = true;
			}

			//ファイルのロード、パス設定
			yield return StartCoroutine(loadAsset());

			//風呂情報取得
			var response = engine.rpc.ObtainResponse();
			// The call is awaited before any key is read. The talk data, prefabs and listeners set
			// up below all depend on these flags, so buttons get handlers only after everything is
			// loaded.
			yield return engine.rpc.CallWait(Commands.Event16102801.GetMenBathTop(), response);
			var MenBathTop = (JsonDictionary)response.result;
			// Each key is read only when present, so a missing key leaves the default false or
			// null.
			if (MenBathTop.ContainsKey("is_rival"))
			{
				m_is_rival = (bool)MenBathTop["is_rival"];
			}
			if (MenBathTop.ContainsKey("is_rival_item"))
			{
				m_is_rival_item = (bool)MenBathTop["is_rival_item"];
			}
			if (MenBathTop.ContainsKey("is_monster"))
			{
				m_is_monster = (bool)MenBathTop["is_monster"];
			}
			if (MenBathTop.ContainsKey("bathing_list"))
			{
				// Drives the staff icons in SetStaffs; when null, no staff icons are created.
				m_bathing_list = (JsonCollection)MenBathTop["bathing_list"];
			}
			if (MenBathTop.ContainsKey("msg_group_ids"))
			{
				// Candidate ids for the staff talk; SetStaffs picks one of them at random.
				m_msg_group_ids = (JsonCollection)MenBathTop["msg_group_ids"];
			}

			//テキスト初期化
			view.ui_chat.Init(m_isIOS);

			//ライバル会話取得
			yield return StartCoroutine(SetRivalTalk());

			//スタッフ
			yield return StartCoroutine(SetStaffs());

			//プレハブ登場
			LwfInit();

			//リスナー設定
			SetListener();


			// BGM再生
			engine.sound.Bgm.Play("onsen");
			yield break;
		}


		/// <summary>
		/// LWF初期化
		/// </summary>
		private void LwfInit()
		{
			//ロード
			view.LWF_BG01.Init();
			view.LWF_BG02.Init();

			//ライバルキャラ
			if (m_is_rival)
			{
				// With no rival, m_Rival stays null and SetListener hides the rival button.
				BathCharaRivalInit();
			}

			//モンスターキャラ
			if (m_is_monster)
			{
				BathCharaMonsterInit();
			}
		}



		/// <summary>
		/// ライバル会話取得
		/// </summary>
		private IEnumerator SetRivalTalk()
		{
			//ライバル未取得の場合
			if (!m_is_rival)
			{
				// With no rival, no request is made and m_rival_talk keeps its previous value,
				// which is null on first load.
				yield break;
			}

			//取得
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Commands.Event16102801.RivalTalk(), response);
			// Icons are loaded only when the response holds a non-null rival_talk list.
			m_rival_talk = (JsonDictionary)response.result;
			if (m_rival_talk != null)
			{
				if (m_rival_talk.ContainsKey("rival_talk"))
				{
					var rival_talks = (JsonCollection)m_rival_talk["rival_talk"];
					if (rival_talks != null)
					{
						// キャラクタのiconロード
						yield return StartCoroutine(view.ui_chat.LoadRivalIcons(m_rival_talk));
					}
				}
			}
			yield break;
		}

		/// <summary>
		///	スタッフ会話取得
		/// </summary>
		private IEnumerator SetStaffs()
		{
			//スタッフカード
			if (m_bathing_list != null)
			{
				// Entry i is paired with view.staffIconRoots[i], so the view needs at least as
				// many roots as there are bathing entries.
				var bathStaff = m_bathing_list.Select(a => (JsonDictionary)a).ToList();
				int i = 0;

				m_StaffIDs = new string[bathStaff.Count];
				m_bathStaffs = new BathSetStaffs[bathStaff.Count];
				foreach (var staffdatas in bathStaff)
				{
					// 風呂キャラ
					var prefabStaff = UnityEngine.Object.Instantiate(view.staffIconObj);
					m_bathStaffs[i] = prefabStaff.GetComponent<BathSetStaffs>();
					prefabStaff.transform.SetParent(view.staffIconRoots[i]);
					// Zeroes the local offset so the icon sits exactly on its root.
					prefabStaff.GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
					if (m_bathStaffs[i] != null)
					{
						// card_id must be a numeric string, or int.Parse throws.
						m_bathStaffs[i].setIcon(int.Parse((string)staffdatas["card_id"]));
					}
					m_StaffIDs[i] = (string)staffdatas["card_id"];
					++i;
				}
			}

			//キャラID
			int EX = m_ListenStaffTalkID;
			// Worked example: the previous id is 5 and the ids are [5,7]. Drawing 5 equals the
			// previous id and is turned into 0 below, while drawing 7 keeps 7. An absent or empty
			// list gives 0.
			if (m_msg_group_ids != null
				&& m_msg_group_ids.Count > 0)
			{
				List<int> msgIDs = new List<int>();
				msgIDs = m_msg_group_ids.Select(a => (int)a).ToList();
				// The integer Random.Range excludes its maximum, so the index falls in 0..Count-1.
				m_ListenStaffTalkID = msgIDs[UnityEngine.Random.Range(0, msgIDs.Count)];
			}
			else
			{
				m_ListenStaffTalkID = 0;
			}
			// A repeat of the previous id is replaced by 0, so the same group is not requested
			// twice in a row; on the first call EX is 0.
			if (EX == m_ListenStaffTalkID)
			{
				m_ListenStaffTalkID = 0;
			}

			//スタッフ会話取得
			var response = engine.rpc.ObtainResponse();
			// The same m_ListenStaffTalkID is later sent by ListenStaffTalkFinish, and the
			// response is what TalkInit receives in staff mode.
			yield return engine.rpc.CallWait(Commands.Event16102801.ListenStaffTalk(m_ListenStaffTalkID), response);
			m_staff_talk = (JsonDictionary)response.result;
			if (m_staff_talk != null)
			{
				if (m_staff_talk.ContainsKey("staff_talk"))
				{
					var talks = (JsonCollection)m_staff_talk["staff_talk"];
					if (talks != null)
					{
						// キャラクタのiconロード
						yield return StartCoroutine(view.ui_chat.LoadStaffIcons(m_staff_talk));
					}
				}
			}
		}

		/// <summary>
		/// キャラクターセット : ライバル
		/// </summary>
		private void BathCharaRivalInit()
		{
			m_Rival = UnityEngine.Object.Instantiate(view.BathCharaObj);
			m_Rival.transform.SetParent(view.RivalRoot);
			m_Rival.GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
			m_bath_chara_rival = m_Rival.GetComponent<BathChara>();
			m_bath_chara_rival.Init(BathChara.CharaSetParams.fujiyama_normal, true);
			if (m_is_rival_item)
			{
				// The gift marker appears only when the rival has an item; tapping the rival hides
				// it again.
				m_bath_chara_rival.exIconRival.SetActive(true);
			}
		}

		/// <summary>
		/// キャラクターセット : モンスター
		/// </summary>
		private void BathCharaMonsterInit()
		{
			m_Monster = UnityEngine.Object.Instantiate(view.BathCharaObj);
			m_Monster.transform.SetParent(view.MonsterRoot);
			//座標ランダム
			float X = UnityEngine.Random.Range(-64f, 0f);
			float Y = UnityEngine.Random.Range(0f, 64f);
			m_Monster.GetComponentInChildren<RectTransform>().anchoredPosition3D = new Vector3(X, Y);
			//種類ランダム
			var setParam = BathChara.CharaSetParams.onsen_pengu;
			//３種類の割合ランダム
			int ROne = 1000;
			// R is an integer in 0..2999. Values 0..1000 give onsen_pengu (1001 values),
			// 1001..2000 give onsen_peravi, and 2001..2999 give onsen_slime (999 values).
			var R = UnityEngine.Random.Range(0, ROne * 3);
			if (R <= ROne)
			{
				setParam = BathChara.CharaSetParams.onsen_pengu;
			}
			else if (R > ROne && R <= ROne * 2)
			{
				setParam = BathChara.CharaSetParams.onsen_peravi;
			}
			else if (R > ROne * 2 && R <= ROne * 3)
			{
				setParam = BathChara.CharaSetParams.onsen_slime;
			}
			m_bath_chara_monster = m_Monster.GetComponent<BathChara>();
			m_bath_chara_monster.Init(setParam, true);
			// The monster's marker is shown whenever it spawns, unlike the rival's, which depends
			// on m_is_rival_item.
			m_bath_chara_monster.exIconMonster.SetActive(true);
		}

		/// <summary>
		/// ローカルアセットロード
		/// </summary>
		private IEnumerator loadAsset()
		{
			// 並列ロード
			var req = new ParallelRequest();
			// スプライトアトラスのロード
			req.LoadIndex();
			// Lwfのロード
			req.LoadBundleAsync("LwfdatasEvent/16102801/", null, false);
			// アセットロード
			req.Request();
			// Polls once per frame until every parallel load has finished.
			while (!req.isDone)
			{
				yield return null;
			}
			yield break;
		}


		/// <summary>
		/// リスナー設定
		/// </summary>
		private void SetListener()
		{
			//戻る
			view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickBack());

			// モンスターに近付くボタン
			view.ListenButton.onClick.AddListener(OnClickListen);

			//フード演出終了時
			view.ui_fader.FadeInEvent += OnUIFadeIn;
			// The fader and chat events below drive the talk flow from fade-out to talk end to
			// finalize.
			view.ui_fader.FadeOutEvent += OnUIFadeOut;
			//演出終了時
			view.ui_chat.TalkEndEvent += OnTalkEnd;
			//ライバル表情変化
			view.ui_chat.FaceTypeEvent += OnFaceChange;

			//キャラタップ : ライバル
			view.RivalButton.onClick.AddListener(OnClickRivalChara);
			//キャラタップ : モンスター
			view.MonsterButton.onClick.AddListener(OnClickMonster);

			//キャラが存在しない場合　ボタンを消す
			if (!m_is_rival)
			{
				// Buttons for absent characters are hidden, so those handlers cannot fire.
				view.RivalButton.gameObject.SetActive(false);
			}
			if (!m_is_monster)
			{
				view.MonsterButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// フード演出 : 終了時イベントディレクタ
		/// </summary>
		public void OnUIFadeOut(bool _isEnd)
		{
			// The interaction starts only after the fade-out: rival and staff open the chat, the
			// monster has no chat and goes to Finish, and NONE just fades back in.
			switch (m_talkMode)
			{
				//ライバル
				case talkModes.RIVAL:
					view.ui_chat.TalkInit(m_rival_talk);
					break;
				//モンスター
				case talkModes.MONSTER:
					FinishInit();
					break;
				//スタッフ
				case talkModes.STAFF:
					view.ui_chat.TalkInit(m_staff_talk);
					break;

				default:
					view.ui_fader.FadeInInit();
					break;
			}
		}

		/// <summary>
		/// 会話終了後に行うイベントシーケンスを起動する
		/// </summary>
		private void FinishInit()
		{
			StartCoroutine(Finish());
		}

		/// <summary>
		/// 会話終了後に行うイベントシーケンス
		/// </summary>
		private IEnumerator Finish()
		{
			// Reached from OnTalkEnd for rival and staff, and directly from OnUIFadeOut for the
			// monster.
			switch (m_talkMode)
			{
				//ライバル
				case talkModes.RIVAL:
					// The rival completion call is sent only until isGetItem_rival is set; later
					// rival talks go straight to finalize.
					if (!isGetItem_rival)
					{
						var response = engine.rpc.ObtainResponse();
						yield return engine.rpc.CallWait(Commands.Event16102801.RivalTalkFinish(), response);
						var finish_result = (JsonDictionary)response.result;
						if (finish_result != null)
						{
							if (finish_result.ContainsKey("item_data"))
							{
								//アイテム獲得描画
								var args = new Event16102801MenBathItemGetPopupAction.Args(finish_result, m_talkMode);
								// The finalize step runs when the popup closes. When the
								// result has no item_data, it is started directly.
								dispatcher.AddPopupAction<Event16102801MenBathItemGetPopupAction>(args, null, r => { StartCoroutine(RivalFinishFinalize()); }, true, null);
							}
							else
							{
								StartCoroutine(RivalFinishFinalize());
							}
						}
						else
						{
							StartCoroutine(RivalFinishFinalize());
						}
					}
					else
					{
						StartCoroutine(RivalFinishFinalize());
					}
					break;

				//モンスター
				case talkModes.MONSTER:
					// Same once-only rule for the monster, keyed on isGetItem_monster.
					if (!isGetItem_monster)
					{
						var response = engine.rpc.ObtainResponse();
						yield return engine.rpc.CallWait(Commands.Event16102801.MonsterPresent(), response);
						var finish_result = (JsonDictionary)response.result;
						if (finish_result != null)
						{
							if (finish_result.ContainsKey("item_data"))
							{
								//アイテム獲得描画
								var args = new Event16102801MenBathItemGetPopupAction.Args(finish_result, m_talkMode);
								dispatcher.AddPopupAction<Event16102801MenBathItemGetPopupAction>(args, null, r => { StartCoroutine(MonsterFinishFinalize()); }, true, null);
							}
							else
							{
								StartCoroutine(MonsterFinishFinalize());
							}
						}
						else
						{
							StartCoroutine(MonsterFinishFinalize());
						}
					}
					else
					{
						StartCoroutine(MonsterFinishFinalize());
					}
					break;

				//スタッフ
				case talkModes.STAFF:
					//完了通信
					var response3 = engine.rpc.ObtainResponse();
					// The staff completion call has no once-only flag and is sent after every
					// staff talk, with the id chosen in SetStaffs.
					yield return engine.rpc.CallWait(Commands.Event16102801.ListenStaffTalkFinish(m_ListenStaffTalkID), response3);
					{
						var finish_result = (JsonDictionary)response3.result;
						if (finish_result != null)
						{
							if (finish_result.ContainsKey("item_data"))
							{
								//アイテム獲得描画
								var args = new Event16102801MenBathItemGetPopupAction.Args(finish_result, m_talkMode);
								dispatcher.AddPopupAction<Event16102801MenBathItemGetPopupAction>(args, null, r => { StartCoroutine(StaffFinishFinalize()); }, true, null);
							}
							else
							{
								StartCoroutine(StaffFinishFinalize());
							}
						}
						else
						{
							StartCoroutine(StaffFinishFinalize());
						}
					}
					break;
			}

			yield break;
		}

		/// <summary>
		/// 終了描画 : スタッフ
		/// </summary>
		private IEnumerator StaffFinishFinalize()
		{
			//ローディング表示
			ModalService modalService = Container.Get<ModalService>();
			// This loading modal is closed by OnUIFadeIn when the fader reports fade-in.
			modalService.OpenLoading();
			//風呂のメンバーを更新
			yield return StartCoroutine(SetStaffs());
			// Both fades are undone here because OnClickListen started both a normal and a white
			// fade-out.
			view.ui_fader.FadeInInit();
			view.ui_fader.WhiteFadeInInit();
		}

		/// <summary>
		/// 終了描画 : ライバルキャラ
		/// </summary>
		private IEnumerator RivalFinishFinalize()
		{
			//ローディング表示
			ModalService modalService = Container.Get<ModalService>();
			modalService.OpenLoading();
			//風呂のメンバーを更新
			if (!isGetItem_rival)
			{
				// The rival talk is fetched again only on the first finish, so later rival taps
				// replay the talk received after completion.
				yield return StartCoroutine(SetRivalTalk());
			}
			isGetItem_rival = true;
			// Parses to enum value 0, resetting the rival's face after the talk.
			ChangeRivalFace("0");
			view.ui_fader.FadeInInit();
			yield break;
		}

		/// <summary>
		/// 終了描画 : モンスター
		/// </summary>
		private IEnumerator MonsterFinishFinalize()
		{
			//ローディング表示
			ModalService modalService = Container.Get<ModalService>();
			modalService.OpenLoading();
			// Setting this makes later monster taps skip the fade and never reach Finish again.
			isGetItem_monster = true;
			view.ui_fader.FadeInInit();
			yield break;
		}

		/// <summary>
		/// フード演出開始時
		/// </summary>
		public void OnUIFadeIn(bool _isEnd)
		{
			//ローディング表示
			ModalService modalService = Container.Get<ModalService>();
			modalService.CloseLoading();
		}

		/// <summary>
		/// 会話終了
		/// </summary>
		public void OnTalkEnd(bool _isEnd)
		{
			FinishInit();
		}

		/// <summary>
		/// ライバルキャラをクリック
		/// </summary>
		public void OnClickRivalChara()
		{
			if (m_Rival == null)
			{
				return;
			}

			// The 0.3 s lockout also stops a second tap from overwriting m_talkMode
			// mid-transition.
			if (BTResetInit())
			{
				m_talkMode = talkModes.RIVAL;
				//「おみやげ有り」表示オフ
				m_bath_chara_rival.exIconRival.SetActive(false);
				//キャラの会話セッティング
				m_bath_chara_rival.CharaClickAction();
				//フェードアウト
				view.ui_fader.FadeOutInit();
			}
		}

		/// <summary>
		/// モンスターをクリック
		/// </summary>
		public void OnClickMonster()
		{
			if (m_Monster == null)
			{
				return;
			}

			if (BTResetInit())
			{
				m_talkMode = talkModes.MONSTER;
				//「おみやげ有り」表示オフ
				m_bath_chara_monster.exIconMonster.SetActive(false);
				//会話セッティング
				m_bath_chara_monster.CharaClickAction();
				//フェードDOWN
				if (!isGetItem_monster)
				{
					// Once the present is collected, the tap only plays CharaClickAction; with no
					// fade-out, OnUIFadeOut and Finish do not run.
					view.ui_fader.FadeOutInit();
				}
			}
		}

		/// <summary>
		/// モンスター画面へのボタン
		/// </summary>
		public void OnClickListen()
		{
			if (BTResetInit())
			{
				// Staff mode starts both fades; StaffFinishFinalize undoes both.
				m_talkMode = talkModes.STAFF;
				//フェードダウン
				view.ui_fader.FadeOutInit();
				//白フェード
				view.ui_fader.WhiteFadeOutInit();
			}
		}

		/// <summary>
		/// ライバルの表情変化
		/// </summary>
		public void OnFaceChange(String _type)
		{
			ChangeRivalFace(_type);
		}

		/// <summary>
		/// ライバル表情を変化させる
		/// </summary>
		private void ChangeRivalFace(String _type)
		{
			var chara = BathChara.CharaSetParams.fujiyama_normal;
			// _type must be a numeric string; it is parsed as the enum's integer value, for
			// example "0" gives (CharaSetParams)0.
			chara = (BathChara.CharaSetParams)int.Parse(_type);
			m_Rival.GetComponent<BathChara>().ChangeRivalFace(chara);
		}


		/// <summary>
		/// BACK
		/// </summary>
		public void OnClickBack()
		{
			if (BTResetInit())
			{
				// Leaves for the event's main action with no arguments.
				dispatcher.MoveAction<Event16102801Action>((ActionArgs)null);
			}
		}

		/// <summary>
		/// ボタン連打防止
		/// </summary>
		private bool BTResetInit()
		{
			// The first tap sets the flag and returns true; any tap before BTReset clears it
			// returns false.
			if (!isClickBT)
			{
				isClickBT = true;
				StopCoroutine("BTReset");
				// The coroutine is started by name so StopCoroutine("BTReset") can cancel a
				// previous run.
				StartCoroutine("BTReset");
				return true;
			}
			return false;
		}
		private IEnumerator BTReset()
		{
			float timer = 0.0f;
			bool isTimer = true;
			while (isTimer)
			{
				timer += Time.deltaTime;
				// deltaTime accumulates until it reaches 0.3 s; the flag clears after one more
				// frame.
				if (timer >= 0.3f)
				{
					timer = 0.0f;
					isTimer = false;
				}
				yield return null;
			}
			BTResetFinalize();
		}
		private void BTResetFinalize()
		{
			StopCoroutine("BTReset");
			isClickBT = false;
		}
	}
}
