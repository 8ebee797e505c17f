/*
 * Shows one equipment item's icon, level and name, read from the Args dictionary. Confirm moves to
 * MypageAction and passes this view's name.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views
{
  public class LargeBossCloseSeasonPopupAction : Brirezo.Core.Action<LargeBossCloseSeasonPopupView> {
    public class Args : ActionArgs {
			public readonly JsonDictionary equipment;

			public Args(JsonDictionary _equipment) {
				equipment = _equipment;
			}
		}

    private Args m_args;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			m_args = eventData.args as Args;

			JsonDictionary dic = m_args.equipment;

			// Missing keys fall back to these defaults, so an empty dictionary loads the icon path
			// for id 0 and shows no level and an empty name. The dictionary itself must not be
			// null.
			int item_level = 0;
			int icon_id = 0;
			string item_name = string.Empty;

			if(dic.ContainsKey("equipment_level")) {
				item_level = (int)dic["equipment_level"];
			}

			if(dic.ContainsKey("icon_id")) {
				icon_id = (int)dic["icon_id"];
			}

			if(dic.ContainsKey("equipment_name")) {
				item_name = (string)dic["equipment_name"];
			}

			view.ItemIcon.Load(ImageHelper.GetEquipmentIconPath(icon_id));

      // A level of 0 or less, including a missing key, blanks the label; a level of 3 shows "
      // Lv3".
      if(item_level <= 0) {
        view.text_ItemLv.text = string.Empty;
      }
      else {
        view.text_ItemLv.text = " Lv" + item_level.ToString();
      }

      view.text_ItemName.text = item_name;

			view.ConfirmButton.OnClickAsObservable().Subscribe(_ => {
				OnConfirm();
			});

			yield break;
		}

    private void OnConfirm() {
			var args = new MypageAction.Args("LargeBossCloseSeasonPopupView");
			dispatcher.MoveAction<MypageAction>(args);
		}
	}
}
