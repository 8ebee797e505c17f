/*
 * One baking slot. It shows a locked, empty or loaded state from m_is_open and m_material, and
 * counts the remaining time down in a coroutine whose speed follows m_firePower. Three predicates
 * classify the slot as empty, finished or still baking. Init sets the full state and then
 * refreshes the counter, the icon and the skip button in that order, while setFireLv changes the
 * speed of a countdown already running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using Or.UI;
using Brirezo;
using Brirezo.Helpers;
using Brirezo.Components;

public class GrillItem : MonoBehaviour {

	/// <summary>
	/// Values index CountFrameSprites.
	/// </summary>
	private enum CountFrameState
	{
		NoSet,  //焼き窯未選択　矢印非表示
		Set		//焼き窯選択中　矢印表示
	}

	/// <summary>
	/// Values index BakeSkipButtonImages.
	/// </summary>
	private enum SkipButtonState
	{
		NoSet,  //スキップボタンTEXT：空欄
		Off,	//スキップボタンTEXT：OFF
		On,		//スキップボタンTEXT：ON
		End		//スキップボタンTEXT：End
	}

	/// <summary>
	/// Compared against the int m_grill_type to choose the icon source.
	/// </summary>
	private enum GrillType{
		Item,
		Equipment,
		MagicStone
	}

	public GrillItem_buttonSet GrillButton;
	public GameObject RockedImage;
	public GameObject NosetIconImage;
	public GameObject IconImage;
	public GameObject NewIcon;
	public GameObject StoneIcon;
	public Text text_BakeCounter;

	public Sprite[] BakeSkipButtonImages;
	public SpriteRenderer BakeSkipButtonImage;
	public string m_display_at = string.Empty;

	public LWFPX fireIconLwf;
	public GameObject fireIconLwfObj;
	public LWFPX completeLwf;
	public GameObject completeLwfObj;

	public Sprite[] CountFrameSprites;
	public SpriteRenderer CountFrameImage;

	public int m_grill_id;
	public int m_grill_type;
	public bool m_is_open;
	public int m_rest_time_sec_master;
	public JsonDictionary m_material;
	public int m_need_baked_count;

	/// <summary>
	/// The live countdown, copied from m_rest_time_sec_master in setRestTime and lowered by the
	/// coroutine.
	/// </summary>
	private int m_rest_time_sec;

	private int m_fireLV = 5;
	private int m_firePower = 5;

	/**
	 * 開いている焼き窯なら押せる
	 * */
	public bool isItemWindowOpen ()
	{
		bool _isOpen = false;
		if (m_is_open) {
			if (m_material == null && getBakeCount() <= 0) {
				_isOpen = true;
			}
		}
		return _isOpen;
	}

	public bool isItemBakeComplete ()
	{
		bool _isComp = false;
		if (m_is_open) {
			if (m_material != null && getBakeCount() <= 0) {
				_isComp = true;
			}
		}
		return _isComp;
	}

	public bool isItemBakeSkip ()
	{
		bool _isSkip = false;
		if (m_is_open) {
			if (m_material != null && getBakeCount() > 0) {
				_isSkip = true;
			}
		}
		return _isSkip;
	}

	public void Init_Rocked (int _grill_id, bool _is_open, int _need_baked_count, string _display_at, int _firePower, int _fire_lv, int _TimeLeftSecCount)
	{
		m_grill_id = _grill_id;
		m_need_baked_count = _need_baked_count;
		m_display_at = _display_at;

		m_firePower = _firePower;
		m_fireLV = _fire_lv;

		setItemIcon ();
		// Passing false blanks the counter without starting a countdown.
		setRestTime (false);
		setSkipButton ();
	}

	public void Init (int _grill_id, int _grill_type, bool _is_open, int _rest_time_sec, JsonDictionary _material, int _firePower, int _fire_lv, int _TimeLeftSecCount)
	{
		Debug.Log ("GrillItem Init");
		m_grill_id = _grill_id;
		m_grill_type = _grill_type;
		m_is_open = _is_open;

		m_firePower = _firePower;
		m_fireLV = _fire_lv;

		m_material = _material;
		m_rest_time_sec_master = _rest_time_sec;

		// This runs before setSkipButton because the choice between End and Off reads the
		// m_rest_time_sec that it sets.
		setRestTime (true);
		setItemIcon ();
		setSkipButton ();
	}

	void setItemIcon ()
	{
		if (m_is_open) {
			if (m_material != null) {
				RockedImage.SetActive (false);
				NosetIconImage.SetActive (false);
				StoneIcon.SetActive (false);
				IconImage.SetActive (false);

				var itemIcon = IconImage.GetComponent<spriteLazyLoader> ();
				int imageid = 0;
				// Items load from "image_id" and equipment from "icon_id"; magic stones show the
				// fixed StoneIcon instead.
				switch (m_grill_type) {

				case (int)GrillType.Item:
					IconImage.SetActive (true);
					imageid = (int)m_material["image_id"];
					itemIcon.Load(ImageHelper.GetItemIconPath(imageid), -1.0f, false);
					Debug.Log(m_material["item_name"]);

					break;
				case (int)GrillType.Equipment:
					IconImage.SetActive (true);
					imageid = (int)m_material["icon_id"];
					itemIcon.Load (ImageHelper.GetEquipmentIconPath (imageid), -1.0f, false);

					Debug.Log(m_material["equipment_name"]);
					break;
				case (int)GrillType.MagicStone:
					StoneIcon.SetActive (true);
					IconImage.SetActive (false);
					break;
				}

				fireIconLwf.Init ();
				CountFrameImage.sprite = CountFrameSprites [(int)CountFrameState.Set];
			} else {
				RockedImage.SetActive (false);
				NosetIconImage.SetActive (true);
				IconImage.SetActive (false);
				StoneIcon.SetActive (false);
				CountFrameImage.sprite = CountFrameSprites [(int)CountFrameState.NoSet];
			}
		} else {
			RockedImage.SetActive (true);
			NosetIconImage.SetActive (false);
			IconImage.SetActive (false);
			StoneIcon.SetActive (false);
			CountFrameImage.sprite = CountFrameSprites [(int)CountFrameState.NoSet];
		}
	}

	void setSkipButton ()
	{
		if (m_is_open) {
			if (m_material != null) {
				// A loaded slot with no time left shows End and plays the completion animation.
				if (m_rest_time_sec <= 0) {
					BakeSkipButtonImage.sprite = BakeSkipButtonImages [(int)SkipButtonState.End];
					completeLwf.Init ();
				} else {
					BakeSkipButtonImage.sprite = BakeSkipButtonImages [(int)SkipButtonState.Off];
				}
			} else {
				BakeSkipButtonImage.sprite = BakeSkipButtonImages [(int)SkipButtonState.NoSet];
			}
		} else {
			BakeSkipButtonImage.sprite = BakeSkipButtonImages [(int)SkipButtonState.NoSet];
		}
	}

	public int getBakeCount ()
	{
		return m_rest_time_sec;
	}

	void setRestTime (bool _isOpen)
	{
		if (_isOpen) {
			m_rest_time_sec = m_rest_time_sec_master;
			// A positive time starts the countdown; zero shows "0" if loaded, or nothing if empty.
			if (m_rest_time_sec_master > 0) {
				text_BakeCounter.text = m_rest_time_sec_master.ToString ();
				RestTimeCountDownInit ();
			} else {
				if (m_material != null) {
					text_BakeCounter.text = "0";
				} else {
					text_BakeCounter.text = string.Empty;
				}
			}
		} else {			//つ焼窯まだ開放されてません
			text_BakeCounter.text = string.Empty;
		}
	}

	#region RestTimeCountDown

	void RestTimeCountDownInit ()
	{
		StopCoroutine ("RestTimeCountDown");
		StartCoroutine ("RestTimeCountDown");
	}

	/// <summary>
	/// One unit is removed every 1 / m_firePower seconds, but only while m_rest_time_sec stays at
	/// or above OneTimeLimit. That limit is re-based to m_rest_time_sec - m_firePower about once a
	/// second, and only when sec is zero, which caps each second's drop. E.g. power 5 ticks every
	/// 0.2 s and, from 100, sets the limit to 95. A fire level of 0 pauses the count, and a power
	/// of 0 makes secLimit infinite, so no tick occurs.
	/// </summary>
	IEnumerator RestTimeCountDown ()
	{
		Debug.Log ("RestTimeCountDown");
		bool isCountDown = true;
		float sec = 0f;

		float OneSec = 1f;
		float sec_OneSec = 0f;

		int OneTimeLimit = m_rest_time_sec - m_firePower;

		while (isCountDown) {
			float secLimit = 1f;
			// Recomputed every frame, so setFireLv changes the speed of a countdown already
			// running.
			secLimit = OneSec / ((float)m_firePower);

			sec_OneSec += Time.deltaTime;
			if (sec_OneSec >= OneSec && sec <= 0f) {
				sec_OneSec = 0f;
				OneTimeLimit = m_rest_time_sec - m_firePower;
				if (OneTimeLimit <= 0) {
					OneTimeLimit = 0;
				}
			}

			if (m_rest_time_sec >= OneTimeLimit && m_fireLV > 0) {
				sec += Time.deltaTime;

				if (sec >= secLimit) {
					sec = 0f;
					m_rest_time_sec--;
					// At zero the loop ends, shows "0" and plays the completion animation.
					if (m_rest_time_sec <= 0) {
						m_rest_time_sec = 0;
						isCountDown = false;
						text_BakeCounter.text = "0";
						completeLwf.Init ();
					} else {
						text_BakeCounter.text = getBakeCount ().ToString ();
					}
				}
			}
			yield return null;
		}
	}

	void FireIconDestroy ()
	{
		Destroy (fireIconLwfObj);
	}

	public void setFireLv (int _firePower, int _fireLV, int _TimeLeftSecCount)
	{
		m_firePower = _firePower;
		m_fireLV = _fireLV;
	}

	#endregion
}
