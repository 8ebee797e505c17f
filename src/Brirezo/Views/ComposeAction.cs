/*
 * Drives the fairy compose screen. On load it fetches every card over RPC, can preselect a base
 * card from Args, and fills the card box list. The first picked card becomes the base card, and
 * later picks fill the six material slots in m_sackCards. Each material change asks the server to
 * simulate the synthesis and shows the returned exp and cost. The compose button hands the base
 * card, the slots and m_cost to a confirmation popup.
 */
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;
using Brirezo.Types;
using static Brirezo.Views.Compose.SackCharacters;
using Or.DI;
using Or.Serialization;
using System.Collections;
using UniLinq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JobId = Brirezo.Types.JobId;
using SortType = Brirezo.Types.SortType;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class ComposeAction : Action<ComposeView>
	{
		/// <summary>
		/// Holds all cards fetched in OnViewLoad. Every lookup by cardSeqId searches this array, so
		/// it must be loaded before any handler runs.
		/// </summary>
		private Card[] m_cards;
		/// <summary>
		/// Holds the last synthesis simulation response, which is passed on to the confirmation
		/// popup; it is null until a simulation has returned.
		/// </summary>
		private JsonDictionary m_cost;
		/// <summary>
		/// Seq id of the base card being composed into; -1 means none is chosen, which OnViewLoad
		/// tests with &gt; -1.
		/// </summary>
		private long m_selectedCardSeqId = -1;
		/// <summary>
		/// Material slots, filled from index 0 with no gaps; null marks a free slot.
		/// </summary>
		private Card[] m_sackCards = new Card[6];
		/// <summary>
		/// Sort orders offered in the filter popup.
		/// </summary>
		private SortType[] m_sortTypes = new SortType[] { SortType.LEVEL, SortType.RARITY, SortType.CARD_SEQ_ID, SortType.ASSIGN };


		public ComposeAction() : base()
		{
		}


		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			if (eventData.args != null)
			{
				var args = (Args)eventData.args;
				m_selectedCardSeqId = args.cardSeqId;
			}

			view.header.ChangeButtons(PopupHeader.LeftButton.HOME, PopupHeader.RightButton.MENU);
			view.ChangeMode("fairy");

			var response = engine.rpc.ObtainResponse();
			// Waits for the full card list before anything below reads m_cards.
			yield return engine.rpc.CallWait(CardBox.GetCardsAll(), response);
			m_cards = ModelHelper.GetArray<Card>((JsonCollection)response.result);

			view.player.Load("lwf/sp_fairyBase.lwfdata/sp_fairyBase");
			view.cardBoxList.Initialize();

			// Shows the preselected card only when Args gave one; ValidateCardBox fills the list
			// in either case.
			if (m_selectedCardSeqId > -1) {
				SetCharacter(m_selectedCardSeqId);
			}

			ValidateCardBox();
		}


		/// <summary>
		/// Attaches the UI listeners, starts the my-page BGM and forces the base animation to its
		/// first frame.
		/// </summary>
		private void OnViewAdd()
		{
			SetListener();
			var soundService = DI.Container.Get<SoundService>();
			soundService.Bgm.PlayMypageBGM();

			// LWF bug fix: timeLine.length が 0 になっていて _root.Play() で再生できていないので、強制的に再生する
			view.player.lwf._root.GotoAndStop(1);
		}


		private void OnBgmPlayerClose()
		{
			SoundService soundService = DI.Container.Get<SoundService>();
			soundService.Bgm.PlayMypageBGM();
		}


		/// <summary>
		/// Persists the sort and filter choices that OnFilter writes into userSettings.
		/// </summary>
		private void OnViewRemove()
		{
			engine.userSettings.Save();
		}

		/// <summary>
		/// The filter event's button argument is ignored. Pressing the base card slot clears the
		/// whole composition through OnClickComposeRemoveButton.
		/// </summary>
		private void SetListener()
		{
			view.cardBoxList.ClickIconEvent += (icon) => OnClickCardBoxListIcon(icon);
			view.cardBoxList.ClickFilterButtonEvent += (button) => OnClickFilterButton();

			view.rightMenu.composeChara.button.onClick.AddListener(() =>
				OnClickComposeRemoveButton()
			);
			view.header.homeButton.onClick.AddListener(() =>
				dispatcher.MoveAction<MypageAction>()
			);
			view.rightMenu.allRemoveButton.onClick.AddListener(()=>
				OnClickAllSackCharaRemoveButton()
			);
			view.rightMenu.composeButton.onClick.AddListener(()=>
				OnClickComposeButton()
			);
		}


		/// <summary>
		/// Shows a base card by seq id: it stops the idle animation, switches to chara mode, and
		/// fills the footer with the job name found in the Jobs master by both job id and job rank.
		/// It neither sets m_selectedCardSeqId nor refreshes the list, so callers must do both.
		/// </summary>
		private void SetCharacter(long cardSeqId)
		{
			var card = System.Array.Find(m_cards, (i) => {
				return i.cardSeqId == cardSeqId;
			});

			view.player.lwf._root.Stop();
			view.ChangeMode("chara");
			view.rightMenu.Initialize(card);

			string jobName = engine.master.Get<Jobs>().rows.Find((row) => {
				return row.jobId == (int)card.jobId && row.jobRank == (int)card.jobRank;
			}).jobName;

			view.fotterMenu.SetFotterMenu(card, jobName);
			view.charaImg.gameObject.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaFullPath((int)card.cardId));
		}


		/// <summary>
		/// The first pick becomes the base card, and the list is rebuilt through ValidateCardBox.
		/// Later picks go into the first free material slot and start a simulation.
		/// </summary>
		private void OnClickCardBoxListIcon(CardBoxIcon icon)
		{
			if (view.rightMenu.composeChara.card == null) {// 合成する妖精が妖精合成画面に追加されていなかったら = 空だったら
				view.player.lwf._root.Stop();
				view.ChangeMode("chara");

				m_selectedCardSeqId = icon.card.cardSeqId;
				view.rightMenu.Initialize(icon.card);

				string jobName = engine.master.Get<Jobs>().rows.Find((row) => {
					return row.jobId == (int)icon.card.jobId && row.jobRank == (int)icon.card.jobRank;
				}).jobName;

				view.fotterMenu.SetFotterMenu(icon.card, jobName);
				view.charaImg.gameObject.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaFullPath((int)icon.card.cardId));

				ValidateCardBox();
			}else{// 合成する妖精が妖精合成画面に追加されていて素材空きがあった場合
				// A card already in a slot is ignored, so the same card never fills two slots.
				var existingSackChara = System.Array.Find(m_sackCards, (i) => {
					return i != null && i.cardSeqId == icon.card.cardSeqId;
				});
				if (existingSackChara != null) {// 既にその妖精が素材枠に入っていたら何もしない
					return;
				}

				var indexOfNotSetCard = System.Array.FindIndex(m_sackCards, (i) => {
					return (i == null);
				});
				// When all six slots are full, the pick is ignored.
				if(indexOfNotSetCard == -1){
					return;
				}

				m_sackCards[indexOfNotSetCard] = icon.card;// 選択されたものだったら素材フィールドに配置
				icon.GetComponent<CardBoxIconOption>().OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.ListSelected, true);

				// Every slot change re-simulates with the full current material set, not just the
				// added card.
				long[] materialCardSeqIds = GetMaterialCardSeqIds();
				SynthesisSimulate(materialCardSeqIds);
			}
		}

		/// <summary>
		/// Rebinds a remove handler on every filled slot after the right menu redraws.
		/// RemoveAllListeners keeps handlers from earlier simulations from stacking, and the local
		/// copy gives each lambda its own slot. It also closes the loading overlay.
		/// </summary>
		private void SetSackRemoveListener()
		{
			var sackCharaGroups = view.rightMenu.sackCharacters.sackChara;
			foreach (var sackGroup in sackCharaGroups) {
				if (sackGroup.card != null) {
					var group = sackGroup;
					sackGroup.button.GetComponent<Button>().onClick.RemoveAllListeners();
					sackGroup.button.GetComponent<Button>().onClick.AddListener(() => OnClickSackCharaRemoveButton(group));
				}
			}
			Or.DI.Container.Get<ModalService>().CloseLoading();
		}


		/// <summary>
		/// Returns the seq ids of the filled slots in slot order; for example, slots [A, null, C,
		/// null, null, null] give [A, C].
		/// </summary>
		private long[] GetMaterialCardSeqIds()
		{
			var materials = m_sackCards.Where(i => i != null).ToArray();
			var len = materials.Length;
			var materialCardSeqIds = new long[len];
			for (var i = 0; i < len; i++) {
				materialCardSeqIds[i] = materials[i].cardSeqId;
			}
			return materialCardSeqIds;
		}


		private void SynthesisSimulate(long[] materialCardSeqIds)
		{
			engine.rpc.Call(Synthesis.Simulate(m_selectedCardSeqId, materialCardSeqIds), OnRpcSynthesisSimulate);
		}


		/// <summary>
		/// Expects "exp" and "cost" keys, and keeps the whole response in m_cost for the compose
		/// confirmation.
		/// </summary>
		private void OnRpcSynthesisSimulate(JsonObject result)
		{
			var data = (JsonDictionary)result;
			m_cost = data;
			view.fotterMenu.SetExp((int)data["exp"]);
			view.rightMenu.SetSackChara(m_sackCards, (int)data["cost"]);
			SetSackRemoveListener();
		}


		/// <summary>
		/// Resets the screen to its start state: the base card and all material slots are cleared,
		/// the selection goes back to -1, and the list is rebuilt.
		/// </summary>
		private void OnClickComposeRemoveButton()
		{
			Or.DI.Container.Get<ModalService>().OpenLoading();
			view.ChangeMode("fairy");// 左側のビューを切り替える
			view.player.lwf._root.GotoAndStop(1);// LWF bug fix

			view.rightMenu.RemoveAllCharacters();// 合成する妖精をnullで初期化
			m_selectedCardSeqId = -1;

			//素材の妖精フィールドにある要素を全部消す
			for(var i=0; i< m_sackCards.Length; i++){
				m_sackCards[i] = null;
			}
			//妖精合成画面の右下のゲージをリセット
			ValidateCardBox();
			Or.DI.Container.Get<ModalService>().CloseLoading();
		}


		/// <summary>
		/// Removes one material and compacts the rest to the front. For example, [A, B, C, null,
		/// null, null] minus B becomes [A, C, null, null, null, null]. It then unmarks the card's
		/// list icon and re-simulates.
		/// </summary>
		private void OnClickSackCharaRemoveButton(SackCharaGroup sackChara)// For 素材キャラ
		{
			Or.DI.Container.Get<ModalService>().OpenLoading();
			var newSackCards = m_sackCards
				.Where((i) => i != null && i.cardSeqId != sackChara.card.cardSeqId)
				.ToArray();
			int index;
			for(index = 0; index < m_sackCards.Length; index++){
				m_sackCards[index] = (newSackCards.Length > index) ? newSackCards[index] : null;
			}

			long[] materialCardSeqIds = GetMaterialCardSeqIds();

			// The icon is only found if it is currently among the list's children; otherwise no
			// marker is cleared.
			var enableIcon = view.cardBoxList.gameObject.GetComponentsInChildren<CardBoxIcon>().Where(i => i.card.cardSeqId == sackChara.card.cardSeqId).FirstOrDefault();
			if (enableIcon != null) {
				enableIcon.gameObject.GetComponent<CardBoxIconOption>().OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.ListSelected, false);
				enableIcon.button.interactable = true;
			}

			SynthesisSimulate(materialCardSeqIds);
			Or.DI.Container.Get<ModalService>().CloseLoading();
		}


		/// <summary>
		/// Empties every slot and resets exp to 0 without simulating, keeping the base card. The
		/// refresh here filters less than ValidateCardBox does: it drops only in-deck and assigned
		/// cards and the base card, and ignores the saved job filter.
		/// </summary>
		private void OnClickAllSackCharaRemoveButton()// For 素材キャラ
		{
			Or.DI.Container.Get<ModalService>().OpenLoading();
			for (var index = 0; index < m_sackCards.Length; index++) {
				m_sackCards[index] = null;
			}

			var selectedCard = System.Array.Find(m_cards, (i) => {
				return i.cardSeqId == m_selectedCardSeqId;
			});

			view.rightMenu.Initialize(selectedCard);
			view.fotterMenu.SetExp(0);

			var cards = CardFilter.Create(m_cards)
				.Out(Brirezo.Helpers.CardFilterType.InDeck | Brirezo.Helpers.CardFilterType.Assigned, JobId.NONE, new long[] { m_selectedCardSeqId })
				.Sort(engine.userSettings.cardSortTypeCompose, false)
				.ToArray();

			view.cardBoxList.Refresh(cards, view.OnResetIcon);
			Or.DI.Container.Get<ModalService>().CloseLoading();
		}


		/// <summary>
		/// Stays disabled until the confirmation popup reports a result, so repeated presses open
		/// only one popup.
		/// </summary>
		private void OnClickComposeButton()
		{
			view.rightMenu.ComposeButtonEnable(false);
			var card = System.Array.Find(m_cards, (i) => {
				return i.cardSeqId == m_selectedCardSeqId;
			});
			var args = new ComposeConfirmationAction.Args(card, m_sackCards, m_cost);
			dispatcher.AddPopupAction<ComposeConfirmationAction>(args,null, (ActionResult r) => {
				view.rightMenu.ComposeButtonEnable(true);
			});
		}


		/// <summary>
		/// Opens the sort/filter popup preset with the saved choices. Decide and cancel both remove
		/// the popup, and only decide applies the new settings.
		/// </summary>
		private void OnClickFilterButton()
		{
			var args = new CardFilterPopupAction.Args(m_sortTypes, (SortType)engine.userSettings.cardSortTypeCompose, engine.userSettings.cardFilterJobIdCompose);
			dispatcher.AddPopupAction<CardFilterPopupAction>(args, (a) => {
				var action = a as CardFilterPopupAction;
				action.OnDecide += (sortType, filteringJobId) => {
					dispatcher.RemoveAction(action);
					OnFilter(sortType, filteringJobId);
				};
				action.OnCancel += () => {
					dispatcher.RemoveAction(action);
				};
			});
		}


		/// <summary>
		/// Stores the choices in userSettings, which OnViewRemove saves, then rebuilds the list.
		/// </summary>
		private void OnFilter(SortType sortType, int filteringJobId)
		{
			engine.userSettings.cardSortTypeCompose = (int)sortType;
			engine.userSettings.cardFilterJobIdCompose = filteringJobId;
			ValidateCardBox();
		}


		/// <summary>
		/// Keeps the cards that match the saved job filter. Once a base card is set, it also drops
		/// in-deck, assigned, main and locked cards and the base card itself. The result is sorted
		/// by the saved sort type and passed to the view with the material slots.
		/// </summary>
		private void ValidateCardBox()
		{
			CardFilter filter = CardFilter.Create(m_cards)
				.In(Brirezo.Helpers.CardFilterType.None, engine.userSettings.cardFilterJobIdCompose);
			if (view.rightMenu.composeChara.card != null) {
				filter = filter.Out(
					Brirezo.Helpers.CardFilterType.InDeck | Brirezo.Helpers.CardFilterType.Assigned | Brirezo.Helpers.CardFilterType.IsMainCard | Brirezo.Helpers.CardFilterType.Locked,
					JobId.NONE, new long[] { m_selectedCardSeqId }
				);
			}
			Card[] cards = filter.Sort(engine.userSettings.cardSortTypeCompose, false).ToArray();
			view.ValidateCardBox(engine.userSettings.cardFilterJobIdCompose, engine.userSettings.cardSortTypeCompose, cards, m_sackCards);
		}

		private void ClearFilterButton()
		{
		}


		/// <summary>
		/// Optional load argument naming the card to preselect as the base card.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly long cardSeqId;


			public Args(long cardSeqId)
			{
				this.cardSeqId = cardSeqId;
			}
		}
	}
}
