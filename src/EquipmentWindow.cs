/*
 * Fills an equipment detail panel from one JSON item. WindowClear blanks and hides every section
 * and rebinds the description toggle. setWindowParams writes the name, both skill names, the
 * description and seven stat strings, rebuilds the effect rows, then shows the job icon and starts
 * loading the item icon. The description panel starts hidden after either call and flips with each
 * tap. Effect rows are clones of efTextObj placed under effectPropertys and are destroyed before
 * each rebuild.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Or.Serialization;
using Or.DI;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Views;
using Brirezo.Components;

public class EquipmentWindow : MonoBehaviour {

	public GameObject ItemIconObj;
	public Image ItemIconImage;
	public ImageLazyLoader ItemIcon;
	
	public Text text_ItemName;

	private bool isDescription = false;
	public Button descriptionButton;
	public GameObject descriptionWindow;
	public Text text_description;
	
	public Text text_SkillName_1;
	public Text text_SkillName_2;
	public GameObject Skills;
	
	public GameObject StandardPropertys;
	public Text[] StandardValues;
	
	public JobIcon jobIconObj; 

    public GameObject efTextObj;
    public GameObject effectPropertys;

    //装備編成ウィンドウ表示内容をクリア.
    public void WindowClear()
    {

        ItemIconImage.sprite = null;
        ItemIconObj.SetActive(false);

		text_ItemName.text = string.Empty;

		text_SkillName_1.text = string.Empty;
		text_SkillName_2.text = string.Empty;
		Skills.SetActive(false);
	
		for(int i = 0; i < StandardValues.Length; i++)
		{
			StandardValues[i].text = string.Empty;
		}
		StandardPropertys.SetActive(false);

		jobIconObj.gameObject.SetActive(false);

		isDescription = false;
		text_description.text = string.Empty;
		descriptionWindow.SetActive(false);
		// Replaces the listener on every call, so repeated clears still make one tap toggle the
		// description once.
		descriptionButton.onClick.RemoveListener(OnclickDescriptionButton);
		descriptionButton.onClick.AddListener(OnclickDescriptionButton);
		descriptionButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// 装備編成ウィンドウにAPIから受け取った情報を表示させる.
    /// </summary>
    /// <param name="_selectedItem">選択された装備.</param>
	public void setWindowParams(JsonDictionary _selectedItem)
    {
        // 名称
        text_ItemName.text = (string)_selectedItem["equipment_name"];
		
		// スキル
		Skills.SetActive(true);
        // front_skill and back_skill are nested dictionaries, and each must hold a skill_name.
        text_SkillName_1.text = (string)_selectedItem["front_skill"]["skill_name"];
        text_SkillName_2.text = (string)_selectedItem["back_skill"]["skill_name"];
		
		// 説明文
        text_description.text = (string)_selectedItem["description"];
		// A new selection always opens with the description closed, even if it was open for the
		// previous item.
		isDescription = false;
		descriptionWindow.SetActive(false);
		descriptionButton.gameObject.SetActive(true);
		
		// ステ
		StandardPropertys.SetActive(true);
        // The stats map to StandardValues[0..6] in the order attack, defence, mattack, mdefence,
        // accuracy, evasion, critical. The loop runs over StandardValues.Length, so the inspector
        // array sets how many are shown.
        string[] StandardStringList = new string[7];
        StandardStringList[0] = (string)_selectedItem["attack"];
        StandardStringList[1] = (string)_selectedItem["defence"];
        StandardStringList[2] = (string)_selectedItem["mattack"];
        StandardStringList[3] = (string)_selectedItem["mdefence"];
        StandardStringList[4] = (string)_selectedItem["accuracy"];
        StandardStringList[5] = (string)_selectedItem["evasion"];
        StandardStringList[6] = (string)_selectedItem["critical"];
		for(int i = 0; i < StandardValues.Length; i++)
		{
			StandardValues[i].text = StandardStringList[i];
		}

        // Clearing first keeps effect rows from piling up across selections. Destroy only takes
        // effect later in the frame, so the old rows are still children while the new ones are
        // added.
        clearEFtextobj();
        setEFtextobj(_selectedItem);
		
		// jobID
		jobIconObj.gameObject.SetActive(true);
		jobIconObj.Initialize((int)_selectedItem["job_id"]);

		// アイコン
		ItemIconObj.SetActive(true);
		// The previous sprite is removed so it is not shown while the new icon path is loaded.
		ItemIconImage.sprite = null;
		ItemIcon.Load(ImageHelper.GetEquipmentIconPath((int)_selectedItem["icon_id"]), -1, false);
    }

    /// <summary>
    /// ボタンを押したときのイベントを定義して実行.
    /// </summary>
    void OnclickDescriptionButton()
	{
		if(isDescription)
		{
			isDescription = false;
			descriptionWindow.SetActive(false);
		}
		else
		{
			isDescription = true;
			descriptionWindow.SetActive(true);
		}
	}


    private void setEFtextobj(JsonDictionary _selectedItem)
    {
        bool isEffect = false;
        int efObjCount = 3;
        int count = 0;
        
        // The keys are scanned for "effects" so that a missing key is simply skipped.
        foreach (var a in _selectedItem)
        {
            if (a.Key == "effects")
            {
                isEffect = true;
            }
        }

        if (isEffect && _selectedItem["effects"] != null)
        {
            var effects = (JsonDictionary)_selectedItem["effects"];
            
            GameObject[] efObj = new GameObject[efObjCount];

            if (effects != null)
            {
                count = 0;
                // At most three rows are made, taken in the dictionary's order and only for the
                // listed stat keys. For example, {str:5, regen:2, agi:3, dex:1, luk:4} gives rows
                // for str, agi and dex, and luk is dropped.
                foreach (var b in effects)
                {
                    if (b.Key == "str" ||
                        b.Key == "inte" ||
                        b.Key == "vit" ||
                        b.Key == "pie" ||
                        b.Key == "agi" ||
                        b.Key == "dex" ||
                        b.Key == "luk" ||
                        b.Key == "max_hp"
                        )
                    {
                        efObj[count] = Instantiate(efTextObj) as GameObject;
                        efObj[count].GetComponent<Event17072801efTextVal>().Init(b.Key, (int)b.Value, 0, false, false);
                        efObj[count].transform.SetParent(effectPropertys.transform);
                        count++;
                    }
                    // The check runs after each entry, so the loop stops as soon as the third row
                    // exists.
                    if (count >= efObjCount)
                    {
                        break;
                    }
                }
            }
        }
    }

    private void clearEFtextobj()
    {
        // Destroy is deferred, so enumerating the children while destroying them does not change
        // the list mid-loop.
        foreach (Transform childTransform in effectPropertys.transform)
        {
            Destroy(childTransform.gameObject);
        }
    }
}
