/*
 * Turns a JSON page list into per-page quest slots and drives the four Event17022401_QuestUIParts
 * panels for the page being shown. setPageLists must run first: it parses each page into QuestInfo
 * entries keyed by page and slot, records the largest page and restarts the updateTimer coroutine.
 * setUIparts then fills m_questItems for the chosen page and sets up each panel from the matching
 * entries. updateTimer calls setUIparts again when the time-limited quest's remaining time crosses
 * a minute or runs out. A CanvasGroup fader runs separately and reports through FadeFinalizeEvent.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
/// <summary>
/// Event17022401 quest UI controller.
/// </summary>
public class Event17022401_QuestUIController : MonoBehaviour {

	/// <summary>
	/// Raised with the m_questItems entry for the pressed slot, which is null when the shown page
	/// put nothing there.
	/// </summary>
	public event Action<JsonDictionary> enterbuttonEvent;
	public event Action<bool> enterProloguebuttonEvent;
	public event Action<bool> enterEpiloguebuttonEvent;
	public event Action<bool> FadeFinalizeEvent;

	[SerializeField]
	private Button button_prologue;
	/// <summary>
	/// The values double as indexes into m_parts and m_questItems, so m_parts must be ordered
	/// BEGINNER, ADVANCE, SPECIAL, EPILOGUE.
	/// </summary>
	public enum QuestUIPartsNames{BEGINNER,ADVANCE,SPECIAL,EPILOGUE}

	/// <summary>
	/// One slot on one page: parsed quest data when isEnable is true, or a blank placeholder when
	/// it is false.
	/// </summary>
	private class QuestInfo{
		public int page;
		public QuestUIPartsNames listId; 
		public int need_resource_food;
		public int prize_money;
		public bool isTimeLimit;
		public int time_left_sec;
		public List<raredropInfo> raredrop = new List<raredropInfo>();
		public bool isEnable;
	}
	/// <summary>
	/// One rare drop. Keys missing from the JSON leave the defaults, and isRecipe is set only when
	/// recipe_id is present.
	/// </summary>
	private class raredropInfo
	{
		public int quest_id;
		public int display_index;
		public int item_image_id;
		public int item_id;
		public int recipe_id;
		public int recipe_name;
		public bool isRecipe;
		public bool has_recipe;
		public string item_name = string.Empty;
	}

	/// <summary>
	/// Four entries per shown page, filled in quest order with the time-limited quest in SPECIAL; the
	/// enter buttons index it by slot.
	/// </summary>
	private JsonDictionary[] m_questItems;
	private JsonCollection m_PageList;
	private List<QuestInfo> m_questInfoList = new List<QuestInfo>();
	/// <summary>
	/// Largest page passed to addBlankQuestInfo; it is never reset, so it holds the largest page
	/// this component has seen.
	/// </summary>
	private int m_MaxPage;
	/// <summary>
	/// Page last passed to setUIparts; updateTimer does nothing while it is 0.
	/// </summary>
	private int m_active_page;
	/// <summary>
	/// time_left_sec of the shown page's running special quest, or 0 when none is running;
	/// updateTimer refreshes only while it is positive.
	/// </summary>
	private int m_active_time_left_sec;

	/// <summary>
	/// Seconds since updateTimer last started; every time_left_sec is counted down against it.
	/// </summary>
	private float m_updateTimer;
	/// <summary>
	/// Lets the minute-boundary refresh fire once rather than on every frame of that second.
	/// </summary>
	private bool isAutoUpdate = true;

	/// <summary>
	/// Page of the previous setInfo call, used to tell a page's first regular quest from the ones
	/// after it.
	/// </summary>
	private int m_dump_page;

	public Event17022401_QuestUIParts[] m_parts;

	public void OnEnterButtonBeginner()
	{
		if (this.enterbuttonEvent != null)
		{
			this.enterbuttonEvent(m_questItems[(int)QuestUIPartsNames.BEGINNER]);
		}
	}
	public void OnEnterButtonAdvance()
	{
		if (this.enterbuttonEvent != null)
		{
			this.enterbuttonEvent(m_questItems[(int)QuestUIPartsNames.ADVANCE]);
		}
	}
	public void OnEnterButtonSpecial()
	{
		if (this.enterbuttonEvent != null)
		{
			this.enterbuttonEvent(m_questItems[(int)QuestUIPartsNames.SPECIAL]);
		}
	}
	public void OnEnterButtonPrologue()
	{
		if (this.enterProloguebuttonEvent != null) 
		{
			this.enterProloguebuttonEvent (false);
		}
	}
	public void OnEnterButtonEpilogue()
	{
		if (this.enterEpiloguebuttonEvent != null) 
		{
			this.enterEpiloguebuttonEvent (false);
		}
	}
	public void setPrologueButton(bool _isSetActive)
	{
		this.button_prologue.gameObject.SetActive (_isSetActive);
	}
	public int getMaxPage()
	{
		return m_MaxPage;
	}
	/// <summary>
	/// Runs until it is stopped. When the remaining time reaches 0, setUIparts moves the special
	/// slot to its expired state, which zeroes m_active_time_left_sec and ends further refreshes.
	/// Otherwise it refreshes when the remaining whole seconds are a multiple of 60. It then waits
	/// one elapsed second before allowing that again, because the rounded value stays on the same
	/// multiple for about a second of frames.
	/// </summary>
	IEnumerator updateTimer()
	{
		bool isTimer = true;
		this.m_updateTimer = 0.0f;
		float autoUpdateTimer = 0.0f;
		while (isTimer)
		{
			this.m_updateTimer += Time.deltaTime;

			if (this.m_active_time_left_sec > 0 && this.m_active_page != 0)
			{
				if (this.getLeftTimer(this.m_active_time_left_sec) <= 0)
				{
					this.setUIparts(this.m_active_page);
				}
				else
				{
					if (isAutoUpdate && this.getLeftTimer(this.m_active_time_left_sec) % 60 == 0)
					{
						autoUpdateTimer = this.m_updateTimer;
						this.setUIparts(this.m_active_page);
						isAutoUpdate = false;
					}
					if (!isAutoUpdate && m_updateTimer >= autoUpdateTimer + 1.0f )
					{
						isAutoUpdate = true;
					}
				}
			}
			yield return null;
		}
		yield break;
	}
	/// <summary>
	/// Rounds elapsed time to whole seconds and clamps at 0: with 125 and 5.4 s elapsed it returns
	/// 120, and after 130 s it returns 0.
	/// </summary>
	private int getLeftTimer(int _time_left_sec)
	{
		int timer = 0;
			timer = _time_left_sec - Mathf.RoundToInt (m_updateTimer);
		if (timer <= 0) 
		{
			timer = 0;
		}
		return timer;
	}
	/// <summary>
	/// Rebuilds every QuestInfo entry. For each page with a page key the order is regular quests,
	/// blank fillers, the time-limited quest or a blank SPECIAL, then EPILOGUE, so every such page
	/// also updates m_MaxPage.
	/// </summary>
	public void setPageLists(JsonCollection _pagelist)
	{
		m_PageList = _pagelist;
		if (this.m_questInfoList != null) 
		{
			this.m_questInfoList = null;
		}
		this.m_questInfoList = new List<QuestInfo>();

		// Reset so that a first page numbered other than 0 starts with a BEGINNER quest in
		// setInfo.
		m_dump_page = 0;
		if (m_PageList != null)
		{
			List<JsonDictionary> questEventDicts = new List<JsonDictionary>();
			questEventDicts = m_PageList.Select(a => (JsonDictionary)a).ToList();
			foreach(JsonDictionary itemDict in questEventDicts)
			{
				if(itemDict != null){
					JsonDictionary pageItems = itemDict as JsonDictionary;

					if (pageItems != null && pageItems.ContainsKey("page"))
					{
						JsonCollection questList = null;
						if (pageItems.ContainsKey("quest_list")) 
						{
							questList = (JsonCollection)pageItems["quest_list"];
							setQuestList (pageItems, questList);
						}
						else
						{
							addBlankQuestInfo((int)pageItems["page"],QuestUIPartsNames.BEGINNER);
						}
						// The count covers the whole list, not this page. The blank ADVANCE is
						// added only when exactly one entry exists so far, which can only happen
						// while the first parsed page is handled.
						if (m_questInfoList.Count == 1)
						{
							addBlankQuestInfo ((int)pageItems["page"],QuestUIPartsNames.ADVANCE);
						}
						if(pageItems.ContainsKey("time_limit_quest"))
						{
							JsonDictionary timeLimit = null;
							timeLimit = (JsonDictionary)pageItems["time_limit_quest"];
							int qid = setInfo (timeLimit, (int)pageItems["page"], true);
						}else
						{
							addBlankQuestInfo ((int)pageItems["page"],QuestUIPartsNames.SPECIAL);
						}
						setEpilogue (pageItems);
					}
				}
			}
		}
		// Restarting by name resets m_updateTimer to 0, so all remaining times count from this
		// call.
		base.StopCoroutine ("updateTimer");
		base.StartCoroutine ("updateTimer");
	}
	/// <summary>
	/// Placeholder entry, and the only path that updates m_MaxPage.
	/// </summary>
	private void addBlankQuestInfo(int _page,QuestUIPartsNames _listID,bool _isEnable = false)
	{
		QuestInfo _set = new QuestInfo ();
		_set.page = setMaxPage (_page);
		_set.listId = _listID;
		_set.isEnable = _isEnable;
		m_questInfoList.Add (_set);
	}
	private int setMaxPage(int _page)
	{
		int retPage = 0;
		retPage = _page;
		if (retPage > m_MaxPage) 
		{
			m_MaxPage = retPage;
		}
		return retPage;
	}
	private void setEpilogue(JsonDictionary itemDict)
	{
		bool isEpilogue = false;
		if (itemDict.ContainsKey ("is_epilogue")) 
		{
			isEpilogue = (bool)itemDict ["is_epilogue"];
		} 
		else 
		{
			isEpilogue = false;
		}
		// Added even when is_epilogue is missing; the flag only decides, in setUIparts, between
		// the epilogue background and its illustration.
		addBlankQuestInfo ((int)itemDict ["page"],QuestUIPartsNames.EPILOGUE, isEpilogue);
	}
	private void setQuestList(JsonDictionary itemDict,JsonCollection quest_list,bool _isTimeLimit = false)
	{
		int page = 0;
		List<JsonDictionary> questEventDicts = new List<JsonDictionary>();
		questEventDicts = quest_list.Select(a => (JsonDictionary)a).ToList();
		page = (int)itemDict["page"];
		foreach(JsonDictionary questItem in questEventDicts)
		{
			setInfo(questItem,page,_isTimeLimit);
		}
	}
	/// <summary>
	/// Copies food cost, money prize and rare drops, leaving missing keys at 0, then picks the
	/// slot. Example after a reset: page 1 with quests A and B gives A BEGINNER (m_dump_page is 0)
	/// and B ADVANCE (m_dump_page is 1), as would any further regular quest on that page.
	/// Time-limited quests always go to SPECIAL and keep time_left_sec.
	/// </summary>
	private int setInfo(JsonDictionary questItem,int page,bool _isTimeLimit = false)
	{
		QuestUIPartsNames listID = QuestUIPartsNames.BEGINNER;
		QuestInfo questinfo = new QuestInfo ();
		questinfo.page = page;
		if (questItem.ContainsKey ("rare_drops")) 
		{
			
			JsonCollection _rare_drops = null;
			_rare_drops = (JsonCollection)questItem["rare_drops"];
			List<JsonDictionary> _rare_dropEventDicts = new List<JsonDictionary>();
			_rare_dropEventDicts = _rare_drops.Select(a => (JsonDictionary)a).ToList();
			if (_rare_dropEventDicts != null) 
			{
				foreach(JsonDictionary _rare_dropsItem in _rare_dropEventDicts)
				{
					raredropInfo _rare_dropInfo = new raredropInfo();
						if(_rare_dropsItem.ContainsKey("quest_id"))
						{
							_rare_dropInfo.quest_id = (int)_rare_dropsItem["quest_id"];
						}
						if(_rare_dropsItem.ContainsKey("display_index"))
						{
							_rare_dropInfo.display_index = (int)_rare_dropsItem["display_index"];
						}
						if(_rare_dropsItem.ContainsKey("item_id"))
						{
							_rare_dropInfo.item_id = (int)_rare_dropsItem["item_id"];
						}
						if(_rare_dropsItem.ContainsKey("item_name"))
						{
							_rare_dropInfo.item_name = (string)_rare_dropsItem["item_name"];
						}
						if(_rare_dropsItem.ContainsKey("recipe_id"))
						{
							_rare_dropInfo.recipe_id = (int)_rare_dropsItem["recipe_id"];
							_rare_dropInfo.isRecipe = true;
						}
						if(_rare_dropsItem.ContainsKey("recipe_name"))
						{
							_rare_dropInfo.recipe_name = (int)_rare_dropsItem["recipe_name"];
						}
						if(_rare_dropsItem.ContainsKey("item_image_id"))
						{
							_rare_dropInfo.item_image_id = (int)_rare_dropsItem["item_image_id"];
						}
						if(_rare_dropsItem.ContainsKey("has_recipe"))
						{
							_rare_dropInfo.has_recipe = (bool)_rare_dropsItem["has_recipe"];
						}
						questinfo.raredrop.Add(_rare_dropInfo);
				}
			}
		}

		if(questItem.ContainsKey("need_resource")) 
		{
			JsonDictionary _need_resource = null;
			_need_resource = (JsonDictionary)questItem["need_resource"];
			if(_need_resource.ContainsKey("food")) 
			{
				questinfo.need_resource_food = (int)_need_resource["food"];
			}
		}
		if(questItem.ContainsKey("prize")) 
		{
			JsonDictionary _prize = null;
			_prize = (JsonDictionary)questItem["prize"];
			if(_prize.ContainsKey("resource")) 
			{
				JsonDictionary _resource = (JsonDictionary)_prize["resource"];
				if(_resource.ContainsKey("money")) 
				{
					questinfo.prize_money = (int)_resource["money"];
				}
			}
		}
		questinfo.isTimeLimit = _isTimeLimit;

		if (!_isTimeLimit) 
		{
			if(page == m_dump_page){
				listID = QuestUIPartsNames.ADVANCE;
			}else{
				listID = QuestUIPartsNames.BEGINNER;
			}
		} 
		else 
		{
			listID = QuestUIPartsNames.SPECIAL;
			if(questItem.ContainsKey("time_left_sec"))
			{
				questinfo.time_left_sec = (int)questItem ["time_left_sec"];
			}
		}
		questinfo.listId = listID;
		questinfo.isEnable = true;
		this.m_questInfoList.Add (questinfo);
		m_dump_page = page;
		return m_dump_page;
	}
	/// <summary>
	/// Works in two passes. First it rebuilds m_questItems for _page: quest_list entries fill slots
	/// from 0 in order, then the time-limited quest goes into SPECIAL. If m_PageList is null, the
	/// array is left as it was. Then every panel is blanked and only the QuestInfo entries of _page
	/// are applied, so panels with no entry stay blank.
	/// </summary>
	public void setUIparts(int _page)
	{
		if (m_PageList != null)
		{
			m_active_page = _page;
			List<JsonDictionary> questEventDicts = new List<JsonDictionary>();
			questEventDicts = m_PageList.Select(a => (JsonDictionary)a).ToList();
			m_questItems = null;
			m_questItems = new JsonDictionary[4];
			foreach(JsonDictionary itemDict in questEventDicts)
			{
				JsonDictionary pageItems = null;
				pageItems = itemDict as JsonDictionary;

				if (pageItems != null && pageItems.ContainsKey("page"))
				{
					if((int)pageItems["page"] == _page)
					{
						JsonCollection questList = null;
						int count = 0;
						if (pageItems.ContainsKey("quest_list")) 
						{
							questList = (JsonCollection)pageItems["quest_list"];
							foreach(JsonObject questItem in questList)
							{
								m_questItems[count] = (JsonDictionary)questItem;
								count++;
							}
							// Same list-wide count as in setPageLists; here it only moves count
							// past the ADVANCE slot, which is already null.
							if (m_questInfoList.Count == 1)
							{
								m_questItems[count] = null;
								count++;
							}
						}
						if(pageItems.ContainsKey("time_limit_quest"))
						{
							JsonDictionary timeLimitItem = (JsonDictionary)pageItems ["time_limit_quest"];
							m_questItems[(int)QuestUIPartsNames.SPECIAL] = timeLimitItem;
						}
					}
				}
			}
		}
		// Blanking every panel first keeps nothing from the previously shown page.
		foreach(Event17022401_QuestUIParts trg in m_parts)
		{
			trg.setEnterButtonState(Event17022401_QuestUIParts.EnterButtonStates.CLEAR);
			trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.NONE);
			trg.resouceAllSetActive(false);
			trg.timeCountersetActive(false);
		}
		if (this.m_questInfoList == null)
		{
			return;
		}
		foreach(QuestInfo info in m_questInfoList)
		{
			if(_page == info.page)
			{
				Event17022401_QuestUIParts trg = this.m_parts [(int)info.listId];

				if(!info.isEnable)
				{
					trg.setEnterButtonState(Event17022401_QuestUIParts.EnterButtonStates.CLEAR);
				}else 
				{
					trg.setEnterButtonState(Event17022401_QuestUIParts.EnterButtonStates.ENABLED);
				}
				if(info.listId == QuestUIPartsNames.BEGINNER)
				{
					if(!info.isEnable)
					{
						trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.NONE);
						trg.resouceAllSetActive(false);
					}else {
						trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.BG_BEGINNER);
						trg.resouceAllSetActive(true);
					}
				}
				if(info.listId == QuestUIPartsNames.ADVANCE)
				{
					if(!info.isEnable)
					{
						trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.NONE);
						trg.resouceAllSetActive(false);
					}else {
						trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.BG_ADVANCE);
						trg.resouceAllSetActive(true);
					}
				}
				if(info.listId == QuestUIPartsNames.SPECIAL)
				{
					if(!info.isEnable)
					{
						trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.ILLUST_SPECIAL);
						trg.resouceAllSetActive(false);
					}else {
						// An enabled special with time left becomes the active countdown.
						// Otherwise it is shown as expired, and its entry is changed so that later
						// refreshes treat it as ended.
						int leftT = getLeftTimer(info.time_left_sec);
						if(leftT > 0)
						{
							m_active_time_left_sec = info.time_left_sec;
							trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.BG_SPECIAL);
							trg.resouceAllSetActive(true);
							// Adding 59 makes a floor to whole minutes round up: 61 s gives 120,
							// which divided by 60 is 2, while 60 s gives 119, which is 1.
							trg.setTimeCounter(leftT + 59);
						}
						else
						{
							info.time_left_sec = 0;
							m_active_time_left_sec = 0;
							info.isTimeLimit = false;
							trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.ILLUST_SPECIAL);
							trg.resouceAllSetActive(false);
							trg.setEnterButtonState(Event17022401_QuestUIParts.EnterButtonStates.CLEAR);
						}
					}
				}
				if(info.listId == QuestUIPartsNames.EPILOGUE)
				{
					if(!info.isEnable)
					{
						trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.ILLUST_EPILOGUE);
						trg.resouceAllSetActive(false);
					}
					else 
					{
						trg.setBGImage(_page,Event17022401_QuestUIParts.ImageType.BG_EPILOGUE);
						trg.resouceAllSetActive(true);
						
					}
				}
				// Icons are filled in drop order, and any of slots 0 to 2 without a drop is
				// cleared.
				int count = 0;
				foreach(raredropInfo itemInfo in info.raredrop)
				{
					trg.setItemIconImage(count,itemInfo.item_image_id);
					count++;
				}
				if(count < 3)
				{
					for(int i = count; i < 3 ;i++)
					{
						trg.clearItemIconImage(i);
					}
				}

				trg.setMoneyText(info.prize_money);
				trg.setFoodText(info.need_resource_food);
			}
		}
	}
	//--------------------fader--------------------//
	//使用してるエフェクトがLWFはエラー吐いて落ちたので自前で用意
	public CanvasGroup faderUI;
	/// <summary>
	/// Current fader opacity, kept between fades so the next fade starts from it.
	/// </summary>
	private float alphaVal;
	private bool m_isFadeIn;
	public void setRaycast(bool _isActive)
	{
		faderUI.blocksRaycasts = _isActive;
	}
	public void ResetAlpha(float _alpha)
	{
		alphaVal = _alpha;
		faderUI.alpha = alphaVal;
	}
	/// <summary>
	/// Applies the stored alpha before restarting, so a reversed fade continues from where the last
	/// one stopped; call ResetAlpha first to start from a fixed value.
	/// </summary>
	public void FadeInit(bool _isFadeIn)
	{
		m_isFadeIn = _isFadeIn;
		faderUI.alpha = alphaVal;
		base.StopCoroutine("Fade");
		base.StartCoroutine ("Fade");
	}
	/// <summary>
	/// Steps alpha by 0.08 per frame and clamps at the end. From 0, a fade-in takes 13 frames: 12
	/// steps reach 0.96 and the 13th clamps to 1.
	/// </summary>
	IEnumerator Fade()
	{
		bool isFade = true;
		while (isFade) 
		{
			if (m_isFadeIn) 
			{
				alphaVal += 0.08f;
				if (alphaVal >= 1f) 
				{
					alphaVal = 1f;
					isFade = false;
				}
			}
			else 
			{
				alphaVal -= 0.08f;
				if (alphaVal <= 0f) 
				{
					alphaVal = 0f;
					isFade = false;
				}
			}
			faderUI.alpha = alphaVal;
			yield return null;
		}
		Finish ();
		yield break;
	}
	/// <summary>
	/// Reports which direction finished so the listener can act after a fade in or a fade out.
	/// </summary>
	void Finish()
	{
		base.StopCoroutine ("Animation");

		if (this.FadeFinalizeEvent != null) 
		{
			this.FadeFinalizeEvent(m_isFadeIn);
		}
	}

	public void OnSpecialTimer()
	{
	}
}
