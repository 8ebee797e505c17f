/*
 * Runs the card detail screen from a dictionary of cards keyed by card number as strings. It fills
 * the slider's current, next and previous pages and sends each page's sign, gift and photo-scale
 * requests on as popup actions. When the slider moves, OnSlided opens the loading modal, refills
 * the three pages around the new card and raises ChangedEvent. It also starts RemoveAndLoadVoice,
 * which closes the modal once the voices are loaded. m_voiceID holds the card id whose voice last
 * played, so LoadVoice replays only when the card id changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Components.UI;
using Or;
using Or.UI;
using Or.Serialization;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class CollectionDetailAction : Brirezo.Core.Action<CollectionDetailView>
	{
		/// <summary>
		/// Keys of cards must be card numbers written as strings, because SetPages and LoadVoice
		/// look cards up with selectedCardNo.ToString().
		/// </summary>
		public class Args : ActionArgs
		{
			public JsonDictionary cards;
			public int selectedCardNo;
			
			public Args(JsonDictionary cards, int selectedCardNo)
			{
				this.cards = cards;
				this.selectedCardNo = selectedCardNo;
			}
		}
		
		private JsonDictionary _cards;
		
		/// <summary>
		/// Card id of the voice last started. It begins at 0, so the first load plays unless the
		/// card id is 0.
		/// </summary>
		int m_voiceID;

		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			Args args = eventData.args as Args;
			
			_cards = args.cards;
			
			SetPages(args.selectedCardNo);
			SetPagesEvents();
			
			
			// Closing clears every loaded voice before the action removes itself.
			view.closeButton.onClick.AddListener(()=>
			{
				DI.Container.Get<SoundService>().Voice.RemoveAll();
				RemoveSelf();
			});

			view.flexSliderContent.ChangedEvent += this.OnSlided;

			yield return StartCoroutine(LoadVoice(args.selectedCardNo));
		}

		private IEnumerator LoadVoice(int selectedCardNo)
		{
			// 画面を開くたびにボイスを読み込み（初期読み込みされてないものがあるため）

			yield return DI.Container.Get<SoundService>().Voice.LoadCardVoiceAllWait((JsonDictionary)_cards[selectedCardNo.ToString()]);

			//もし同じキャラクターをめくっていた時はそのままボイスを再生しなおさず、違うキャラが表示された時のみボイスを再生する
			if( this.m_voiceID != (int)_cards[selectedCardNo.ToString()]["card_id"] )
			{
				this.m_voiceID = (int)_cards[selectedCardNo.ToString()]["card_id"];

				// Stopping first keeps the previous card's voice from overlapping the new one.
				DI.Container.Get<SoundService>().Voice.Stop ();
				DI.Container.Get<SoundService>().Voice.Play ((int)this.m_voiceID,"v020",true);
			}
		}

		private void SetPagesEvents()
		{
			SetPageEvents(view.flexSliderContent.current.GetComponent<CollectionDetailPage>());
			SetPageEvents(view.flexSliderContent.next.GetComponent<CollectionDetailPage>());
			SetPageEvents(view.flexSliderContent.previous.GetComponent<CollectionDetailPage>());
		}
		
		private void SetPageEvents(CollectionDetailPage page)
		{
			page.PhotoScaleEvent += OnPhotoScale;
			page.SignScaleEvent += OnSignScale;
			page.OpenGiftsEvent += OnOpenGifts;
		}

		private void OnPhotoScale (string assetPath)
		{
			dispatcher.AddPopupAction<PhotoScalingAction>(new PhotoScalingAction.Args(assetPath));
		}

		private void OnSignScale (JsonObject card)
		{
			dispatcher.AddPopupAction<SignScalingAction>(new SignScalingAction.Args(card));
		}
		
		private void OnOpenGifts (JsonObject card)
		{
			dispatcher.AddPopupAction<CollectionGiftAction>(new CollectionGiftAction.Args(card));
		}

		private void OnSlided (FlexSliderRotationContent content, bool direction)
		{
			DI.Container.Get<ModalService>().OpenLoading();

			int selectedCardNo = content.current.GetComponent<CollectionDetailPage>().cardNo;
			// Only the voice reload is a coroutine. SetPages and the event run at once, and the
			// loading modal stays open until RemoveAndLoadVoice finishes.
			StartCoroutine(RemoveAndLoadVoice(selectedCardNo));
			SetPages(selectedCardNo);
			OnChangedEvent(selectedCardNo);
		}

		private IEnumerator RemoveAndLoadVoice(int selectedCardNo)
		{
			DI.Container.Get<SoundService>().Voice.RemoveAll();
			yield return StartCoroutine(LoadVoice(selectedCardNo));
			
			DI.Container.Get<ModalService>().CloseLoading(false);
		}
		
		private void SetPages(int selectedCardNo)
		{
			// Finds the key's position in the dictionary's key order and takes the value at the
			// same position, and the neighbours wrap around. With 5 cards and index 0, next is
			// (0+1)%5=1 and previous is (0+5-1)%5=4. Adding Count before subtracting keeps the
			// result non-negative.
			int index = _cards.Keys.ToList().IndexOf(selectedCardNo.ToString());
			JsonObject aCard = _cards.Values.ElementAt(index);
			view.flexSliderContent.current.GetComponent<CollectionDetailPage>().SetCard(aCard);
			
			int j = (index + 1) % _cards.Count;
			JsonObject bCard = _cards.Values.ElementAt(j);
			view.flexSliderContent.next.GetComponent<CollectionDetailPage>().SetCard(bCard);

			int k = (index + _cards.Count - 1) % _cards.Count;
			JsonObject cCard = _cards.Values.ElementAt(k);
			view.flexSliderContent.previous.GetComponent<CollectionDetailPage>().SetCard(cCard);
		}

		/// <summary>
		/// Raised with the new card number after each slide, once the pages have been refilled.
		/// </summary>
		public event System.Action<int> ChangedEvent;
		
		private void OnChangedEvent (int selectedCardNo)
		{
			if(ChangedEvent != null)
				ChangedEvent(selectedCardNo);
		}

		private void OnViewAdd()
		{
			view.leftArrow.SetActive(true);
			view.rightArrow.SetActive(true);
		}
		
		private void OnViewRemove()
		{
		}
	}
}
