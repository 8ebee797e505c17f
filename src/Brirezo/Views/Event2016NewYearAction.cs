/*
 * Builds the New Year event top screen. OnViewLoad runs three coroutines in order. GetLineup
 * fetches the lineup into m_lineup, CheckLevel reads its event_level, and MakeLineupLuckybacks
 * creates one row per lineup entry. Only after that are the header and event buttons wired. Row
 * detail and order events open popups that carry that entry's dictionary, and the shop button
 * picks a store popup from the configured service platform.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Or.DI;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Views;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Types;
using Types = Brirezo.Types;

namespace Brirezo.Views
{
	public class Event2016NewYearAction : Action<Event2016NewYearView>
    {
        //デジタ福袋一覧
        private JsonDictionary m_lineup;

        /// <summary>
        /// The coroutines run one after another because CheckLevel and MakeLineupLuckybacks both
        /// read m_lineup, which only GetLineup sets. Buttons are subscribed only after all rows
        /// exist.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            //福袋一覧リクエスト
            yield return StartCoroutine(GetLineup());
            
            //福袋の解放判定
            yield return StartCoroutine(CheckLevel());

            //福袋の生成
            yield return StartCoroutine(MakeLineupLuckybacks());

            //ヘッダー閉じるボタン
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => 
            {
                // Close and home both leave the event screen for MypageAction.
                dispatcher.MoveAction<MypageAction>();
            });

            //ヘッダーホームボタン
            view.header.homeButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<MypageAction>();
            });
            
            //ミガラミの献上ボタン
            view.dedicationButton.OnClickAsObservable().Subscribe(_ => 
            {
                dispatcher.AddPopupAction<Event2016NewYearDedicationAction>();
            });

            //遊び方ボタン
            view.howToButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnClickHowToButton();
            });

            //冒険ボタン
            view.questButton.OnClickAsObservable().Subscribe(_ =>
            {
				// Mode and tab are written to user settings before the move, so they are already
				// stored when QuestAction loads.
				engine.userSettings.lastQuestMode = "quest";
				engine.userSettings.currentQuestTab = "special";
                dispatcher.MoveAction<QuestAction>();
            });

            //襲撃ボタン
            view.territoryButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<TerritoryAction>();
            });

            //SP購入ボタン
            view.spBuyButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnClickSpBuyButton();
            });

            //お取引ボタン
            view.tradeButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<Event2016NewYearTradeAction>();
            });

			//戦場解放条件を満たしていなければ、ボタンを押せないようにする
			if(!engine.user.status.isTerritoryOpened)
			{
				// When the territory is not opened, the button is disabled and its ImageSelector
				// shows the "off" key. Otherwise it is enabled with "on".
				view.territoryButton.interactable = false;
				view.territoryButton.gameObject.GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey = "off";
			}
			else
			{
				view.territoryButton.interactable = true;
				view.territoryButton.gameObject.GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey = "on";
			}

            yield break;
        }

        /// <summary>
        /// 福袋の情報を取得
        /// </summary>
        /// <returns></returns>
        private IEnumerator GetLineup()
        {
            //レスポンス取得
            var response = engine.rpc.ObtainResponse();
            
            //ラインナップ情報
            yield return engine.rpc.CallWait(Event16010101.GetLineup(), response);
            // The whole result dictionary is kept; it carries event_level and, optionally, lineup.
            m_lineup = (JsonDictionary)response.result;

            yield break;
        }

        /// <summary>
        /// レベル解放の確認
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckLevel()
        {
            //解放段階によってパターン分け
            switch ((int)m_lineup["event_level"])
            {   
                 //解放段階0
            case 0:
                dispatcher.AddPopupAction<Event2016NewYearHowToAction>();
                break;

            default:
                break;
            }

            yield break;
        }

        private IEnumerator MakeLineupLuckybacks()
        {
            // Without a lineup key the content list stays empty. Each entry gets its own prefab
            // under view.content, and the next entry waits until Initialize finishes. The detail
            // and order handlers are attached only after initialization.
            if (m_lineup.ContainsKey("lineup"))
            {
                foreach(JsonDictionary item in m_lineup["lineup"].collection)
                {
                    var obj = Instantiate(view.itemPrefab) as GameObject;
                    obj.transform.SetParent(view.content);

                    var luckyback = obj.GetComponent<Views.Event2016NewYear.LuckybackItem>();

                    yield return luckyback.Initialize(item);
                    luckyback.DetailEvent += OnClickLucybackDetailButton;
                    luckyback.OrderEvent += OnClickLucybackBuyButton;
                }
            }

            yield break;
        }

        /// <summary>
        /// 遊び方ボタン
        /// </summary>
        private void OnClickHowToButton()
        {
            dispatcher.AddPopupAction<Event2016NewYearHowToAction>();
        }

        /// <summary>
        /// 福袋の詳細ボタン
        /// </summary>
        /// <param name="item"></param>
        private void OnClickLucybackDetailButton(JsonDictionary item)
        {
            // Loading is opened and closed around AddPopupAction within the same call, so it
            // covers only the synchronous part of adding the popup.
            Container.Get<ModalService>().OpenLoading();
            dispatcher.AddPopupAction<Event2016NewYearLuckybackDetailAction>(new Event2016NewYearLuckybackDetailAction.Args(item));
            Container.Get<ModalService>().CloseLoading();
        }

        /// <summary>
        /// 福袋の購入ボタン
        /// </summary>
        /// <param name="item"></param>
        private void OnClickLucybackBuyButton(JsonDictionary item)
        {
            // Same pattern as the detail button, but it opens the purchase confirmation popup with
            // the entry.
            Container.Get<ModalService>().OpenLoading();
            dispatcher.AddPopupAction<Event2016NewYearLuckybackConfirmAction>(new Event2016NewYearLuckybackConfirmAction.Args(item));
            Container.Get<ModalService>().CloseLoading();
        }

        /// <summary>
        /// SP購入ボタン
        /// </summary>
        private void OnClickSpBuyButton()
        {
            var config = Container.Get<Engine>().config;
            // On APPSTORE builds, only an iPhone runtime opens AppleShopAction; on any other
            // runtime the tap does nothing. Every other service platform opens MagicShopAction.
            if (config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
            {
                //プラットフォームがiOS
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Container.Get<Core.Engine>().dispatcher.AddPopupAction<AppleShopAction>();
                }            
            }
            else
            {
                Container.Get<Core.Engine>().dispatcher.AddPopupAction<MagicShopAction>();
            }
        }

        private void OnViewAdd()
        {
            Container.Get<SoundService>().Bgm.PlayMypageBGM();
        }
    }
}
