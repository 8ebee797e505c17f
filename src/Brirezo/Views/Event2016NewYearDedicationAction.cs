/*
 * Shows the offering list as a popup. LoadLineup fetches the temple lineup and, if it has a lineup
 * key, MakeLineup creates one DedicationLineup row per entry under view.layout. Ordering a row
 * opens the animation popup for that entry. That popup's callback refreshes every existing row
 * through SetupLineup behind a loading modal, without rebuilding the list.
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
using Brirezo.Views.Event2016NewYear;
using System.Collections.Generic;

namespace Brirezo.Views
{
	public class Event2016NewYearDedicationAction : Action<Event2016NewYearDedicationView>
	{
        //デジタ福袋情報
        private JsonDictionary m_lineup;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
            //福袋リスト取得
            yield return StartCoroutine(LoadLineup());

            //ヘッタア閉じるボタン
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => 
            {
                RemoveSelf();
            });

			yield break;
		}

        /// <summary>
        /// 福袋リストを取得
        /// リストアイテムを生成
        /// </summary>
        private IEnumerator LoadLineup()
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event16010101.GetTempleLineup(), response);

            // Kept in a field because MakeLineup iterates it.
            m_lineup = response.result.dictionary;

            if (m_lineup.ContainsKey("lineup"))
            {
                yield return StartCoroutine(MakeLineup());
            }

            yield break;
        }

        /// <summary>
        /// 福袋リスト内容生成
        /// </summary>
        private IEnumerator MakeLineup()
        {
            foreach(JsonDictionary item in m_lineup["lineup"].collection)
            {
                //アイテム生成
                var obj = Instantiate(view.dedicationitemPrefab) as GameObject;
                obj.transform.SetParent(view.layout);

                //アイテムの設定
                yield return obj.GetComponent<DedicationLineup>().SetInfo(item);

                //福袋注文ボタンのイベントを登録
                obj.GetComponent<DedicationLineup>().OrderEvent += OnOrder;
            }

            yield break;
        }

        private IEnumerator SetupLineup()
        {
            // Rows are found again from the layout's children rather than stored, so every row
            // present at that moment gets SetItem again.
            var dedicationLineups = view.layout.gameObject.GetComponentsInChildren<DedicationLineup>();

            foreach (var dedicationLineup in dedicationLineups)
            {
                yield return dedicationLineup.SetItem();
            }
            
            yield break;
        }
        /// <summary>
        /// 福袋の注文
        /// </summary>
        /// <param name="item"></param>
        private void OnOrder(JsonDictionary item)
        {
            // The callback passed to AddPopupAction starts UpdateLineup on this action, so the
            // rows refresh after the purchase popup.
            dispatcher.AddPopupAction<Event2016NewYearAnimationAction>(new Event2016NewYearAnimationAction.Args(item), null, r => {StartCoroutine(UpdateLineup());});
        }

        private IEnumerator UpdateLineup()
        {
            Container.Get<ModalService>().OpenLoading();
            yield return StartCoroutine(SetupLineup());
            Container.Get<ModalService>().CloseLoading();
        }
	}
}
