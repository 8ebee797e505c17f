/*
 * Drives the item-received popup. On view load it shows the header text for the given talk mode
 * and fills the icon, name, count and description from the item_data entry. It then plays the
 * prize sound and waits for the confirm button, which removes the action.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Serialization;
using UniRx;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event16102801MenBathItemGetPopupAction : Brirezo.Core.Action<Event16102801MenBathItemGetPopupView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary getitem;
			public readonly Event16102801MenBathTopAction.talkModes TalkMode;

			public Args(JsonDictionary _getitem, Event16102801MenBathTopAction.talkModes _TalkMode)
			{
				getitem = _getitem;
				TalkMode = _TalkMode;
			}
		}

		private Args m_Args;
		private JsonDictionary m_getitem;
		private JsonDictionary itemDict;
		private Event16102801MenBathTopAction.talkModes m_TalkMode;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_Args = eventData.args as Args;
			for (int i = 0; i < view.TopTexts.Length; i++)
			{
				view.TopTexts[i].SetActive(false);
			}
			m_TalkMode = m_Args.TalkMode;
			// Talk mode n maps to TopTexts[n-1], so mode 2 shows TopTexts[1], and mode 0 leaves
			// every header hidden.
			if (m_TalkMode > 0)
			{
				view.TopTexts[(int)m_TalkMode-1].SetActive(true);
			}
			m_getitem = m_Args.getitem;
			if (m_getitem == null)
			{
				// With no item there is nothing to show, so the action is removed at once.
				dispatcher.RemoveAction(this);
				yield break;
			}
			itemDict = (JsonDictionary)m_getitem["item_data"];
			if (itemDict.ContainsKey("image_id"))
			{
				// image_id arrives as a string, and a non-numeric value makes int.Parse throw.
				int image_id = int.Parse((string)itemDict["image_id"]);
				view.ItemIconLazyLoader.Load(ImageHelper.GetItemIconPath(image_id), -1, false);
			}
			if (itemDict.ContainsKey("item_name"))
			{
				string item_name = (string)itemDict["item_name"];
				view.text_ItemName.text = item_name;
			}
			if (itemDict.ContainsKey("quantity"))
			{
				string item_count = (string)itemDict["quantity"];
				view.text_ItemCount.text = item_count;
			}
			else
			{
				// The count defaults to 1 when the item has no quantity.
				string item_count = "1";
				view.text_ItemCount.text = item_count;
			}
			if (itemDict.ContainsKey("description"))
			{
				string item_description = (string)itemDict["description"];
				view.text_maintext.text = item_description;
			}
			view.confirmButton.onClick.AddListener(OnClickConfirm);
			Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PRIZE);
		}

		private void OnClickConfirm()
		{
			dispatcher.RemoveAction(this);
		}
	}
}
