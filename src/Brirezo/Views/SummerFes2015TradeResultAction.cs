/*
 * When the view loads, fills the trade result view from the item and quantity in Args, wires both
 * buttons to remove the view, and plays the shop register sound. OnViewLoad finishes in a single
 * step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Or;
using Or.Serialization;
using Brirezo.Views;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Types;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class SummerFes2015TradeResultAction : Core.Action<SummerFes2015TradeResultView>
	{
		public class Args : Core.ActionArgs
		{
			public JsonDictionary item;
			public int quantity;

			public Args(JsonDictionary item, int quantity)
			{
				this.item = item;
				this.quantity = quantity;
			}
		}

		private Args _args;

		public SummerFes2015TradeResultAction() : base()
		{
		}

		override protected IEnumerator OnViewLoad(Core.ViewLoadEvent eventData)
		{
			// The as-cast gives null for any other args type, and the reads below would then
			// throw.
			_args = eventData.args as Args;

			view.itemName.text = (string)_args.item["name"];
			view.quantity.number = _args.quantity;
			view.category.selectedKey = (string)_args.item["type"];
			view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));

			view.cancelButton.onClick.AddListener(RemoveSelf);
			view.confirmButton.onClick.AddListener(RemoveSelf);

			SoundService soundService = DI.Container.Get<SoundService>();
			soundService.Se.Play(SystemSoundType.GetKey(SystemSoundType.Codes.SHOP_REGISTER), true);

			yield break;
		}

		void OnViewAdd()
		{

		}

		void OnViewRemove()
		{

		}
	}
}
