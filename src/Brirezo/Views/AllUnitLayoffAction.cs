/*
 * Runs the single-card layoff screen. OnViewLoad fills the panel with the card from Args and
 * preloads its v010 voice; OnViewAdd wires the buttons and slides the panel in. Pressing layoff
 * may first ask through a warning popup, then sells the card by RPC, plays the stamp, voice and
 * fade, and closes with a Result holding the card; the close button returns a Result with a null
 * card.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using UnityEngine;

using Brirezo.Commands;
using UniRx;

namespace Brirezo.Views
{
	public class AllUnitLayoffAction : Action<AllUnitLayoffView>
	{
		public class Args : ActionArgs
		{
			public Card card;
			public Args(Card card)
			{
				this.card = card;
			}
		}
		public class Result : ActionResult
		{
			public Card card;
			public Result(Card card)
			{
				this.card = card;
			}
		}

		private Card m_card;
		private bool isRarityWarning = false;
		private bool isLvWarning     = false;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			var args      = eventData.args as AllUnitLayoffAction.Args;
			m_card = args.card;
			view.layoffPanel.SetCard(m_card,view.LWF_STAMP,true);
			view.layoffPanel.getStampLWF().Init();
			yield return Container.Get<SoundService>().Voice.LoadVoiceWait(new int[] { (int)m_card.cardId }, new string[] { "v010" });
		}

		void OnViewAdd()
		{
			view.layoffButton.OnClickAsObservable().Subscribe(_ => OnClickLayoffButton());
			view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());

			this.SlideIn();
		}

		void SlideIn()
		{
			var viewRect = (RectTransform)view.transform;
			var panelRect = (RectTransform)view.layoffPanel.transform;

			// The layoff button stays hidden until iTween calls OnCompleteSlideIn by name on this
			// GameObject.
			view.layoffButton.gameObject.SetActive(false);
			// The start y is minus half the view height minus half the panel height, e.g. heights
			// 1000 and 600 give -800, and the tween then moves it to 0 in 0.5 s.
			view.layoffPanel.transform.position = new Vector3(0, viewRect.sizeDelta.y * -.5f + panelRect.sizeDelta.y * -.5f, 0);
			Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PAPER_SLIDE);
			iTween.MoveTo(view.layoffPanel.gameObject, iTween.Hash("y", 0, "time", .5f, "oncomplete", "OnCompleteSlideIn", "oncompletetarget", gameObject));
		}

		void OnCompleteSlideIn()
		{
			view.layoffButton.gameObject.SetActive(true);
			view.header.closeButton.interactable = true;
		}

		IEnumerator AnimateLayoff()
		{
			// 全画面blockは最初だけ
			engine.interactable = false;

			//判子のアニメーション後にカード消滅
			yield return StartCoroutine(view.layoffPanel.AnimateApproval());
			Container.Get<SoundService>().Voice.Play((int)m_card.cardId, "v010");
			iTween.ScaleTo(view.layoffPanel.gameObject, Vector3.one * .5f, .5f);
			// The value tween from 1 to 0.1 is routed by name to OnUpdateLayoff, fading panel and
			// stamp while the scale halves; the 0.6 s wait outlasts both 0.5 s tweens.
			iTween.ValueTo(view.layoffPanel.gameObject, iTween.Hash("from", 1f, "to", .1f, "time", .5f, "onupdatetarget", gameObject, "onupdate", "OnUpdateLayoff"));
			//判子消滅後0.1秒待機後に元の画面に戻る。
			yield return new WaitForSeconds(.6f);

			engine.interactable = true;
			RemoveSelf(new Result(m_card));
		}

		void OnUpdateLayoff(float value)
		{
			view.layoffPanel.alpha = value;
			view.layoffPanel.getStampLWF().getLWFMovie().SetAlpha(value);
		}

		void OnClickLayoffButton()
		{
			// Rarity 3 or higher, or level 2 or higher or any transmigration, sets a warning flag;
			// with neither set the sale starts at once.
			if(m_card.rarity >= 3){
				isRarityWarning = true;
			}
			if(m_card.level >= 2 || m_card.transmigrationCount > 0){
				isLvWarning     = true;
			}

			if(isRarityWarning || isLvWarning){
				var args = new AllUnitBulkLayoffWarningPopupAction.Args(isRarityWarning,isLvWarning);
				dispatcher.AddPopupAction<AllUnitBulkLayoffWarningPopupAction>(args,null,delegate( ActionResult r){
					var ret = r as AllUnitBulkLayoffWarningPopupAction.Result;
					if(ret != null){
						Layoff();
					}
				});
			}else{
				Layoff();
			}
		}

		private void Layoff(){
			var modal      = Container.Get<ModalService>();
			modal.OpenLoading();
			long[] ids     = new long[] { m_card.cardSeqId };
			// The loading modal covers the RPC; its callback closes it and starts AnimateLayoff,
			// which does the final RemoveSelf.
			engine.rpc.Call(CardBox.Sale(ids), r =>
			{
				modal.CloseLoading(false);
				StartCoroutine( AnimateLayoff() );
			});
		}

		void OnClickCloseButton()
		{
			RemoveSelf(new Result(null));
		}
	}
}
