/*
 * Asks whether to spend magic stones on a draw. After loading fairy voices v009 and v011 it writes
 * the draw cost into both windows, then shows the purchase window when the user's magic is below
 * the cost and otherwise the use window with voice v009. Accepting or cancelling first removes all
 * four button listeners so repeat taps do nothing, then removes the popup; accepting also plays
 * v011 and raises AcceptEvent. Purchasing opens the platform's shop popup and, once it closes,
 * rechecks the balance and picks the window again.
 */
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Queries;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// ガチャ魔晶石ポップアップアクション
	/// </summary>
	public class GachaMagicStonePopupAction : Brirezo.Core.Action<GachaMagicStonePopupView>
	{
		//使用ボタンを押した時のアクション。ガチャ演出に入る。
		public event System.Action AcceptEvent;

		/// <summary>
		/// When true, IsNoMagicStone reports a shortfall whatever the balance; OnPurchased resets
		/// it.
		/// </summary>
		private bool _isNoMagicFlagWithDebug = false;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			//YES妖精のボイスを読み込み
			yield return Container.Get<SoundService> ().Voice.LoadFairyVoiceWait (new[]{ "v009", "v011" });

			SetGachaMagicQuantity ();
			UpdateAndSelectWindow ();
			ActivateButtons();
		}

		private void SetGachaMagicQuantity()
		{
			view.usePopupWindow_quantity.number = GetGachaMagic();
			view.purchasePopupWindow_quantity.number = GetGachaMagic();
		}

		private void ActivateButtons()
		{
			view.usePopupWindow_acceptButton.onClick.AddListener(OnClickAccept);
			view.usePopupWindow_cancelButton.onClick.AddListener(OnClickCancel);
			view.purchasePopupWindow_purchaseButton.onClick.AddListener(OnClickPurchase);
			view.purchasePopupWindow_cancelButton.onClick.AddListener(OnClickCancel);
		}

		private void OnClickAccept()
		{
			DeactivateButtons();
			StartCoroutine (PlayFairyJabuJabuVoice());
		}

		IEnumerator PlayFairyJabuJabuVoice()
		{
			//YES妖精って言ってる
			Container.Get<SoundService> ().Voice.PlayFairy ("v011");
			RemoveSelf();
			AcceptEvent();
			yield break;
		}

		private void OnClickCancel()
		{
			DeactivateButtons();
			RemoveSelf();
		}

		private void OnClickPurchase()
		{
			if (engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				dispatcher.AddPopupAction<AppleShopAction>(onRemovedAction: (result) =>
					{
						// OnPurchased is run through a zero-second UniRx timer rather than
						// directly inside the shop's removal callback.
						Observable.Timer(TimeSpan.FromSeconds(0.0)).Subscribe(_ =>
							{
								OnPurchased();
							});
					});
			}
			else
			{
				dispatcher.AddPopupAction<MagicShopAction>(onRemovedAction: (result) => 
					{
						Observable.Timer(TimeSpan.FromSeconds(0.0)).Subscribe(_ =>
							{
								OnPurchased();
							});
					});
			}
		}

		private void OnPurchased()
		{
			_isNoMagicFlagWithDebug = false;
			// If the purchase was skipped or too small the purchase window stays up: with a cost
			// of 5, a balance of 3 still shows it, while 8 switches to the use window.
			UpdateAndSelectWindow ();
		}

		private void UpdateAndSelectWindow()
		{
			UpdateUserMagic ();
			SelectWindow ();
		}

		private void UpdateUserMagic()
		{
			view.purchasePopupWindow_currentQuantity.number = GetUserMagic();
		}

		private void SelectWindow()
		{
			if (IsNoMagicStone())
			{
				view.purchasePopupWindow.SetActive(true);
				view.usePopupWindow.SetActive(false);
			}
			else
			{
				//はい選択後ごめんねを防ぐため
				Container.Get<SoundService> ().Voice.Stop ();
				//はい妖精
				Container.Get<SoundService> ().Voice.PlayFairy ("v009");
				view.purchasePopupWindow.SetActive(false);
				view.usePopupWindow.SetActive(true);
			}
		}

		private bool IsNoMagicStone()
		{
			if (_isNoMagicFlagWithDebug)
			{
				return true;
			}

			// An equal balance counts as enough: 5 against a cost of 5 shows the use window.
			return GetUserMagic() < GetGachaMagic();
		}

		private int GetUserMagic()
		{
			return engine.user.resource.magic;
		}

		private int GetGachaMagic()
		{
			return engine.master.Get<GachaMagics> ().gachaMagic;
		}

		private void DeactivateButtons()
		{
			view.usePopupWindow_acceptButton.onClick.RemoveListener(OnClickAccept);
			view.usePopupWindow_cancelButton.onClick.RemoveListener(OnClickCancel);
			view.purchasePopupWindow_purchaseButton.onClick.RemoveListener(OnClickPurchase);
			view.purchasePopupWindow_cancelButton.onClick.RemoveListener(OnClickCancel);
		}

		private void OnViewAdd()
		{
		}

		private void OnViewRemove()
		{
		}
	}
}
