/*
 * Drives an event screen. On view load it returns to MypageAction unless the user's status lists
 * event 17010101, loads the title image, then runs Get, SavaEnterLog, CheckFirstAccess,
 * MakeLineupLuckybags and SetTemple in order, each waiting for the previous one, and finally wires
 * the buttons. Get stores the server reply in m_lineup, which every later step reads, so it must
 * run first. A confirmed purchase or dedication reruns Get and the matching setup step to redraw.
 * Every accepted click sets m_isButtonClick through SetIsButtonClick, which drops further clicks
 * for 0.05 seconds.
 */
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Views;
using Brirezo.Views.Event17010101;
using Or.Serialization;
using Resolver = Or.DI.Container;
using System.Collections;
using UniLinq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// 属性ステータスボーナスイベント
	/// </summary>
	public class Event17010101Action : Action<Event17010101View>
	{
		/// <summary>
		/// Reply dictionary from Get; the steps below read its "lineup", "lineup_temple",
		/// "is_temple", "is_first_access", "next_temple_at_type" and "effect_item" keys.
		/// </summary>
		private JsonDictionary m_lineup;// 編成時期

		// ボタン処理をプッシュするまで受け付けない用の変数
		private bool m_isButtonClick = false;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// Event ids are compared as strings, so each status entry's ToString must equal
			// "17010101".
			if (engine.user.status.events.Where(i => i.ToString() == "17010101").FirstOrDefault() == null) {
				dispatcher.MoveAction<MypageAction>();
				yield break;
			}

			// タイトル画像を読み込む
			string titlePath = ImageHelper.GetEventImagePath(17010101, "title", ImageHelper.EventImageTypes.PNG);
			view.titleImage.GetComponent<ImageLazyLoader>().Load(titlePath);

			//イベント情報を取得(月、年)
			yield return StartCoroutine(Get());

			//イベント情報閲覧を送信
			yield return StartCoroutine(SavaEnterLog());

			//初回アクセスチェック
			yield return StartCoroutine(CheckFirstAccess());

			//一口編成セット
			yield return StartCoroutine(MakeLineupLuckybags());

			//神殿セット
			yield return StartCoroutine(SetTemple());

			//奉納するボタンの設定
			SetDedicationButton();

			//ボタンの登録
			view.header.closeButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<MypageAction>());
			view.header.homeButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<MypageAction>());
			view.howToButton.onClick.AddListener(OnClickHowToButton);
			view.spBuyButton.OnClickAsObservable().Subscribe(_ => OnClickSpBuyButton());
		}

		// イベント情報を取得
		private IEnumerator Get()
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Commands.Event17010101.Get(), response);

			// yield break ends only Get; the calling coroutine continues, and m_lineup keeps its
			// previous value.
			if (response.result.dictionary == null)
			{
				Resolver.Get<ModalService>().OpenAlert("エラー", "イベント情報が取得できませんでした。", MoveMypage, true);
				yield break;
			}

			m_lineup = response.result.dictionary;

			// 試供品付与
			if (m_lineup.ContainsKey("effect_item") && m_lineup["effect_item"] != null)
			{
				// Wraps the single effect_item as {"items": [effect_item]} so the dedication
				// result popup can show it like a normal result.
				JsonDictionary Json = new JsonDictionary();
				JsonCollection itijcollection = new JsonCollection();

				itijcollection.AddObject(m_lineup["effect_item"]);
				Json.AddObject("items", itijcollection);
				dispatcher.AddPopupAction<Event17010101DedicationResultAction>(new Event17010101DedicationResultAction.Args(Json));
			}
		}

		// マイページに戻る
		private void MoveMypage()
		{
			dispatcher.MoveAction<MypageAction>();
		}

		// イベント情報閲覧を送信
		private IEnumerator SavaEnterLog()
		{
			// イベント情報閲覧を送信
			yield return engine.rpc.CallWait(Commands.Event17010101.SaveEnterLog(), null);

			yield break;
		}

		// 初回アクセスチェック
		private IEnumerator CheckFirstAccess()
		{
			// 初回アクセスチェック
			if (m_lineup.ContainsKey("is_first_access") && (bool)m_lineup["is_first_access"])
			{
				// Passing true tells the how-to popup that this is the first visit; the button
				// path uses the default false.
				HowToInit((bool)m_lineup["is_first_access"]);
			}

			yield break;
		}

		// 遊び方ボタンクリック
		private void OnClickHowToButton()
		{
			if (m_isButtonClick == true)
			{
				return;
			}
			// Marked before opening the popup, so repeated taps within 0.05 seconds are ignored.
			SetIsButtonClick();

			HowToInit();
		}

		// 遊び方ダイアログ
		private void HowToInit(bool _isFirst = false)
		{
			Event17010101HowToAction.Args args = new Event17010101HowToAction.Args(_isFirst);
			dispatcher.AddPopupAction<Event17010101HowToAction>(args, onRemovedAction: r =>
			{
			});
		}

		// 一口編成
		private IEnumerator MakeLineupLuckybags()
		{
			if (!m_lineup.ContainsKey("lineup"))
			{
				yield break;
			}

			int Luckybagcount = 0;

			// Existing children mean the bags were already built (a redraw after a purchase), so
			// items are updated in place and keep their event handlers.
			if (view.content.childCount > 0)
			{
				var luckybacks = view.content.GetComponentsInChildren<LuckybagItem>();
				var luckybacks2 = view.content2.GetComponentsInChildren<LuckybagItem>();

				for (int i = 0; i < luckybacks.Length; i++)
				{
					// content holds lineup entries 0..n-1 and content2 starts at index 3, matching
					// the split made when building; with 5 entries, content holds 0-2 and content2
					// holds 3-4.
					yield return luckybacks[i].UpdateLuckybag(m_lineup["lineup"].collection[i].dictionary);
				}

				for (int i = 0; i < luckybacks2.Length; i++)
				{
					var index = i + 3;
					yield return luckybacks2[i].UpdateLuckybag(m_lineup["lineup"].collection[index].dictionary);
				}
			}
			else
			{
				foreach (JsonDictionary item in m_lineup["lineup"].collection)
				{
					// The first three lineup entries go under view.content and every later entry
					// under view.content2.
					if (Luckybagcount < 3)
					{
						var obj = Instantiate(view.luckybag);
						obj.transform.SetParent(view.content);
						var luckyback = obj.GetComponent<LuckybagItem>();
						yield return luckyback.Initialize(item);

						// Handlers are attached only when an item is created; in-place updates
						// reuse them.
						luckyback.DetailEvent += OnClickLucybackDetailButton;
						luckyback.OrderEvent += OnClickLucybackBuyButton;
					}
					else
					{
						var obj = Instantiate(view.luckybag);
						obj.transform.SetParent(view.content2);
						var luckyback = obj.GetComponent<LuckybagItem>();
						yield return luckyback.Initialize(item);

						luckyback.DetailEvent += OnClickLucybackDetailButton;
						luckyback.OrderEvent += OnClickLucybackBuyButton;
					}
					Luckybagcount++;
				}
			}
		}

		// 詳細ボタンがクリックされた時の挙動
		private void OnClickLucybackDetailButton(JsonDictionary item)
		{
			if (m_isButtonClick == true)
			{
				return;
			}
			SetIsButtonClick();

			Resolver.Get<ModalService>().OpenLoading();

			dispatcher.AddPopupAction<Event17010101LuckybagDetailAction>(new Event17010101LuckybagDetailAction.Args(item), null, null, true);

			Resolver.Get<ModalService>().CloseLoading(false);
		}

		// 奉納するボタンがクリックされた時の挙動
		private void OnClickLucybackBuyButton(JsonDictionary item)
		{
			if (m_isButtonClick == true)
			{
				return;
			}
			SetIsButtonClick();

			Resolver.Get<ModalService>().OpenLoading();

			dispatcher.AddPopupAction<Event17010101LuckybagConfirmAction>(new Event17010101LuckybagConfirmAction.Args(item), null, r =>
			{
				// When the confirm popup is removed, the event data is fetched again and the bags
				// are redrawn.
				StartCoroutine(UpdateLuckyback());
			}, true);

			Resolver.Get<ModalService>().CloseLoading(false);
		}

		// 購入した一口を画面に描画
		private IEnumerator UpdateLuckyback()
		{
			Resolver.Get<ModalService>().OpenLoading();

			//イベント情報を取得(月、年)
			yield return StartCoroutine(Get());

			//一口編成セット
			yield return StartCoroutine(MakeLineupLuckybags());

			Resolver.Get<ModalService>().CloseLoading(false);
		}

		// 今回のおみくじをゲットできるか
		private void SetDedicationButton()
		{
			// Disabled when there is no "lineup_temple", or when "is_temple" is present and false;
			// a missing "is_temple" does not disable the button.
			if (! m_lineup.ContainsKey("lineup_temple") || (m_lineup.ContainsKey("is_temple") && ! (bool)m_lineup["is_temple"]))
			{
				view.dedicationButton.interactable = false;
				return;
			}

			if (m_lineup["lineup_temple"].collection.Count <= 0)
			{
				view.dedicationButton.interactable = false;
				return;
			}

			// Only the first temple entry is used, and its args are captured once here and reused
			// for every click.
			var args = new Event17010101DedicationAction.Args(m_lineup["lineup_temple"].collection[0].dictionary);

			view.dedicationButton.OnClickAsObservable().Subscribe(_ =>
			{
				if (m_isButtonClick == true)
				{
					return;
				}
				SetIsButtonClick();

				// view.black stays up through the dedication; every path except a successful
				// dedication hides it at once, and on success PopupAnimation hides it after the
				// animation.
				view.black.SetActive(true);
				dispatcher.AddPopupAction<Event17010101DedicationAction>(args, null, r =>
				{
					if (r != null)
					{
						Event17010101DedicationAction.Result result = r as Event17010101DedicationAction.Result;
						if (result.isDedication)
						{
							StartCoroutine(PopupAnimation(result));
						}
						else
						{
							view.black.SetActive(false);
						}
					}
					else
					{
						view.black.SetActive(false);
					}
				}, true, new NullableColor(0.0f, 0.0f, 0.0f, 0.0f));
			});
		}

		// おみくじを引くアニメーション出力
		private IEnumerator PopupAnimation(Event17010101DedicationAction.Result result)
		{
			// One flag serves both popups in turn; each wait loop polls it once per frame until
			// that popup's removal callback sets it.
			bool closed = false;
			dispatcher.AddPopupAction<Event17010101AnimationAction>(new Event17010101AnimationAction.Args(result.buyTemple), null, r =>
			{
				closed = true;
			}, true, new NullableColor(1f, 1f, 1f, 0f));

			// アニメーションの完了を待つ
			while (!closed)
			{
				yield return null;
			}

			// Reset before the result popup, so the second wait does not pass immediately.
			closed = false;
			view.black.SetActive(false);

			dispatcher.AddPopupAction<Event17010101DedicationResultAction>(new Event17010101DedicationResultAction.Args(result.buyTemple), onRemovedAction: r =>
			{
				closed = true;
			});

			// 奉納結果ダイアログを閉じるまで待つ
			while (!closed)
			{
				yield return null;
			}

			// 当選情報の更新
			yield return StartCoroutine(UpdateTemple());
		}

		// 神殿にセット
		private IEnumerator SetTemple()
		{
			// When "next_temple_at_type" is present, the next-time label is shown with that key
			// and dedication is disabled.
			if (m_lineup.ContainsKey("next_temple_at_type"))
			{
				view.nextTempleAt.gameObject.SetActive(true);
				view.nextTempleTime.selectedKey = m_lineup["next_temple_at_type"].ToString();

				view.dedicationButton.interactable = false;
			}

			yield break;
		}

		// 奉納情報を更新
		private IEnumerator UpdateTemple()
		{
			Resolver.Get<ModalService>().OpenLoading();

			//イベント情報を取得(月、年)
			yield return StartCoroutine(Get());

			// Runs after the refreshed Get, so a newly returned "next_temple_at_type" disables the
			// button.
			yield return StartCoroutine(SetTemple());

			Resolver.Get<ModalService>().CloseLoading(false);
		}

		// ショップ画面を開く
		private void OnClickSpBuyButton()
		{
			// Same platform choice as the gauge's platform button: on the App Store platform the
			// Apple shop opens only on an iPhone player.
			if (Resolver.Get<Engine>().config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					Resolver.Get<Engine>().dispatcher.AddPopupAction<AppleShopAction>();
				}
			}
			else
			{
				Resolver.Get<Engine>().dispatcher.AddPopupAction<MagicShopAction>();
			}
		}

		// ページ作成時に実行
		private void OnViewAdd()
		{
			Resolver.Get<SoundService>().Bgm.PlayMypageBGM();
		}

		/// <summary>
		/// Starts the 0.05-second click lock that all button handlers check before acting.
		/// </summary>
		private void SetIsButtonClick()
		{
			StopCoroutine(ButtonClickTimer());
			StartCoroutine(ButtonClickTimer());
		}

		private IEnumerator ButtonClickTimer()
		{
			m_isButtonClick = true;
			yield return new WaitForSeconds(0.05f);
			m_isButtonClick = false;
		}
	}
}
