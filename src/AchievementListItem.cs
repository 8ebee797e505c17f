/*
 * Shows one achievement as a list row from a JSON dictionary: attained items show name,
 * conditions, icon and rarity medal and can be clicked, while others show a placeholder name and
 * hint text. A click raises SelectEvent with the achievement id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Or.Serialization;
using Brirezo.Helpers;

/// <summary>
/// アチーブメントリストの一つのやつ
/// </summary>
public class AchievementListItem : AchievementUIbase
{
	public Button					SelectButton;						//UIからのアクセス情報

	[SerializeField]
	private GameObject[] 			backImages;
	[SerializeField]
	private Text 					Name_txt;
	[SerializeField]
	private Text 					message_txt;
	[SerializeField]
	private ImageLazyLoader			icon;
	[SerializeField]
	private GameObject[] 			medals;

	
	private int			 			rarity;								//ストーリーによるＲ表示
	private bool 					attained;

	private int						category;							//カテゴリ

	private JsonDictionary			itemDic;					//表示しているアチーブメントの辞書
	
	/// <summary>
	/// Six-digit RGB hex strings without "#"; SetColor adds the prefix and an opaque alpha.
	/// </summary>
	private string 			titleColor_attained = "FCEBD0";
	private string 			titleColor_not_attained = "6C617A";
	private string 			hintColor_attained = "A5936D";
	private string 			hintColor_not_attained = "B4ADD4";
	
	string			description = string.Empty;					//解説文残しておく
	string			achievement_name = string.Empty;				//アチーブ名前残しておく
	string			conditions = string.Empty;					//条件取得もしめいしておく
	string			hint = string.Empty;							//ヒントを格納しておく。
	string			achievement_id = string.Empty;				//ついでにアチーブがわも

	/// <summary>
	/// アイテムが選択された時に呼ばれるイベント。
	/// </summary>
	public event Action<string> SelectEvent;
	/// <summary>色を取得する</summary>
	/// <param name="colorVal">赤青緑</param>
	public  Color SetColor(string colorVal)
	{
		// For example "FCEBD0" becomes "#FCEBD0FF"; the result of TryParseHtmlString is ignored,
		// so a malformed string returns whatever the out parameter holds.
		string color = "#" + colorVal.ToUpper () + "FF";
		Color _setColor;
		ColorUtility.TryParseHtmlString(color, out _setColor);
		return _setColor;
	}

	public bool getAttained()
	{
		return attained;
	}

	public int getCategory()
	{
		return category;
	}

	public void setParam(JsonDictionary _itemDic)
	{
		//辞書を渡して、データを表示する。

		itemDic = _itemDic;

		// Each key is optional; a missing key keeps the value the field already held from its
		// default or an earlier call.
		if (itemDic.ContainsKey("category"))
			category = (int)itemDic["category"];

		if (itemDic.ContainsKey("description"))
			description = (string) itemDic["description"];

		if (itemDic.ContainsKey("achievement_name"))
			achievement_name = (string) itemDic["achievement_name"];

		if (itemDic.ContainsKey("conditions"))
			conditions = (string) itemDic["conditions"];

		if (itemDic.ContainsKey("hint"))
			hint = (string) itemDic["hint"];

		if (itemDic.ContainsKey("achievement_id"))
			achievement_id = (string) itemDic["achievement_id"];

		// 達成情報
		if (itemDic.ContainsKey("attained"))
			attained = (bool)itemDic["attained"];		//情報を取得

		if (itemDic.ContainsKey("rarity"))
			rarity = (int)itemDic["rarity"];

		if(attained)
		{
			backImages[1].SetActive(true);
			Name_txt.text = achievement_name;						//アチーブ名
			Name_txt.color = SetColor(titleColor_attained);			//アチーブ名の色
			
			message_txt.text = conditions;							//条件
			message_txt.color = SetColor(hintColor_attained);		//色
			
			// アイコン画像
			string achvTextdir = ImageHelper.GetAchievementFigurePath(achievement_id, "Small");
			icon.Load(achvTextdir);
			
			// rarity is used directly as an index, so it must lie within the medals array.
			medals[rarity].SetActive(true);
		}
		else
		{
			// アイコン非表示
			icon.gameObject.SetActive(false);

			backImages[0].SetActive(true);
			// Unattained rows hide the real name behind a fixed placeholder and show the hint
			// instead of the conditions.
			Name_txt.text = "ーーー";							//アチーブ名
			Name_txt.color = SetColor(titleColor_not_attained);	//アチーブ名の色
			
			message_txt.text = hint;							//ヒント
			message_txt.color = SetColor(hintColor_not_attained);			//色		
		}

		ButtonInit(attained);
	}	

	public JsonDictionary getParam()
	{
		return itemDic;
	}

	// ----------
	// Method
	// ---------
	public void OnClick()
	{
		OnSelect();
	}


	private void OnSelect()
	{
		if(SelectEvent != null)
			SelectEvent(achievement_id);
	}

	/// <summary>獲得した場合のみボタンを表示する</summary>
	public void ButtonInit(bool _isBoxClick)
	{
		// An attained row adds the click listener on every call; an unattained row disables and
		// hides the button, and a null button is left alone.
		if(_isBoxClick)
		{
			//クリック時の処理を登録する。
			SelectButton.onClick.AddListener (OnClick);
		}
		else
			if(SelectButton == null)
		{
			return;
		}
		else
		{
			SelectButton.enabled = _isBoxClick;					//押せないように変更する
			SelectButton.gameObject.SetActive(_isBoxClick);		//オブジェクトが切り替わります
		}
	}
}
