/*
 * Shows one deck at a time from a JSON collection. The deck's units go into a fixed row of six
 * indicators, alongside the leader's policy text, a deck name and the deck flags, and ChangeEvent
 * reports the shown index. SetData must run before any selection, because Select and OnFlick read
 * m_decksJson. Clicking a flag picks a deck directly. A flick steps one deck forward or back with
 * wrap-around, and only after a flick are decks with no cards stepped past.
 */
using System;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Events;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
	/// <summary>
	/// 施策提案のデッキ選択
	/// </summary>
	public class DeckSelector : MonoBehaviour
	{
		/// <summary>
		/// The indicator count is fixed, and each card's slot value indexes into it, so slots must
		/// be 0 to 5.
		/// </summary>
		private const int m_DeckIndicatorLimit = 6;

		// デッキの選択言語名描画
		[SerializeField]
		private ImageSelector m_deckNumberName;
		[SerializeField]
		private ImageSelector m_LargeBossDeckNumberName;
		[SerializeField]
		private Text m_operation;

		// デッキカウンタ
		[SerializeField]
		private DeckFlags m_deckFlags;

		private DeckUnitIndicator[] m_indicators;

		[SerializeField]
		private GameObject m_indicatorObj;
		[SerializeField]
		private Transform m_indicatorRoot;

		[SerializeField]
		private Text m_largeBoss_Operation_text;
		[SerializeField]
		private Text m_largeBoss_BossOperation_text;
		[SerializeField]
		private GameObject m_OperationRoot;
		[SerializeField]
		private GameObject m_LargeBossOperationRoot;

		private JsonCollection m_decksJson;
		private bool m_isBoss;

		private bool isSetDeckIndicator = false;

		// Number of empty decks skipped in the current flick
		private int m_skippedDecks = 0;

		/// <summary>
		/// デッキの数だけ再生成
		/// </summary>
		private void setDeckIndicator()
		{
			// The indicators are created once, on the first Select, and after that they are reused
			// by emptying them.
			if (isSetDeckIndicator)
			{
				return;
			}
			m_indicators = new DeckUnitIndicator[m_DeckIndicatorLimit];
			for (int index = 0; index < m_DeckIndicatorLimit; index++)
			{
				GameObject go = Instantiate(this.m_indicatorObj);
				go.transform.SetParent(this.m_indicatorRoot);
				m_indicators[index] = go.GetComponent<DeckUnitIndicator>();
			}
			isSetDeckIndicator = true;
		}

		/// <summary>
		/// 現在選択されているデッキ番号
		/// </summary>
		public int currentDeckNumber { get; private set; }

		private void Start()
		{
			GetComponent<FlickEventer>().SetLister(OnFlick);
			m_deckFlags.ClickEvent += (DeckFlag flag) =>
			{
				// A flag click passes status 0, so an empty deck is shown rather than skipped.
				Select(flag.index, 0);
			};
		}

		public void SetData(JsonCollection raws, bool isBoss)
		{
			m_isBoss = isBoss;
			m_decksJson = raws;
			m_deckFlags.Initialize(0, raws.Count, raws);
		}
		public JsonObject GetDeckJson(int deckNumber)
		{
			return m_decksJson[deckNumber];
		}

		public void Select(int deckNumber, int _FlickStatus = 0)
		{
			// デッキの状態を表すフラグもあわせて変更
			setDeckIndicator();
			currentDeckNumber = deckNumber;

			Array.ForEach(m_indicators, i => i.Empty());
			m_operation.text = string.Empty;

			JsonObject deck = m_decksJson[deckNumber];
			JsonCollection cards = null;
			// A deck may be a dictionary with a cards list or a bare list of cards. Any other
			// shape leaves cards null, and the deck is shown empty while the name, flags and event
			// still update.
			if (deck != null && deck.IsDictionary && ((JsonDictionary)deck).ContainsKey("cards"))
			{
				cards = (JsonCollection)deck["cards"];
			}
			else if (deck != null && deck.IsCollection)
			{
				cards = (JsonCollection)deck;
			}
			if (cards != null)
			{
				// After a flick an empty deck is skipped in the same direction, at most as many
				// times as there are decks.
				if (_FlickStatus != 0 && cards.Count == 0 && m_skippedDecks < m_decksJson.Count)
				{
					m_skippedDecks++;
					// 滑った時にデータが無かった場合、次のデータを取るように再実行
					this.reSelect(deckNumber, _FlickStatus);
					return;
				}
				cards.ForEach(raw =>
				{
					JsonDictionary card = (JsonDictionary)raw;
					DeckUnitIndicator indicator = m_indicators[(int)card["slot"]];
					indicator.Initialize(raw);

					// リーダーの場合は施行策を備考欄に表示
					if ((bool)card["leader"])
					{
						if (m_isBoss)
						{
							m_largeBoss_Operation_text.text = CardHelper.GetPolicy(card);
							m_largeBoss_BossOperation_text.text = CardHelper.GetBossPolicy(card);
						}
						else
						{
							m_operation.text = CardHelper.GetPolicy(card);
						}
					}
				});
			}
			// The counter resets once a deck is shown, so the next flick can skip again.
			m_skippedDecks = 0;
			// デッキ番号に応じて施策の文言を変更する
			setOperation(deckNumber);

			m_changeEvent(deckNumber);
		}

		/// <summary>
		/// デッキ番号に応じて施策の文言を変更する
		/// </summary>
		/// <param name="_deckNumber">デッキ番号</param>
		private void setOperation(int _deckNumber)
		{
			if (m_isBoss)
			{
				this.m_LargeBossDeckNumberName.selectedKey = _deckNumber.ToString();
			}
			else
			{
				this.m_deckNumberName.selectedKey = _deckNumber.ToString();
			}

			this.m_deckFlags.Select(_deckNumber);
			// Both roots are turned off before one is turned on, so exactly one operation panel is
			// visible.
			this.m_OperationRoot.SetActive(false);
			this.m_LargeBossOperationRoot.SetActive(false);

			if (m_isBoss)
			{
				this.m_LargeBossOperationRoot.SetActive(true);
			}
			else
			{
				this.m_OperationRoot.SetActive(true);
			}
		}

		private Action<int> m_changeEvent = (int _) => { };
		public event Action<int> ChangeEvent
		{
			add
			{
				m_changeEvent += value;
			}
			remove
			{
				m_changeEvent -= value;
			}
		}

		private void OnFlick(FlickEventer.Param param)
		{
			// 左右にFlickするとデッキを左回転、右回転
			int result = currentDeckNumber;
			int upperIndex = m_decksJson.Count - 1;
			float angle = param.angle;

			// 回転のSE
			SystemSoundType.Codes sound = SystemSoundType.Codes.CLICK;
			Container.Get<SoundService>().Se.Play(sound, true);

			int _FlickStatus = 0;
			// An angle of 150 or more in size steps forward and wraps past the last index to 0, so
			// with 4 decks it goes from 3 to 0. An angle within 30 of zero steps back and wraps
			// below 0 to the last index. Any other angle reselects the current deck with status 0.
			if (angle >= 150 || angle <= -150)
			{
				// 上限を越えたら０に
				result += 1;
				result = result <= upperIndex ? result : 0;
				_FlickStatus = 1;
			}
			else if (angle <= 30 && angle >= -30)
			{
				result -= 1;
				result = result >= 0 ? result : upperIndex;
				_FlickStatus = 2;
			}
			Select(result, _FlickStatus);
		}

		/// <summary>
		/// デッキが取得できなかったら再度デッキを選択させる
		/// </summary>
		/// <param name="index">取得対象のインデックス</param>
		/// <param name="_FlickStatus">Flickのステータス</param>
		private void reSelect(int index = 0, int _FlickStatus = 0)
		{
			int upperIndex = m_decksJson.Count - 1;

			// 滑った時に次のデータを取得するようにindexを調整
			if (_FlickStatus == 1)
			{
				// 上限を越えたら０に
				index += 1;
				index = index <= upperIndex ? index : 0;
			}
			else if (_FlickStatus == 2)
			{
				index -= 1;
				index = index >= 0 ? index : upperIndex;
			}
			Select(index, _FlickStatus);
		}
	}
}
