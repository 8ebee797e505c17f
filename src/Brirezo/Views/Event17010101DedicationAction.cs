/*
 * Shows the offering cost from the lineup's "price" entry and blocks ordering when the user's
 * money is below it. Ordering calls the BuyTemple RPC behind a loading modal. On success the
 * action closes with a Result holding the whole response. On an error code or error string it
 * shows an alert and closes, with no result, when the alert ends. The close button removes it with
 * no result.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using DI = Or.DI;


namespace Brirezo.Views
{
	public class Event17010101DedicationAction : Action<Event17010101DedicationView>
	{
		public class Result : ActionResult
		{
			/// <summary>
			/// Set true only on a successful purchase.
			/// </summary>
			public bool isDedication;
			public JsonDictionary buyTemple; // 奉納報酬

			public Result(
				bool isDedication,
				JsonDictionary buyTemple
			)
			{
				this.isDedication = isDedication;
				this.buyTemple = buyTemple;
			}
		}

		public class Args : ActionArgs
		{
			public readonly JsonDictionary lineup;

			public Args(JsonDictionary lineup)
			{
				this.lineup = lineup;
			}
		}

		private JsonDictionary m_lineup;
		private Args m_args;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			m_lineup = m_args.lineup;

			// The lineup is drawn before the buttons are subscribed.
			yield return StartCoroutine(MakeLineup());

			view.header.closeButton.OnClickAsObservable().Subscribe(_ => 
			{
				RemoveSelf();
			});

			view.itemOrderButton.OnClickAsObservable().Subscribe(_ => 
			{
				OnOrder();
			});
		}

		IEnumerator MakeLineup()
		{
			view.caution.SetActive(false);
			long haveCount = 0;

			//お賽銭のタイプを取得
			string priceType = m_lineup["price"].dictionary.Keys.First();
			// The price dictionary's first key names the type and its value is the amount, e.g.
			// {"money": 500} shows "500".
			view.needCount.text = m_lineup["price"].dictionary[priceType].ToString();

			// The comparison always uses money, whatever key the price has.
			haveCount = engine.user.resource.money;
			// Strictly greater: price 500 with 300 money shows the caution and disables the
			// button, while 500 with 500 may order.
			if ((long)m_lineup["price"].dictionary[priceType] > haveCount)
			{
				view.caution.SetActive(true);
				view.itemOrderButton.interactable = false;
			}

			yield break;
		}

		void OnOrder()
		{
			StartCoroutine(BuyTemple());
		}

		IEnumerator BuyTemple()
		{
			DI.Container.Get<ModalService>().OpenLoading();
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Commands.Event17010101.BuyTemple(), response);

			// Any error_code of 1 or more is a failure; 0 or no key falls through to the
			// error-string check.
			if (response.result.dictionary.ContainsKey("error_code") && (int)response.result.dictionary["error_code"] >= 1)
			{
				DI.Container.Get<ModalService>().OpenAlert("奉納失敗", "奉納することができませんでした", RemoveSelf);
				DI.Container.Get<ModalService>().CloseLoading();
			}
			else if (response.result.dictionary.ContainsKey("error") && !string.IsNullOrEmpty((string)response.result.dictionary["error"]))
			{
				DI.Container.Get<ModalService>().OpenAlert("奉納失敗", (string)response.result.dictionary["error"], RemoveSelf);
				DI.Container.Get<ModalService>().CloseLoading();
			}
			else
			{
				// The full response dictionary goes back as buyTemple for the opener to read.
				RemoveSelf(new Result(
					isDedication: true,
					buyTemple: response.result.dictionary
				));
				// The loading modal closes on every branch, after the alert or the removal.
				DI.Container.Get<ModalService>().CloseLoading();
			}
		}
	}
}
