/*
 * Plays a sequence of talk lines from Args.talks in a popup. On load it shows the full image for
 * card_data.card_id, resets state, copies the "talk" list into TalkDict and plays page 0 at once.
 * Taps on the click area are ignored until setup finishes, while closing, or within a 0.3 s
 * lockout. Otherwise a tap either skips a running text animation or advances one page. Going past
 * the last page, or calling Closing, removes the popup with Result(true).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Or.DI;
using Or.Serialization;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Models;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// アクション : 女風呂 妖精チュートリアルの会話の処理
	/// </summary>
	public class Event16102801TalkPopupAction : Brirezo.Core.Action<Event16102801TalkPopupView>
	{
		//引数
		private Args m_args = null;

		/// <summary>
		/// 文字送り完了後に実行する処理です
		/// </summary>
		private System.Action m_onCompletePlayText;

		private int m_event_id = 16102801;
		/// <summary>
		/// Pages are stored in order; TalkPages is their count and NowTalkPage is the index being
		/// shown.
		/// </summary>
		private JsonDictionary[] TalkDict = null;
		private int TalkPages = 0;
		private int NowTalkPage = 0;

		/// <summary>ウィンドウ管理用 今何ページ目の情報かを管理する</summary>
		private int PlayingPage = 0;

		/// <summary>
		/// 会話モード
		/// </summary>
		private bool isRivalTalk = false;

		/// <summary>
		/// プラットフォームがiOSであるか
		/// </summary>
		public bool m_isIOS = false;

		/// <summary>
		/// 会話初期化直後の認識不能バグ対策
		/// </summary>
		private bool isTalkInit = false;

		/// <summary>
		/// ボタン連打防止
		/// </summary>
		private bool isClickBT = false;

		/// <summary>
		/// 終了フラグ
		/// </summary>
		private bool isClosing = false;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			var loader = Container.Get<AssetLoadService>();

			//ライバルキャラロード
			view.CharaFullImage.sprite = loader.LoadBundleAsset<Sprite>(ImageHelper.GetCharaFullPath((int)m_args.talks["card_data"]["card_id"]));
			if (view.CharaFullImage.sprite != null)
			{
				// The image is made opaque only when the sprite loaded; otherwise its color stays
				// as set in the view.
				view.CharaFullImage.color = new Color(1,1,1,1);
			}

			//初期化
			Init();

			//会話情報取得
			TalkInit(m_args.talks);
			yield break;
		}

		private void OnComplete()
		{
			RemoveSelf(new Result(true));
		}

		private void Init(bool _isIOS = false)
		{
			// Init is called without an argument, so this is false here.
			m_isIOS = _isIOS;

			//リスナー設定
			view.m_clickableArea.onClick.AddListener(OnClick);

			//リセット
			Reset();
		}

		/// <summary>
		/// リセット
		/// </summary>
		private void Reset()
		{
			//アニメーション速度リセット
			view.m_textAnimator.Clear();
			//表示リセット
			view.m_clickableArea.gameObject.SetActive(false);
			// Reset clears all page and mode state; TalkInit and Closing both call it.
			MessageWindowActive(false);
			//ページリセット
			TalkPages = 0;
			NowTalkPage = 0;
			PlayingPage = 0;
			TalkDict = null;
			isRivalTalk = false;
			isTalkInit = false;
			isClosing = false;
		}

		private void TalkInit(JsonDictionary _talks = null)
		{
			//リセット
			Reset();
			//ボタン有効化
			view.m_clickableArea.gameObject.SetActive(true);

			//会話情報取得
			if (_talks != null)
			{
				//会話取得
				JsonCollection talks = null;
				if (_talks.ContainsKey("talk"))
				{
					// Only the "talk" key is read. Without it isRivalTalk stays false, and OnClick
					// and NextPage do nothing.
					talks = (JsonCollection)_talks["talk"];//ライバル妖精
					isRivalTalk = true;//ライバル格納
				}

				if (talks != null)
				{
					//会話データ格納
					var talkdata = new List<JsonDictionary>();
					talkdata = talks.Select(a => (JsonDictionary)a).ToList();
					TalkDict = new JsonDictionary[talkdata.Count];
					foreach (var _talkdata in talkdata)
					{
						// TalkPages doubles as the write index: three entries fill slots 0, 1 and
						// 2 and leave TalkPages at 3.
						TalkDict[TalkPages] = _talkdata;
						++TalkPages;
					}
				}
			}

			//会話開始
			MessageWindowActive(true);
			// Page 0 plays straight away when messages were loaded.
			if (TalkPages > 0)
				PlayText((string)TalkDict[0]["message"]);
			// Set last, so OnClick ignores any tap that arrives before setup finishes.
			isTalkInit = true;
		}


		/// <summary>
		/// 文字表示窓のアクティブ
		/// </summary>
		private void MessageWindowActive(bool _isActive)
		{
			view.MessageWindowRoot.SetActive(_isActive);
			if (_isActive)
			{
			}
		}

		private void OnClick()
		{
			if (isClosing)
			{
				return;
			}

			if (!isTalkInit)
			{
				return;
			}

			if (BTResetInit())
			{
				// The first tap during an animation skips to the full text; the next tap advances
				// the page.
				if (isRivalTalk)
				{
					// ここで文字送りを完了していなければ文字送りを完了させます
					if (m_onCompletePlayText == null)
					{
						if (view.m_textAnimator.isPlay)
						{
							view.m_textAnimator.Skip(delegate () { });
							return;
						}

						// すでに完了していたら未確認だったら完了処理を呼び出す
						InvokeCompletePlayText();

						//テキスト進行
						NextPage();
					}
				}
			}
		}

		/// <summary>
		/// ボタン連打防止
		/// </summary>
		private bool BTResetInit()
		{
			if (!isClickBT)
			{
				isClickBT = true;
				StopCoroutine("BTReset");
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

		/// <summary>
		/// 会話を次に進める
		/// </summary>
		private void NextPage()
		{
			if(isClosing)
			{
				return;
			}

			if (isRivalTalk)
			{
				//会話の次へ
				NowTalkPage++;
				// With three pages, a tap on page 2 makes NowTalkPage 3, which is at least 3, so
				// the talk ends.
				if (NowTalkPage >= TalkPages)
				{
					//会話終了～
					TalkFinish();
				}
				else
				{
					//テキストの再生確認
					if (PlayingPage != NowTalkPage)
					{
						PlayText((string)TalkDict[NowTalkPage]["message"]);
					}
				}
			}
		}

		/// <summary>
		/// 指定のテキストをアニメーション表示します 文字送り完了時は即座に完了します
		/// </summary>
		public void PlayText(string text, System.Action callbackOnce = null)
		{
			if(isClosing)
			{
				return;
			}

			//テキストアニメーションの再生フラグ
			PlayingPage = NowTalkPage;
			SetRivalMessageItem();
			//プレイ情報格納
			m_onCompletePlayText = callbackOnce;
			//アニメーション開始
			view.m_textAnimator.Play(text, delegate ()
			{
			});
		}

		private void InvokeCompletePlayText()
		{
			if (m_onCompletePlayText != null)
			{
				m_onCompletePlayText.Invoke();
				m_onCompletePlayText = null;
			}
		}

		/// <summary>
		/// 会話を終わらせる
		/// </summary>
		private void TalkFinish()
		{
			if(isClosing)
			{
				return;
			}

			view.m_clickableArea.gameObject.SetActive(false);
			MessageWindowActive(false);
			OnComplete();
		}

		private void SetRivalMessageItem()
		{
			if(isClosing)
			{
				return;
			}
			ChangeWindowName();
		}

		private void ChangeWindowName()
		{
			// The labels come from card_data, so every page shows the same name and honor name.
			view.WindowName.text = (string)m_args.talks["card_data"]["card_name"];
			view.WindowHonerName.text = (string)m_args.talks["card_data"]["honor_name"];
		}
		/// <summary>
		/// 演出キャンセル処理
		/// </summary>
		public void Closing()
		{
			isClosing = true;
			view.m_clickableArea.gameObject.SetActive(false);
			// Clears state and removes the popup with the same Result(true) as a normal finish.
			Reset();
			OnComplete();
		}

		public class Args : ActionArgs
		{
			public JsonDictionary talks;
			public Args(JsonDictionary _talks)
			{
				talks = _talks;
			}
		}

		public class Result : ActionResult
		{
			/// <summary>
			/// OKで閉じたかどうか
			/// OKじゃない時は必ず false でコンストラクトすること！
			/// </summary>
			public bool talkEnded;
			public Result(bool _talkEnded)
			{
				// OnComplete always passes true, both at the end of the talk and from Closing.
				talkEnded = _talkEnded;
			}
		}
	}
}
