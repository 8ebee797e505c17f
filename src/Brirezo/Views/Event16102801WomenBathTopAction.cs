/*
 * Runs a bathing screen for event cards. On load it fetches the bathing list and the eligible list
 * through RPC, fills fixed slots with cards already bathing, and builds a sortable, job-filtered
 * card box from the eligible cards. Tapping an icon stages that card into the first empty slot, up
 * to 16 staged plus bathing. The random button fills the free slots, preferring cards below max
 * level, and the bath-in button sends the staged ids and closes with a Result. Every refresh
 * re-fetches the top data and then reruns the filter with force.
 */
using Or.DI;
using Or.Serialization;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Commands;
using Brirezo.Views.Event16102801;
using Brirezo.Views;

namespace Brirezo.Views
{
	/// <summary>
	/// The action returns a Result through RemoveSelf only after a successful bathing start; the
	/// back button removes it with no result.
	/// </summary>
	public class Event16102801WomenBathTopAction : Brirezo.Core.Action<Event16102801WomenBathTopView>
	{
		/// <summary>
		/// Carries the card_id of one staged card, picked at random, and the server's is_first_bath
		/// flag from the bathing start response.
		/// </summary>
		public class Result : Brirezo.Core.ActionResult
		{
			public int cardId;
			public bool isFirst;
			public Result(int cardId, bool isFirst)
			{
				this.cardId = cardId;
				this.isFirst = isFirst;
			}
		}
		
		private JsonDictionary m_topInfo;
		private JsonCollection m_bathingList;
		private JsonCollection m_possibleBathingList;
		/// <summary>
		/// Counts the icons the Refresh callback has initialised in the current round; when it
		/// reaches m_filterCardCount, m_refreshed is set and the counter returns to zero.
		/// </summary>
		private int m_cardCount;
		private int m_filterCardCount;
		/// <summary>
		/// Polled every frame by the wait loops in OnFilter and OnInitializeFilter, which collect
		/// the icons and clear it again.
		/// </summary>
		private bool m_refreshed;
		private SortType[] m_sortTypes = new SortType[]
		{
			SortType.LEVEL,
			SortType.RARITY,
			SortType.CARD_SEQ_ID
		};
		private SortType m_selectedSortType;
		private int m_selectedJobId;

		/// <summary>
		/// Largest break_rest_time_sec seen during a refresh; zero here, or a zero m_timer, keeps
		/// Update idle.
		/// </summary>
		private int m_updateTime;
		/// <summary>
		/// Set to the frame's deltaTime after a refresh so it is non-zero, then grows in Update
		/// until a refresh resets it.
		/// </summary>
		private float m_timer;

		/// <summary>
		/// Slot components in the bath-in area; the slot count stays fixed because a removed slot
		/// is replaced by a new prefab instance.
		/// </summary>
		private List<Event16102801BathInCard> m_bathCards = new List<Event16102801BathInCard>();
		/// <summary>
		/// Slots staged by the player but not yet sent to the server.
		/// </summary>
		private List<Event16102801BathInCard> m_selectBathInCards = new List<Event16102801BathInCard>();
		/// <summary>
		/// Slots filled from the server's bathing_list; the cap check always adds its count to the
		/// staged count.
		/// </summary>
		private List<Event16102801BathInCard> m_bathingCards = new List<Event16102801BathInCard>();
		private List<Event16102801CardBoxIcon> m_icons = new List<Event16102801CardBoxIcon>();
		/// <summary>
		/// card_seq_id values already picked during one random pass, so a repeated roll is retried;
		/// cleared when each pass ends.
		/// </summary>
		private List<int> m_randomIndex = new List<int>();

		/// <summary>
		/// The steps run in this order: slots are gathered before SetListener and InitialBathing
		/// index them, and the filter runs last because it reads the eligible list.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_bathCards = view.gameObject.GetComponentsInChildren<Event16102801BathInCard>().ToList();

			// イベントの各種設定を行う
			yield return StartCoroutine(SetListener());

			yield return StartCoroutine(GetWomenBathTop());

			yield return StartCoroutine(OnInitializeFilter());
		}

		// 各種ボタンやイベントのセット
		IEnumerator SetListener()
		{
			foreach (Event16102801BathInCard bathInCard in m_bathCards)
			{
				bathInCard.ClickBathInCardRemoveEvent += OnBathInCardRemove;
			}
			view.cardBoxList.Initialize();
			view.cardBoxList.ClickIconEvent += OnClickCardBoxListIcon;
			view.cardBoxList.ClickFilterButtonEvent += OnClickFilterButton;
			view.allRemoveButton.OnClickAsObservable().Subscribe(_ => OnClickAllRemoveButton());
			view.allReturnButton.OnClickAsObservable().Subscribe(_ => OnClickAllReturnButton());
			view.randomButton.OnClickAsObservable().Subscribe(_ => OnClickRandomButton());
			view.bathInButton.OnClickAsObservable().Subscribe(_ => OnClickBathInButton());
			view.header.backButton.onClick.AddListener(OnClickBackButton);

			yield return null;
		}

		IEnumerator GetWomenBathTop()
		{
			Container.Get<ModalService>().OpenLoading();
			var response = engine.rpc.ObtainResponse();
			// The response dictionary supplies bathing_list (cards in the bath) and
			// enable_bath_list (cards that can be staged).
			yield return engine.rpc.CallWait(Brirezo.Commands.Event16102801.GetWomenBathTop(), response);
			m_topInfo = response.result.dictionary;
			m_bathingList = m_topInfo["bathing_list"].collection;
			m_possibleBathingList = m_topInfo["enable_bath_list"].collection;
			yield return StartCoroutine(InitialBathing());

			// Eligible cards carrying a break_rest_time_sec key can be returned; with none, the
			// all-return button is disabled.
			var possibleBath = m_possibleBathingList.Where(i => i.dictionary.ContainsKey("break_rest_time_sec")).ToList();

			if (possibleBath.Count <= 0)
			{
				view.allReturnButton.interactable = false;
			}
			// On first load the staged count is 0, so the second condition holds only when the
			// eligible list is empty.
			if (m_bathingList.Count >= 16 || m_selectBathInCards.Count >= m_possibleBathingList.Count)
			{
				view.allRemoveButton.interactable = false;
				view.bathInButton.interactable = false;
				view.randomButton.interactable = false;
			}
			view.bathCount.text = (m_selectBathInCards.Count + m_bathingCards.Count) + "/16";
			Container.Get<ModalService>().CloseLoading();
		}

		// 入浴中のカードの初期表示
		IEnumerator InitialBathing()
		{
			// Bathing entry i goes into slot i, so this expects at least as many slots as bathing
			// entries.
			for (int i = 0; i < m_bathingList.Count; ++i)
			{
				JsonDictionary bathCard = (JsonDictionary)m_bathingList[i];
				yield return m_bathCards[i].Initialize(bathCard);

				Event16102801BathInCard bathInCard = m_bathCards[i];
				m_bathingCards.Add(bathInCard);
			}
		}

		// 仮入浴カードの削除処理
		void OnBathInCardRemove(Event16102801BathInCard bathInCard)
		{
			Container.Get<ModalService>().OpenLoading();
			Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CANCEL);
			// Matches the icon for the removed slot by card_seq_id, with both values cast to long.
			Event16102801CardBoxIcon selectIcon = m_icons.Where(i => (long)i.card["card_seq_id"] == (long)bathInCard.bathingCard["card_seq_id"]).FirstOrDefault();
			// 選択中画像を非アクティブに
			if (selectIcon != null)
			{
				selectIcon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, false);
				selectIcon.button.interactable = true;
			}

			// カードを削除
			bathInCard.RemoveBathCard();
			m_selectBathInCards.Remove(bathInCard);
			m_bathCards.Remove(bathInCard);
			Destroy(bathInCard.gameObject);

			// カードを追加
			GameObject go = Instantiate(view.bathInCardPrefab.gameObject);
			go.transform.SetParent(view.bathInContent);
			// The new instance needs its own remove handler, because SetListener only wired the
			// slots found at load.
			go.GetComponent<Event16102801BathInCard>().ClickBathInCardRemoveEvent += OnBathInCardRemove;
			m_bathCards.Add(go.GetComponent<Event16102801BathInCard>());
			view.bathCount.text = (m_selectBathInCards.Count + m_bathingCards.Count) + "/16";
			if (m_selectBathInCards.Count <= 0)
			{
				view.allRemoveButton.interactable = false;
				view.bathInButton.interactable = false;
			}
			// 入浴中のカードボタンを活性化
			foreach (Event16102801CardBoxIcon card in m_icons)
			{
				if (m_selectBathInCards.Where(i => (long)i.bathingCard["card_seq_id"] == (long)card.card["card_seq_id"]).FirstOrDefault() == null)
				{
					card.button.interactable = true;
				}
			}
			// After one removal the total is below 16, so the limit marker is hidden and random
			// selection is allowed again.
			view.limit.gameObject.SetActive(false);
			view.randomButton.interactable = true;
			Container.Get<ModalService>().CloseLoading();
		}

		void OnUpdateBathingCard()
		{
			// Zeroing both fields stops Update from triggering again while the refresh coroutine
			// runs.
			m_timer = 0f;
			m_updateTime = 0;
			StartCoroutine(UpdateGetWomenBathTop());
		}

		/// <summary>
		/// Called by cardBoxList.Refresh once per icon. For example, with 10 bathing and 6 staged,
		/// the total is 16, so an unstaged icon is disabled and the limit is shown, unless its
		/// break time is above 0, in which case it stays tappable with the break panel.
		/// </summary>
		void OnRefreshCardBoxList(Event16102801CardBoxIcon icon, JsonDictionary card)
		{
			if (m_selectBathInCards.Where(i => (long)i.bathingCard["card_seq_id"] == (long)card["card_seq_id"]).FirstOrDefault() == null)
			{
				// 入浴カードリストと浴場中のカード（bathingCard）の総数が設定MAXを超えていたら、ボタンを非活性にする
				if (m_selectBathInCards.Count + m_bathingCards.Count >= 16)
				{
					icon.button.interactable = false;
					view.limit.gameObject.SetActive(true);
					icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, false);
				}
				else
				{
					icon.button.interactable = true;
					icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, false);
					view.limit.gameObject.SetActive(false);
				}
				// ブレイク中なら settingするoptionパネルを切り替え、かつ有効化
				if(card.ContainsKey("break_rest_time_sec") && (int)card["break_rest_time_sec"] > 0)
				{
					icon.button.interactable = true;
					icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, false);
					icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventBreakSet, true);
				}
			}
			else
			{
				if(card.ContainsKey("break_rest_time_sec") && (int)card["break_rest_time_sec"] > 0)
				{
					icon.button.interactable = true;
					icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, false);
					icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventBreakSet, true);
				}
				else
				{
					icon.button.interactable = false;
					icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, true);
				}
			}

			//ブレイク中のカードがあれば残り時間を
			if(card.ContainsKey("break_rest_time_sec"))
			{
				// Keeps the largest remaining break time: entries of 30, 90 and 60 leave
				// m_updateTime at 90.
				if(m_updateTime == 0 || m_updateTime < (int)card["break_rest_time_sec"])
				{
					m_updateTime = (int)card["break_rest_time_sec"];
				}
			}

			m_cardCount += 1;
			icon.Initialize(card);

			// The last icon in the round marks the refresh as done for the waiting loops.
			if (m_filterCardCount == m_cardCount)
			{
				m_refreshed = true;
				m_cardCount = 0;
			}
		}

		void OnClickCardBoxListIcon(Event16102801CardBoxIcon icon)
		{
			// Taps on cards that are already staged are ignored.
			if (m_selectBathInCards.Where(i => i.bathingCard["card_seq_id"] == icon.card["card_seq_id"]).FirstOrDefault() != null) { return; }

			// A card in a break opens the return popup and then, if the return is confirmed, the
			// result popup; the screen refreshes afterwards instead of staging the card.
			if(icon.card.ContainsKey("break_rest_time_sec"))
			{
				dispatcher.AddPopupAction<Event16102801WomenReturnAction>(
					new Event16102801WomenReturnAction.Args(icon.card),
					null,
					r => {
						if (r != null) {
							var result = r as Event16102801WomenReturnAction.Result;
							dispatcher.AddPopupAction<Event16102801WomenReturnResultAction>(
								new Event16102801WomenReturnResultAction.Args(new List<int>(){result.cardSeqId}),
								null,
								resultR => {
									if(resultR != null)
									{
										OnUpdateBathingCard();
									}
								}
							);
						}
						OnUpdateBathingCard();
					}
				);
				return;
			}

			// Staging stops once staged plus bathing cards reach 16.
			if (m_selectBathInCards.Count + m_bathingCards.Count >= 16) { return; }
			
			StartCoroutine(SetBathInCard(icon));
		}

		IEnumerator SetBathInCard(Event16102801CardBoxIcon icon)
		{
			Container.Get<ModalService>().OpenLoading();
			icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, true);
			// The card box is told which card_seq_id is selected before the slot is filled.
			view.cardBoxList.Select((long)icon.card["card_seq_id"]);
			Event16102801BathInCard bathInCard = m_bathCards.Where(i => i.bathingCard == null).FirstOrDefault();	// nullの時に、リストに登録できる状態か判別するので、下のif文とおっつけない
			yield return bathInCard.SetBathCard(icon.card);
			m_selectBathInCards.Add(bathInCard);
			icon.button.interactable = false;
			view.bathCount.text = (m_selectBathInCards.Count + m_bathingCards.Count) + "/16";
			if (m_selectBathInCards.Count > 0)
			{
				view.allRemoveButton.interactable = true;
				view.bathInButton.interactable = true;
			}
			// At the cap, every staged card's icon shows its selected panel and the limit marker
			// appears.
			if (m_selectBathInCards.Count + m_bathingCards.Count >= 16)
			{
				foreach (var card in m_selectBathInCards)
				{
					Event16102801CardBoxIcon _icon = m_icons.Where(i => (long)i.card["card_seq_id"] == (long)card.bathingCard["card_seq_id"]).FirstOrDefault();
					if (_icon != null)
					{
						_icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, true);
					}
				}
				view.limit.gameObject.SetActive(true);
			}
			// 入浴中＋入浴予定カード抽出可能数MAXに対して、オーバーしていたらorグレーアウト
			if (m_selectBathInCards.Count + m_bathingCards.Count >= 16 || m_selectBathInCards.Count >= m_possibleBathingList.Count)
			{
				view.randomButton.interactable = false;
			}
			Container.Get<ModalService>().CloseLoading();
		}

		void OnClickFilterButton(Event16102801FilterButton filterButton)
		{
			// The popup opens with the current sort types, the selected sort and the selected job.
			var args = new CardFilterPopupAction.Args(m_sortTypes, m_selectedSortType, m_selectedJobId);
			dispatcher.AddPopupAction<CardFilterPopupAction>(args,
				a => {
					var modal = a as CardFilterPopupAction;
					// The popup is removed before the filter coroutine starts, and the same is
					// done on cancel.
					modal.OnDecide += (sortType, filteringJobId) =>
					{
						dispatcher.RemoveAction(modal);
						StartCoroutine(OnFilter(sortType, filteringJobId));
					};
					modal.OnCancel += () => {
						dispatcher.RemoveAction(modal);
					};
				}
			);
		}

		/// <summary>
		/// flg forces the rebuild even when sort and job are unchanged; UpdateGetWomenBathTop uses
		/// it after re-fetching.
		/// </summary>
		IEnumerator OnFilter(SortType sortType, int filteringJobId, bool flg = false)
		{
			if (sortType != m_selectedSortType || filteringJobId != m_selectedJobId || flg)
			{
				Container.Get<ModalService>().OpenLoading();
				Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE);
				m_selectedSortType = sortType;
				m_selectedJobId = filteringJobId;
				view.cardBoxList.filterButtonUI.Layout((JobId)m_selectedJobId, m_selectedSortType);
				// Works on a copy of the eligible list: it sorts first, then keeps only the
				// selected job, where job 0 means no job filter.
				var filterList = m_possibleBathingList.ToList();
				filterList = OnSort(filterList);
				if (m_selectedJobId != 0)
				{
					filterList = filterList.Where(i => (long)i.dictionary["job_id"] == m_selectedJobId).ToList();
				}

				m_filterCardCount = filterList.Count;
				// With no matching cards Refresh is not called, so no callback would set
				// m_refreshed; it is set here instead.
				if (m_filterCardCount == 0)
				{
					foreach (var icon in m_icons)
					{
						icon.gameObject.SetActive(false);
					}
					m_refreshed = true;
				}
				else
				{
					view.cardBoxList.Refresh(filterList, OnRefreshCardBoxList);
				}

				if (m_possibleBathingList.Count <= 0)
				{
					view.cardBoxList.lightUI.SetActive(false);
					view.randomButton.interactable = false;
					m_refreshed = true;
				}

				// Waits frame by frame until the last Refresh callback has run, then takes the
				// icon list and starts the Update countdown.
				while (true)
				{
					if (m_refreshed)
					{
						m_icons = view.cardBoxList.placeHolder.GetComponentsInChildren<Event16102801CardBoxIcon>().ToList();
						m_timer = UnityEngine.Time.deltaTime;
						m_refreshed = false;
						Container.Get<ModalService>().CloseLoading();
						break;
					}
					yield return null;
				}
			}
		}

		// 初期表示
		IEnumerator OnInitializeFilter()
		{
			// カードリストが0の場合は処理をしない
			if (m_possibleBathingList.Count <= 0)
			{
				view.cardBoxList.lightUI.SetActive(false);
				view.randomButton.interactable = false;
				yield break;		// ここで拾われるのでもう一個の条件文に入らない
			}

			// A null argument makes OnSort sort the whole eligible list with the current sort
			// type.
			var list = OnSort(null);
			m_filterCardCount = list.Count;
			view.cardBoxList.Refresh(list, OnRefreshCardBoxList);
			while (true)
			{
				if (m_refreshed)
				{
					m_icons = view.cardBoxList.placeHolder.GetComponentsInChildren<Event16102801CardBoxIcon>().ToList();
					m_timer = UnityEngine.Time.deltaTime;
					// If 16 cards are already bathing, the limit marker shows from the start.
					if (m_bathingList.Count >= 16)
					{
						view.limit.gameObject.SetActive(true);
					}
					m_refreshed = false;
					break;
				}
				yield return null;
			}
		}

		// ソート処理
		private List<JsonObject> OnSort(List<JsonObject> list = null)
		{
			// For LEVEL the list is sorted by level and then again by transmigration_count, so
			// transmigration count is the primary key: level 50 with count 0 comes after level 30
			// with count 1. The other types sort once, descending, by a single key read as long.
			string sortKey = null;
			switch (m_selectedSortType)
			{
				case SortType.LEVEL:
				sortKey = "level";
				if (list != null)
				{
					list = list.OrderByDescending(i => (long)i.dictionary[sortKey]).ToList();
					list = list.OrderByDescending(i => (int)i.dictionary["transmigration_count"]).ToList();
				}
				else
				{
				// 転生回数でのソート処理を入れる（入れないと一番最後にアンロックされているホワイトデーミツキとかが抜ける）
					list = m_possibleBathingList.OrderByDescending(i => (long)i.dictionary[sortKey]).ToList();
					list = list.OrderByDescending(i => (int)i.dictionary["transmigration_count"]).ToList();
				}
			return list;
				case SortType.RARITY:
				sortKey = "rarity";
					break;
				case SortType.CARD_SEQ_ID:
				sortKey = "card_seq_id";
					break;
			}

			if(list == null)
			{
				return m_possibleBathingList.OrderByDescending(i => (long)i.dictionary[sortKey]).ToList();
			}
			else
			{
				return list.OrderByDescending(i => (long)i.dictionary[sortKey]).ToList();
			}
		}

		/// <summary>
		/// The bathing slots list is cleared because InitialBathing appends to it again. The forced
		/// filter then rebuilds the icons with fresh break times.
		/// </summary>
		IEnumerator UpdateGetWomenBathTop()
		{
			Container.Get<ModalService>().OpenLoading();
			m_timer = 0f;
			m_updateTime = 0;
			m_bathingCards.Clear();
			yield return StartCoroutine(GetWomenBathTop());
			yield return StartCoroutine(OnFilter(m_selectedSortType, m_selectedJobId, true));
			Container.Get<ModalService>().CloseLoading();
		}

		void OnClickAllRemoveButton()
		{
			// Slots are emptied in place with RemoveBathCard and are not destroyed, unlike a
			// single removal.
			foreach (var bathInCard in m_selectBathInCards)
			{
				bathInCard.RemoveBathCard();
			}
			foreach (var icon in m_icons)
			{
				icon.Option.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.EventSelectSet, false);
				icon.button.interactable = true;
			}
			view.limit.gameObject.SetActive(false);
			m_selectBathInCards.Clear();
			view.cardBoxList.UnSelect();
			view.allRemoveButton.interactable = false;
			view.randomButton.interactable = true;
			view.bathInButton.interactable = false;
			view.bathCount.text = (m_selectBathInCards.Count + m_bathingCards.Count) + "/16";
		}

		void OnClickRandomButton()
		{
			StartCoroutine(OnRandomSelect());
		}

		IEnumerator OnRandomSelect()
		{
			Container.Get<ModalService>().OpenLoading();
			// Candidates are icons with no break_rest_time_sec key that are not already staged.
			var randomCards = m_icons.Where(i => !i.card.ContainsKey("break_rest_time_sec") && m_selectBathInCards.Where(j => (long)j.bathingCard["card_seq_id"] == (long)i.card["card_seq_id"]).FirstOrDefault() == null).ToList();
			// For example, with 10 bathing and 2 staged there are 4 free slots. 7 candidates take
			// the level-based path; 3 candidates are all staged in order.
			if (randomCards.Count >= 16 - (m_selectBathInCards.Count + m_bathingCards.Count))
			{
				yield return StartCoroutine(NotMaxRandomSelect(randomCards));
				// The free count is recomputed from bathing_list after the first pass; any gap is
				// filled from max-level cards.
				if (m_selectBathInCards.Count + m_bathingList.Count < 16)
				{
					yield return StartCoroutine(MaxRandomSelect(randomCards));
				}
			}
			else
			{
				for (int i = 0; i < randomCards.Count; ++i)
				{
					var card = randomCards[i];
					yield return StartCoroutine(SetBathInCard(card));
					yield return null;
				}
			}
			Container.Get<ModalService>().CloseLoading();
		}

		IEnumerator NotMaxRandomSelect(List<Event16102801CardBoxIcon> randomCards)
		{
			// Only cards whose level is still below max_level take part in this pass.
			var notMaxRandomCards = randomCards.Where(a => (int)a.card["level"] < (int)a.card["max_level"]).ToList();
			// The free slot count is capped by the number of such cards: 4 free slots and 3 cards
			// give 3, so all 3 are staged in list order.
			int notMaxCounter = 16 - (m_selectBathInCards.Count + m_bathingList.Count);
			// 抜いたカードリストが、16-(入浴中のカード+入浴リストカード)数に対し、少ない場合（最大レベルのカードがあった場合）
			if (notMaxRandomCards.Count < 16 - (m_selectBathInCards.Count + m_bathingList.Count))
			{
				notMaxCounter = notMaxRandomCards.Count;
			}
			for (int i = 0; i < notMaxCounter; ++i)
			{
				// When every card is needed it is taken by index. Otherwise a random index is
				// drawn, and a card_seq_id already in m_randomIndex makes --i repeat the step.
				if (notMaxCounter >= notMaxRandomCards.Count)
				{
					var card = notMaxRandomCards[i];
					yield return StartCoroutine(SetBathInCard(card));
				}
				else
				{
					int index = UnityEngine.Random.Range(0, notMaxRandomCards.Count);
					if(m_randomIndex.ToList().Where(j => j == (int)notMaxRandomCards[index].card["card_seq_id"]).ToList().Count < 1)
					{
						m_randomIndex.Add((int)notMaxRandomCards[index].card["card_seq_id"]);
						var card = notMaxRandomCards[index];
						yield return StartCoroutine(SetBathInCard(card));
					}
					else
					{
						--i;
					}
				}
				yield return null;
			}
			m_randomIndex.Clear();
		}

		IEnumerator MaxRandomSelect(List<Event16102801CardBoxIcon> randomCards)
		{
			// Counted again after the first pass, so only the slots it left free are filled here.
			int counter = 16 - (m_selectBathInCards.Count + m_bathingList.Count);
			if (counter > 0) {
				// Only cards already at max_level take part in this pass.
				var maxRandomCards = randomCards.Where(i => (int)i.card["level"] == (int)i.card["max_level"]).ToList();
				for (int i = 0; i < counter; ++i)
				{
					if (counter >= maxRandomCards.Count)
					{
						var card = maxRandomCards[i];
						yield return StartCoroutine(SetBathInCard(card));
					}
					else
					{
						int index = UnityEngine.Random.Range(0, maxRandomCards.Count);
						if(m_randomIndex.ToList().Where(j => j == (int)maxRandomCards[index].card["card_seq_id"]).ToList().Count < 1)
						{
							m_randomIndex.Add((int)maxRandomCards[index].card["card_seq_id"]);
							var card = maxRandomCards[index];
							yield return StartCoroutine(SetBathInCard(card));
						}
						else
						{
							--i;
						}
					}
					yield return null;
				}
			}
			m_randomIndex.Clear();
		}

		void OnClickAllReturnButton()
		{
			dispatcher.AddPopupAction<Event16102801WomenAllReturnAction>(
					null,
					null,
					r => {
						if (r != null) {
							var result = r as Event16102801WomenAllReturnAction.Result;
							// With flg set the screen refreshes at once. Otherwise the result
							// popup opens with the returned card_seq_ids and refreshes when
							// closed.
							if (result.flg)
							{
								OnUpdateBathingCard();
								return;
							}
							dispatcher.AddPopupAction<Event16102801WomenReturnResultAction>(new Event16102801WomenReturnResultAction.Args(result.cardSeqIds), null, returnResultR => {OnUpdateBathingCard();});
						}
						OnUpdateBathingCard();
					});
		}

		void OnClickBathInButton()
		{
			if (m_selectBathInCards.Count <= 0) { return; }

			StartCoroutine(BathIn());
		}

		/// <summary>
		/// Sends the staged card_seq_ids to the server. If the result is false or an error string
		/// is present, an alert opens and the action stays open.
		/// </summary>
		IEnumerator BathIn()
		{
			Container.Get<ModalService>().OpenLoading();
			List<int> list = new List<int>();
			foreach (var card in m_selectBathInCards)
			{
				list.Add((int)card.bathingCard["card_seq_id"]);
			}
			int[] cardSeqIds = list.ToArray();
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Event16102801.BathingStart(cardSeqIds), response);
			Container.Get<ModalService>().CloseLoading();

			// 浴場に入れなかった時の処理
			if (!(bool)response.result.dictionary["result"] || (response.result.dictionary.ContainsKey("error") && !string.IsNullOrEmpty((string)response.result.dictionary["error"])))
			{
				Container.Get<ModalService>().OpenAlert("入浴できませんでした", response.result.dictionary["error"].ToString(), null, true, 0.8f);
				yield break;
			}

			//入浴時のモーションをランダムに
			int index = UnityEngine.Random.Range(0, m_selectBathInCards.Count);
			yield return StartCoroutine(LoadVoice((int)m_selectBathInCards[index].bathingCard["card_id"]));
			// 入浴に成功したカードを記憶して、scene Addにて何かしらのアクションを実行
			RemoveSelf(new Result((int)m_selectBathInCards[index].bathingCard["card_id"], (bool)response.result.dictionary["is_first_bath"]));
		}

		IEnumerator LoadVoice(int card_id)
		{
			int[] ids = { card_id };
			// Waits until the voice entry for this one card has loaded.
			yield return Container.Get<SoundService>().Voice.LoadVoiceWait(ids, new[] { "v014" });
		}

		void OnClickBackButton()
		{
			RemoveSelf();
		}

		void OnViewAdd()
		{
		}

		void Update()
		{
			// Stays idle until a refresh has set m_timer and found a card with break time left.
			if (m_timer == 0 || m_updateTime == 0)
			{
				return;
			}

			m_timer += UnityEngine.Time.deltaTime;

			// 浴場中のカードのブレイク時間が0.04ずれたら、一番近い値を取って更新
			if (m_updateTime != 0 && m_updateTime - m_timer <= 0.04f)
			{
				OnUpdateBathingCard();
			}
		}

		void OnApplicatonPause(bool pauseStatus)
		{
			// When resumed (pauseStatus false) the screen refreshes, so break times come from the
			// server again.
			if (!pauseStatus)
			{
				OnUpdateBathingCard();
			}
		}
	}
}
