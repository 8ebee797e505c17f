/*
 * The result panel for a finished piece of equipment. WindowClear empties it and zeroes the effect
 * values, and setWindowParams fills in the name, the two skills, seven base stats, up to three
 * stat-bonus rows, the job icon and the item icon. Callers can then feed per-stat differences and
 * arrow states. StartSwich runs a coroutine that alternates each improved base stat between its
 * value and its difference.
 */
using System.Collections;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Or.UI;
using Brirezo;
using Brirezo.Components;
using Brirezo.Helpers;

/// <summary>
/// Fin equipment.
/// </summary>
public class FinishEquipment : MonoBehaviour
{
	public GameObject ItemIconObj;
	public Image ItemIconImage;
	public ImageLazyLoader ItemIcon;
	public Text text_ItemName;
	public GameObject StandardPropertys; //ddファイナルエクイップ用　基礎ステータス
	public Text[] StandardValues; //ddファイナルエクイップ用　基礎ステータス
	public LWFPX[] StandardParam_ArrowLwfs; //Finalスキル用パラメーター比較用　矢印
	public JobIcon jobIconObj;
	public GameObject efTextObj;
	public GameObject effectPropertys; //効果
	public GameObject effectTitle;
	public Text text_SkillName_1;
	public Text text_SkillName_2;
	public GameObject Skills;
	public Sprite[] SkillIcons;
	public Image SkillIconImage_1;
	public Image SkillIconImage_2;

	/// <summary>
	/// Seven base stats in the order attack, defence, mattack, mdefence, accuracy, evasion,
	/// critical; the differential array uses the same indices.
	/// </summary>
	int[] standardParams;
	int[] standard_differentialParams;

	/// <summary>
	/// Eight bonus slots in the order str, inte, vit, pie, agi, dex, luk, max_hp. This order
	/// differs from the enum order used by the row sprites.
	/// </summary>
	int[] effectValues;

	public int getStandardParam(int _id){
		return standardParams[_id];
	}

	public int getEffectParam(int _id){
		return effectValues[_id];
	}

	#region util


	/// <summary>
	/// effectValues is allocated only here, so this must run before setWindowParams when the record
	/// has stat effects.
	/// </summary>
	public void WindowClear ()
	{
		ItemIconImage.sprite = null;
		ItemIconObj.SetActive(false);
		text_ItemName.text = string.Empty;
		text_SkillName_1.text = string.Empty;
		text_SkillName_2.text = string.Empty;
		Skills.SetActive(false);

		//効果値クリア
		effectValues = new int[] {0, 0, 0, 0, 0, 0, 0, 0 };

		//基礎パラメータ０
		for (int i = 0; i < StandardValues.Length; i++) {
			StandardValues [i].text = string.Empty;
		}
		StandardPropertys.SetActive (false);

		jobIconObj.gameObject.SetActive(false);
		effectTitle.SetActive(false);
	}

	public void setWindowParams(JsonDictionary _selectedItem){
		text_ItemName.text = (string)_selectedItem["equipment_name"];

		Skills.SetActive(true);
		text_SkillName_1.text = (string)_selectedItem["front_skill"]["skill_name"];
		text_SkillName_2.text = (string)_selectedItem["back_skill"]["skill_name"];

		int skillAt_1 = (int)_selectedItem["front_skill"]["attribute"];
		// The skill attribute is 1-based into SkillIcons, e.g. attribute 2 uses SkillIcons[1].
		// Zero or below hides the icon with a fully transparent colour.
		if(skillAt_1 > 0){
			SkillIconImage_1.sprite = SkillIcons[skillAt_1-1];
		}else{
			SkillIconImage_1.color = new Color(0f,0f,0f,0f);
		}

		int skillAt_2 = (int)_selectedItem["back_skill"]["attribute"];
		if(skillAt_2 > 0){
			SkillIconImage_2.sprite = SkillIcons[skillAt_2-1];
		}else{
			SkillIconImage_2.color = new Color(0f,0f,0f,0f);
		}

		StandardPropertys.SetActive(true);
		standardParams = new int[7];
		standard_differentialParams = new int[7];
		standardParams [0] = int.Parse ((string)_selectedItem ["attack"]);
		standardParams [1] = int.Parse ((string)_selectedItem ["defence"]);
		standardParams [2] = int.Parse ((string)_selectedItem ["mattack"]);
		standardParams [3] = int.Parse ((string)_selectedItem ["mdefence"]);
		standardParams [4] = int.Parse ((string)_selectedItem ["accuracy"]);
		standardParams [5] = int.Parse ((string)_selectedItem ["evasion"]);
		standardParams [6] = int.Parse ((string)_selectedItem ["critical"]);

		// StandardValues may not hold more than seven labels, since standardParams has seven
		// entries.
		for (int i = 0; i < StandardValues.Length; i++) {
			StandardValues [i].text = standardParams [i].ToString ();
		}

		// Old bonus rows are removed before new ones are added.
		clearEFtextobj ();
		setEFtextobj (_selectedItem);

		jobIconObj.gameObject.SetActive(true);
		jobIconObj.Initialize((int)_selectedItem["job_id"]);

		ItemIconObj.SetActive(true);
		ItemIconImage.sprite = null;
		ItemIcon.Load(ImageHelper.GetEquipmentIconPath((int)_selectedItem["icon_id"]), -1.0f, false);

	}
		
	void setEFtextobj (JsonDictionary _selectedItem)
	{
		// At most efCount rows are built. Keys outside the eight stat names are skipped without
		// using a slot.
		int efCount = 3;
		int j = 0;
		bool isEffectParams = false;
		// Scans every key to see whether "effects" is present, so that missing-key lookups are
		// avoided.
		foreach (var item in _selectedItem) {
			if (item.Key == "effects") {
				isEffectParams = true;
			}
		}

		if (isEffectParams && _selectedItem ["effects"] != null) {
			JsonDictionary  effectObj = null;
			effectObj = (JsonDictionary)_selectedItem ["effects"];
			GameObject[] gO = null;
			gO = new GameObject[efCount];

			if (effectObj != null) {
				j = 0;
				foreach (var item in effectObj) {
					if (item.Key == "str" ||
					    item.Key == "inte" ||
					    item.Key == "vit" ||
					    item.Key == "pie" ||
					    item.Key == "agi" ||
					    item.Key == "dex" ||
					    item.Key == "luk" ||
					    item.Key == "max_hp") {
						gO [j] = Instantiate (efTextObj) as GameObject;

						if (item.Key == "str")
							effectValues [0] = (int)item.Value;
						if (item.Key == "inte")
							effectValues [1] = (int)item.Value;
						if (item.Key == "vit")
							effectValues [2] = (int)item.Value;
						if (item.Key == "pie")
							effectValues [3] = (int)item.Value;
						if (item.Key == "agi")
							effectValues [4] = (int)item.Value;
						if (item.Key == "dex")
							effectValues [5] = (int)item.Value;
						if (item.Key == "luk")
							effectValues [6] = (int)item.Value;
						if (item.Key == "max_hp")
							effectValues [7] = (int)item.Value;

						bool Up_Val = false;
						bool Effect = false;
						// Rows are created with no change value and no effect, so they show only
						// the stat sprite and "+value".
						gO [j].GetComponent<Event17072801efTextVal> ().Init (item.Key, (int)item.Value, 0, Up_Val, Effect);
						gO [j].transform.SetParent (effectPropertys.transform);
						j++;
						effectTitle.SetActive (true);
					}
					// Stops once three rows exist; any later stats are neither shown nor stored in
					// effectValues.
					if (j >= efCount) {
						break;
					}
				}
			}
		}
	}



	void clearEFtextobj ()
	{
		// Unity's Destroy takes effect at the end of the frame, so the old children are still
		// present when setEFtextobj adds the new rows.
		foreach (Transform n in effectPropertys.transform) {
			Destroy (n.gameObject);
		}
	}

	/**
	 * 基礎パラメーター矢印表示
	 * */
	public void setStandardParamArrow(int _id,int _ArrowStatus){
		Debug.Log ("setStandardParamArrow || _id : " + _id + " | _ArrowStatus : " + _ArrowStatus);
		string str = string.Empty;
		if (_ArrowStatus == 1) {
			str = "upMC";
		} else if (_ArrowStatus == 2) {
			str = "downMC";
		}
		if (str != string.Empty) {
			StandardParam_ArrowLwfs [_id].setMovieClipName (str);
			StandardParam_ArrowLwfs [_id].Init ();
		}
	}

	/**
	 * 基礎パラメーター差分値設定
	 * */
	public void setStandardParam_differential(int _id,int _val){
		standard_differentialParams [_id] = _val;

		Debug.Log ("differential_val : " + _val);
	}

	public void StartSwich(){
		// The coroutine is stopped by name before it is started by name, so repeated calls keep a
		// single blinking loop.
		StopCoroutine("StandardParam_DiffChange");
		StartCoroutine("StandardParam_DiffChange");
	}

	/// <summary>
	/// Every 1.5 seconds, each stat with a positive difference swaps between its difference in cyan
	/// and its base value in white; the first swap shows the difference. The loop has no exit, so
	/// it runs until it is stopped or the object is disabled.
	/// </summary>
	private IEnumerator StandardParam_DiffChange(){
		bool isDiffChange = true;
		float timer = 0f;
		float changeTime = 1.5f;
		bool isSwich_DifferentialParam = false;
		while (isDiffChange) {
			timer += Time.deltaTime;
			if(timer > changeTime){
				timer = 0f;
				for(int i = 0; i < 7; i++){
					if(standard_differentialParams[i] > 0){
						if(isSwich_DifferentialParam){
							StandardValues [i].text = getStandardParam (i).ToString ();
							StandardValues[i].color = Color.white;
						}else{
							StandardValues [i].text = standard_differentialParams [i].ToString ();
							StandardValues[i].color = new Color(0.4f,0.9f,1f,1f);
						}
					}
				}

				if(isSwich_DifferentialParam){
					isSwich_DifferentialParam = false;
				}else{
					isSwich_DifferentialParam = true;
				}
			}
			yield return null;
		}
	}
	#endregion
}
