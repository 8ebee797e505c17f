/*
 * Lays out a fixed number of icons in one of two layouts and fills them from a JSON collection.
 * Initialize shows the content base for the chosen layout and instantiates ICON_LIMIT copies of
 * the icon prefab under the matching root. setIcons clears every icon, then loads entries in
 * collection order, one per slot. setIcons relies on Initialize having filled wantedIcons first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using Brirezo.Helpers;
using UnityEngine.UI;
using Or.Serialization;

public class DungeonWanted : MonoBehaviour {


	/*============================================================================*/
	/*  Public Types                                                              */
	/*============================================================================*/
	

	public enum LayoutTypes {
		/// <summary>
		/// The enum value indexes both content_root and contentbase: GRID is 0 and VERTICAL is 1.
		/// </summary>
		GRID = 0,
		VERTICAL,
	}


	/*============================================================================*/
	/*  Inspector                                                                 */
	/*============================================================================*/


	[SerializeField]
	Transform[] content_root;
	[SerializeField]
	GameObject[] contentbase;
	[SerializeField]
	GameObject wantedIcon;




	/*============================================================================*/
	/*  Private Properties                                                        */
	/*============================================================================*/


	/** アイコン配列 */
	List<DungeonWantedIcon> wantedIcons = new List<DungeonWantedIcon>();
	/** 上限同時表示数 */
	int ICON_LIMIT = 6;





	/*============================================================================*/
	/*  context                                                                   */
	/*============================================================================*/


	/// <summary>
	/// アイコンクリエイトと初期化
	/// </summary>
	/// <param name="_type"></param>
	public void Initialize( LayoutTypes _type ) {
		// Each call adds another ICON_LIMIT icons to wantedIcons.
		contentbase[(int)_type].SetActive (true);

		for (int i = 0; i < ICON_LIMIT; i++) {
			var m_wantedIcon = UnityEngine.Object.Instantiate(wantedIcon) as GameObject;
			// Icons go under the root that matches the activated layout.
			m_wantedIcon.transform.SetParent (content_root[(int)_type]);
			DungeonWantedIcon script = m_wantedIcon.GetComponent<DungeonWantedIcon>();
			wantedIcons.Add( script );
		}
	}

	/// <summary>
	/// 指名手配アイコンに情報をセットする
	/// </summary>
	public void setIcons( JsonCollection _RareMonsterInfo, bool _isAnimation = false ) {

		//一旦クリア
		foreach (DungeonWantedIcon _wanted in wantedIcons )  {
			// Clearing first means slots left without data end up transparent instead of showing
			// an earlier icon.
			_wanted.Clear ();
		}

		//存在した数だけセットしていく
		int _j = 0;
		foreach ( JsonDictionary _dict in _RareMonsterInfo ) {
			// An entry missing any of the three keys still uses up a slot, which stays cleared.
			// card_name is checked but not read.
			if( _dict.ContainsKey ("card_id") && _dict.ContainsKey ("card_name") && _dict.ContainsKey ("dead")) {
				wantedIcons[_j].Load ((int)_dict["card_id"], (bool)_dict["dead"], _isAnimation);
			}
			_j++;
			// Stops once every icon is filled. For example, 8 entries with 6 icons leave the last
			// 2 unshown.
			if( _j >= wantedIcons.Count ) break;
		}
	}
		
}
