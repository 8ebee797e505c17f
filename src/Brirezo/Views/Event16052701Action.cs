/*
 * Runs the ruins-exploration event screen. On load it fetches the event state from the server and
 * builds the deck icons, progress bar, buttons and log feed. Frame-driven coroutines then keep
 * these current. refreshGet is where the server response is parsed into the m_ fields (floor,
 * times, food, conquest, boxes, feed), and the display methods read those fields, so each action
 * that changes server state calls refreshGet or refreshView afterwards. The button handlers share
 * one click lock that ignores presses for 0.8 seconds after an accepted one. A second class holds
 * the display of one assigned-character slot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Core;
using LWF;
using Or.Serialization;
using Or;
using Brirezo.Views.Event16052701;

namespace Brirezo.Views
{
	/// <summary>
	/// 遺跡探索イベント画面の<see cref="Action"/>
	/// </summary>
	public class Event16052701Action : Action<Event16052701View>
	{

		#region Fields

		/// <summary>
		/// Seconds between full server refreshes while exploring; RefreshTimer only adds
		/// Time.deltaTime while m_isConquest is true.
		/// </summary>
		private const float REFRESH_TIME = 60;
		/// <summary>
		/// Seconds between revealing one more feed entry in LogTimer.
		/// </summary>
		private const float LOG_REFRESH_TIME = 5;
		private float m_refresh_timer = 0;
		private float m_log_refresh_timer = 0;

		/// <summary>
		/// Last stored Get response. DeckSetFirst and RuinsSearchFinish read its "cards" key
		/// directly, so it must be filled before they run.
		/// </summary>
		JsonDictionary m_event_16052701;
		private bool m_isFirstAccess = false;
		private int m_floor = 0;
		/// <summary>
		/// Full exploration duration; m_rest_time is the remaining seconds from the last fetch, set
		/// equal to this when no conquest is running so the bar reads full.
		/// </summary>
		private float m_need_time = 0;
		private float m_rest_time = 0;
		private int m_need_food = 0;
		private int m_food = 0;
		/// <summary>
		/// True while the server reports a conquest dictionary; it decides which buttons show,
		/// whether RefreshTimer counts and whether autoProgress runs.
		/// </summary>
		private bool m_isConquest = false;
		JsonDictionary m_Conquest = null;
		JsonCollection m_boxes = null;
		/// <summary>
		/// Feed entries from the last fetch; RefleshFeed shows them one at a time by position.
		/// </summary>
		JsonCollection m_feed = null;

		//cards
		JsonCollection m_cardsInfo = null;
		/// <summary>
		/// Deck icons currently instantiated under deckUIRootObj; destroyed and rebuilt as a whole
		/// whenever the lineup changes.
		/// </summary>
		GameObject[] CardIcons = null;
		int m_deckCount;

		//seqIds
		long[] m_CardSeqIds = null;

		//log
		string m_lastID = string.Empty;

		/// <summary>
		/// Position in m_feed of the next entry to show; advanced by one for each entry RefleshFeed
		/// draws.
		/// </summary>
		private int m_messageIndex;
		private int m_lineIndex;
		/// <summary>
		/// Log line slots, slot 0 newest. Older lines move to higher slots, and the line in slot
		/// m_lineLimit is destroyed on the next shift.
		/// </summary>
		private GameObject[] m_lines = new GameObject[8];
		private int m_lineLimit = 6;
		/// <summary>
		/// Number of feed entries drawn at once on load, and also how far back from the stored
		/// last-seen entry the display resumes.
		/// </summary>
		private const int FIRST_LOGS = 4;
		/// <summary>
		/// Guards autoProgressFinish so the refresh at the end of the countdown runs once per
		/// screen load; it is reset only in OnViewLoad.
		/// </summary>
		private bool m_isAutoProgressFinish = false;

		/// <summary>
		/// Becomes true only after the refresh that follows a return from pause has finished.
		/// </summary>
		private bool isResume;

		/// <summary>
		/// Click lock, true for 0.8 seconds after any accepted button press; every handler returns
		/// early while it is set.
		/// </summary>
		public bool m_isButtonClick;



		#endregion
		/// <summary>
		/// Order matters here. Both bundles load before the view uses them, and refreshGet must
		/// finish before DeckSetFirst and StartProgress read the parsed fields. m_isFirstAccess is
		/// only known after that call.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			//現在の画像キャッシュを削除する
			Resources.UnloadUnusedAssets();

			//load image
			yield return StartCoroutine(loadAssetImages());

			//load assetbundle
			yield return StartCoroutine(loadAsset());

			//タイトル
			string eventImagePath = ImageHelper.GetEventImagePath(16052701, "title", ImageHelper.EventImageTypes.PNG);
			view.titleImage.GetComponent<ImageLazyLoader>().Load(eventImagePath);

			//api
			yield return StartCoroutine(refreshGet());

			//deck set
			DeckSetFirst();

			//get,initプレイ中探索進行バー
			StartProgress();

			//宝箱のアイコン
			view.Iprogress.setBoxesIcon(m_boxes, true);


			//set listener
			SetListener();

			//探索ボタン表示
			setRuinsSearchButtonState();

			RefreshTimerInit();

			LogTimerInit();

			view.LWF_ResultBtn.Init();
			m_isAutoProgressFinish = false;

			//how to 
			if (m_isFirstAccess == true)
			{
				// On first access the stored last-seen feed id is cleared, so the feed starts from
				// its first entry and the how-to popup opens flagged as first.
				PlayerPrefs.SetString("Event16052701FeedID", string.Empty);

				FirstAccess();
			}
			else
			{
				//前回の最終ログを取ってくる
				m_lastID = PlayerPrefs.GetString("Event16052701FeedID");
			}

			//初期log
			for (int i = 0; i < FIRST_LOGS; i++)
			{
				// Each call draws at most one entry, so this shows up to FIRST_LOGS entries
				// immediately.
				RefleshFeed();
			}

			// Setting the timer to its limit makes LogTimer reveal the next entry on its next
			// frame instead of after five seconds.
			m_log_refresh_timer = LOG_REFRESH_TIME;

			var sound = Or.DI.Container.Get<Brirezo.Services.SoundService>();
			sound.Bgm.PlayMypageBGM();
		}

		/// <summary>画像読み込み</summary>
		IEnumerator loadAssetImages()
		{
			// Polls every frame until the index and the event image bundle report done, so
			// OnViewLoad does not continue before the images are available.
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("EventImages/16052701");
			req.Request();

			while (req.isDone == false)
			{
				yield return null;
			}
		}

		/// <summary>アセット読み込み</summary>
		IEnumerator loadAsset()
		{
			// Same waiting pattern for the LwfdatasEvent bundle.
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("LwfdatasEvent/16052701");
			req.Request();

			while (req.isDone == false)
			{
				yield return null;
			}
		}

		/// <summary>FirstAcess</summary>
		private void FirstAccess()
		{
			HowToInit(m_isFirstAccess);
		}

		/// <summary>how to</summary>
		private void HowToInit(bool _isFirst = false)
		{
			// The flag tells the popup whether it opened automatically on first access; the HowTo
			// button passes the default false.
			Event16052701HowToPopupAction.Args args = new Event16052701HowToPopupAction.Args(_isFirst);

			dispatcher.AddPopupAction<Event16052701HowToPopupAction>(args, null, r =>
				{
				});
		}

		/// <summary>
		///  How To
		/// </summary>
		private void OnClickHowToButton()
		{
			var service = Or.DI.Container.Get<SoundService>();
			service.Se.Play(SystemSoundType.Codes.CLICK, true);
			HowToInit();
		}

		/// <summary>log timer</summary>
		private void LogTimerInit()
		{		
			StopCoroutine(LogTimer());
			StartCoroutine(LogTimer());
		}

		/// <summary>ログ更新タイマー</summary>
		private IEnumerator LogTimer()
		{
			// The loop flag is never cleared, so this runs every frame until the coroutine is
			// stopped or the object goes away.
			bool isRefresh = true;
			while (isRefresh)
			{
				//ログ
				m_log_refresh_timer += Time.deltaTime;
				// Example: with LOG_REFRESH_TIME 5 at about 60 frames per second, one feed entry
				// is revealed roughly every 300 frames.
				if (m_log_refresh_timer >= LOG_REFRESH_TIME)
				{
					m_log_refresh_timer = 0;
					RefleshFeed();
				}

				yield return null;
			}
		}

		/// <summary>isFinish</summary>
		private bool isFinish()
		{
			bool isFinish = false;
			// Finished means a conquest exists and the remaining time from the last fetch is zero
			// or less. With no conquest it is false even when m_rest_time is 0.
			if (m_isConquest == true && m_rest_time <= 0)
			{
				isFinish = true;
			}

			return isFinish;
		}

		/// <summary>get,initプレイ中探索進行バー</summary>
		private void StartProgress()
		{
			// During a conquest the bar starts from the server's remaining time and autoProgress
			// counts it down locally. Otherwise the bar is drawn full (rest equal to need) and the
			// countdown is stopped.
			if (m_isConquest == true)
			{
				view.Iprogress.setProgress(m_need_time, m_rest_time, isFinish(), m_isConquest);

				// The string forms of StopCoroutine and StartCoroutine target the method by name,
				// so an autoProgress started earlier by name is stopped before a new one begins.
				StopCoroutine("autoProgress");
				StartCoroutine("autoProgress");
			}
			else
			{
				view.Iprogress.setProgress(m_need_time, m_need_time, isFinish(), m_isConquest);
				StopCoroutine("autoProgress");
			}
		}		

		/// <summary>Resetプレイ中探索進行バー</summary>
		private void ResetProgress()
		{
			// Draws the bar full and removes the box icons, so the finished run no longer shows
			// while the following refresh is pending.
			view.Iprogress.setProgress(m_need_time, m_need_time, isFinish(), m_isConquest);
			view.Iprogress.setBoxesIcon(null, true);
		}

		/// <summary>一定時間ごとの表示更新</summary>
		private void RefreshTimerInit()
		{
			StopCoroutine("RefreshTimer");
			StartCoroutine("RefreshTimer");
		}

		/// <summary>一定時間ごとの表示更新処理</summary>
		private IEnumerator RefreshTimer()
		{
			bool isRefresh = true;
			while (isRefresh)
			{
				//一定時間ごと
				if (m_isConquest == true)
				{
					// The timer only advances while exploring and is not reset on a stop, so a new
					// conquest continues from the value it had reached.
					m_refresh_timer += Time.deltaTime;
					if (m_refresh_timer >= REFRESH_TIME)
					{
						m_refresh_timer = 0;
						// Yielding on refreshView holds this loop until the round trip and redraw
						// are done, so this timer never starts a second refresh on top of the
						// first.
						yield return StartCoroutine(refreshView());
					}
				}
				yield return null;
			}
		}
		/// <summary>表示更新</summary>
		IEnumerator refreshView()
		{
			// Fetches first, then redraws the bar, boxes, buttons and food gauge from the fresh
			// fields; StartProgress also restarts the local countdown from the new rest_time.
			yield return StartCoroutine(refreshGet());

			StartProgress();

			//宝箱
			view.Iprogress.setBoxesIcon(m_boxes, false);

			//探索ボタン
			setRuinsSearchButtonState();

			view.foodGauge.UpdateResources();
		}

		/// <summary>アイテム使用時のRefresh</summary>
		private void OnGlobalItemUsed()
		{
			// Starts a full refresh without waiting for it.
			StartCoroutine(refreshView());
		}

		/// <summary>探索情報apiコール</summary>
		IEnumerator refreshGet()
		{
			// Each key is applied only when present, so a missing key leaves the previous value
			// and label in place.
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.Get(), response);

			m_event_16052701 = (JsonDictionary)response.result;

			if (m_event_16052701.ContainsKey("is_first_access"))
			{
				m_isFirstAccess = (bool)m_event_16052701["is_first_access"];
			}
			if (m_event_16052701.ContainsKey("floor"))
			{
				m_floor = (int)m_event_16052701["floor"];
				// Floor and required food are written to their labels here, at parse time, rather
				// than by the display methods.
				view.txt_Floor.text = m_floor.ToString();
			}
			if (m_event_16052701.ContainsKey("need_time"))
			{
				m_need_time = (float)m_event_16052701["need_time"];
			}
			if (m_event_16052701.ContainsKey("need_food"))
			{
				m_need_food = (int)m_event_16052701["need_food"];
				view.txt_NeedFoods.text = m_need_food.ToString();
			}
			if (m_event_16052701.ContainsKey("food"))
			{
				m_food = (int)m_event_16052701["food"];
			}
			if (m_event_16052701.ContainsKey("conquest"))
			{
				// A conquest value that is not a dictionary is handled like a missing key: not
				// exploring, remaining time set to need_time, and no boxes.
				JsonObject conq = m_event_16052701["conquest"];
				if(conq.IsDictionary)
				{
					m_Conquest = null;
					m_Conquest = (JsonDictionary)m_event_16052701["conquest"];
					if (m_Conquest.ContainsKey("rest_time"))
					{
						// Without rest_time the previous remaining time stays, which may be the
						// need_time copied while no conquest was running.
						m_rest_time = (float)m_Conquest["rest_time"];
					}
					m_isConquest = true;
					if (m_Conquest.ContainsKey("boxes"))
					{
						// Without boxes the previous box list is kept.
						m_boxes = (JsonCollection)m_Conquest["boxes"];
					}
				}
				else
				{
					m_isConquest = false;
					m_rest_time = m_need_time;
					m_boxes = null;
				}
				Debug.Log("m_isConquest : " + m_isConquest);
			}
			else
			{
				m_isConquest = false;
				m_rest_time = m_need_time;
				m_boxes = null;
			}

			if (m_event_16052701.ContainsKey("feed"))
			{
				// The whole feed is replaced on each fetch while m_messageIndex is kept, so
				// display continues by position in the new list.
				m_feed = (JsonCollection)m_event_16052701["feed"];
			}
		}

		/// <summary>log</summary>
		private void RefleshFeed()
		{
			// Draws one feed entry per call at the top of the log and shifts older lines down.
			// With no feed, or once every entry has been shown, it does nothing.
			if (m_feed != null)
			{
				List<JsonDictionary> Items = new List<JsonDictionary>();
				Items = m_feed.Select(a => (JsonDictionary)a).ToList();

				if (m_messageIndex >= Items.Count)
				{
					return;
				}

				//log送らるてきた時前回ログがあるなら
				if (m_lastID != string.Empty)
				{
					// With a stored last-seen id, the index jumps to the last entry carrying that
					// id and then steps back FIRST_LOGS if it is beyond FIRST_LOGS. Example: the
					// id at position 10 gives index 6, and the four load calls show entries 6 to
					// 9. An id at position 3 is not stepped back.
					int count = 0;
					foreach (JsonDictionary Item in Items)
					{
						string response_id = string.Empty;
						if (Item.ContainsKey("id"))
						{
							response_id = (string)Item["id"];
						}

						if (m_lastID == response_id)
						{
							m_messageIndex = count;
						}

						count++;
					}

					Debug.Log("Items.Count : " + Items.Count);
					if (m_messageIndex >= Items.Count)
					{
						return;
					}

					if (m_messageIndex > FIRST_LOGS)
					{
						m_messageIndex -= FIRST_LOGS;
					}
				}

				//最初log見れる
				if (Items.Count < m_lineLimit)
				{
					// A feed with fewer than m_lineLimit (6) entries shows nothing at all, not
					// even its first entries.
					return;
				}

				Debug.Log("m_messageIndex : " + m_messageIndex);
				JsonDictionary item = null;
				item = Items[m_messageIndex];
				if (item != null)
				{
					if (item.ContainsKey("date") == true)
					{
						string dateColor = "ffffff";
						if (item.ContainsKey("id") == true)
						{
							// Each shown entry's id is saved so the next load resumes near it.
							// m_lastID is cleared so the id search above runs only on the first
							// call after a load.
							PlayerPrefs.SetString("Event16052701FeedID", (string)item["id"]);
							m_lastID = string.Empty;
						}
						if (item.ContainsKey("date_color") == true)
						{
							dateColor = (string)item["date_color"];
						}

						string date = (string)item["date"];
						if (item.ContainsKey("messages") == true)
						{
							var messages = (JsonCollection)item["messages"];

							//現在のログを後ろにずらす 形態変化を除き限定
							int LogCount;
							// Shift from slot m_lineLimit down to 0. The line in slot 6 is
							// destroyed, and each lower line moves one slot further and is snapped
							// to that slot's anchor. Walking from the bottom upward keeps a line
							// from moving twice. This is skipped on the first draw, while
							// m_lineIndex is still 0.
							if (m_lineIndex > 0)
							{
								for (LogCount = m_lineLimit; LogCount >= 0; LogCount--)
								{
									if (m_lines[LogCount] != null)
									{
										if (LogCount == m_lineLimit)
										{
											Destroy(m_lines[LogCount]);
										}
										else
										{
											m_lines[LogCount + 1] = m_lines[LogCount];
											m_lines[LogCount + 1].transform.SetParent(view.LinePoints[LogCount + 1].transform);
											m_lines[LogCount + 1].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
										}
									}
								}
							}

							//ログ生成
							m_lineIndex = 0;
							// The new entry always takes slot 0 and is parented to that slot's
							// anchor point with zero offset.
							m_lines[m_lineIndex] = view.Feeder.AddtextLine(date, dateColor, messages);
							m_lines[m_lineIndex].transform.SetParent(view.LinePoints[m_lineIndex].transform);
							m_lines[m_lineIndex].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;

							feedlinetext m_LowestLineText = m_lines[m_lineIndex].GetComponent<feedlinetext>();
							m_messageIndex++;
							m_lineIndex++;

							// For an entry whose line reports getIsLFMessage, a second
							// full-message line is placed in slot 1. The lines are shifted again,
							// but this loop stops above 0, so the short line stays in slot 0 and
							// the full one sits just below it.
							if (m_LowestLineText.getIsLFMessage() == true)
							{
								//現在のログを後ろにずらす　形態変化
								if (m_lineIndex > 0)
								{
									for (LogCount = m_lineLimit; LogCount > 0; LogCount--)
									{
										if (m_lines[LogCount] != null)
										{
											if (LogCount == m_lineLimit)
											{
												Destroy(m_lines[LogCount]);
											}
											else
											{
												m_lines[LogCount + 1] = m_lines[LogCount];
												m_lines[LogCount + 1].transform.SetParent(view.LinePoints[LogCount + 1].transform);
												m_lines[LogCount + 1].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
											}
										}
									}
								}

								//Allmessage
								m_lineIndex = 1;
								m_lines[m_lineIndex] = view.Feeder.AddtextLine(date, dateColor, messages, true);
								m_lines[m_lineIndex].transform.SetParent(view.LinePoints[m_lineIndex].transform);
								m_lines[m_lineIndex].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
								m_lineIndex++;
							}
						}
					}
				}
			}
		}

		/// <summary>curretdeckset</summary>
		private void DeckSetFirst()
		{
			// Rebuilds the deck icons from the cards in the stored response. Without a cards key
			// the icons stay as they are and only the buttons are updated.
			if (m_event_16052701.ContainsKey("cards") == true)
			{
				m_cardsInfo = (JsonCollection)m_event_16052701["cards"];
				m_deckCount = m_cardsInfo.Count;

				Brirezo.Models.Card[] cardInfos = Brirezo.Helpers.ModelHelper.GetArray<Brirezo.Models.Card>(m_cardsInfo);
				DeckIconRefresh(cardInfos);
			}
			else
			{
				ChangeAllRemoveButtonState(false);
			}
		}

		/// <summary>seqID保存</summary>
		private void setSeqIDs(Brirezo.Models.Card[] cards)
		{
			// Copies each card's sequence id in order; this array is what RuinsSearchStart sends,
			// so it tracks the displayed lineup.
			m_CardSeqIds = null;
			m_CardSeqIds = new long[cards.Length];
			int count = 0;

			foreach (Brirezo.Models.Card card in cards)
			{
				m_CardSeqIds[count] = card.cardSeqId;
				Debug.Log("seq : " + card.cardSeqId);
				count++;
			}

		}

		/// <summary>編成消去の処理</summary>
		private void DeckAllRemoveInit()
		{
			StartCoroutine(DeckAllRemove());
		}

		/// <summary>編成消去API</summary>
		private IEnumerator DeckAllRemove()
		{
			var resAssign = engine.rpc.ObtainResponse();
			// Assign with null clears the lineup on the server. Only on a true result is the state
			// fetched again and the local icons cleared. That fetch is stored without going
			// through refreshGet, so the other m_ fields keep their values.
			yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.Assign(null), resAssign);

			if((bool)resAssign.result == true)
			{
				var response = engine.rpc.ObtainResponse();
				yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.Get(), response);

				m_event_16052701 = (JsonDictionary)response.result;

				OnRefreshAssignAllClear();
			}
		}

		/// <summary>編成アイコンの更新</summary>
		private void DeckIconRefresh(Brirezo.Models.Card[] cards)
		{
			// Destroys previous icons, then creates one per card under the deck root with its
			// Button disabled so icons only display. The Clear button is enabled only when at
			// least one icon was made, and ChangeAllRemoveButtonState still turns it off during a
			// conquest.
			m_deckCount = cards.Length;

			if (CardIcons != null)
				{
					foreach (GameObject icon in CardIcons)
					{
						Destroy(icon);
					}
					CardIcons = null;
				}

				CardIcons = new GameObject[cards.Length];

				int Index = 0;
				foreach (Card card in cards)
				{
					CardIcons[Index] = Instantiate(view.CardIcon);
					CardIcons[Index].transform.SetParent(view.deckUIRootObj.transform);
					CardIcons[Index].GetComponent<UnityEngine.UI.Button>().enabled = false;
					CardBoxIcon box = CardIcons[Index].GetComponent<CardBoxIcon>();
					box.Initialize(card);
					Index++;
				}
				if (Index > 0)
				{
					ChangeAllRemoveButtonState(true);
				}
				else
				{
					ChangeAllRemoveButtonState(false);
				}


			// Saving the ids and updating the start button last lets the start button reflect the
			// new m_deckCount.
			setSeqIDs(cards);
			setRuinsSearchButtonState();
		}

		/// <summary>アクションラインナップのアイコン全て削除</summary>
		public void OnRefreshAssignAllClear()
		{
			if (CardIcons != null)
			{
				foreach (GameObject icon in CardIcons)
				{
					Destroy(icon);
				}
				CardIcons = null;
			}
			// With m_CardSeqIds null, RuinsSearchStart returns without calling the server until a
			// lineup is set again.
			m_deckCount = 0;

			//seqIds
			m_CardSeqIds = null;

			ChangeAllRemoveButtonState(false);
		}

		/// <summary>アクションラインナップのアイコンは更新</summary>
		public void OnRefreshAssign(Brirezo.Models.Card[] cards)
		{
			DeckIconRefresh(cards);
		}

		/// <summary>編成Clearボタン状態</summary>
		private void ChangeAllRemoveButtonState(bool isInteractable)
		{
			// During a conquest both Clear and Assign are off whatever the argument. Otherwise
			// Assign is always on and Clear follows the argument.
			if (m_isConquest == true)
			{
				view.AllRemoveButton.interactable = false;
				view.AssignButton.interactable = false;
			}
			else
			{
				view.AllRemoveButton.interactable = isInteractable;
				view.AssignButton.interactable = true;
			}
			setRuinsSearchButtonState();
		}

		/// <summary>探索可能判定</summary>
		private bool isRuinsSearchStart()
		{
			// Starting needs at least one card in the lineup; food is checked separately in
			// OnClickRuinsSearchStart.
			if (m_deckCount > 0)
				{
					return true;
				}
			return false;
		}

		/// <summary>探索状態表示</summary>
		private void setRuinsSearchButtonState()
		{
			// There are three states. Exploring with time left shows Stop, and exploring with no
			// time left shows Result. Not exploring shows Start, enabled only when the lineup has
			// cards.
			if (m_isConquest == true)
			{
				//探索中
				view.stopButton.gameObject.SetActive(false);
				view.resultButton.gameObject.SetActive(false);
				view.startButton.gameObject.SetActive(false);

				if (m_rest_time <= 0)
				{
					view.resultButton.gameObject.SetActive(true);
					view.Iprogress.textCountDownEnable(false, m_rest_time);
				}
				else
				{
					view.stopButton.gameObject.SetActive(true);
					view.Iprogress.textCountDownEnable(true, m_rest_time);
				}
			}
			else
			{
				//未探索
				view.stopButton.gameObject.SetActive(false);
				view.resultButton.gameObject.SetActive(false);
				view.startButton.gameObject.SetActive(true);

				//探索バーのtime変数を更新
				view.Iprogress.textCountDownEnable(true, m_rest_time);

				if (isRuinsSearchStart())
				{
					view.startButton.interactable = true;
				}
				else
				{
					view.startButton.interactable = false;
				}
			}
		}

		/// <summary>探索開始</summary>
		private IEnumerator RuinsSearchStart()
		{
			// Without stored sequence ids there is nothing to send, so the server is not called.
			if (m_CardSeqIds == null)
			{
				yield break;
			}

			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.EnterConquest(m_CardSeqIds), response);

			// Whether entry succeeded is taken from the refreshView that follows, which re-reads
			// the conquest state from the server.
			ChangeAllRemoveButtonState(false);

			yield return StartCoroutine(refreshView());

			//編成
			DeckSetFirst();
		}

		/// <summary>探索中断</summary>
		private IEnumerator RuinsSearchStop()
		{
			Debug.Log("RuinsSearchStop");

			var response = engine.rpc.ObtainResponse();
			// After suspending, refreshGet runs first so m_isConquest is already false when Clear
			// and Assign are re-enabled. The bar, boxes and countdown text are then set to their
			// not-exploring state.
			yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.SuspendConquest(), response);

			yield return StartCoroutine(refreshGet());

			ChangeAllRemoveButtonState(true);

			yield return StartCoroutine(refreshView());

			//編成
			DeckSetFirst();

			//宝箱の表示を外す
			view.Iprogress.setBoxesIcon(null, true);

			//消費時間の表示をプレイ中じゃなくする。
			view.Iprogress.textCountDownEnable(true, m_need_time);

			//探索バーのtime変数を更新
			view.Iprogress.setProgress(m_need_time, m_need_time, isFinish(), m_isConquest);

			//探索バーのtime変数を更新
			view.Iprogress.setTimeDirectText(m_need_time);
		}

		/// <summary>探索終了</summary>
		private IEnumerator RuinsSearchFinish()
		{
			var response = engine.rpc.ObtainResponse();
			// The finish response holds the results passed to the result screens. The cards from
			// the fetch that follows are kept so the deck result screen receives the current
			// lineup.
			yield return engine.rpc.CallWait(Brirezo.Commands.Event16052701.FinishConquest(), response);

			yield return StartCoroutine(refreshGet());

			//編成
			m_cardsInfo = (JsonCollection)m_event_16052701["cards"];
			m_deckCount = m_cardsInfo.Count;

			JsonDictionary finishResult = (JsonDictionary)response.result;

			ResultInit(finishResult);
		}

		/// <summary>探索終了処理</summary>
		private void ResultInit(JsonDictionary finishResult)
		{
			// The floor passed is m_floor - 1, read after the finish fetch; for example a fetched
			// floor of 3 sends 2.
			Event16052701ResultPrizeAction.Args _args = new Event16052701ResultPrizeAction.Args(finishResult, m_floor - 1);

			dispatcher.AddAction<Event16052701ResultPrizeAction>(_args, _nextActionAdded =>
				{
					Event16052701ResultPrizeAction action = dispatcher.GetAction<Event16052701ResultPrizeAction>();
					// The deck result screen opens only after Next on the prize screen, and only
					// when the result contains growth_cards.
					action.ClickNextButtonEvent += () =>
					{
						if (finishResult.ContainsKey("growth_cards"))
						{
							OnResultDeckAction((JsonCollection)finishResult["growth_cards"]);
						}
					};

				});
		}

		/// <summary>探索終了処理</summary>
		private void OnResultDeckAction(JsonCollection growth_cards)
		{
			Event16052701ResultDeckAction.Args _args = new Event16052701ResultDeckAction.Args(growth_cards, m_cardsInfo, m_floor - 1);

			dispatcher.AddAction<Event16052701ResultDeckAction>(_args, _nextActionAdded =>
				{
					Event16052701ResultDeckAction action = dispatcher.GetAction<Event16052701ResultDeckAction>();
					action.ClickNextButtonEvent += () =>
					{
						// Both result screens are removed before resultFinish redraws this screen
						// for the next run.
						dispatcher.RemoveAction<Event16052701ResultDeckAction>();
						dispatcher.RemoveAction<Event16052701ResultPrizeAction>();

						StartCoroutine(resultFinish());
					};

				});
		}

		/// <summary>結果処理 終了</summary>
		private IEnumerator resultFinish()
		{
			// Fetching first means m_isConquest is false before the buttons are re-enabled. The
			// bar and boxes are then cleared, and the view and lineup are rebuilt from new
			// responses.
			yield return StartCoroutine(refreshGet());

			//探索ボタン可能に
			ChangeAllRemoveButtonState(true);

			//プログレスバーの処理終了
			ResetProgress();

			//宝箱の更新
			yield return StartCoroutine(refreshView());

			//編成
			DeckSetFirst();
		}

		/// <summary>自動更新、バーの処理</summary>
		private IEnumerator autoProgress()
		{
			// Counts the bar down locally once per second from the last fetched rest_time without
			// changing m_rest_time; for example 120 shows 119, then 118. At zero it updates the
			// buttons and the loop ends. It also ends if m_isConquest turns false.
			bool isAutoProgress = true;
			float ProgTimer = 0f;
			float ProgUpdateTime = 1f;
			float AddOnRestTime = 0f;

			while (isAutoProgress == true && m_rest_time > 0 && m_isConquest == true)
			{
				ProgTimer += Time.deltaTime;
				if (ProgTimer >= ProgUpdateTime)
				{
					ProgTimer = 0;
					AddOnRestTime += ProgUpdateTime;
					view.Iprogress.setProgress(m_need_time, m_rest_time - AddOnRestTime, isFinish(), m_isConquest);

					//宝箱判定
					view.Iprogress.setBoxesIcon(m_boxes, false);

					//探索ボタン
					if (m_rest_time - AddOnRestTime <= 0)
					{
						isAutoProgress = false;
						setRuinsSearchButtonState();
					}
				}
				yield return null;
			}

			// When the loop condition ends it, the first time per load, a refreshView follows so
			// the server's state replaces the local countdown.
			if (m_isAutoProgressFinish == false)
			{
				StartCoroutine(autoProgressFinish());
			}
		}


		/// <summary>apiCall</summary>
		IEnumerator autoProgressFinish()
		{
			StopCoroutine(autoProgress());

			if (m_isAutoProgressFinish == false)
			{
				m_isAutoProgressFinish = true;
				yield return StartCoroutine(refreshView());
			}
		}
		#region ボタンイベント

		/// <summary>リスナーに割り当て</summary>
		private void SetListener()
		{
			// Called once from OnViewLoad; each AddListener adds another handler rather than
			// replacing one.
			view.AssignButton.onClick.AddListener(OnClickAssign);
			view.AllRemoveButton.onClick.AddListener(OnClickRemove);
			view.startButton.onClick.AddListener(OnClickRuinsSearchStart);
			view.stopButton.onClick.AddListener(OnClickRuinsSearchStop);
			view.resultButton.onClick.AddListener(OnClickRuinsSearchResult);
			view.QuestButton.onClick.AddListener(OnClickQuestButton);
			view.HowToButton.onClick.AddListener(OnClickHowToButton);
			view.header.homeButton.onClick.AddListener(OnClickHomeButton);
		}

		/// <summary>クリックHomeButton</summary>
		private void OnClickHomeButton()
		{
			// Every handler checks and then sets the shared click lock, so a press within 0.8
			// seconds of the last accepted one is ignored.
			if (m_isButtonClick == true) return;
			setIsButtonClick();

			dispatcher.MoveAction<MypageAction>();
		}

		/// <summary>クリック行動ラインナップボタン</summary>
		public void OnClickAssign()
		{
			if (m_isButtonClick == true) return;
			setIsButtonClick();

			dispatcher.AddPopupAction<Event16052701AssignPopupAction>();
		}

		/// <summary>ラインナップ一括解除ボタン押下時処理。</summary>
		public void OnClickRemove()
		{
			if (m_isButtonClick == true) return;
			setIsButtonClick();

			DeckAllRemoveInit();
		}

		/// <summary>クリック開始ボタン</summary>
		public void OnClickRuinsSearchStart()
		{
			if (m_isButtonClick == true) return;
			setIsButtonClick();

			//スタミナ確認
			UserService service = Or.DI.Container.Get<UserService>();
			UserResource resource = service.resource;

			// When the required food exceeds the user's maximum food, the start is refused with no
			// popup, and the click lock still holds for 0.8 seconds.
			if(m_need_food > resource.maxFood)
			{
				return;
			}

			Event16052701EnterPopupAction.Args _args = new Event16052701EnterPopupAction.Args(m_food, m_need_food);
			// A non-null popup result means confirmed. Either way the screen refreshes, and only a
			// confirmed popup with a lineup starts the conquest. The start and the refresh run as
			// separate coroutines, not one after the other.
			dispatcher.AddPopupAction<Event16052701EnterPopupAction>(_args, onRemovedAction: r => {

				if(r != null)
				{
					if (isRuinsSearchStart())
					{
						StartCoroutine(RuinsSearchStart());
					}
					StartCoroutine(OnFoodShop());
					view.foodGauge.UpdateResources();
				}
				else
				{
					StartCoroutine(OnFoodShop());
					view.foodGauge.UpdateResources();
				}
			});
		}

		/// <summary>クリックEatを買いに行くでリフレッシュ</summary>
		IEnumerator OnFoodShop()
		{
			yield return StartCoroutine(refreshView());
		}

		/// <summary>クリック探索中止ボタン</summary>
		public void OnClickRuinsSearchStop()
		{
			if (m_isButtonClick == true) return;
			setIsButtonClick();

			// The stop only proceeds when the confirmation popup returns a result.
			dispatcher.AddPopupAction<Event16052701SuspendPopupAction>(onRemovedAction: r =>
				{
					if (r != null)
					{
						StopCoroutine(StopLastCheck());
						StartCoroutine(StopLastCheck());
					}
				});
		}

		/// <summary>探索中止前に判定</summary>
		IEnumerator StopLastCheck()
		{
			// The time is re-read from the server before suspending. If the run has already ended,
			// nothing is sent, so a finished run is not suspended.
			yield return StartCoroutine(refreshGet());
			if (m_rest_time <= 0)//探索の終了している状態
			{
			}
			else//終了していない
			{
				//タイムリフレッシュ停止
				RefreshTimerInit();
				//ログリフレッシュ停止
				LogTimerInit();

				StopCoroutine(autoProgress());

				StartCoroutine(RuinsSearchStop());
			}
		}

		/// <summary>クリック探索終了。獲得アイテム表示へ</summary>
		public void OnClickRuinsSearchResult()
		{
			if (m_isButtonClick == true) return;
			setIsButtonClick();

			//タイムリフレッシュ停止
			RefreshTimerInit();
			//ログリフレッシュ停止
			LogTimerInit();

			StopCoroutine(autoProgress());

			// Reached only through the Result button, which setRuinsSearchButtonState shows once
			// the remaining time is zero or less.
			StartCoroutine(RuinsSearchFinish());
		}

		/// <summary>クエストに戻るボタン押下時処理。</summary>
		public void OnClickQuestButton()
		{
			if (m_isButtonClick == true) return;
			setIsButtonClick();

			engine.userSettings.lastQuestMode = "quest";
			engine.userSettings.currentQuestTab = "special";
			dispatcher.MoveAction<QuestAction>((ActionArgs)new QuestAction.Args(true));
		}

		#endregion

		#region MultiFunction
		/// <summary>onActionpause</summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			//pause
			if (pauseStatus == true)
			{
				// Pausing clears isResume, so a return from pause starts a refreshView, and
				// isResume becomes true only after that refresh completes.
				isResume = false;
			}
			else
			{
				if (isResume == false)
				{
					StopCoroutine(Resume());
						StartCoroutine(Resume());
				}
			}
		}

		/// <summary>OnActionResume</summary>
		IEnumerator Resume()
		{
			Debug.Log("Resume");

			yield return StartCoroutine(refreshView());

			isResume = true;
		}

		/// <summary>クリックコルーチン初期化</summary>
		private IEnumerator ButtonClickTimer()
		{
			// Holds the lock for 0.8 seconds of scaled time, since WaitForSeconds follows
			// Time.timeScale.
			m_isButtonClick = true;
			yield return new WaitForSeconds(0.8f);
			m_isButtonClick = false;
		}

		/// <summary>クリックコルーチン開始</summary>
		private void setIsButtonClick()
		{
			StopCoroutine(ButtonClickTimer());
			StartCoroutine(ButtonClickTimer());
		}

		/// <summary>
		/// Plays the same background music that OnViewLoad starts.
		/// </summary>
		private void OnBgmPlayerClose()
		{
			var sound = Or.DI.Container.Get<Brirezo.Services.SoundService>();
			sound.Bgm.PlayMypageBGM();
		}

		#endregion
	}

}

namespace Brirezo.Views.Event16052701
{
	/// <summary>
	/// One slot of the lineup display. It shows the OK mark, the character, and the remove and lock
	/// buttons for an assigned card, or the empty state, and keeps the empty flag in step with what
	/// is shown.
	/// </summary>
	public class Event16052701AssignCharacter : MonoBehaviour
	{
		#region variable

		/// <summary>OKの表示</summary>
		public GameObject ok = null;

		/// <summary>NGの表示</summary>
		public GameObject ng = null;

		/// <summary>選出キャラの情報</summary>
		public GameObject character = null;

		/// <summary>選出キャラ削除ボタン</summary>
		public UnityEngine.UI.Button removeButton = null;

		/// <summary>ロックボタン</summary>
		public UnityEngine.UI.Button lockButton = null;

		/// <summary>キャラアイコン画像</summary>
		public Image charaIcon = null;

		/// <summary>ステータス情報</summary>
		public UnitBasicStatus status = null;

		/// <summary>アイコン上に表示する超転生アイコン</summary>
		public GameObject badgeIcon = null;

		/// <summary>要素がnullか</summary>
		public bool empty = true;

		/// <summary>
		/// 要素数
		/// </summary>
		private int Index = 0;

		/// <summary>
		/// Stores the slot position given by the caller; getIndex returns it unchanged.
		/// </summary>
		public void setIndex(int _index)
		{
			Index = _index;
		}

		public int getIndex()
		{
			return Index;
		}

		#endregion

		#region properties

		/// <summary>カード情報</summary>
		public Card card { get; private set; }

		#endregion

		#region init

		/// <summary>選出カード表示をします。ロックボタンの状態も変えます</summary>
		public void SetAssignCharacter(Brirezo.Models.Card card)
		{
			// Stores the card, loads its icon by card id and fills the status. It shows the badge
			// only when transmigrationCount is above zero, then switches to the assigned display.
			this.card = card;
			Debug.Log("SetAssignCharacter cid: " + (int)this.card.cardId);
			//キャラアイコン画像読み込み
			this.charaIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)this.card.cardId));
			//ステータス設定
			status.Initialize(this.card);
			//転生回数に応じて超転生アイコンの表示を変える
			if (this.card.transmigrationCount > 0)
			{
				badgeIcon.SetActive(true);
			}
			else
			{
				badgeIcon.SetActive(false);
			}

			OnAssignCharacter();
		}

		/// <summary>キャラを設定した時の表示</summary>
		public void OnAssignCharacter()
		{
			ok.SetActive(true);
			ng.SetActive(false);
			character.SetActive(true);

			//削除ボタン可能
			removeButton.interactable = true;
			//ロックボタン不可
			lockButton.gameObject.SetActive(false);
			lockButton.interactable = false;

			empty = false;
		}

		/// <summary>キャラが削除された時（ゼロ）の表示</summary>
		public void EmptyAssignCharacter()
		{
			// Assigned and empty states both show OK and hide NG and the lock button. They differ
			// only in whether the character shows, whether remove works, and the empty flag.
			ok.SetActive(true);
			ng.SetActive(false);
			character.SetActive(false);

			//削除不可
			removeButton.interactable = false;
			//ロック不可
			lockButton.gameObject.SetActive(false);
			lockButton.interactable = false;

			empty = true;
		}

		/// <summary>OKマークだけ表示する</summary>
		public void OkAssignCharacter()
		{
			// Changes only the marks; the character, the buttons and the empty flag are left as
			// they were.
			ok.SetActive(true);
			ng.SetActive(false);
		}

		#endregion
	}
}
