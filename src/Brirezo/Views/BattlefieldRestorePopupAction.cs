/*
 * Drives a popup with restart and return buttons. On view load it waits for the battlefield BGM to
 * initialize. Once the view is added, restart moves to BattlefieldMapAction with Args(true) and
 * return moves to BattlefieldEscapeAction.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Brirezo.Core;
using Brirezo.Services;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views {
	
	public class BattlefieldRestorePopupAction : Core.Action<BattlefieldRestorePopupView> {
		
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			
			var sound = Or.DI.Container.Get<SoundService>();
			
			yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.BATTLE_FIELD));
		}
		
		/// <summary>
		/// Listeners are attached here rather than during load, and each call to this method adds
		/// another pair.
		/// </summary>
		private void OnViewAdd() {
			
			view.restartButton.onClick.AddListener(() => {
				OnClickRestartButton();
			});
			
			view.returnButton.onClick.AddListener(() => {
				OnClickReturnButton();
			});
		}
		
		private void OnClickRestartButton() {
			
			engine.dispatcher.MoveAction<BattlefieldMapAction>(new BattlefieldMapAction.Args(true));
		}
		
		private void OnClickReturnButton() {
			
			engine.dispatcher.MoveAction<BattlefieldEscapeAction>();
		}
	}
}
