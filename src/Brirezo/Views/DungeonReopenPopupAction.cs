/*
 * Asks whether to go on with an interrupted dungeon. Yes moves to DungeonAction; No sends
 * Dungeon.GiveUp(-1) and, once the reply arrives, moves to MypageAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using MimeTia;
using Or.Serialization;

using Brirezo;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class DungeonReopenPopupAction : Brirezo.Core.Action<DungeonReopenPopupView>
	{
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{			
			yield break;
		}

		//ビュー再生成時の処理
		private void OnViewAdd()
        {
			view.yesButton.onClick.AddListener(() =>
			{
				OnClickYesButton();
			});

			view.noButton.onClick.AddListener(() =>
			{
				OnClickNoButton();
			});
		}

		/// <summary>
		/// Both buttons are disabled before moving, so a second tap on either cannot start a second
		/// transition or request.
		/// </summary>
		private void OnClickYesButton()
        {
			view.yesButton.interactable = false;
			view.noButton.interactable = false;
			dispatcher.MoveAction<DungeonAction>();
		}

		private void OnClickNoButton() {

			view.noButton.interactable = false;
			view.yesButton.interactable = false;
			//リクエストの投函
			engine.rpc.Call(Brirezo.Commands.Dungeon.GiveUp(-1), OnRpcQuestGiveUp);
		}

		/// <summary>
		/// The reply's content is not read; any response leads to MypageAction.
		/// </summary>
		private void OnRpcQuestGiveUp(JsonObject result)
		{
			dispatcher.MoveAction<MypageAction>();
		}
	}

}
