/*
 * Runs the card list for transmigration. Loading fetches the candidate cards by RPC, shows them
 * filtered and sorted by the saved user settings, and optionally preselects a card passed in Args.
 * Selecting a card fills the status panel from the raw JSON. Deciding opens
 * TransmigrationConfirmAction; when that popup confirms, the Transmigrate RPC runs and the action
 * moves to TransmigrateAnimationAction with the card, its new position name and the server
 * message. Each click handler is ignored while isButtonClick is set, which lasts 0.5 s after the
 * last accepted click.
 */
using UnityEngine;
using System.Collections;
using Brirezo.Views;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Net;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Helpers;
using System;
using System.Linq;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Types;
using UniRx;

namespace Brirezo.Views {
	public class TransmigrationAction : Brirezo.Core.Action<TransmigrationView> {
		public class Args : ActionArgs {
			public readonly long cardSeqId;

			public Args(long cardSeqId) {
				this.cardSeqId = cardSeqId;
			}
		}

		/// <summary>
		/// The raw JSON is what the status panel and the confirm popup look up by card_seq_id;
		/// m_cards are the models shown in the list. RefreshCards replaces only m_rawCards.
		/// </summary>
		private JsonCollection m_rawCards;
		private Card[] m_cards;
		private bool isButtonClick = false;

		/// <summary>
		/// The sort choices offered in the filter popup.
		/// </summary>
		private SortType[] m_sortTypes = new SortType[] {
			SortType.LEVEL,
			SortType.RARITY,
			SortType.CARD_SEQ_ID,
			SortType.ASSIGN
		};

		/// <summary>
		/// -1 means no card is selected; RefreshByItemEvent only refreshes the panel above that.
		/// </summary>
		private long m_currentCardSeqId = -1;

		/// <summary>
		/// Order matters here. The card list must be initialized before ValidateCardBox fills it,
		/// and that call clears the selection, so a card passed in Args is selected after it. The
		/// view switches on whether any cards came back.
		/// </summary>
		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData) {
			// BGM
			var sound = Or.DI.Container.Get<SoundService> ();
			yield return StartCoroutine (sound.InitializeBGM (SoundService.BGM_Iitialize_params.TRANSMIGRATE));

			var response = engine.rpc.ObtainResponse ();
			yield return engine.rpc.CallWait (Brirezo.Commands.Transmigration.GetCards (), response);

			m_rawCards = (JsonCollection)response.result;
			m_cards = ModelHelper.GetArray<Card> (m_rawCards);

			view.cardBoxList.Initialize ();

			ValidateCardBox ();


			view.SwitchView (m_cards.Length > 0);
			// BGM再生
			engine.sound.Bgm.Play("scenario1", false, 0f, 0f);

			var args =eventData.args as Args;

			if (args != null) {
				SelectCard (args.cardSeqId);
			}

			// Set event
			view.header.leftButton.OnClickAsObservable().Subscribe(
				_ => OnClickHeaderLeftButton ()
			);

			view.cardBoxList.ClickIconEvent += OnClickIcon;
			view.cardBoxList.ClickFilterButtonEvent += OnClickFilterButton;
			view.statusPanel.ClickDecideButtonEvent += OnClickDecideButton;
		}


		private void OnViewRemove () {
			engine.userSettings.Save ();
		}

		private void OnClickHeaderLeftButton () {
			if (isButtonClick) {
				return;
			}
			setIsButtonClick ();
			dispatcher.MoveAction<MypageAction> ();
		}

		private void OnClickIcon (CardBoxIcon icon) {
			if (isButtonClick) {
				return;
			}
			setIsButtonClick ();
			SelectCard (icon.card.cardSeqId);
		}

		private void OnClickFilterButton (FilterButton button) {
			if (isButtonClick) {
				return;
			}
			setIsButtonClick ();
			// The popup opens with the saved sort and job filter. On decide it is removed, and
			// OnFilter saves the choice and rebuilds the list.
			var arg = new CardFilterPopupAction.Args (m_sortTypes, (SortType)engine.userSettings.cardSortTypeTransmigration, engine.userSettings.cardFilterJobIdTransmigration);
			dispatcher.AddPopupAction<CardFilterPopupAction> (arg, (a) => {
				var action = (a as CardFilterPopupAction);
				action.OnDecide += (sortType, filteringJobId) => {
					dispatcher.RemoveAction (action);
					OnFilter (filteringJobId, sortType);
				};
				action.OnCancel += () => {
					dispatcher.RemoveAction (action);
				};
			});
		}

		private void OnFilter (int jobId, SortType sortType) {
			engine.userSettings.cardFilterJobIdTransmigration = jobId;
			engine.userSettings.cardSortTypeTransmigration = (int)sortType;
			ValidateCardBox ();
		}

		private void OnClickDecideButton () {
			if (isButtonClick) {
				return;
			}
			setIsButtonClick ();

			// If no card matches, such as when the id is -1, card is null and no confirm popup is
			// opened.
			var card = (JsonDictionary)m_rawCards.Find (i => (long)i ["card_seq_id"] == m_currentCardSeqId);
			if (card == null) {
				return;
			}
			var arg = new TransmigrationConfirmAction.Args ((JsonDictionary)card);
			// On confirm the RPC runs. Its result gives the new transmigration_count, which
			// PosName turns into the board text; for example, 2 gives POSITION_NAMES[2].
			dispatcher.AddPopupAction<TransmigrationConfirmAction> (arg, _ => {
				var confirmAction = dispatcher.GetAction<TransmigrationConfirmAction> ();
				confirmAction.ClickCancelButtonEvent += () => {
					dispatcher.RemoveAction<TransmigrationConfirmAction> ();
				};
				confirmAction.ClickDecideButtonEvent += () => {
					engine.rpc.Call (Brirezo.Commands.Transmigration.Transmigrate (m_currentCardSeqId),
						result => {
							dispatcher.RemoveAction<TransmigrationConfirmAction> ();
							var args = new TransmigrateAnimationAction.Args (card, PosName((int)result["card"]["transmigration_count"]), (string)result["message"]);
							dispatcher.MoveAction<TransmigrateAnimationAction> (args);
						}
					);
				};
			});
		}

		/// <summary>
		/// Clears the selection, syncs the filter button with the saved settings, then filters by
		/// job id, sorts and redraws the icons through OnResetIcon.
		/// </summary>
		private void ValidateCardBox () {
			UnselectCard ();
			view.cardBoxList.UnSelectAll ();
			var filterButton = (JobFilterButton)view.cardBoxList.filterButtonUI;
			filterButton.filteringJobId = engine.userSettings.cardFilterJobIdTransmigration;
			filterButton.sortType = (SortType)engine.userSettings.cardSortTypeTransmigration;
			var cards = CardFilter
				.Create (m_cards).In (CardFilterType.None, engine.userSettings.cardFilterJobIdTransmigration).Sort (engine.userSettings.cardSortTypeTransmigration)
				.ToArray ();
			view.cardBoxList.Refresh (cards, OnResetIcon);
		}

		/// <summary>
		/// Marks the icon, fills the status panel from the matching raw JSON and shows it.
		/// </summary>
		private void SelectCard (long cardSeqId) {
			m_currentCardSeqId = cardSeqId;
			view.cardBoxList.UnSelectAll ();

			view.cardBoxList.Select (cardSeqId);
			RefreshStatusPanel ();

			view.statusPanel.Show ();
		}

		private void UnselectCard () {
			m_currentCardSeqId = -1;
			view.statusPanel.Hide ();
		}

		private void OnResetIcon (CardBoxIcon icon, Card card) {
			icon.Initialize (card);
		}

		private void OnGlobalItemSold () {
			RefreshByItemEvent ();
		}

		private void OnGlobalEquipmentSold () {
			RefreshByItemEvent ();
		}

		private void OnGlobalItemUsed () {
			RefreshByItemEvent ();
		}

		private void OnGlobalItemBought () {
			RefreshByItemEvent ();
		}

		/// <summary>
		/// Re-fetches the raw cards; the panel is redrawn only while a card is selected.
		/// </summary>
		private void RefreshByItemEvent () {
			RefreshCards (() => {
				if (m_currentCardSeqId > -1) {
					RefreshStatusPanel ();
				}
			});
		}

		private void RefreshCards (System.Action callback = null) {
			engine.rpc.Call (Brirezo.Commands.Transmigration.GetCards (),
				(result) => {
					m_rawCards = (JsonCollection)result;
					if (callback != null) {
						callback ();
					}
				}
			);
		}

		private void RefreshStatusPanel () {
			var card = (JsonDictionary)m_rawCards.Find (i => (long)i ["card_seq_id"] == m_currentCardSeqId);
			view.statusPanel.SetCard (card);
		}

		/// <summary>
		/// Index 0 is empty and indices 1 to 3 hold the position names, indexed by
		/// transmigration_count.
		/// </summary>
		static private string[] POSITION_NAMES = new string[] { string.Empty, "主任", "課長", "次長" };
		static private string PosName(int num)
		{
			return POSITION_NAMES [num];
		}

		private void setIsButtonClick () {
			StopCoroutine (ButtonClickTimer ());
			StartCoroutine (ButtonClickTimer ());
		}

		/// <summary>
		/// Sets the click guard and clears it 0.5 s later.
		/// </summary>
		private IEnumerator ButtonClickTimer () {
			isButtonClick = true;
			yield return new WaitForSeconds (0.5f);
			isButtonClick = false;
		}
	}
}
