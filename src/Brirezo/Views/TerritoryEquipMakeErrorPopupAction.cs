using UnityEngine;
using System.Collections;
using Or.Serialization;
using Brirezo.Core;
using System.Collections.Generic;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;


namespace Brirezo.Views
{
    /// <summary>
    /// Shows a message for a failed crafting attempt, chosen by the integer code in the result.
    /// </summary>
    public class TerritoryEquipMakeErrorPopupAction : Action<TerritoryEquipMakeErrorPopupView> {

		public class Args : ActionArgs {
			public readonly JsonObject result;

			public Args(JsonObject result){
				this.result = result;
			}
		}

		private Args m_args;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
      m_args = eventData.args as Args;
			// The result must cast to int; -2 and -1 have dedicated messages, and every other
			// value falls back to a generic error.
			int errorNo = (int)m_args.result;

			if(errorNo == -2){
				view.errorMessage.text = "イベントは終了しました。\n1つ前の画面に戻ります。";
			}else if(errorNo == -1){
				view.errorMessage.text = "アイテムの効果が切れました。\n1つ前の画面に戻ります。";
			}else{
				view.errorMessage.text = "エラーが発生しました。\n1つ前の画面に戻ります。";
			}

            yield break;
    }

    private void OnViewAdd()
    {
        view.header.closeButton.onClick.AddListener(() => {
            RemoveSelf();
        });
    }
	}
}
