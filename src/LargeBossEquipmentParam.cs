/*
 * Shows one equipment's name, level, seven stat values and up to three effect labels, with an
 * optional animated level-up preview. setStatusParam fills the fixed text and records whether the
 * data has "effects" and "growth" keys. upArrowLWF reads those flags, so it must run after
 * setStatusParam. With the up effect on, upArrowLWF starts CrossChangeValtext, a coroutine that
 * keeps fading between current and grown values until it is stopped or replaced. Effect labels
 * made by one upArrowLWF call are destroyed by the next.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Views.Item;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class LargeBossEquipmentParam : MonoBehaviour {

	public Text text_equipment_name;
	public GameObject ItemIcon;
	/// <summary>
	/// texts_val, texts_upval and LvUpEffect share StatusParams order (0 attack … 6 critical), and
	/// the coroutine reads seven entries of each.
	/// </summary>
	public Text[] texts_val;
	public Text[] texts_upval;
	/// <summary>
	/// setStatusParam only ever sets these two flags to true.
	/// </summary>
	bool m_isGrowth = false;
	bool m_isEffects = false;
	public GameObject[] LvUpEffect;
	public GameObject efTexTitleObj;
	public GameObject efTextObj;
	public Text Lv_NowVal;
	public Text Lv_UpVal;
	public Or.UI.LWFPX lwfLvArrow;
	public GameObject Lv_LvUpRoot;
    /// <summary>
    /// Labels from the last upArrowLWF call; the next call destroys them.
    /// </summary>
    private GameObject [] efTex;
    /// <summary>
    /// Count of labels placed. It also picks each label's x position and sets how many labels the
    /// coroutine animates.
    /// </summary>
    int m_effectCount = 0;
	private const int m_effectCountLimit = 3;
	/// <summary>
	/// 2 selects the m_Xpositions2 spacing; any other value uses m_Xpositions.
	/// </summary>
	public int ParamsType = 1;
	/// <summary>
	/// X offsets of the first, second and third label: the second sits at 132, or 112 when
	/// ParamsType is 2, and all sit at y -27.
	/// </summary>
	float[] m_Xpositions = {0,132,264};
	float[] m_Xpositions2 = {0,112,234};

	/// <summary>
	/// Only the alpha of these tints changes during the animation.
	/// </summary>
	Color up_Val_Color = new Color(0.4f,0.975f,1f,1f);
	Color Val_Color = new Color(1f,1f,1f,1f);

	private Coroutine m_crossChangeCoroutine;

	/// <summary>
	/// Growth keys are matched against these names, and a name's position is its index into the
	/// text and effect arrays.
	/// </summary>
	public enum StatusParams{
		attack,
		defence,
		accuracy,
		evasion,
		mattack,
		mdefence,
		critical,
	}


	public bool getIsGrowth()
	{
		return m_isGrowth;

	}
	public bool getIsEffects()
	{
		return m_isEffects;
	}

	public void setStatusParam(Or.Serialization.JsonDictionary _equipment)
	{
		//ステータスUP
		LargeBossListItem item = ItemIcon.GetComponent<LargeBossListItem>();
		item.SetLargeBossEquipments(_equipment,false);

		text_equipment_name.text = (string)_equipment["equipment_name"];
		// Level is stored as a string. int.Parse throws on non-numeric text, and levels of 0 or
		// below show "-".
		int nowLevel = int.Parse((string)_equipment["equipment_level"]);
		if(nowLevel > 0)
		Lv_NowVal.text = (string)_equipment["equipment_level"];
		else
		Lv_NowVal.text = "-";	


        texts_val[0].text = (string)_equipment["attack"];
        texts_val[1].text = (string)_equipment["defence"];
        texts_val[2].text = (string)_equipment["accuracy"];
        texts_val[3].text = (string)_equipment["evasion"];
        texts_val[4].text = (string)_equipment["mattack"];
        texts_val[5].text = (string)_equipment["mdefence"];
        texts_val[6].text = (string)_equipment["critical"];


		// Every up value is hidden here; upArrowLWF shows only those named in growth.
		for(int i = 0 ; i < texts_upval.Length; i++)
		{
			texts_upval[i].gameObject.SetActive(false);
		}


		// Only the keys' presence is checked, so a null "effects" still sets the flag; upArrowLWF
		// checks for null separately.
		foreach ( KeyValuePair < string ,   JsonObject > pair in _equipment ) 
		{	
			///効果数
			 if (pair.Key == "effects")
                m_isEffects = true;

            if (pair.Key == "growth")
                m_isGrowth = true;
		}

	}
	/// <summary>
	/// Parents a label under the effect title, places it by m_effectCount and advances the count.
	/// The count must be below 3 on entry or the position arrays overflow.
	/// </summary>
	private void setEFtextobj(GameObject _obj)
	{

		efTexTitleObj.SetActive(true);
		// GetComponentInChildren checks the object itself before its children.
		RectTransform efrect = _obj.GetComponentInChildren<RectTransform>();
		_obj.transform.SetParent(efTexTitleObj.transform);
		if(ParamsType == 2)
		{
			efrect.anchoredPosition3D = new Vector3(0+m_Xpositions2[m_effectCount],-27,0);
		}else
		{
			efrect.anchoredPosition3D = new Vector3(0+m_Xpositions[m_effectCount],-27,0);
		}
		m_effectCount++;
	}

	public void upArrowLWF(Or.Serialization.JsonDictionary _equipment,bool _isUpEffect)
	{
		//ステータスUP効果
		if(m_isEffects && _equipment.ContainsKey("effects") && _equipment["effects"] != null)
		{
			Or.Serialization.JsonDictionary effect = (Or.Serialization.JsonDictionary)_equipment["effects"];
			if(efTex != null)
			{
				foreach(GameObject oldTex in efTex)
				{
					if(oldTex != null)
					Destroy(oldTex);
				}
			}
			// Three slots, matching m_effectCountLimit.
			efTex = new GameObject[m_effectCountLimit];

            if (effect != null)
            {
				m_effectCount = 0;

                foreach (var pair in effect)
                {
					// Only these eight keys make labels; other keys are skipped and don't count
					// toward the limit.
					if( 
						pair.Key == "str" ||
						pair.Key == "inte" ||
						pair.Key == "vit" ||
						pair.Key == "pie" ||
						pair.Key == "agi" ||
						pair.Key == "dex" ||
						pair.Key == "luk" ||
						pair.Key == "max_hp"
					)
					{
					efTex[m_effectCount] = Instantiate(efTextObj) as GameObject;
					int growthNum = 0;

					// With the up effect on, growthNum is the growth value under the same key. For
					// effects str 10 and growth str 3 this gives Init("str", 10, 3, true). A
					// missing or zero growth turns isSet off.
					bool isSet = _isUpEffect;

					if(isSet)
					if(_equipment.ContainsKey("growth") && _equipment["growth"] != null)
						{
							Or.Serialization.JsonDictionary growth = (Or.Serialization.JsonDictionary)_equipment["growth"];
							foreach (var growthpair in growth)
							{
								if(growthpair.Key == pair.Key)
								growthNum = (int)growthpair.Value;
							}
						}

					//装備成長なしの場合
					if(growthNum <= 0) isSet = false;

					efTex[m_effectCount].GetComponent<efTextVal>().Init(pair.Key,(int)pair.Value,growthNum,isSet);
					
					setEFtextobj(efTex[m_effectCount]);
					}
					// Stops once three labels exist; the check runs after every key, skipped ones
					// included.
					if(m_effectCount >= m_effectCountLimit)
					break;
                }
            }
		}

	
		//LvUP演出
		if(m_isGrowth && _isUpEffect == true)
		{
			if(_equipment.ContainsKey("growth") && _equipment["growth"] != null)
			{
				Or.Serialization.JsonDictionary growth = (Or.Serialization.JsonDictionary)_equipment["growth"];
				if (growth != null)
				{
					Lv_LvUpRoot.SetActive(true);
					// Growth must hold "level" as a string.
					Lv_UpVal.text = (string)growth["level"];
					lwfLvArrow.Init();
					// For each growth key, the inner loop finds its StatusParams position.
					// "defence" gives counter 1 and shows LvUpEffect[1] and texts_upval[1]; keys
					// such as "level" match nothing.
					foreach (var pair in growth)
					{
					
						int counter = 0;
						foreach ( string val in System.Enum.GetNames( typeof( StatusParams ) ) )
						{
							if(pair.Key == val)
							{
							LvUpEffect[counter].SetActive(true);

							texts_upval[counter].gameObject.SetActive(true);
							texts_upval[counter].text = 
							(string)growth[val];
							}
							counter++;
						}
					}
					
				}
			}


		}else{
			Lv_LvUpRoot.SetActive(false);
		}

		if(_isUpEffect)
		{
			// Stopping the old coroutine first keeps a single animation driving the texts.
			if(m_crossChangeCoroutine != null)
			StopCoroutine(m_crossChangeCoroutine);
			m_crossChangeCoroutine = StartCoroutine(CrossChangeValtext());	
		}else{
			Lv_LvUpRoot.SetActive(false);	
		}
	}

    /// <summary>
    /// Starts with current values opaque and up values hidden, then waits 0.5 s. offset grows by
    /// 0.01 each frame and is added to the alphas cumulatively, so the fade speeds up: after 14
    /// frames the alphas have moved 1.05 and are clamped. A phase ends when offset reaches 1.0,
    /// about 100 frames, then waits 1.5 s and fades back the other way. isAnimation is never
    /// cleared, so the loop runs until stopped.
    /// </summary>
    IEnumerator CrossChangeValtext()
    {
		float upVal_alpha = 0.0f;
		float Val_alpha = 1.0f;
		float offset = 0;
		float waitTime = 0.5f;
		bool isAnimation = true;
		bool isCrossChange = false;
		bool isUpValMode = false;

		//初回逆完了表示を防ぐためのやつ
		bool ArrowEnable = isUpValMode;

		efTextVal[] eft = null;
		if(m_effectCount > 0)
		{
            eft = new efTextVal[m_effectCount];

			for(int i = 0; i < m_effectCount;i++)
			{
				eft[i] = efTex[i].GetComponent<efTextVal>();
				eft[i].UpArrowEnable(ArrowEnable);
				if(eft[i].getIsGrowth() == true)
				eft[i].ColorValueChange(Val_alpha,upVal_alpha);
			}
		}

		// Seven is the StatusParams count.
		for(int i = 0; i < 7; i++)
		{
			if(texts_upval[i].IsActive())
			{
			LvUpEffect[i].SetActive(ArrowEnable);
			ColorValueChange(texts_upval[i],upVal_alpha,up_Val_Color);
			ColorValueChange(texts_val[i],Val_alpha,Val_Color);
			}
		}

		while(isAnimation)
		{

			if(isCrossChange)
			{
                offset += 0.01f;
				if(!isUpValMode)
				{
					upVal_alpha += offset;
					Val_alpha -= offset;
					// Arrows appear when the up values pass half opacity, 10 frames into the fade
					// (0.55).
					if(upVal_alpha >= 0.5f)
					ArrowEnable = true;
				}else{
					upVal_alpha -= offset;
					Val_alpha += offset;
					if(upVal_alpha <= 0.5f)
					ArrowEnable = false;
				}
				
				if(Val_alpha <= 0.0f)
				Val_alpha = 0.0f;

				if(upVal_alpha <= 0.0f)
				upVal_alpha = 0.0f;

				if(Val_alpha >= 1.0f)
				Val_alpha = 1.0f;

				if(upVal_alpha >= 1.0f)
				upVal_alpha = 1.0f;

				// Flips direction and shows arrows exactly while up values are the ones showing.
				if(offset >= 1.0f)
				{		
					offset = 1.0f;
					isCrossChange = false;
					waitTime = 1.5f;
					if(isUpValMode)
					{
						isUpValMode = false;
						ArrowEnable = false;
                    }else{
						isUpValMode = true;
						ArrowEnable = true;
					}
						
				}

				if(m_effectCount > 0)
				foreach(efTextVal tet in eft)
				{
					if(tet != null && tet.getIsGrowth() == true)
					{
					tet.UpArrowEnable(ArrowEnable);
					tet.ColorValueChange(Val_alpha,upVal_alpha);
					}
				}

				for(int i = 0; i < 7; i++)
				{
					if(texts_upval[i].IsActive())
					{
					LvUpEffect[i].SetActive(ArrowEnable);
					ColorValueChange(texts_upval[i],upVal_alpha,up_Val_Color);
					ColorValueChange(texts_val[i],Val_alpha,Val_Color);
					}
				}

			}else{
				// The pause counts down in real frame time.
				waitTime -= Time.deltaTime;

				if(waitTime <= 0.0f)
				{
				offset = 0.0f;
				isCrossChange = true;
				}
			}
			
			yield return null;
		}
    }
	
	/// <summary>
	/// Keeps the given colour's RGB and replaces only its alpha.
	/// </summary>
	public void ColorValueChange(Text _text, float Val_alpha,Color textColor)
	{
		_text.color = new Color (textColor.r, textColor.g,textColor.b,Val_alpha);
	}
}
