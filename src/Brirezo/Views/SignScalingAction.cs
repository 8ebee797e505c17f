/*
 * Shows a card's sign image, loaded from a path built from the card's card_id, with the card's
 * full name. The honor name is shown only when present and non-empty, and the close button removes
 * the popup.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views
{
	public class SignScalingAction : Action<SignScalingView>
	{
		public SignScalingAction() : base()
		{
		}


		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			var card = (eventData.args as Args).card;
			yield return LoadResources(card);
			SetupView(card);
		}


		public class Args : ActionArgs
		{
			public JsonObject card;

			public Args(JsonObject card)
			{
				this.card = card;
			}
		}


		private Coroutine LoadResources(JsonObject card)
		{
			var signPath = ImageHelper.GetCharaSignPath((int)card["card_id"]);
			var request = new ParallelRequest();
			request.LoadBundleAssetAsync<Sprite>(signPath, (path, sprite) => {
				view.sign.sprite = sprite;
			});
			return request.RequestWait();
		}


		private void SetupView(JsonObject card)
		{
			// honor_name may be missing or empty; in that case the label is not activated here.
			if (card.dictionary.ContainsKey("honor_name") && ! string.IsNullOrEmpty((string)card["honor_name"]))
			{
				view.honorName.text = (string)card["honor_name"];
				view.honorName.gameObject.SetActive(true);
			}
			view.fullname.text = (string)card["fullname"];

			view.closeButton.onClick.AddListener(() => {
				RemoveSelf();
			});
		}


		private void OnViewAdd()
		{
		}
	}
}
