/*
 * Shows a fixed row of character slots for one building next to a filtered and sorted card list.
 * createAssignCharacterItems must run before SetAssignCharaList, because it builds the slot array
 * that the later method loops over and indexes. SetAssignCharaList marks each slot as filled,
 * empty or locked against the building's capacity. It then binds the building's assigned cards to
 * slots by their assign index and ends by calling OnFilter. OnFilter saves the sort and job choice
 * to user settings, refreshes the card list, disables cards that are already assigned and fires
 * the completion delegate.
 */
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Components;
using UnityEngine.Events;
using System.Linq;

namespace Brirezo.Views.Territory
{
	public class Assign : MonoBehaviour
	{
		/// <summary>
		/// 配置した時のデリゲート
		/// </summary>
		public delegate void OnAssignCompleteDelegate();

		/// <summary>
		/// 配属のコンポーネント
		/// </summary>
		public CardBoxList cardBoxList;

		/// <summary>
		/// 配置した時のデリゲートメソッド
		/// </summary>
		public OnAssignCompleteDelegate onAssignCompleteDelegate ;
		/// <summary>
		/// AssignCharaRootはTransformが入っているインスペクタからドラッグしてください。
		/// </summary>
		public Transform AssignCharaRoot;

		/// <summary>
		/// AssignCharaObjもインスペクタからドラッグしてください。
		/// </summary>
		public AssignCharacter AssignCharaObj;
		/// <summary>
		/// 配置できるキャラの上限 ※インスペクタ変更も可能
		/// </summary>
		public int AssignCharaLimit = 5;

		#region 動的に作成するオブジェクト
		/// <summary>
		/// 配置一覧AssignCharacter
		/// </summary>
		private AssignCharacter[] ac;
		#endregion
		/// <summary>
		/// Set by SetAssignCharaList and read by OnFilter, so a direct call to OnFilter uses the
		/// values from the last SetAssignCharaList call.
		/// </summary>
		private SortType m_sortType;
		private int m_jobId;

		public AssignCharacter[] getAssignCharacterItems() {
			return ac;
		}

		/// <summary>
		/// 配置キャラ箱を作る
		/// </summary>
		public void createAssignCharacterItems()
		{
			// Slots are created only once, so later calls reuse them, and changing
			// AssignCharaLimit afterwards does not resize the array.
			if (ac == null) {
				
				ac = new AssignCharacter[AssignCharaLimit];

				for (int i = 0; i < AssignCharaLimit; i++) {
					ac [i] = Instantiate<AssignCharacter> (AssignCharaObj);
					ac [i].transform.SetParent (AssignCharaRoot);
				}
			}
		}

		/// <summary>
		/// Sets the assign chara list.
		/// </summary>
		public void SetAssignCharaList (Card[] cards, JsonDictionary selectBuildingInfo,SortType sortType, int jobId,bool flg = false)
		{
			this.m_sortType = sortType;
			this.m_jobId = jobId;
			// Keeps only cards whose assigned building id equals the building_id under "current"
			// in the building info.
			Card[] assignedCards = cards.Where(i=>i.assigned && i.assignedBuildingId == (string)selectBuildingInfo["current"]["building_id"]).ToArray();
			JsonCollection buildingAssignedCards = (JsonCollection)selectBuildingInfo ["assign_cards"];

			// Slots below assign_capacity become filled or empty, and the rest are locked; for
			// example, with capacity 3 and limit 5, slots 0–2 are usable and slots 3–4 are locked.
			for (int i = 0; i < ac.Length; i++) {
				
				//配置キャラの上限
				if (i < (int)selectBuildingInfo ["current"] ["assign_capacity"]) {
					//空き一覧
					if(buildingAssignedCards.Where(a=>(int)a["assign_index"]==i).FirstOrDefault() != null){
						//配置しているならin
						ac [i].OnAssignCharacter ();
					} else {
						//空き
						ac [i].EmptyAssignCharacter ();
					}

				//ロック
				} else {
					ac [i].LockAssignCharacter ();
				}
			}

			//ここが重要な処理
			foreach (JsonDictionary dic in (JsonCollection)selectBuildingInfo["assign_cards"]) {

				// c is null when no assigned card has this card_seq_id, and it is passed on as
				// null; an assign_index at or above ac.Length throws IndexOutOfRangeException.
				Card c = assignedCards.Where(i=>i.cardSeqId==(long)dic["card_seq_id"]).FirstOrDefault();
				ac[(int)dic["assign_index"]].SetAssignCharacter(c);


			}

			// flg is passed through, and true makes OnFilter skip reinitialising the card list.
			this.OnFilter (cards,selectBuildingInfo,flg);
		}

		public void OnFilter(Card[] cards , JsonDictionary selectBuildingInfo, bool flg = false )
		{
			// カード情報をソート・フィルタリングして表示
			Debug.Log("+++OnFilter");
			// The filter button is given the current job and sort so that it matches the list
			// being shown.
			var filter = cardBoxList.filterButtonUI as JobFilterButton;
			filter.filteringJobId = m_jobId;
			filter.sortType = m_sortType;
			//フィルタリングの設定を保存
			var service = Container.Get<UserSettingsService>();
			service.cardSortTypeTerritoryAssign = (int)m_sortType;
			service.cardFilterJobIdTerritoryAssign = m_jobId;

			var cardFilter = CardFilter.Create(cards);
			// Starts as the unfiltered input, so a sort type missing from the switch shows every
			// card, unsorted.
			var filterdCards = cards;
			switch (m_sortType)
			{
			case SortType.LEVEL:
				// Every case uses the same chain: keep cards of job m_jobId, drop cards that are
				// in a deck, then differ only in the sort.
				filterdCards = cardFilter.In(CardFilterType.None, m_jobId).Out(CardFilterType.InDeck, JobId.NONE).SortByLevel().ToArray();
				break;
			case SortType.RARITY:
				filterdCards = cardFilter.In(CardFilterType.None, m_jobId).Out(CardFilterType.InDeck, JobId.NONE).SortByRarity().ToArray();
				break;
			case SortType.CARD_SEQ_ID:
				filterdCards = cardFilter.In(CardFilterType.None, m_jobId).Out(CardFilterType.InDeck, JobId.NONE).SortByCardSeqId().ToArray();
				break;
			case SortType.ASSIGN:
				filterdCards = cardFilter.In(CardFilterType.None, m_jobId).Out(CardFilterType.InDeck, JobId.NONE).SortByAssign().ToArray();
				break;
			}
			// When flg is true, the existing list setup is kept and only its contents are
			// refreshed.
			if (!flg) {
				cardBoxList.Initialize ();
			}
			cardBoxList.Refresh (filterdCards);
			//選択後のカードはレベルボタンを表示して非アクティブ
			var vs = this.cardBoxList.icons.Where(i=>i.card.assigned).ToArray();
			foreach (CardBoxIcon v in vs) {
				v.Option.OptionPanelEnable (CardBoxIconOption.PanelOptionsParams.TerritorySet, true);
				v.button.interactable = false;
			}

			// Fires on every OnFilter call, including the call made at the end of
			// SetAssignCharaList.
			if (onAssignCompleteDelegate != null) {
				onAssignCompleteDelegate.Invoke ();
			}
		}




	}

}
