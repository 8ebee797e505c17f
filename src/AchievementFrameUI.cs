/*
 * Builds and navigates a paged grid of attained achievements for two categories, MEMORIAL and
 * COLLECTION, with a detail view for one box at a time. setAchievement must run before Init: it
 * splits the attained items by category into per-page lists, and Init then builds the pages for
 * the current category and wires the buttons. Page objects are created once per category and
 * afterwards only shown or hidden. Selecting a box opens the shared SingleFrame, whose back, next,
 * up and down events, like flicks, move the selection within the same grid. Paging shifts UIroot
 * horizontally by a fixed width per page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Or.DI;
using Or.Serialization;
using Or.Events;
using UniLinq;
using Brirezo.Types;
using Brirezo.Services;

/// <summary>
/// アチーブメント全体表示クラス
/// </summary>
public class AchievementFrameUI : AchievementUIbase
{
	// ----------
	// static
	// ----------
	/// <summary>フレームずらし位置</summary>
	const float AllFramePosSize = 956;

	// ----------
	// プロパティ
	// ----------
	private JsonCollection m_achievement_all;	//なかみのデータ

	/// <summary>
	/// True while the single-box detail view is open; OnFlick uses it to choose between moving the
	/// box selection and turning the page.
	/// </summary>
	bool isSingleFrameMode;		//単体入っているのか
	int currentBoxId;			//登録されているボックスid。
	/// <summary>
	/// Box count of the page the selected box was on, set in OnFrameSelect and used by the next and
	/// down checks.
	/// </summary>
	int currentBoxesCount;		// 現在のBox総数

	/// <summary>説明フレームを表示するためのイベント</summary>
	public event System.Action<string, string> FigureClickEvent;
	// ----------
	// フィールド
	// ----------
	// 図鑑覧
	List<GameObject> collection_all_frame_obj = null;
	List<GameObject> memorial_all_frame_obj = null;

	// 登録対象Lists
	List<JsonDictionary>[] collection_AttainedLists = null;
	/// <summary>
	/// One list of achievement dictionaries per page, filled by setFrameCounts; index i feeds the
	/// page object created for page i.
	/// </summary>
	List<JsonDictionary>[] memorial_AttainedLists = null;

	// フレーム枚数カウント
	int collection_frames = 1;
	/// <summary>
	/// Page counts stay at 1 unless an attained count reaches one full page in setFrameCounts.
	/// </summary>
	int memorial_frames = 1;

	int collection_frame_page = 0;
	/// <summary>
	/// Zero-based page index per category; setPosition clamps it to 0 through frames - 1.
	/// </summary>
	int memorial_frame_page = 0;

	AchievementCategory frame_Category;	//現在の表示Frame切り替え

	// ----------
	// パーツ参照
	// ----------
	// gameobjectswitcher
	public GameObject			AllFrameObj;	
	public AchievementSingleFrame SingleFrame;

	public Transform			UIroot;

	public Button				ListModeButton;		//表示切り替えボタン一覧
	public Button[]				framechanege_btn_on;

	public GameObject[]			framechanege_btn_off;	//不明点滅オフ切り替え

	public Button				Button_AllFrameLeftArrow;				
	public Button				Button_AllFrameRightArrow;				
														
	// ----------
	// パブリック
	// ----------
	/// <summary>
	/// 配置を読み込みます。
	/// </summary>
	public void setAchievement(JsonCollection _col)
	{
		// The page lists are built here, so this must run before Init or the category switch that
		// first creates the pages.
		m_achievement_all = _col;	//渡されたachievementの情報を各ページごとに受け取る
		setFrameCounts();			//総枚数を保存。
	}
	// ---------
	// イニシャライザ
	// ---------
	/// <summary>
	/// 初期化を行う
	/// </summary>
	public void Init()
	{
		// Builds the pages for the starting category, which is the default value of frame_Category
		// unless it was set earlier.
		setAllFrame(frame_Category);	//Frameの状況に合わせてsetする。
		
		//シングルフレームに登録を行う
		setSingleFrame();
		// Button listeners are added with AddListener, so calling Init more than once registers
		// them again.
		SetListener();

	}

	// ---------
	// 表示メソッド
	// ---------
	/// <summary>
	/// FrameCategory状態に応じて、全体フレームを表示する
	/// </summary>
	void setAllFrame(AchievementCategory _style)
	{
		// The case is picked from the field, not from _style; _style is only passed on as the
		// frame style.
		switch(frame_Category)
		{
			case AchievementCategory.MEMORIAL:
				setMemorialFrame(_style);
				break;
			case AchievementCategory.COLLECTION:
				setCollectionFrame(_style);
				break;
		}
		// Closes any open detail view and highlights the tab for the current category before the
		// arrows are redrawn.
		FrameChangeButton();
		setPosition();
	}

	/// <summary>
	/// 思い出フレームの開き方
	/// </summary>
	void setMemorialFrame(AchievementCategory _style)
	{
		//図鑑側を非表示にもする。
		if(collection_all_frame_obj != null)
		foreach(GameObject obj in collection_all_frame_obj)
		{
			if(obj != null)
			{
				obj.SetActive(false);
			}
		}

		// Pages are built only on the first visit; later calls just reactivate them, so they keep
		// the lists they were built with.
		if(memorial_all_frame_obj == null)
		{
			memorial_all_frame_obj = new List<GameObject>();

			for(int i = 0; i < memorial_frames; i++)
			{
				GameObject obj = GameObject.Instantiate(AllFrameObj);		//引数でわたしたものに状況に応じた項目
				obj.transform.SetParent(this.UIroot);						//並列化していく。
		
				RectTransform rect = obj.GetComponentInChildren<RectTransform>();
				// Page i is placed AllFramePosSize units to the right per index, e.g. page 2 at x
				// = 1912, matching the negative shift setPosition applies to UIroot.
				rect.anchoredPosition3D = new Vector3(0f + (AllFramePosSize * i), 0f, 0f);

				AchievementAllFrame AllFrame = obj.GetComponent<AchievementAllFrame>();		//機能を保持するオブジェクト
				// Every page reports box clicks to OnFrameSelect, which reads its data from the
				// page at the current page index.
				AllFrame.SelectEvent += OnFrameSelect;
				AllFrame.setFrameStyle(_style);
				AllFrame.Init(memorial_AttainedLists[i], i);
				memorial_all_frame_obj.Add(obj);
			}
		}
		else
		{
			foreach(GameObject obj in memorial_all_frame_obj)
			{
				if(obj != null)
				{
					obj.SetActive(true);
				}
			}
		}
	}
	public void OnFrameSelect(int _boxID)
	{
		// A null id list from the page ends the method before any state changes, so the detail
		// view does not open.
		List<string> _attainedList = new List<string>();

		// 対象のFrameページより、idListを取得する
		// current box Countを取得する
		switch(frame_Category)
		{
			case AchievementCategory.MEMORIAL:
			{
				_attainedList = memorial_all_frame_obj[memorial_frame_page].GetComponent<AchievementAllFrame>().getIds(_boxID);
				if(_attainedList == null)
				return;

				if(memorial_all_frame_obj != null)
				currentBoxesCount = memorial_all_frame_obj[memorial_frame_page].GetComponent<AchievementAllFrame>().getBoxCount();
				
				break;
			}
			case AchievementCategory.COLLECTION:
			{
				_attainedList = collection_all_frame_obj[collection_frame_page].GetComponent<AchievementAllFrame>().getIds(_boxID);
				if(_attainedList == null)
				return;

				if(collection_all_frame_obj != null)
				currentBoxesCount = collection_all_frame_obj[collection_frame_page].GetComponent<AchievementAllFrame>().getBoxCount();
				
				break;
			}
		}
		// ------------------------
		// 前後ボタン描画状態判定
		// ------------------------
		bool isNextActive = false;
		bool isBackActive = false;
		bool isUpActive = false;
		bool isDownActive = false;

		// Arrows follow grid columns of width X: next stops at the last column, back at the first,
		// up and down need a box one row away. With X = 4 and 10 boxes, box 3 gives next off and
		// back on, while box 4 gives back off, up on (0 ≥ 0) and down on (8 < 10).
		if(_boxID + 1 < currentBoxesCount)
		{
			isNextActive = true;
			if(_boxID > 0 && (_boxID + 1) % getAllFrameGrid_X () == 0)
			{
				isNextActive = false;
			}
		}

		if(_boxID >= 1)
		{
			isBackActive = true;
			if(_boxID % getAllFrameGrid_X () == 0)
			{
				isBackActive = false;
			}
		}
		
		if(_boxID - getAllFrameGrid_X () >= 0)
		{
			isUpActive = true;
		}

		if(_boxID + getAllFrameGrid_X () < currentBoxesCount)
		{
			isDownActive = true;
		}

		// Kept so flicks, which carry no box id, can move relative to the open box.
		currentBoxId = _boxID;

		// The page arrows are hidden while the detail view is open; OnSingleFrameClose restores
		// them through setPosition.
		AllFrameArrowActive(false);
		SingleFrameActive(true);

		// 単体フレームにデータ更新&フレームタイプ
		SingleFrame.setFrameStyle(frame_Category);
		SingleFrame.Init(_boxID, _attainedList, isBackActive, isNextActive, isUpActive, isDownActive);
	}

	void setCollectionFrame(AchievementCategory _style)
	{
		//思い出側を非表示にもする。
		if(memorial_all_frame_obj != null)
		foreach(GameObject obj in memorial_all_frame_obj)
		{
			if(obj != null)
			{
				obj.SetActive(false);
			}
		}

		if(collection_all_frame_obj == null)
		{
			collection_all_frame_obj = new List<GameObject>();

			for(int i = 0; i < collection_frames; i++)
			{
				GameObject obj = GameObject.Instantiate(AllFrameObj);
				obj.transform.SetParent(this.UIroot);
		
				RectTransform rect = obj.GetComponentInChildren<RectTransform>();
				rect.anchoredPosition3D = new Vector3(0f + (AllFramePosSize * i), 0f, 0f);

				AchievementAllFrame AllFrame = obj.GetComponent<AchievementAllFrame>();		//機能を保持するオブジェクト
				AllFrame.SelectEvent += OnFrameSelect;		
				AllFrame.setFrameStyle(_style);
				AllFrame.Init(collection_AttainedLists[i], i);

				collection_all_frame_obj.Add(obj);
			}
		}
		else
		{
			foreach(GameObject obj in collection_all_frame_obj)
			{
				if(obj != null)
				{
					obj.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// フレーム枚数を取得する
	/// </summary>
	void setFrameCounts()
	{
		// Only items with both "category" and "attained" keys and attained true are counted; a
		// null collection leaves the page counts and lists unchanged.
		if (m_achievement_all != null)
		{
			List<JsonDictionary> list = m_achievement_all.Select(a => (JsonDictionary)a).ToList();	//なかみを分割して格納する。

			int usualCount = 0;			//獲得した思い出
			int specialCount = 0;		//獲得した図鑑
			
			// 慣習用リストデータ
			List<JsonDictionary> usual = new List<JsonDictionary>();			//獲得した思い出
			List<JsonDictionary> special = new List<JsonDictionary>();			//獲得した図鑑
			
			// プロパティデータの分類
			foreach (JsonDictionary item in list)
			{
				// 達成した項目を保持
				if (item.ContainsKey("category") && item.ContainsKey("attained") && (bool)item["attained"])
				{
					// Items of any other category value are skipped.
					switch ((int)item["category"])
					{
						case (int)AchievementCategory.MEMORIAL:
							usual.Add(item);
							usualCount++;
							break;
						case (int)AchievementCategory.COLLECTION:
							special.Add(item);
							specialCount++;
							break;
					}
				}
			}
			
			// 必要フレーム枚数を確認
			int frame_items = getAllFrameGrid_X () * getAllFrameGrid_Y () * getSingleFrameItems();
			
			// Page size is columns × rows × items per box from the base class. With 12 per page,
			// 12 items give ceil(1) + 1 = 2 pages and 25 give ceil(2.08) + 1 = 4; below 12 the
			// count stays at 1.
			if (specialCount >= frame_items)
			{
				collection_frames = Mathf.CeilToInt((float)(specialCount / (float)frame_items)) + 1;	// 端数を配置
			}

			// 個数共有リストの設定 カウント0の場合は入りません。
			collection_AttainedLists = new List<JsonDictionary>[collection_frames + 1];			//フレーム枚数より、リストを用意する。
			
			// The arrays hold frames + 1 slots, but only the first frames entries get a list.
			for (int i = 0; i < collection_frames; i++)
			{
				collection_AttainedLists[i] = new List<JsonDictionary>();						//リスト用の上の個数を作る
			}

			// 個数共有リストの設定
			if (usualCount >= frame_items)
			{
				memorial_frames = Mathf.CeilToInt((float)(usualCount / (float)frame_items)) + 1;	// 端数を配置
			}

			// 個数共有リストの設定
			memorial_AttainedLists = new List<JsonDictionary>[memorial_frames + 1];				//フレーム枚数より、リストを用意する。
			
			for (int i = 0; i < memorial_frames; i++)
			{
				memorial_AttainedLists[i] = new List<JsonDictionary>();							//リスト用の上の個数を作る
			}
			
			// 登録を行う集計
			if(collection_frames > 0)
			{
				// Items fill pages in order, moving to the next page after every frame_items
				// items, e.g. 25 items at 12 per page land as 12, 12 and 1.
				int onceItem = 0;
				int viewFrame = 0;
				
				foreach(JsonDictionary temp in special)
				{					
					collection_AttainedLists[viewFrame].Add(temp);
					
					onceItem++;
					if(onceItem >= frame_items)
					{
						onceItem = 0;
						viewFrame++;
					}
				}
			}
			// 登録を行う集計
			if(memorial_frames > 0)
			{
				int onceItem = 0;
				int viewFrame = 0;	
				
				foreach(JsonDictionary temp in usual)
				{					
					memorial_AttainedLists[viewFrame].Add(temp);
					
					onceItem++;
					if(onceItem >= frame_items)
					{
						onceItem = 0;
						viewFrame++;
					}
				}
			}
		}
	}

	/// <summary>シングルフレームの動作原則</summary>
	void setSingleFrame()
	{
		// The detail view starts hidden; each handler is added with +=, so a second call
		// subscribes them twice.
		SingleFrameActive(false);

		SingleFrame.SetListener();
		SingleFrame.CloseButtonEvent += OnSingleFrameClose;
		SingleFrame.FigureClickEvent += OnFigureClick;

		SingleFrame.NextButtonEvent += OnSingleFrameNext;
		SingleFrame.BackButtonEvent += OnSingleFrameBack;
		SingleFrame.UpButtonEvent += OnSingleFrameUp;
		SingleFrame.DownButtonEvent += OnSingleFrameDown;
	}

	void SingleFrameActive(bool _isActive)
	{
		isSingleFrameMode = _isActive;			//single―Frame をひらいたフラグ。
		SingleFrame.gameObject.SetActive(_isActive);
	}

	/// <summary>
	/// 背景左矢印ボタン 
	/// </summary>
	public void OnAllFrameLeftArrow()
	{
		// SEの再生
		Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
		setPosition("LeftArrow");
	}

	/// <summary>
	/// 背景右矢印ボタン 
	/// </summary>
	public void OnAllFrameRightArrow()
	{
		// SEの再生
		Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
		setPosition("RightArrow");
	}

	/// <summary>
	/// 左右矢印を描画する
	/// </summary>
	void setPosition(string _style = "")
	{
		// With no argument the page stays the same and only the clamp, arrow visibility and scroll
		// offset are reapplied; "RightArrow" and "LeftArrow" move one page first.
		switch(frame_Category)
		{
			case AchievementCategory.MEMORIAL:
				//ページ情報を操作
				if(_style == "RightArrow")
				{
					memorial_frame_page ++;
				}

				if(_style == "LeftArrow")
				{
					memorial_frame_page --;
				}

				//ページ枚数超え制限
				if(memorial_frame_page <= 0)
				{
					memorial_frame_page = 0;
					Button_AllFrameLeftArrow.gameObject.SetActive(false);		//表示非表示
				}
				else if(memorial_frames > 1)
				{
					Button_AllFrameLeftArrow.gameObject.SetActive(true);
				}

				if(memorial_frame_page > memorial_frames - 1)
				{
					memorial_frame_page = memorial_frames - 1;
				}

				//終点ラジオボタン切り替え
				if(memorial_frame_page + 1> memorial_frames - 1)
				{
					Button_AllFrameRightArrow.gameObject.SetActive(false);
				}
				else
				{
					Button_AllFrameRightArrow.gameObject.SetActive(true);
				}

				//ページ送り
				RectTransform rect = UIroot.GetComponentInChildren<RectTransform>();
				// Shifting the root by -956 × page brings that page, placed at +956 × page, to x =
				// 0; the transform moved is the first RectTransform GetComponentInChildren finds
				// on UIroot, checking UIroot itself first.
				rect.anchoredPosition3D = new Vector3(0f - (AllFramePosSize * memorial_frame_page), 0f, 0f);
				break;

			case AchievementCategory.COLLECTION:		//図鑑処理
				
				//ページ情報を操作
				if(_style == "RightArrow")
				{
					collection_frame_page ++;
				}
				
				if(_style == "LeftArrow")
				{
					collection_frame_page --;
				}
				
				//ページ枚数超え制限
				if(collection_frame_page <= 0)
				{
					collection_frame_page = 0;
					Button_AllFrameLeftArrow.gameObject.SetActive(false);		//表示非表示
				}
				else if(collection_frames > 1)
				{
					Button_AllFrameLeftArrow.gameObject.SetActive(true);
				}
				
				if(collection_frame_page > collection_frames - 1)
				{
					collection_frame_page = collection_frames - 1;
				}
				
				//終点ラジオボタン切り替え
				if(collection_frame_page + 1> collection_frames - 1)
				{
					Button_AllFrameRightArrow.gameObject.SetActive(false);
				}
				else
				{
					Button_AllFrameRightArrow.gameObject.SetActive(true);
				}
				
				//ページ送り
				RectTransform rect2 = UIroot.GetComponentInChildren<RectTransform>();
				rect2.anchoredPosition3D = new Vector3(0f - (AllFramePosSize * collection_frame_page), 0f, 0f);
				break;
		}
		

	}


	/// <summary>単体フレームを開く際に矢印は消える</summary>
	/// <param name="_isActive">Is active.</param>
	void AllFrameArrowActive(bool _isActive)
	{
		// Both page arrows share this switch, so hiding them cannot leave one showing.
		Button_AllFrameLeftArrow.gameObject.SetActive(_isActive);		//単体を描画するときは、allの矢印は消える。
		Button_AllFrameRightArrow.gameObject.SetActive(_isActive);
	}

	// シングルフレーム左側ボタン
	public void OnSingleFrameBack(int _boxID)
	{
		// Same column rule as isBackActive: a box in the first column cannot move back.
		if(_boxID - 1 < 0)
		{
			return;
		}

		if(_boxID > 0 && _boxID % getAllFrameGrid_X () == 0)
		{
			return;
		}
		// SEの再生
		Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
		OnFrameSelect(_boxID - 1);
	}

	// シングルフレーム右側ボタン
	public void OnSingleFrameNext(int _boxID)
	{
		// Same rule as isNextActive: no move past the last box or out of the last column.
		if(_boxID + 1 >= currentBoxesCount)
		{
			return;
		}

		if(_boxID > 0 && (_boxID + 1) % getAllFrameGrid_X () == 0)
		{
			return;
		}
		// SEの再生
		Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
		OnFrameSelect(_boxID + 1);
	}

	// シングルフレーム上側ボタン
	public void OnSingleFrameUp(int _boxID)
	{
		if(_boxID - getAllFrameGrid_X () < 0)
		{
			return;
		}
		// SEの再生
		Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
		OnFrameSelect(_boxID - getAllFrameGrid_X ());
	}

	// シングルフレーム下側ボタン
	public void OnSingleFrameDown(int _boxID)
	{
		if(_boxID + getAllFrameGrid_X () >= currentBoxesCount)
		{
			return;
		}
		// SEの再生
		Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
		OnFrameSelect(_boxID + getAllFrameGrid_X ());
	}

	public void OnSingleFrameClose(int _boxID = 0)
	{
		SingleFrameActive(false);
		// Resetting the box id also means a flick after closing has no stale box to move from.
		currentBoxId = 0;
		setPosition();
	}

	private void SetListener()
	{
		// Tab 0 opens MEMORIAL and tab 1 opens COLLECTION; both indices must exist in the array.
		framechanege_btn_on[0].onClick.AddListener (OnMemorialFrameOpen);
		framechanege_btn_on[1].onClick.AddListener (OnCollectionFrameOpen);

		// スライドボタン
		this.Button_AllFrameLeftArrow.onClick.AddListener(OnAllFrameLeftArrow);
		this.Button_AllFrameRightArrow.onClick.AddListener(OnAllFrameRightArrow);

		GetComponent<FlickEventer>().SetLister(OnFlick);
	}

	// -----------------
	// Frame切り替え情報
	// -----------------
	public void OnCollectionFrameOpen()
	{
		frame_Category = AchievementCategory.COLLECTION;
		setAllFrame(frame_Category);
	}

	public void OnMemorialFrameOpen()
	{
		frame_Category = AchievementCategory.MEMORIAL;	//タブクリックでカテゴリ変更
		setAllFrame(frame_Category);
	}

	private void FrameChangeButton()
	{
		OnSingleFrameClose();

		foreach (Button btn in framechanege_btn_on)
		{
			btn.gameObject.SetActive(false);
		}

		// Uses the integer value of frame_Category as an index into framechanege_btn_on, so each
		// category value must have a button at that index.
		framechanege_btn_on [(int)frame_Category].gameObject.SetActive (true);
	}

	/// <summary>
	/// フレームパーツ選択時のイベント
	/// </summary>
	public void OnFigureClick(string _achievementID)
	{
		// Forwards the achievement id from the detail view with the source tag "Frame".
		if(FigureClickEvent != null)
			FigureClickEvent(_achievementID, "Frame");
	}

	private void OnFlick(FlickEventer.Param param)
	{
		var a = param.angle;
		var d = param.distance;

		// Angles in degrees: 70 to 110 is down and -110 to -70 is up, acting only in the detail
		// view; 150 and above or -150 and below is left, giving next box or next page; -30 to 30
		// is right, giving previous box or previous page. Other angles do nothing.
		if(70 <= a && a <= 110) {
			
			// Down
			
			if(isSingleFrameMode)
			{
				OnSingleFrameDown(currentBoxId);
			}
		
		} else if(-110 <= a && a <= -70) {

			// Up

			if(isSingleFrameMode)
			{
				OnSingleFrameUp(currentBoxId);
			}
			
		} else if(150 <= a || a <= -150) {

			// Left
			
			if(isSingleFrameMode)
			{
				OnSingleFrameNext(currentBoxId);
			}
			else
			{
				OnAllFrameRightArrow();
			}

		} else if(a <= 30 && -30 <= a) {
		
			// Right

			if(isSingleFrameMode)
			{
				OnSingleFrameBack(currentBoxId);
			}
			else
			{
				OnAllFrameLeftArrow();
			}
		}
	}
}
