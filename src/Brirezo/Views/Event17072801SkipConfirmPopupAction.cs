/*
 * Shows what it costs to skip the baking on a grill and lets the player pay either with items or
 * with magic stones. The name and icon come from the material entry of the check result, chosen by
 * grill type (item, equipment or stone), while the need and have counts come straight from the
 * arguments. Each confirm button is enabled only when its stock is positive and covers the need,
 * and the choice comes back as Result.isStone. A coroutine refreshes the bake count label every
 * frame and disables both confirm buttons once the count reaches zero.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Models;
using System.Collections;
using System.Collections.Generic;

namespace Brirezo.Views
{
	public class Event17072801SkipConfirmPopupAction : Action<Event17072801SkipConfirmPopupView>
	{
		public class Args : ActionArgs
		{
			public readonly int grill_id;
			public readonly int grill_type;
			public readonly int have_item;
			public readonly int have_magic_stone;
			public readonly int need_item_count;
			public readonly int need_magic_stone;
			/// <summary>
			/// Must contain a material dictionary, since OnViewLoad reads the name and icon from
			/// it.
			/// </summary>
			public readonly JsonDictionary check_resDict;
			public readonly GrillItem gItem;

			public Args(
				int _grill_id,
				int _grill_type,
				int _have_item,
				int _have_magic_stone,
				int _need_item_count,	
				int _need_magic_stone,
				JsonDictionary _check_resDict,
				GrillItem _gItem
			)
			{
				grill_id 			= _grill_id;
				grill_type 			= _grill_type;
				have_item 			= _have_item;
				have_magic_stone 	= _have_magic_stone;
				need_item_count 	= _need_item_count;	
				need_magic_stone 	= _need_magic_stone;
				check_resDict 		= _check_resDict;
				gItem				= _gItem;
			}
		}
		
		public class Result : ActionResult
		{
			/// <summary>
			/// True when the player confirmed with stones, false when with items.
			/// </summary>
			public bool isStone;
			public Result(bool _isStone)
			{
				isStone = _isStone;
			}
		}
		
		//焼き台の種類
		enum GrillType
		{
			Item        = 0,
			Equipment   = 1,
			MagicStone  = 2,
		}
		
		//引数
		private Args m_Args;
		
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_Args = eventData.args as Args;
			
			JsonDictionary checkResDict = (JsonDictionary)m_Args.check_resDict["material"];
			
			view.text_timeCount.text = m_Args.gItem.getBakeCount().ToString();
			
			// The timer runs only if the count is positive when the popup opens; otherwise the
			// label keeps the value just written.
			if( m_Args.gItem.getBakeCount() > 0 ) {
			    StopCoroutine("timerRefresh");
				StartCoroutine("timerRefresh");
			}
			
			view.StoneIcon.SetActive(false);
			switch (m_Args.grill_type)
			{
	    		case 0 : 
	    			// An item is shown as its name followed by " x" and the quantity string.
	    			view.text_ItemName.text = (string)checkResDict["item_name"] + " x" + (string)checkResDict["quantity"];
					view.ItemIconLazyLoader.Load(ImageHelper.GetItemIconPath((int)checkResDict["image_id"]), isImageFade:false);
	    		break;
	    		case 1 :
	                view.text_ItemName.text = (string)checkResDict["equipment_name"];
					view.ItemIconLazyLoader.Load(ImageHelper.GetEquipmentIconPath((int)checkResDict["icon_id"]), isImageFade:false);
				break;
				case 2 :
					// A stone grill hides the lazily loaded icon and shows the fixed stone icon
					// instead.
					view.text_ItemName.text = "ストーン";
					view.StoneIcon.SetActive(true);
					view.ItemIconLazyLoader.gameObject.SetActive(false);
				break;
			}
			view.needCount_Item.text  = m_Args.need_item_count.ToString();
			view.needCount_Stone.text = m_Args.need_magic_stone.ToString();
			view.haveCount_Item.text  = m_Args.have_item.ToString();
			view.haveCount_Stone.text = m_Args.have_magic_stone.ToString();
			
			// The need label's color serves as the normal color, so a have count that is
			// sufficient is set back from red.
			Color defaultColor = view.needCount_Item.color;
			
			if( m_Args.have_item < m_Args.need_item_count) {
				view.haveCount_Item.color = Color.red;
			} else {
				view.haveCount_Item.color = defaultColor;
			}
			
			if( m_Args.have_magic_stone < m_Args.need_magic_stone) {
				view.haveCount_Stone.color = Color.red;
			} else {
				view.haveCount_Stone.color = defaultColor;
			}
			// Example: have 0 and need 0 still leaves the button off, because a zero stock never
			// counts, while have 4 and need 3 enables it.
			bool isItemCountOK = false;
			if( m_Args.have_item > 0 ) {
				if( m_Args.have_item >= m_Args.need_item_count) {
					isItemCountOK = true;
				} else {
					isItemCountOK = false;
				}
			} else {
				isItemCountOK = false;
			}
			
			// Same rule for stones: the stock must be positive and at least the need.
			bool isStoneCountOK = false;
			if( m_Args.have_magic_stone > 0 ) {
				if( m_Args.have_magic_stone >= m_Args.need_magic_stone) {
					isStoneCountOK = true;
				} else {
					isStoneCountOK = false;
				}
			} else {
				isStoneCountOK = false;
			}
			if( isItemCountOK ) {
				view.ItemConfirm.interactable = true;
			} else {
				view.ItemConfirm.interactable = false;
			}
			
			if( isStoneCountOK ) {
				view.StoneConfirm.interactable = true;
			} else {
				view.StoneConfirm.interactable = false;
			}
			
			view.closeButton.onClick.AddListener(OnClickClose);
			view.ItemConfirm.onClick.AddListener(OnClickItemConfirm);
			view.StoneConfirm.onClick.AddListener(OnClickStoneConfirm);
			yield break;
		}
	    /// <summary>
	    /// Closing removes the popup without a Result, unlike the two confirm buttons.
	    /// </summary>
	    private void OnClickClose() {
	        dispatcher.RemoveAction( this );
	    }
	    private void OnClickItemConfirm() {
	        RemoveSelf(new Result(false));
	    }
	    private void OnClickStoneConfirm() {
	        RemoveSelf(new Result(true));
	    }
	  //残りタイマーラベルリフレッシュ
	    private IEnumerator timerRefresh() {
	    	bool	isTimer		= true;
	    	float	timerLimit	= 0.1f;
	    	float	settimer		=0;
	    		
	        while(isTimer) {
	        	settimer += Time.deltaTime;
	        	
	        	if(settimer >= timerLimit ) {
	        		settimer = 0;
	        	}
	        	
	        	// Once the count reaches zero, both confirm buttons are disabled and the label
	        	// shows dashes.
	        	if( m_Args.gItem.getBakeCount() <= 0 ) {
	        		isTimer = false;
	        		view.ItemConfirm.interactable = false;
	        		view.StoneConfirm.interactable = false;
	        		view.text_timeCount.text = "---";
	        	} else {
	        		view.text_timeCount.text = m_Args.gItem.getBakeCount().ToString();
	        	}
		        yield return null;
	        }

	        yield break;
	    }
	}
}
