/*
 * Splits achievement ids from JSON items into batches and builds one FigureBox per batch under
 * BoxRoot. Each box's selection is relayed through SelectEvent. Init fills _idsList and box_objs,
 * which getIds and getBoxCount read back.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Helpers;
using UnityEngine.UI;

public class AchievementAllFrame : AchievementUIbase
{

	private List<List<string>> _idsList = new List<List<string>>();

	[SerializeField]
	private GameObject FigureBoxObj;
	[SerializeField]
	private Transform BoxRoot;
	private GameObject[] box_objs;


	[SerializeField]
	private GameObject[] FrameStyleTitles;
	private AchievementCategory frame_style = AchievementCategory.MEMORIAL;

	public event System.Action<int> SelectEvent
	{
		add { cng += value; }
		remove { cng -= value; }
	}
	private System.Action<int> cng;

	public int getBoxCount(){
		if(box_objs != null)
		{
			return box_objs.Length;
		}		
		return 0;
	}

	public List<string> getIds(int _id){

		if(_id >= _idsList.Count){Debug.Log("BoxNotFound");return null;}
		return _idsList[_id];
	}

	/// <summary>
	/// Shows only the title at the enum's integer value, so FrameStyleTitles must follow
	/// AchievementCategory's order.
	/// </summary>
	public void setFrameStyle(AchievementCategory _style){
		frame_style = _style;
		foreach(GameObject obj in FrameStyleTitles){
			obj.SetActive(false);
		}
		FrameStyleTitles[(int)frame_style].SetActive(true);
	}

	public void Init(List<JsonDictionary> _FigureItems,int _frameID)
	{

		// Items without "achievement_id" take no batch slot but still count toward the total, so
		// the final batch closes on the last item. With getSingleFrameItems() at 3 and seven items
		// that all carry ids, the batches hold 3, 3 and 1 ids, giving three boxes.
		int i_count = 0; int all_count = 0;
		List<string> _ids = null;
		foreach(JsonDictionary dic in _FigureItems){
			if(i_count == 0){_ids = null;_ids = new List<string>();}

			if(dic.ContainsKey("achievement_id")){
				_ids.Add((string)dic["achievement_id"]);i_count++;
			}
			all_count++;
			if(i_count >= getSingleFrameItems() || all_count >= _FigureItems.Count){
				i_count = 0;
				_idsList.Add(_ids);
			}
		}

		int i_fbox = 0;
		box_objs = new GameObject[_idsList.Count];
		foreach(List<string> _mini_ids in _idsList){

			box_objs[i_fbox] = (GameObject)Instantiate(FigureBoxObj);
			box_objs[i_fbox].transform.SetParent(BoxRoot);
			var script = box_objs[i_fbox].GetComponent<FigureBox>();
			// Each box gets its batch position, which is the index getIds expects.
			script.Init(i_fbox);
			script.ButtonInit(true);
			script.SelectEvent += OnSelectFigureBox;
			script.Imageloads(_mini_ids, "Small");
			i_fbox++;
		}

	}

	public void OnSelectFigureBox(int _boxID)
	{
		OnSelect(_boxID);
	}
	private void OnSelect(int _boxID){
		if(cng != null){cng(_boxID);}
	}
}
