/*
 * Fills the result popup shown after an item is obtained. It first loads the open sound and two
 * card voices. It then fills the item card and picks one of two background patterns, each with its
 * own message chosen by effect_type. It also shows the added points. Both close buttons raise
 * ClickCloseButtonEvent, and each clickable area plays its card's voice.
 */
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event2015HalloweenResultAction : Brirezo.Core.Action<Event2015HalloweenResultView>
	{
		const string SE_ID_OPEN = "_27010603";
		const int CARD_A_ID = 10630002;
		const string CARD_A_VOICE_ID = "v004";
		const int CARD_B_ID = 10630007;
		const string CARD_B_VOICE_ID = "v008";

		public class Args : ActionArgs
		{
			public readonly JsonDictionary raw;

			public Args(JsonDictionary raw)
			{
				this.raw = raw;
			}
		}

		public event System.Action ClickCloseButtonEvent;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			ServicePlatform platform = Container.Get<Engine>().config.general.SERVICE_PLATFORM;
			// Background A uses the "everyone" image key on the APPSTORE platform and "default" on
			// any other.
			view.backgroundImageA.GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey = platform == ServicePlatform.APPSTORE ? "everyone" : "default";
			yield return engine.sound.Se.LoadWait(SE_ID_OPEN);
			yield return engine.sound.Voice.LoadVoiceWait(new int[] { CARD_A_ID, CARD_B_ID }, new string[] { CARD_A_VOICE_ID, CARD_B_VOICE_ID });

			var args = (Args)eventData.args;
			var raw = args.raw;

			// アイテムカード
			var item = (JsonDictionary)raw["item"];
			view.itemIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetItemIconPath((int)item["image_id"]));
			view.itemNameIndicator.itemName = (string)item["item_name"];
			view.itemNameIndicator.category = GetUsableTypeKey((int)item["usable_type"]);
			view.itemQuantityText.number = (int)item["quantity"];
			view.descriptionText.text = (string)item["item_text"];
			// The int overload of Range excludes its upper bound, so pattern is 0 or 1. The same
			// value picks both the visible background and which message array is used.
			int pattern = UnityEngine.Random.Range(0, 2);
			switch (pattern)
			{
				case 0:
					view.backgroundImageA.gameObject.SetActive(true);
					view.backgroundImageB.gameObject.SetActive(false);
					break;
				case 1:
					view.backgroundImageA.gameObject.SetActive(false);
					view.backgroundImageB.gameObject.SetActive(true);
					break;
			}
			view.messageText.text = GetMessageText(raw, pattern);

			// ptデータ
			var pointData = (JsonDictionary)raw["point_data"];
			view.pointText.number = (int)pointData["add_item_point"];

			// listener
			view.header.rightButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
			view.confirmButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
			view.clickableAreaA.OnClickAsObservable().Subscribe(_ => OnClickClickableAreaA());
			view.clickableAreaB.OnClickAsObservable().Subscribe(_ => OnClickClickableAreaB());
		}

		void OnViewAdd()
		{
			engine.sound.Se.Play(SE_ID_OPEN, true);
		}

		void OnClickCloseButton()
		{
			ClickCloseButtonEvent();
		}

		void OnClickClickableAreaA()
		{
			engine.sound.Voice.Play(CARD_A_ID, CARD_A_VOICE_ID, true);
		}

		void OnClickClickableAreaB()
		{
			engine.sound.Voice.Play(CARD_B_ID, CARD_B_VOICE_ID, true);
		}

		string GetMessageText(JsonDictionary raw, int pattern)
		{
			var type = (int)raw["effect_type"];
			// effect_type is used directly as an index, so it must be within the length of the
			// serialized message arrays.
			return pattern == 0 ? view.messagesA[type] : view.messagesB[type];
		}

		static string GetUsableTypeKey(int usableType)
		{
			var key = string.Empty;
			// Any other usable type returns an empty string, which makes ItemNameIndicator hide
			// its category icon.
			switch ((ItemUsableType)usableType)
			{
				case ItemUsableType.CONSUMABLE:
					key = "consumable";
					break;
				case ItemUsableType.UNCONSUMABLE:
					key = "unconsumable";
					break;
			}
			return key;
		}
	}
}
