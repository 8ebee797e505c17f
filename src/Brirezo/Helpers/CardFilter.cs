/*
 * Filters and sorts card lists through chained calls. In and Out build the requested conditions
 * via GetPredicates and return a new CardFilter over a new list. Every Sort method instead
 * reorders m_list in place and returns the same object. Create from a List does not copy it, so
 * sorting that filter also reorders the caller's list, while Create from an array copies. Ties in
 * every sort are broken by cardId, then cardSeqId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using Brirezo.Models;
using Brirezo.Extensions;
using Brirezo.Types;

namespace Brirezo.Helpers {
	public class CardFilter {
		/// <summary>
		/// Rank used by SortByAssign for assignedBuildingId; a building id that is not one of these
		/// keys makes the lookup throw.
		/// </summary>
		private static Dictionary<string, int> s_buildingOrder = new Dictionary<string, int> {
			{ string.Empty, 0 }, { "office", 1 }, { "product", 2 },
			{ "resource", 3 }, { "publicity", 4 }
		};
		
		private List<Card> m_list;

		private CardFilter(List<Card> list) {
			m_list = list;
		}

		public static CardFilter Create(Card[] list) {
			return new CardFilter(list.ToList());
		}

		public static CardFilter Create(List<Card> list) {
			return new CardFilter(list);
		}

		/// <summary>
		/// Returns the internal list itself, not a copy.
		/// </summary>
		public List<Card> ToList() {
			return m_list;
		}

		public Card[] ToArray() {
			return m_list.ToArray();
		}

		/// <summary>
		/// 指定した条件のものを残す
		/// </summary>
		/// <param name="type">Type.</param>
		public CardFilter In(CardFilterType type = CardFilterType.None, int jobId = 0, long[] cardSeqIds = null) {
			return In(type, (JobId)jobId, cardSeqIds);
        }

        /// <summary>
        /// 指定した条件のものを残す
        /// </summary>
        /// <param name="type">Type.</param>
		public CardFilter In(CardFilterType type = CardFilterType.None, JobId jobId = JobId.NONE, long[] cardSeqIds = null) {
			List<Predicate<Card>> predicates = GetPredicates(type, jobId, cardSeqIds);
			// A card stays only if it passes every condition; with no conditions the predicate
			// list is empty and every card stays.
			return new CardFilter(m_list.Where((card) => {
				return predicates.All((predicate) => predicate(card)); // 条件を全て満たしているカードを残す
			}).ToList());
		}

		/// <summary>
		/// 指定した条件のものを除外する
		/// </summary>
		/// <param name="type">Type.</param>
		public CardFilter Out(CardFilterType type = CardFilterType.None, JobId jobId = JobId.NONE, long[] cardSeqIds = null) {
			List<Predicate<Card>> predicates = GetPredicates(type, jobId, cardSeqIds);
			return new CardFilter(m_list.Where((card) => {
				// Excludes a card that meets any condition: Out(InDeck | Locked) drops cards that
				// are in a deck or locked, and with no conditions nothing is dropped.
				return predicates.All((predicate) => !predicate(card)); // 条件をいずれか満たしているカードは除外してあまりを残す
			}).ToList());
		}

        /// <summary>
        /// ソート種別毎のソートをCardFilter状態で行う
        /// </summary>
        /// <param name="sortType">並び替えタイプ</param>
        public CardFilter Sort(int sortType, bool asc = false) {
            return Sort((SortType)sortType, asc);
        }

        /// <summary>
        /// ソート種別毎のソートをCardFilter状態で行う
        /// </summary>
        /// <param name="sortType">並び替えタイプ</param>
        public CardFilter Sort(SortType sortType, bool asc = false) {
            switch (sortType) {
                case SortType.CARD_SEQ_ID:
                    return SortByCardSeqId(asc);

                case SortType.ASSIGN:
                    return SortByAssign();

                case SortType.CARD_NAME:
                    return SortByName();

                case SortType.CARD_NO:
                    return SortByCardNo(asc);

                case SortType.LEVEL:
                    return SortByLevel(asc);

                case SortType.RARITY:
                    return SortByRarity(asc);

                // Sort types without a case return this unchanged.
                default:
                    return this;
            }
        }

        /// <summary>
        /// レベルを元に整頓する
        /// </summary>
        public CardFilter SortByLevel(bool asc = false) {
            this.m_list.Sort((a, b) => {
                // Transmigration count always sorts descending regardless of asc, and level
                // decides only between equal counts. Counts 2 and 1 put the first card ahead even
                // if its level is lower.
                var transmigration = (b.transmigrationCount - a.transmigrationCount);
                var level = asc ? a.level - b.level : b.level - a.level;
                return CompareByCard(transmigration == 0 ? level : transmigration, a, b);
            });
            return this;
        }

        /// <summary>
        /// レア度を元に整頓する
        /// </summary>
        public CardFilter SortByRarity(bool asc = false) {
            this.m_list.Sort((a, b) => {
                // With asc false, the default, higher rarity comes first: a=5 and b=3 give 3 - 5 =
                // -2, so the 5 sorts ahead.
                var rarity = asc ? a.rarity - b.rarity : b.rarity - a.rarity;
                return CompareByCard(rarity, a, b);
            });
            return this;
        }

        /// <summary>
        /// 名前を元に整頓する
        /// </summary>
        public CardFilter SortByName() {
            this.m_list.Sort((a, b) => {
                // Always ascending by string.CompareTo, which compares culture-sensitively.
                return CompareByCard(a.cardName.CompareTo(b.cardName), a, b);
            });
            return this;
        }

        /// <summary>
        /// カードNoを元に整頓する
        /// </summary>
        public CardFilter SortByCardNo(bool asc = false) {
            this.m_list.Sort((a, b) => {
                var cardNo = asc ? a.cardNo - b.cardNo : b.cardNo - a.cardNo;
                return CompareByCard(cardNo, a, b);
            });
            return this;
        }

        /// <summary>
        /// カードSeqIdを元に整頓する
        /// </summary>
        public CardFilter SortByCardSeqId(bool asc = false) {
            this.m_list.Sort((a, b) => {
                var cardSeqId = asc ? a.cardSeqId - b.cardSeqId : b.cardSeqId - a.cardSeqId;
                return CompareByCard(cardSeqId, a, b);
            });
            return this;
        }


        /// <summary>
        /// 配属状況を元に整頓する
        /// </summary>
        public CardFilter SortByAssign() {
            this.m_list.Sort((a, b) => {
                // A deckIndex of -1 becomes int.MaxValue, so cards outside a deck sort after all
                // deck cards, in ascending deck order.
                var aIndex = a.deckIndex != -1 ? a.deckIndex : int.MaxValue;
                var bIndex = b.deckIndex != -1 ? b.deckIndex : int.MaxValue;
                var aAssignedOrder = s_buildingOrder[a.assignedBuildingId];
                var bAssignedOrder = s_buildingOrder[b.assignedBuildingId];
                var deck = aIndex - bIndex;
                // Reversed subtraction puts higher ranks first among equal deck positions:
                // publicity, resource, product, office, then cards with no building.
                var building = bAssignedOrder - aAssignedOrder;
                return CompareByCard(deck == 0 ? building : deck, a, b);
            });
            return this;
        }


		private static List<Predicate<Card>> GetPredicates(CardFilterType type, JobId jobId, long[] cardSeqIds) {
			// Each flag set in type adds one predicate, so combined flags require all of them in
			// In.
			List<Predicate<Card>> result = new List<Predicate<Card>>();
			
			// 配属されている（デッキに入っている）
			if ((type & CardFilterType.InDeck) == CardFilterType.InDeck) {
				result.Add((card) => {
					return card.deckIndex > -1;
				});
			}

			// 配属されている（施設に入っている）
			if ((type & CardFilterType.Assigned) == CardFilterType.Assigned) {
				result.Add((card) => {
					return card.assigned;
				});
			}

			// メインカード
			if ((type & CardFilterType.IsMainCard) == CardFilterType.IsMainCard) {
				result.Add((card) => {
					return card.mainCard;
				});
			}

			// ロック
            if ((type & CardFilterType.Locked) == CardFilterType.Locked) {
				result.Add((card) => {
					return card.locked;
				});
			}
			
			// 職業
			if (jobId != JobId.NONE) {
				// JobId.NONE adds no job condition.
				result.Add((card) => {
					return card.jobId == (int)jobId;
				});
			}

			// カードID
			if (null != cardSeqIds) {
				// A null array adds no condition, but an empty array matches no card.
				result.Add((card) => {
                    return cardSeqIds.Contains(card.cardSeqId);
				});
			}
			return result;
		}

        private static int CompareByCard(long condition, Card a, Card b) {
            // A non-zero primary difference wins; zero falls through to cardId, then cardSeqId.
            return (int)(condition == 0 ? CompareByCardId(a, b) : condition);
        }

        private static long CompareByCardId(Card a, Card b) {
            var id = a.cardId - b.cardId;
            var seqId = a.cardSeqId - b.cardSeqId;
            return id == 0 ? seqId : id;
        }
    }
}
