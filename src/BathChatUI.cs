/*
 * Runs a paged talk sequence from a JSON payload: TalkInit resets state, takes the "rival_talk" or
 * "staff_talk" list and copies its entries into TalkDict, one page each. Rival pages play through
 * the text animator in the message window. Staff pages either use that window (staff_type "1") or
 * spawn a speech balloon. Clicks are debounced for 0.3 seconds and advance NowTalkPage through
 * NextPage until the last page calls TalkFinish, which raises TalkEndEvent. LoadStaffIcons and
 * LoadRivalIcons preload bundles for distinct card ids and block paging while they run. The
 * no-listen button fades in or out and ends the talk early through Closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Brirezo;
using Brirezo.Components.UI;
using Brirezo.Services;
using Brirezo.Helpers;
using Or.Serialization;

public class BathChatUI : MonoBehaviour
{
    public GameObject MessageWindowRoot;
    public GameObject WindowIcon;
    public UnityEngine.UI.Image WindowIconImage;
    public Text WindowName;
    public Text WindowHonerName;
    public BathArrow WindowArrow;
    public Transform BaloonRoot;
    public GameObject BaloonObj;
    /// <summary>
    /// Incremented once per spawned balloon and passed to setPosType, so the first balloon gets 1;
    /// Reset returns it to 0.
    /// </summary>
    private int BaloonPosType = 0;
    /// <summary>
    /// One JSON entry per page, indexed by NowTalkPage; it is null after Reset until TalkInit fills
    /// it.
    /// </summary>
    private JsonDictionary[] TalkDict = null;
    /// <summary>
    /// Number of filled pages; NextPage finishes the talk once NowTalkPage reaches this value.
    /// </summary>
    private int TalkPages = 0;
    private int NowTalkPage = 0;
    /// <summary>
    /// Page last handed to PlayText; NextPage skips replaying a rival page when it equals
    /// NowTalkPage.
    /// </summary>
    private int PlayingPage = 0;
    /// <summary>
    /// Reset does not clear this, so it counts rival talks across sessions; from the second rival
    /// talk on, the received list is replaced by one built-in page.
    /// </summary>
    private int RivalTalkCount = 0;

    [SerializeField]
    private Button m_clickableArea;

    [SerializeField]
    private TextAnimator m_textAnimator;
    /// <summary>
    /// Raised with true by TalkFinish and by Closing.
    /// </summary>
    public event System.Action<bool> TalkEndEvent;
    /// <summary>
    /// Receives the page's face_type; it also gates the window icon and name updates in
    /// SetRivalMessageItem.
    /// </summary>
    public event System.Action<string> FaceTypeEvent;

    /// <summary>
    /// One-shot callback stored by PlayText and cleared after InvokeCompletePlayText runs it.
    /// </summary>
    private System.Action m_onCompletePlayText;

	public Button NoListenButton;
	public UnityEngine.UI.Image NoListenImage;
	public Sprite CEO_Image;

	public bool m_isIOS = false;

	private bool isRivalTalk = false;
	private bool isTalkInit = false;
	/// <summary>
	/// Click debounce flag, set by BTResetInit and cleared by BTResetFinalize after 0.3 seconds.
	/// </summary>
	private bool isClickBT = false;

    /// <summary>
    /// Balloon objects indexed by page number; allocated only when null and set back to null by
    /// BaloonDestroy.
    /// </summary>
    private GameObject[] Baloons;

	private string[] m_staffCardIds = null;
	private string[] m_rivalCardIds = null;

	private Sprite[] m_iconSprites = null;
    private Sprite[] m_damaged_iconSprites = null;

	private bool isIconLoading = false;
	private bool isRivalIconLoading = false;

	/// <summary>
	/// Guards most methods; Closing sets it and Reset clears it at its end.
	/// </summary>
	private bool isClosing = false;

	/// <summary>
	/// Loop condition shared by both fade coroutines; clearing it ends whichever fade is running.
	/// </summary>
	private bool isNoListenFade = false;

    public string text
    {
        get { return m_textAnimator.text; }
    }

	/// <summary>
	/// Must run before TalkInit, because it wires both button listeners; a second call would add a
	/// second listener to each button.
	/// </summary>
	public void Init(bool _isIOS = false)
	{
		m_isIOS = _isIOS;
		m_clickableArea.onClick.AddListener(OnClick);
		NoListenButton.onClick.AddListener(OnClickNoListen);
		Reset();
	}

	/// <summary>
	/// With isClosing set, the no-listen button fades out; otherwise it is hidden at once.
	/// RivalTalkCount and Baloons survive a reset.
	/// </summary>
	private void Reset()
	{
		m_textAnimator.Clear();
		m_clickableArea.gameObject.SetActive(false);
		if(!isClosing)
		{
			NoListenFadeOutInit(false);
		}
		else
		{
			NoListenFadeOutInit(true);
		}
		MessageWindowActive(false);

		TalkPages = 0;
		NowTalkPage = 0;
        PlayingPage = 0;
		TalkDict = null;

        isRivalTalk = false;
		isTalkInit = false;

		BaloonPosType = 0;

		isClosing = false;
	}

	public void TalkInit(JsonDictionary _talks = null)
	{
        Reset();
		m_clickableArea.gameObject.SetActive(true);

		if (_talks != null)
		{

			JsonCollection TempTalkDict = null;
            // When both keys are present, staff_talk wins, because it is checked second and clears
            // isRivalTalk.
            if (_talks.ContainsKey("rival_talk"))
            {
                TempTalkDict = (JsonCollection)_talks["rival_talk"];
                isRivalTalk = true;
            }
			if (_talks.ContainsKey("staff_talk"))
			{
				TempTalkDict = (JsonCollection)_talks["staff_talk"];
				// With staff_talk present, is_display_cancel must hold a bool or this cast throws.
				if((bool)_talks["is_display_cancel"])
				{
					NoListenFadeInInit();
				}
				else
				{
					NoListenFadeOutInit();
				}
                isRivalTalk = false;
			}

			if (TempTalkDict != null)
			{
				List<JsonDictionary> ListTalkDict = new List<JsonDictionary>();
				ListTalkDict = TempTalkDict.Select(a => (JsonDictionary)a).ToList();

				TalkDict = new JsonDictionary[ListTalkDict.Count];

                // After the first rival talk, only one built-in page is used and the received
                // entries are ignored, though TalkDict keeps the received length.
                if(isRivalTalk && RivalTalkCount > 0)
                {
                    TalkDict[0] = (JsonDictionary)get_rival_talk_after();
                    TalkPages++;
                }
                else
                {
                    foreach (JsonDictionary ListTalk in ListTalkDict)
                    {
                        TalkDict[TalkPages] = ListTalk;
                        TalkPages++;
                    }
                }
            }
		}

		if(isRivalTalk)
		{
			MessageWindowActive(true);
            // The first rival talk plays the received list and raises the count to 1, so the next
            // rival talk takes the built-in page.
            RivalTalkCount++;
            PlayText((string)TalkDict[0]["message"]);
		}
		else
		{
			// Sized from TalkPages only when no balloon array survives from an earlier talk.
			if (Baloons == null)
			{
				Baloons = new GameObject[TalkPages];
			}

			PlayStaffTalk();
		}

		isTalkInit = true;
	}

    private void MessageWindowActive(bool _isActive)
	{
		MessageWindowRoot.SetActive(_isActive);

        if(_isActive)
		{
			WindowArrow.Init(true);
		}
	}

    private void OnClick()
    {
		// Clicks are ignored while closing or before TalkInit has finished.
		if(isClosing)
		{
			return;
		}
		if(!isTalkInit)
		{
			return;
		}
		// Only the first click in each 0.3 second window passes.
		if(BTResetInit())
		{
			if(isRivalTalk)
			{
				// While a completion callback is pending, rival clicks do nothing.
				if(m_onCompletePlayText != null)
        		{
            	}
            	else
            	{
            		// A click during the text animation only skips to the full text, and the next
            		// click advances. Staff clicks advance at once.
            		if (m_textAnimator.isPlay)
            		{
                		m_textAnimator.Skip(() =>
                		{
                		});
                		return;
            		}
            		InvokeCompletePlayText();
            		NextPage();
            	}
			}
			else
			{
				NextPage();
			}
		}
    }

	private bool BTResetInit()
	{
		if (!isClickBT)
		{
			isClickBT = true;
			StopCoroutine("BTReset");
			// Started by name, so the string form of StopCoroutine can stop an earlier run before
			// restarting.
			StartCoroutine("BTReset");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds frame time until it reaches 0.3 seconds, about 18 frames at 60 fps, and then clears the
	/// debounce flag.
	/// </summary>
	private IEnumerator BTReset()
	{
		float timer = 0;
		bool isTimer = true;
		while(isTimer)
		{
			timer += Time.deltaTime;
			if(timer >= 0.3f)
			{
				timer = 0;
				isTimer = false;
			}
			yield return null;
		}
		BTResetFinalize();
	}

	private void BTResetFinalize()
	{
		StopCoroutine("BTReset");
		isClickBT = false;
	}

    private void NextPage()
    {
         if(isClosing)
        {
            return;
        }

        if(isRivalTalk)
        {
			// Paging waits while icon bundles are still loading.
			if(isRivalIconLoading)
			{
				return;
			}

			NowTalkPage++;
            // With 3 pages, a click on page 2 makes NowTalkPage 3, which ends the talk.
            if(NowTalkPage >= TalkPages)
            {
                TalkFinish();
            }
			else if(this.PlayingPage != NowTalkPage)
			{
                PlayText((string)TalkDict[NowTalkPage]["message"]);
			}
        }
        else
        {

			if(isIconLoading)
			{
				return;
			}

            NowTalkPage++;
            if(NowTalkPage >= TalkPages)
            {
                TalkFinish();
            }
            else
            {
                PlayStaffTalk();
            }
        }
    }

    private void PlayStaffTalk()
    {
        if(isClosing)
        {
            return;
        }
        // staff_type is compared as a string; only "1" uses the message window, and any other
        // value spawns a balloon.
        if((string)TalkDict[NowTalkPage]["staff_type"] == "1")
        {
            MessageWindowActive(true);
            PlayText((string)TalkDict[NowTalkPage]["message"]);
        }
        else
        {
            MessageWindowActive(false);
            makeBaloon();
        }
    }

    private void makeBaloon()
    {
        if(isClosing)
        {
            return;
        }

		string damageType = string.Empty;

        // Any is_damaged value other than "0" selects the damaged icon.
        if((string)TalkDict[NowTalkPage]["is_damaged"] != "0")
        {
			damageType = "damaged";
		}
    	else
        {
			damageType = "normal";
		}

		// The balloon is stored in its page's slot, so Baloons must be at least NowTalkPage + 1
		// long.
		Baloons[NowTalkPage] = GameObject.Instantiate(BaloonObj);
		Baloons[NowTalkPage].transform.SetParent(BaloonRoot);
		Baloons[NowTalkPage].GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;

		BathTalkBaloon Baloon = Baloons[NowTalkPage].GetComponent<BathTalkBaloon>();
		// card_id arrives as a string and is parsed to int here; a non-numeric value throws.
		Baloon.setIcon(int.Parse((string)TalkDict[NowTalkPage]["card_id"]), damageType);
		Baloon.setText((string)TalkDict[NowTalkPage]["message"]);
		Baloon.setFrame(int.Parse((string)TalkDict[NowTalkPage]["frame_type"]));

		BaloonPosType++;
		Baloon.setPosType(BaloonPosType);
		// Each new balloon moves every earlier balloon, shifting the stack up by one step.
		for (int i=0;i<=NowTalkPage;i++)
		{
			if(Baloons[i] != null)
			{
				Baloons[i].GetComponent<BathTalkBaloon>().Move();
			}
		}
    }

	private void BaloonDestroy()
	{
		if(Baloons != null)
		{
			foreach (GameObject Baloon in Baloons)
			{
				if(Baloon != null)
				{
					Baloon.GetComponent<BathTalkBaloon>().BaloonDestroy();
				}
			}
			Baloons = null;
		}
	}

    public void PlayText(string text, System.Action callbackOnce = null)
    {
        if(isClosing)
        {
            return;
        }

        // Recorded before SetRivalMessageItem, which reads the entry at NowTalkPage.
        PlayingPage = NowTalkPage;

		//レスポンスで受け取ったrivalの発言に応じた画像を表示する
		SetRivalMessageItem();

        m_onCompletePlayText = callbackOnce;

        // The animator's completion callback is empty; the stored callback runs only through
        // InvokeCompletePlayText.
        m_textAnimator.Play(text, () =>
        {
        });
    }

    private void InvokeCompletePlayText()
    {
        if (m_onCompletePlayText != null)
        {
            m_onCompletePlayText();
            m_onCompletePlayText = null;
        }
    }

    private void TalkFinish()
    {
        if(isClosing)
        {
            return;
        }		
		
		m_clickableArea.gameObject.SetActive(false);
		MessageWindowActive(false);
		NoListenFadeOutInit(true);
		// Balloons are destroyed only when TalkEndEvent has a subscriber.
		if(TalkEndEvent!=null)
		{
			TalkEndEvent(true);
			BaloonDestroy();
		}
    }

    private void SetRivalMessageItem()
    {
		if(isClosing)
		{
			return;
		}

        // Icon and name change only when FaceTypeEvent has a subscriber; face_type is optional per
        // page.
        if(FaceTypeEvent != null )
		{
			if(TalkDict[NowTalkPage].ContainsKey("face_type"))
			{
            	FaceTypeEvent((string)TalkDict[NowTalkPage]["face_type"]);
			}
			ChangeWindowIcon();
			ChangeWindowName();
			
        }
    }

    private void ChangeWindowIcon()
    {
        if(isClosing)
        {
            return;
        }

		string iconType = string.Empty;

        if((string)TalkDict[NowTalkPage]["is_damaged"] != "0")
        {
            iconType = "damaged";
        }
        else
        {
            iconType = "normal";
        }
		// Three card_id values are handled without loading: one shows CEO_Image, and the other two
		// hide the icon.
		if((string)TalkDict[NowTalkPage]["card_id"] == "21000100")
		{
			WindowIconImage.sprite = CEO_Image;
			WindowIcon.SetActive(true);
		}
		else if((string)TalkDict[NowTalkPage]["card_id"] == "20000108")
		{
			WindowIcon.SetActive(false);
		}
		else if((string)TalkDict[NowTalkPage]["card_id"] == "0")
		{
			WindowIcon.SetActive(false);
		}
        else
		{
			var assetLoadService = Or.DI.Container.Get<AssetLoadService>();
			// Other ids load a chat icon by card id and damage type from the asset bundles.
			WindowIconImage.sprite = assetLoadService.LoadBundleAsset<Sprite>(ImageHelper.GetCharaChatIconPath((int)TalkDict[NowTalkPage]["card_id"],iconType));
			WindowIcon.SetActive(true);
		}
    }

    private void ChangeWindowName()
    {
        WindowName.text = (string)TalkDict[NowTalkPage]["card_name"];
        WindowHonerName.text = (string)TalkDict[NowTalkPage]["honor_name"];
    }

    private void setStaffCardIds(List<string> _staffIds)
    {
        m_staffCardIds = new string[_staffIds.Count];
        int i = 0;
        foreach (string str in _staffIds)
        {
            m_staffCardIds[i] = str;
            i++;
        }
    }

	/// <summary>
	/// Loads "Characters/" plus each id in order, appending "_everyone" when m_isIOS is set. For
	/// example, ids {"5","7"} on iOS load "Characters/5_everyone" and then "Characters/7_everyone",
	/// one frame apart. An empty array loads nothing.
	/// </summary>
	public IEnumerator loadAssetStaffIcons(string[] _ids)
	{
		bool isLoading = true;
        int id = 0;

		if(_ids.Length > 0)
		{
			while(isLoading)
			{
				string loadPath = "Characters/" + _ids[id];

				if (m_isIOS)
				{
					loadPath += "_everyone";
				}
				yield return loadIconAsset(loadPath);

				id++;
				if (id >= _ids.Length)
				{
					isLoading = false;
				}
				yield return null;
			}
		}
		yield break;
	}


    private void setRivalCardIds(List<string> _rivalIds)
    {
        m_rivalCardIds = new string[_rivalIds.Count];
        int i = 0;
        foreach (string str in _rivalIds)
        {
            m_rivalCardIds[i] = str;
            i++;
        }
    }

	public IEnumerator loadAssetRivalIcons(string[] _ids)
	{
		bool isLoading = true;
        int id = 0;

		if(_ids.Length > 0)
		{
			while(isLoading)
			{
				string loadPath = "Characters/" + _ids[id];

				if (m_isIOS)
				{
					loadPath += "_everyone";
				}
				yield return loadIconAsset(loadPath);

				id++;
				if (id >= _ids.Length)
				{
					isLoading = false;
				}
				yield return null;
			}
		}
		yield break;
	}
	/// <summary>
	/// Waits until the bundle request reports done; the loaded asset is not handed back here.
	/// </summary>
	private IEnumerator loadIconAsset(string _path="")
	{
		var request = new ParallelRequest();
		request.LoadIndex();
		request.LoadBundleAsync(_path, null, false);
		request.Request();
		while (!request.isDone)
		{
			yield return null;
		}

		yield break;
	}

	public IEnumerator LoadStaffIcons(JsonDictionary _talks = null)
	{
		if (_talks != null)
		{

			// Blocks staff paging in NextPage until the loads finish.
			isIconLoading = true;
			JsonCollection TempTalkDict = null;
			if (_talks.ContainsKey("staff_talk"))
			{
				TempTalkDict = (JsonCollection)_talks["staff_talk"];
			}

			if (TempTalkDict != null)
			{
				List<JsonDictionary> ListTalkDict = new List<JsonDictionary>();
				ListTalkDict = TempTalkDict.Select(a => (JsonDictionary)a).ToList();

				List<string> CardIds = new List<string>();
				string CardIDs = string.Empty;
                foreach (JsonDictionary ListTalk in ListTalkDict)
               	{
	                // While isRivalTalk is set, no ids are collected.
	                if(isRivalTalk)
					{
					}
					else
					{
						bool isLoad = true;
						// Card ids are kept in first-seen order, without repeats.
						for(int i=0;i<CardIds.Count;i++)
						{
							if(CardIds[i] == (string)ListTalk["card_id"])
							{
								isLoad = false;
							}
						}
						if(isLoad)//キャラがかぶてないか
						{
							CardIDs = (string)ListTalk["card_id"];
							CardIds.Add(CardIDs);
						}
					}
	                // Counts every entry, repeats included, into TalkPages.
	                TalkPages++;
				}
            	setStaffCardIds(CardIds);
				if(m_staffCardIds != null)
				{
					StopCoroutine("loadAssetStaffIcons");
					yield return StartCoroutine(loadAssetStaffIcons(m_staffCardIds));
				}
			}
			
		}
		isIconLoading = false;
	}

	public IEnumerator LoadRivalIcons(JsonDictionary _talks = null)
	{
		if (_talks != null)
		{

			isRivalIconLoading = true;
			JsonCollection TempTalkDict = null;
			if (_talks.ContainsKey("rival_talk"))
			{
				TempTalkDict = (JsonCollection)_talks["rival_talk"];
			}

			if (TempTalkDict != null)
			{
				List<JsonDictionary> ListTalkDict = new List<JsonDictionary>();
				ListTalkDict = TempTalkDict.Select(a => (JsonDictionary)a).ToList();

				List<string> CardIds = new List<string>();
				string CardIDs = string.Empty;
                foreach (JsonDictionary ListTalk in ListTalkDict)
               	{
	                if(isRivalTalk)
					{

					}
					else
					{
						bool isLoad = true;
						for(int i=0;i<CardIds.Count;i++)
						{
							// An id is skipped when already collected or, once at least one id is
							// collected, when it is one of the two ids handled specially in
							// ChangeWindowIcon; the first entry is always collected.
							if(CardIds[i] == (string)ListTalk["card_id"] ||"21000100" == (string)ListTalk["card_id"] ||"20000108" == (string)ListTalk["card_id"] )
							{
								isLoad = false;
							}
						}
						if(isLoad)//キャラがかぶてないか
						{
							CardIDs = (string)ListTalk["card_id"];
							CardIds.Add(CardIDs);
						}
					}	
	                TalkPages++;
				}

            	setRivalCardIds(CardIds);
				if(m_rivalCardIds != null)
				{
					StopCoroutine("loadAssetRivalIcons");
					yield return StartCoroutine(loadAssetRivalIcons(m_rivalCardIds));
				}
			}
			
		}
		isRivalIconLoading = false;
	}

	public void Closing()
	{
		// Set before Reset so that Reset fades the no-listen button out; Reset then clears the
		// flag.
		isClosing = true;
		m_clickableArea.gameObject.SetActive(false);
		BaloonDestroy();
		Reset();
		// Raised without the null check that TalkFinish uses.
		TalkEndEvent(true);
	}

	public void OnClickNoListen()
	{
		Closing();
	}

	public void NoListenFadeOutInit(bool _isAction = true)
	{
        // With _isAction false, the button is hidden at once without fading.
        if (!_isAction)
        {   
			NoListenButton.interactable = false;
			NoListenButton.gameObject.SetActive(false);
			return;
        }
		isNoListenFade = true;
		NoListenButton.interactable = false;
		NoListenImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		StopCoroutine(NoListenFadeIn());
		StartCoroutine("NoListenFadeOut");
	}

	/// <summary>
	/// Steps alpha down by 0.1 per frame, about ten frames, clamps at 0, then hides the button.
	/// </summary>
	private IEnumerator NoListenFadeOut()
	{
		float alpha = 1.0f;
		while (isNoListenFade)
        {
			alpha -= 0.1f;
			if(alpha <= 0.0f)
			{
				alpha = 0.0f;
				isNoListenFade = false;
			}
			NoListenImage.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            yield return null;
        }
		NoListenFadeOutFinalize();
		yield break;
	}

	private void NoListenFadeOutFinalize()
	{
		StopCoroutine(NoListenFadeOut());
		NoListenButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// With _isAction false, the button is shown fully opaque and clickable at once.
	/// </summary>
	public void NoListenFadeInInit(bool _isAction = true)
	{
		if (!_isAction)
		{
			NoListenButton.gameObject.SetActive(true);	
			NoListenButton.interactable = true;
			NoListenImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            return;
		}
		isNoListenFade = true;
		NoListenButton.gameObject.SetActive(true);	
		// The button stays unclickable until NoListenFadeInFinalize runs after the fade.
		NoListenButton.interactable = false;
		NoListenImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		StopCoroutine("NoListenFadeOut");
		StartCoroutine(NoListenFadeIn());
	}

	/// <summary>
	/// Raises alpha by 0.1 per frame until it reaches 1, about ten frames, then makes the button
	/// clickable.
	/// </summary>
	private IEnumerator NoListenFadeIn()
	{
		float alpha = 0.0f;
		while (isNoListenFade)
        {
			alpha += 0.1f;
			if(alpha >= 1.0f)
			{
				alpha = 1.0f;
				isNoListenFade = false;
			}
			NoListenImage.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            yield return null;
        }
		NoListenFadeInFinalize();
		yield break;
	}

	private void NoListenFadeInFinalize()
	{
		NoListenImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		StopCoroutine(NoListenFadeIn());
        NoListenButton.interactable = true;
	}

	/// <summary>
	/// Picks one single-page entry by RivalTalkCount: 4 or less, 5 to 9, exactly 10, or above 10.
	/// For example, on the second rival talk the count is 1, so the first text is used.
	/// </summary>
	private JsonObject get_rival_talk_after()
    {
        string json = string.Empty;

        if(RivalTalkCount <= 4)
        {
            json = "{\"display_num\":1,\"card_id\":20000108,\"card_name\":\"ショウ・フジヤマ\",\"honor_name\":\"\",\"face_type\":0,\"is_damaged\":0,\"message\":\"もうお前と話すことはない\"}";
        }
        else if(RivalTalkCount <= 9)
        {
            json = "{\"display_num\":1,\"card_id\":20000108,\"card_name\":\"ショウ・フジヤマ\",\"honor_name\":\"\",\"face_type\":0,\"is_damaged\":0,\"message\":\"…話すことはないと言っているだろう\"}";
        }
        else if(RivalTalkCount == 10)
        {
            json = "{\"display_num\":1,\"card_id\":20000108,\"card_name\":\"ショウ・フジヤマ\",\"honor_name\":\"\",\"face_type\":2,\"is_damaged\":0,\"message\":\"しつこいぞ！\"}";
        }
        else
        {
            json = "{\"display_num\":1,\"card_id\":20000108,\"card_name\":\"ショウ・フジヤマ\",\"honor_name\":\"\",\"face_type\":1,\"is_damaged\":0,\"message\":\"…もういい、好きにしろ\"}";
        }
        return Json.Deserialize(json);
    }
}
