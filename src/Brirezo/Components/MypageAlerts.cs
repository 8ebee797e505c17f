/*
 * Builds the footer alert balloons and slides them in and out in groups of three. The expected
 * order is: setNotices_PlayerLv records a level-up message, createNotices fetches notices and
 * builds balloons including that message, then MoveNoticesAnimation starts the cycle. Each group
 * slides in item by item, stays 2.5 seconds, slides out and is removed. OnCompleteAnimation then
 * lowers AlertsCount by three and starts the next group. AlertsCount serves both as the number
 * left and as the base index of the current group, counted from the end of alertMessageList.
 */
namespace Brirezo.Components
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Brirezo.Core;
	using Brirezo.Services;
	using Brirezo.Commands;
	using Brirezo.Types;
	using Brirezo.Models;

	public class MypageAlerts : MonoBehaviour
	{
		public Transform alert;
		public GameObject alertPrefab;
		private bool m_isNoticeMoved;
		private UserStatus m_status;

		private string LvUpMessage					    = string.Empty;
		private List<GameObject>  alertMessageList      = new List<GameObject>();
		private List<GameObject>  achievementList	    = new List<GameObject>();
		private List<GameObject>  noticeList		    = new List<GameObject>();
		/// <summary>
		/// Counts only balloons of notice type 1 or 2 plus the level-up one, which are exactly the
		/// ones added to alertMessageList.
		/// </summary>
		private int AlertsCount;
		private List<RectTransform> MoveRectTs;

		public int getAlertsCount()
		{
			return AlertsCount;
		}

		public enum NoticeType
		{
			Notice = 1,
			Achevement = 2,
		}

		public IEnumerator setNotices_PlayerLv()
		{
			Engine engine = Or.DI.Container.Get<Engine>();
			m_status = engine.user.status;
			// Read before the growth RPC so that a rise can be detected by comparing it with the
			// level afterwards.
			long beforeLevel = m_status.level;
			var userGrowthResponse = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(UserGrowth.TryGrow(), userGrowthResponse);
			long afterLevel = engine.user.status.level;
			if(beforeLevel < afterLevel)
			{
				LvUpMessage = "社長レベルが" + afterLevel + "に上がりました";
			}
		}

		// お知らせ生成
		public IEnumerator createNotices()
		{
			Engine engine = Or.DI.Container.Get<Engine>();
			var noticeBoxResponse = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(NoticeBox.GetNotices(), noticeBoxResponse);

			foreach (Or.Serialization.JsonDictionary dic in (Or.Serialization.JsonCollection)noticeBoxResponse.result)
			{
				GameObject alertMessage = Instantiate(alertPrefab) as GameObject;
				alertMessage.transform.SetParent(alert);
				var rectT = alertMessage.GetComponentInChildren<RectTransform>();
				rectT.anchoredPosition3D = Vector3.zero;
				alertMessage.GetComponent<MypageAlertBaloon>().settext((string)dic["message"]);
				alertMessage.GetComponent<MypageAlertBaloon>().setBG((int)dic["notice_type"]);

				// Types other than 1 and 2 still get a balloon under alert but are neither counted
				// nor listed.
				if((int)dic["notice_type"] == (int)NoticeType.Notice)
				{//お知らせ
					noticeList.Add(alertMessage);
					AlertsCount++;
				}
				else if((int)dic["notice_type"] == (int)NoticeType.Achevement)
				{//実績解除
					achievementList.Add(alertMessage);
					AlertsCount++;
				}
			}
			// Only filled when setNotices_PlayerLv ran earlier and the level went up.
			if (!string.IsNullOrEmpty(LvUpMessage))
			{
				GameObject alertMessage = Instantiate(alertPrefab) as GameObject;
				alertMessage.transform.SetParent(alert);
				var rectT = alertMessage.GetComponentInChildren<RectTransform>();
				rectT.anchoredPosition3D = Vector3.zero;
				alertMessage.GetComponent<MypageAlertBaloon>().settext(LvUpMessage);
				alertMessage.GetComponent<MypageAlertBaloon>().setBG((int)NoticeType.Notice);
				noticeList.Add(alertMessage);
				AlertsCount++;
			}

			// Appending notices, then achievements, and reversing puts the first notice at the
			// end, where groups are taken from. Example: notices N1, N2 and achievement A1 give
			// [A1, N2, N1]; with AlertsCount 3 the group is indices 2, 1, 0, that is N1, N2, A1.
			alertMessageList.AddRange(noticeList);
			alertMessageList.AddRange(achievementList);
			alertMessageList.Reverse();
		}

		/// <summary>
		/// フッターのお知らせのアニメーションを実行
		/// </summary>
		public void MoveNoticesAnimation()
		{
			if (AlertsCount <= 0)
			{
				return;
			}

			// Activates up to three balloons from index AlertsCount-1 downward, and fewer when
			// less than three remain.
			for (var i = 1; i <= 3; i++)
			{
				if (AlertsCount - i < 0)
				{
					break;
				}
				alertMessageList[AlertsCount - i].SetActive(true);
			}
			m_isNoticeMoved = true;

			StopCoroutine(ActiveMoveAnimationInit());
			StartCoroutine(ActiveMoveAnimationInit());
		}

		private IEnumerator ActiveMoveAnimationInit()
		{
			StopCoroutine(ActiveMoveAnimation());
			Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.NOTICE, true);
			yield return StartCoroutine(ActiveMoveAnimation());
		}

		private IEnumerator ActiveMoveAnimation()
		{
			if (MoveRectTs != null)
			{
				MoveRectTs = null;
			}
			MoveRectTs = new List<RectTransform>();
			
			for (var i = 1; i <= 3; i++)
			{
				if (AlertsCount - i < 0)
				{
					break;
				}
				MoveRectTs.Add(alertMessageList[AlertsCount - i].GetComponentInChildren<RectTransform>()); 
				var _id = i - 1;
				// Stacks the group vertically at y 0, -108 and -216 for items 0, 1 and 2.
				MoveRectTs[_id].anchoredPosition3D = new Vector3(MoveRectTs[_id].anchoredPosition3D.x, _id * -108f, MoveRectTs[_id].anchoredPosition3D.z);
			}

			bool isMove = true;
			bool[] isMoveEnd = new bool[MoveRectTs.Count];									//動き終わったら退避
			float[] MoveXs = new float[MoveRectTs.Count];									//３こ分の左右の位置参照用

			var start_move_id = 0;								//最初に動かす項目(初動のみ有効)
			while (isMove)
			{
				for (var i = 1; i <= 3; i++)
				{
					if(AlertsCount - i < 0)
					{
						break;
					}
					var _id = i - 1;
					// Item _id starts moving only after the items before it have finished, which
					// staggers the slide-in.
					if (start_move_id >= _id)
					{
						if (!isMoveEnd[_id])
						{
							// Each frame moves the item 82.6 to the left until it clamps at -413,
							// which takes about five frames.
							MoveXs[_id] -= 82.6f;											//-余白ふくめて引いていきます
							if (MoveXs[_id] <= -413f)														//動くところ　以上に達したら
							{
								MoveXs[_id] = -413f;
								isMoveEnd[_id] = true;														//この項目は動きが終わりました
								MoveRectTs[_id] = alertMessageList[AlertsCount - i].GetComponentInChildren<RectTransform>();
								MoveRectTs[_id].anchoredPosition3D = new Vector3(MoveXs[_id], MoveRectTs[_id].anchoredPosition3D.y, MoveRectTs[_id].anchoredPosition3D.z);		//動かす共通関数

								// This wait pauses the whole coroutine, so the next item starts
								// about 0.1 s after the previous one arrives.
								yield return new WaitForSeconds(0.1f);																// wait
								start_move_id += 1;
							}

							MoveRectTs[_id] = alertMessageList[AlertsCount - i].GetComponentInChildren<RectTransform>();
							MoveRectTs[_id].anchoredPosition3D = new Vector3(MoveXs[_id], MoveRectTs[_id].anchoredPosition3D.y, MoveRectTs[_id].anchoredPosition3D.z);			//動かす共通関数
						}

						bool isNext = false;
						// isNext ends up holding only the last entry of isMoveEnd, so the loop
						// stops when the last item of the group has arrived.
						foreach (var is_move in isMoveEnd)
						{
							isNext = is_move;
						}
						if (isNext)
						{
							isMove = false;
						}
					}
				}
				yield return null;
			}
			//2.5秒待つ
			yield return new WaitForSeconds(2.5f);
			ActiveMoveAnimationFinalize();
		}

		private void ActiveMoveAnimationFinalize( )
		{
			StopCoroutine(CloseMoveAnimationInit());
			StartCoroutine(CloseMoveAnimationInit());
		}
		private IEnumerator CloseMoveAnimationInit()
		{
			StopCoroutine(CloseMoveAnimation());

			yield return StartCoroutine(CloseMoveAnimation());
		}

		//動かす項目を戻す(前ページの処理と挙動が異なる)
		private IEnumerator CloseMoveAnimation()
		{
			bool isMove = true;
			bool[] isMoveEnd = new bool[MoveRectTs.Count];									//動き終わったら退避
			float[] MoveXs = new float[MoveRectTs.Count];									//３こ分の左右の位置参照用
			float[] DefaultXs = new float[MoveRectTs.Count];								//初期値のX座標を再びアドレスするのに使う

			var j = 0;
			foreach(var r in MoveRectTs){
				DefaultXs[j] = r.anchoredPosition3D.x;										//格納したx座標の位置をdefaultXsに代入
			}

			int start_move_id = 0;								//最初に動かす項目(初動のみ有効)
			while (isMove)
			{
				for (var i = 1; i <= 3; i++)
				{
					if (AlertsCount - i < 0)
					{
						break;
					}

					var _id = i - 1;
					if (start_move_id >= _id)
					{
						if (!isMoveEnd[_id])
						{
							// Moves the item 137.66667 to the right per frame, reaching 413 in
							// three frames, then hides it.
							MoveXs[_id] += 137.66667f;
							if (MoveXs[_id] >= 413f)
							{
								MoveXs[_id] = 413f;
								isMoveEnd[_id] = true;						//動きが終わっていたら消す
								MoveRectTs[_id].gameObject.SetActive(false);		//消す
								start_move_id += 1;
							}

							// Fetched with includeInactive true so the rect is still found after
							// its object has just been hidden.
							MoveRectTs[_id] = alertMessageList[AlertsCount - i].GetComponentInChildren<RectTransform>(true);
							// Every item is offset from DefaultXs[j] with j at 0; the loop above
							// writes only DefaultXs[0], leaving it at the x of the last rect in
							// MoveRectTs.
							MoveRectTs[_id].anchoredPosition3D = new Vector3(DefaultXs[j] + MoveXs[_id], MoveRectTs[_id].anchoredPosition3D.y, MoveRectTs[_id].anchoredPosition3D.z);			//動かす共通関数

						}

						bool isNext = false;
						foreach (var is_move in isMoveEnd)
						{
							isNext = is_move;
						}
						if (isNext)
						{
							isMove = false;
						}
					}
				}
				yield return null;
			}
			for (var i = 1; i <= 3; i++)
			{
				if (AlertsCount - i < 0)
				{
					break;
				}
				// Removes from the highest index down so the lower indices still to be removed do
				// not shift.
				alertMessageList.RemoveAt(AlertsCount - i);
			}

			yield return new WaitForSeconds(0.3f);
			OnCompleteAnimation();
		}

		//通知3つ分の動きが終了したら呼ばれる
		private void OnCompleteAnimation()
		{
			// Example: with 5 alerts, indices 4, 3, 2 show first; AlertsCount 2 then shows 1 and
			// 0; -1 ends the cycle and clears m_isNoticeMoved.
			AlertsCount -= 3;
			if (AlertsCount >= 0)
			{
				MoveNoticesAnimation();
			}
			else
			{
				m_isNoticeMoved = false;
			}
		}
	}
}
