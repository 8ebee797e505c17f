/*
 * Shows progress toward a goal as a dot character moving across a row of points, with treasure
 * boxes and an hours-and-minutes countdown. setProgress turns total and remaining time into
 * m_blockPoint, places the character and picks its animation. setBoxesIcon reads m_blockPoint, so
 * it should follow setProgress.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Or;
using Or.UI;
using Or.DI;
using Or.Serialization;

/// <summary>
/// 画像進捗のメインクラス.
/// </summary>
public class ImageProgres : MonoBehaviour
{
	public enum raritys
	{
		NONE,
		BRONZE,
		SILVER,
		GOLD
	}
	
	private const float DotSizeX = 40f;	// キャラサイズ
	/// <summary>
	/// This is an upper bound only: setPosition caps posX at it but never raises small values.
	/// </summary>
	private const float LimitX = 336f;  // DotObjが移動できる最大距離

	public GameObject TargetObj;		// ドットキャラオブジェクト
	public RectTransform TargetObjRectT;// ドットキャラオブジェクトのRectTransform
	public RectTransform[] PointRectT;	// ポイント座標が入っているRectTransform
	public GameObject[] BoxesObjs;		// 宝箱オブジェクト配列

	// 現在分断しているポイント
	private int m_blockPoint;

	// 残り時間出力用
	public timeText Hours_texts;
	public timeText Minutes_texts;
	public timeText Minutes_texts_type2;
	public GameObject textCountDown;
	public GameObject textCountDown_type2;
	public GameObject textCountDown_end;

	/// <summary>
	/// ブロックポイントを算出する.
	/// </summary>
	/// <param name="need_time">全体時間.</param>
	/// <param name="rest_time">残り時間.</param>
	private int getBlockPoint(float need_time, float rest_time)
	{
		int result = 0;
		int allPointCount = this.PointRectT.Length;
		// Each point spans need_time divided by the point count, rounded to a whole number.
		float blockTime = Mathf.Round (need_time / allPointCount);
		float nowTime = need_time - rest_time;
		int conquerPoint = 0;
		
		if (rest_time >= need_time) {
			//制覇済みであればブロック0
		}
		else {
			// Counts each i from 1 to the point count where the elapsed time exceeds
			// blockTime*(i-1). With 4 points, need_time 3600 and rest_time 2600, blockTime is 900
			// and nowTime is 1000. Only i = 1 and i = 2 pass, so the result is 2.
			for (int i=0; i<=allPointCount; i++) {
				if (i > 0) {
					if (nowTime > blockTime * (i-1)) {
						conquerPoint++;
					}
				}
				else {
					conquerPoint = 0;
				}
				
				result = conquerPoint;
			}
		}
		return result;
	}

	/// <summary>
	/// プログレスバーの進行
	/// </summary>
	/// <param name="need_time">制覇に必要な全体時間.</param>
	/// <param name="rest_time">制覇までに必要な残りの時間.</param>
	/// <param name="isFinish">クリアー表示するかどうか</param>
	public void setProgress(float need_time, float rest_time, bool isFinish, bool isConquest=false)
	{
		int allPointCount = this.PointRectT.Length;
		float blockTime = Mathf.Round (need_time / allPointCount);
		
		// キャラクターが行ってはならない位置に行くことを阻止
		if (rest_time <= 0) {
			rest_time = 0;
		}
		if (rest_time >= need_time) {
			rest_time = need_time;
		}

		// 現在タイムの計算
		setTimeText(rest_time+59);

		float nowTime = need_time - rest_time;

		//現在のブロックポイントを算出
		m_blockPoint = getBlockPoint(need_time, rest_time);

		#region // ポイント別処理
		// After the clamps this branch means no time has passed. The character stands on the first
		// point and shows animation 1 if isConquest is set, 0 otherwise.
		if(rest_time >= need_time)
		{
			// 0ポイント目(制覇済み・仲間になっている)
			if(!isConquest)
			{
				setDotCharaState(0);
			}
			else
			{
				setDotCharaState(1);
			}
			this.setPosition(this.PointRectT[0].anchoredPosition3D.x);
		}
		else if(m_blockPoint >= allPointCount)
		{
			// 最終ポイントの場合
			if (rest_time <= 0) {
				// Animation 2 appears only when no time remains and isFinish is set; every other
				// case here uses 1.
				if(!isFinish){
					setDotCharaState(1);
				}
				else{
					setDotCharaState(2);
				}
			}
			else {
				setDotCharaState(1);
			}
			this.setPosition(this.PointRectT[allPointCount-1].anchoredPosition3D.x);
		}
		else	
		{
			// 通常のポイント
			setDotCharaState(1);
			Vector3 firstPoint = this.PointRectT[m_blockPoint-1].anchoredPosition3D;
			Vector3 nextPoint = this.PointRectT[m_blockPoint].anchoredPosition3D;
			
			float percent = 0f;
			// For example, with nowTime 1000, blockTime 900 and m_blockPoint 2, percent is about
			// 11.1.
			percent = ((nowTime - blockTime*(m_blockPoint-1))/blockTime)*100;
			
			// If the two points are 100 units apart, that 11.1 percent adds 11.1. DotSizeX (40) is
			// also added, giving firstPoint.x + 51.1 before the LimitX cap.
			float increasedX = (nextPoint.x-firstPoint.x)*(percent*0.01f);
			
			this.setPosition(firstPoint.x+increasedX+ImageProgres.DotSizeX);
		}
		#endregion
	}

	/// <summary>
	/// ドットオブジェクトの位置設定
	/// </summary>
	/// <param name="posX">PosX.</param>
	private void setPosition(float posX)
	{
		if (posX >= ImageProgres.LimitX) {
			posX = ImageProgres.LimitX;
		}
		this.TargetObjRectT.anchoredPosition3D = new Vector3 (posX, this.TargetObjRectT.anchoredPosition3D.y, this.TargetObjRectT.anchoredPosition3D.z);
	}

	/// <summary>
	/// 宝箱画像の差し替え.
	/// </summary>
	/// <param name="boxesJson">Boxes json.</param>
	/// <param name="isInitialize">If set to <c>true</c> is initialize.</param>
	public void setBoxesIcon(JsonCollection boxesJson, bool isInitialize=false)
	{
		 // 全部再初期化
		if (isInitialize) {
			// The reset hides every box and makes its image fully transparent, so later entries
			// only need to reveal boxes.
			foreach (GameObject go in BoxesObjs) {
				go.GetComponent<Image>().color = new Color (1, 1, 1, 0);
				go.SetActive (false);
			}
		}
		
		if (boxesJson != null) {
			List<JsonDictionary> DictList = new List<JsonDictionary>();
			//JsonからList<Dictionary<string,Object>>に変換
			DictList = boxesJson.Select(a=>((JsonDictionary)a)).ToList<JsonDictionary>();
			
			foreach(JsonDictionary dic in DictList)
			{
				JsonDictionary dictionary = null;
				dictionary = dic;
				if (dictionary != null) 
				{
					if (dictionary.ContainsKey ("place")) 
					{
						int placeIndex = (int)dictionary["place"];
						// place is 1-based, and a box is shown when place is at most
						// m_blockPoint-1. With m_blockPoint 3, places 1 and 2 are shown and place
						// 3 is hidden.
						if(placeIndex <= (this.m_blockPoint-1)){
							this.BoxesObjs[placeIndex-1].SetActive(true);
							if(dictionary.ContainsKey("rarity")){
								int rarityIndex = (int)dictionary["rarity"];
								// rarity is also 1-based and selects box animation rarity-1.
								// Without a rarity key the box is activated but its alpha stays as
								// it was.
								this.BoxesObjs[placeIndex-1].GetComponent<DotAnimation>().setAnimationIndex(rarityIndex-1);
                                this.BoxesObjs[placeIndex - 1].GetComponent<DotAnimation>().LoopAnimationInit();
								this.BoxesObjs[placeIndex-1].GetComponent<Image>().color = new Color (1, 1, 1, 1);
							}
						}
						else{
							this.BoxesObjs[placeIndex-1].GetComponent<Image>().color = new Color (1, 1, 1, 0);
							this.BoxesObjs[placeIndex-1].SetActive(false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// ドットキャラの表情設定
	/// </summary>
	/// <param name="index">Index.</param>
	public void setDotCharaState(int index)
	{
		this.TargetObj.GetComponent<DotAnimation>().setAnimationIndex(index);
	}

	/// <summary>
	/// 所要時間表記
	/// </summary>
	/// <param name="rest_time">Rest time.</param>
	public void setTimeText(float rest_time)
	{
		// Rounds to whole seconds, adds whole days to the hours, then caps hours at 99 and minutes
		// at 59. Values of 0 or less update nothing. setProgress passes rest_time+59, so minutes
		// round up: 61 seconds becomes 120 and shows 0 hours 2 minutes. 90000 seconds shows 25
		// hours 0 minutes.
		if(rest_time > 0)
		{
			TimeSpan ts = new TimeSpan(0, 0, 0, Mathf.RoundToInt(rest_time), 0);
			int day = ts.Days;
			int hour = ts.Hours;
			int minute = ts.Minutes;

			// dayを除いた代わりにアニメ時、hourに足す
			if(day >= 1)
			{
				hour += (day*24);
			}

			// 時間の制限
			if(hour >= 99){
				hour = 99;
			}
			if(hour <= 0){
				hour = 0;
			}

			// 分の制限
			if(minute >= 59){
				minute = 59;
			}
			if(minute <= 0){
				minute = 0;
			}

			//hours:minutes
			this.Hours_texts.setVal(hour);
			this.Minutes_texts.setVal(minute);
			this.Minutes_texts_type2.setVal(minute);
		}
	}

	/// <summary>
	/// 所要時間表記（即値）
	/// </summary>
	/// <param name="rest_time">Rest time.</param>
	public void setTimeDirectText(float rest_time)
	{
		if(rest_time > 0)
		{
			// Same conversion as setTimeText, but setDirectVal skips timeText's rule of accepting
			// only falling values.
			TimeSpan ts = new TimeSpan(0, 0, 0, Mathf.RoundToInt(rest_time), 0);
			int day = ts.Days;
			int hour = ts.Hours;
			int minute = ts.Minutes;

			// dayを除いた代わりにアニメ時、hourに足す
			if(day >= 1)
			{
				hour += (day*24);
			}

			// 時間の制限
			if(hour >= 99){
				hour = 99;
			}
			if(hour <= 0){
				hour = 0;
			}

			// 分の制限
			if(minute >= 59){
				minute = 59;
			}
			if(minute <= 0){
				minute = 0;
			}
			
			//hours:minutes
			this.Hours_texts.setDirectVal(hour);
			this.Minutes_texts.setDirectVal(minute);
			this.Minutes_texts_type2.setDirectVal(minute);
		}
	}
	
	/// <summary>
	/// カウントダウン表示の切り替え.
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	/// <param name="rest_time">Rest time.</param>
	public void textCountDownEnable(bool isEnable, float rest_time)
	{
		if (isEnable) {
			// 59*60 is 3540 seconds. Below that the type2 countdown replaces the normal one, and
			// whenever the countdown is enabled the end text is hidden.
			if (rest_time < 59*60){			// 59分以下
				this.textCountDown.SetActive (false);
				this.textCountDown_type2.SetActive (true);
			}
			else{
				this.textCountDown.SetActive (true);
				this.textCountDown_type2.SetActive (false);
			}
			this.textCountDown_end.SetActive (false);
		}
		else {
			this.textCountDown.SetActive (false);
			this.textCountDown_type2.SetActive (false);
			this.textCountDown_end.SetActive (true);
		}
	}
}
