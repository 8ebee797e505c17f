/*
 * Moves a dot character along a path of PointRectT anchors to show the progress of a timed task,
 * updates hour and minute digit displays, and shows reward boxes at points already passed.
 * setProgress is the entry point: it clamps rest_time, updates the time text, gets the number of
 * points passed from getBlockPoint into m_blockPoint, sets the animation state and places
 * TargetObjRectT. setBoxesIcon reads m_blockPoint, so it reflects the most recent setProgress
 * call. m_perPosX_Limit and m_perPosY_Limit keep the offset seen on the first call within a
 * segment, so the character starts each segment at its start point.
 */
using System;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

public class Event16122801ImageProgres : MonoBehaviour {

	public GameObject TargetObj;
	public RectTransform TargetObjRectT;
	public RectTransform[] PointRectT;
	public GameObject[] BoxesObjs;

	/// <summary>
	/// Points passed as of the last setProgress call, from 0 to PointRectT.Length.
	/// </summary>
	private int m_blockPoint = 0;

	public Event16122801timeText Hours_texts;
	public Event16122801timeText Minutes_texts;
	public Event16122801timeText Minutes_texts_type2;

	public GameObject	textCountDown;
	public GameObject	textCountDown_type2;
	public GameObject	textCountDown_end;

	// 位置を塗りつぶす限界地点を先に算出する為の変数
	bool m_isSetPerPosLimit = false;
	float m_perPosX_Limit	= 0;
	float m_perPosY_Limit	= 0;

	// ドットアニメーションのステート
	public enum DotCharaStateParams {
		WAIT,
		WALK,
		END
	}

	//ドットアニメの設定段階でつかう
	private const float DotSizeX	= 40;
	private const float LimitX		= 336;

	// ボックスの番号を格納しJsonDictionaryから、抜き出す参照番号
	public enum raritys
	{
		NONE,
		BRONZE,
		SILVER,
		GOLD
	}

	// とげとげのやつが何個消えているか返す
	private int getBlockPoint (float need_time, float rest_time) {

		// Counts i from 1 to length with elapsed > point_time*(i-1). With need 180 and 12 points,
		// point_time is 15; rest 150 gives elapsed 30, so i=1 and i=2 count and the result is 2.
		// Any elapsed time above 0 yields at least 1.
		int block_point = 0;
		int pointRect_length = PointRectT.Length;
		float point_time = Mathf.Round (need_time / pointRect_length);

		float block_time = need_time - rest_time;
		int correct_val = 0;

		if (rest_time >= need_time) {
			return block_point = 0;
		}

		for (int i = 0; i <= pointRect_length; i++) {

			// iの数だけ救った後のトゲの位置がはいってるはず
			if (i > 0) {
				if (block_time > point_time * (i-1)) {
					correct_val++;
				}
			} else {
				correct_val = 0;
			}

			block_point = correct_val;
		}

		return block_point;
	}

	// 現在時刻から引いて、いまのプログレスを取得し適応させる
	// need_time  ->  達成に必要な時間
	// rest_time  ->  残り時間
	public void setProgress (float need_time, float rest_time, bool isFinish, bool isConquest = false) {

		int pointRect_length	= PointRectT.Length;

		// 現在のギルド進行状況が、1トゲの救済時間に対して何%進んでいるのかを求める必要がある
		// 今回は12個のトゲを用意しているので、救済の残り時間が3時間ならわり算して3*60f = 180f  >>  180f / 12f = 15.0f
		// これが1トゲの救済時間になる
		float point_time = Mathf.Round (need_time / pointRect_length);


		// rest_timeを、マイナスが行かぬようにストッパー
		if (rest_time <= 0) {
			rest_time = 0;
		}
		if (rest_time >= need_time) {
			rest_time = need_time;
		}

		// Adding 59 before setTimeText truncates to whole minutes makes a partial minute round up:
		// 61 becomes 120, shown as 2 minutes.
		setTimeText (rest_time + 59);

		float block_time = need_time - rest_time;

		// ドットアニメの位置調整のため
		int blockPointNum_dump = m_blockPoint;

		// トゲトゲが現在消えているトゲの数を求める
		m_blockPoint = getBlockPoint (need_time, rest_time);

		// ブロックポイントが変わった時だけ初期化をかける
		if (blockPointNum_dump != m_blockPoint || m_blockPoint == 0) {
			// Clearing the flag makes the next in-segment call record a new offset for the new
			// segment.
			m_isSetPerPosLimit = false;
		}

		// 日付け変わった時には残り時間が、航海にかかる時間となっている
		if (rest_time >= need_time) {
			if (isConquest == false) {
				setDotCharaState (0);
			} else {
				setDotCharaState (1);
			}

			Vector3 startPos = PointRectT [0].anchoredPosition3D;
			setPosition (startPos.x, startPos.y);
		}

		// この条件はもし0点にいったけど、Updateの描画が追いつかなくて最終地点にめり込んでしまうのを防ぐ為
		// 0以下になった時
		else if (m_blockPoint >= pointRect_length) {

			if (rest_time <= 0) {
				if (isFinish == false) {
					setDotCharaState (1);
				} else {
					setDotCharaState (2);
				}
			} else {
				setDotCharaState (1);
			}

			// ゴール
			Vector3 endPos = PointRectT[pointRect_length - 1].anchoredPosition3D;
			setPosition( endPos.x, endPos.y );
		}

		// ここで現在の地点を決める
		else {

			// ドットアニメの状態
			setDotCharaState (1);

			// スタート地点とゴール
			Vector3 startPos	= PointRectT [m_blockPoint-1].anchoredPosition3D;
			Vector3 endPos		= PointRectT[m_blockPoint].anchoredPosition3D;

			float movePer = 0f;

			// Within a segment this runs from -100 up to 0: with point_time 15 and elapsed 35,
			// m_blockPoint is 3 and movePer is (35-45)/15*100 ≈ -66.7. Subtracting the offset
			// stored on the first call below turns it into forward movement from startPos.
			movePer = (block_time - ( point_time * m_blockPoint) ) / point_time * 100f;

			float _sub_perPosX = (endPos.x - startPos.x) * (movePer * 0.01f);
			float _sub_perPosY = (endPos.y - startPos.y) * (movePer * 0.01f);

			// ブロックポイントで1回だけ、しかしそのままでは置いていかれてしまうので差分を調整する
			if (m_isSetPerPosLimit == false) {

				m_isSetPerPosLimit = true;

				m_perPosX_Limit = _sub_perPosX;
				m_perPosY_Limit = _sub_perPosY;
			}

			setPosition (startPos.x + (_sub_perPosX - m_perPosX_Limit), startPos.y + (_sub_perPosY - m_perPosY_Limit));
		}
	}

	// 位置設定
	private void setPosition (float posX, float posY) {

		// Limit地点を超えていたら、強制的に最大値に設定しなおす
		if (LimitX <= posX) {
			posX = LimitX;
		}
		TargetObjRectT.anchoredPosition3D = new Vector3 (posX, posY, TargetObjRectT.anchoredPosition3D.z);
	}

	// 航海で救えた場合のボックスの演出
	public void setBoxesIcon (Or.Serialization.JsonCollection boxesJson, bool isInitialize = false) {

		// 逆にすると任務が進むごとにボックスが消えていく演出
		if (isInitialize == true) {
			foreach (GameObject BoxesObj in BoxesObjs) {
				// When initializing, every box is hidden and made transparent before any is shown.
				BoxesObj.GetComponent<Image>().color = new Color (1,1,1,0);
				BoxesObj.SetActive( false );
			}
		}

		if (boxesJson != null) {
			var boxesJsonList = boxesJson.Select (a=> (Or.Serialization.JsonDictionary)a).ToList();

			foreach (Or.Serialization.JsonDictionary boxesJson_objects in boxesJsonList) {

				Or.Serialization.JsonDictionary aJson = null;
				aJson = boxesJson_objects;

				if (aJson == null || aJson.ContainsKey ("place") == false) {
					continue;
				} 

				var place = (int)aJson ["place"];

				// ボックス描画
				if (place <= m_blockPoint-1) {

					BoxesObjs [place - 1].SetActive (true);

					if (aJson.ContainsKey ("rarity") == true) {

						var raritySize = (int)aJson ["rarity"];

						// アニメは画像は１スタート、アニメは０スタート
						BoxesObjs [place - 1].GetComponent<Event16122801DotAnimation>().setAnimationIndex (raritySize - 1);
						BoxesObjs [place - 1].GetComponent<Event16122801DotAnimation>().LoopAnimationInit ();
					} 

					BoxesObjs [place - 1].GetComponent<Image>().color = new Color (1,1,1,1);

				} else {

					BoxesObjs [place - 1].GetComponent<Image>().color = new Color (1,1,1,0);
					BoxesObjs[place-1].SetActive( false );
				}
			}
		}
	}

	/// <summary>
	/// setProgress passes 0, 1 or 2, in the order WAIT, WALK, END of DotCharaStateParams.
	/// </summary>
	public void setDotCharaState (int index) {
		TargetObj.GetComponent<Event16122801DotAnimation>().setAnimationIndex (index);
	}

	public void setTimeText (float rest_time) {

		if (rest_time > 0) {

			// rest_time is rounded to whole seconds, and days are folded into hours capped at 99;
			// 90000 seconds gives 1 day 1 hour, shown as 25 h 0 min.
			TimeSpan ts = new TimeSpan (0, 0, 0, Mathf.RoundToInt(rest_time), 0);

			int day		= ts.Days;
			int hour	= ts.Hours;
			int miniute = ts.Minutes;

			if( 1 <= day ) {
				hour += day * 24;
			}

			if (99 <= hour) {
				hour = 99;
			}
			if (hour <= 0 ) {
				hour = 0;
			}

			if (59 <= miniute) {
				miniute = 59;
			}
			if (miniute <= 0) {
				miniute = 0;
			}

			Hours_texts.setVal (hour);
			Minutes_texts.setVal (miniute);
			Minutes_texts_type2.setVal (miniute);
		}
	}
	
	/// <summary>
	/// Same conversion as setTimeText, but setDirectVal draws the value even when it is larger than
	/// the last one shown.
	/// </summary>
	public void setTimeDirectText (float rest_time) {

		if (rest_time > 0) {

			TimeSpan ts = new TimeSpan (0, 0, 0, Mathf.RoundToInt(rest_time), 0);

			int day		= ts.Days;
			int hour	= ts.Hours;
			int miniute = ts.Minutes;

			if( 1 <= day ) {
				hour += day * 24;
			}

			if (99 <= hour) {
				hour = 99;
			}
			if (hour <= 0 ) {
				hour = 0;
			}

			if (59 <= miniute) {
				miniute = 59;
			}
			if (miniute <= 0) {
				miniute = 0;
			}

			Hours_texts.setDirectVal (hour);
			Minutes_texts.setDirectVal (miniute);
			Minutes_texts_type2.setDirectVal (miniute);
		}

	}

	public void textCountDownEnable(bool isEnable, float rest_time) {

		if( isEnable ) {
			// 3540 seconds is 59 minutes; below that, the type2 countdown object is shown instead
			// of the regular one.
			if( rest_time < 3540 ) {
				textCountDown.SetActive (false);
				textCountDown_type2.SetActive (true);
			} else {
				textCountDown.SetActive (true);
				textCountDown_type2.SetActive (false);
			}
			textCountDown_end.SetActive (false);
		} else {
			textCountDown.SetActive (false);
			textCountDown_type2.SetActive (false);
			textCountDown_end.SetActive (true);
		}
	}
}
