/*
 * Lets the player pick something to place on a grill. On load it asks the server for a list:
 * supply or material items for grill type 0, equipment for type 1. It rebuilds the scroll list
 * from the reply and keeps the bake button hidden behind its disabled object until a check passes.
 * Selecting an entry starts the BakeCheck coroutine, which asks the server whether that entry can
 * be baked, fills the detail window and then sets the button state. Pressing bake opens the
 * confirm popup with the selection, the check result and the grill arguments, and a non-null
 * result from it closes this popup too.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Views.Item;
using Brirezo.Commands;

namespace Brirezo.Views
{
	public class Event17072801ItemPopupAction : Action<Event17072801ItemPopupView>
	{
		public class Result : ActionResult
		{
		}
		
		public class Args : ActionArgs
		{
			/// <summary>
			/// Grill id sent with every check and passed on to the confirm popup.
			/// </summary>
			public readonly int grill_id;
			/// <summary>
			/// Chooses the list and the window: 0 is an item grill and 1 an equipment grill. Any
			/// other value makes OnViewLoad return before any button listener is added.
			/// </summary>
			public readonly int grill_type;
			
			public Args(int _grill_id, int _grill_type)
			{
				grill_id = _grill_id;
				grill_type = _grill_type;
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
		/// <summary>
		/// False shows supply items and true shows material items. It can only be switched on an
		/// item grill, and since it starts false the first load requests supply items.
		/// </summary>
		private bool isItemTypeMaterial;
		private ItemWindow m_Iw;
		private EquipmentWindow m_Ew;
		//アイテムのリスト
		private List<Event17072801ListItem> _listItems = new List<Event17072801ListItem>();		
		/// <summary>
		/// Server rows of the current list, kept so UpdateListItems can rebuild the list without
		/// new data.
		/// </summary>
		private List<JsonDictionary> _items = new List<JsonDictionary>();
		//選択中アイテム
		private JsonDictionary _selectedItem;
		//チェック結果
		private JsonDictionary m_Check_resDict;
		//個数
		private int m_bake_quanty;
		/// <summary>
		/// Holds item_id on an item grill or equipment_seq_id on an equipment grill; BakeCheck sets
		/// it and resets it to 0 at each check.
		/// </summary>
		private int m_bake_itemID;
		
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_Args = eventData.args as Args;
            // Bake starts disabled, and only BakeButtonStatus turns it on after a successful
            // check.
            view.bakeButton_dis.SetActive(true);
            view.bakeButton.gameObject.SetActive(false);
            
            switch (m_Args.grill_type)
            {
            	case 0:
            		if( !isItemTypeMaterial ) {
	            		engine.rpc.Call(
							Event16072901.GetBakeSupplyItemsAll(),
							(JsonObject result) =>
							{
								OnLoadItems(0,(JsonCollection) result);
							}
						);
            		} else {
            			engine.rpc.Call(
							Event16072901.GetBakeMaterialItemsAll(),
							(JsonObject result) =>
							{
								OnLoadItems(0,(JsonCollection) result);
							}
						);
            		}
            		// Only the window matching the grill type is shown, and it is cleared so no
            		// details of an earlier selection remain.
            		view.EquipmentWindowObj.SetActive(false);
            		view.ItemWindowObj.SetActive(true);
            		m_Iw = view.ItemWindowObj.GetComponent<ItemWindow>();
                	m_Iw.WindowClear();
            	break;
            	case 1:
            		engine.rpc.Call(
						Event16072901.GetBakeEquipmentsAtPart(0),
						(JsonObject result) =>
						{
							OnLoadItems(0,(JsonCollection) result);
						}
					);
					view.ItemWindowObj.SetActive(false);
            		view.EquipmentWindowObj.SetActive(true);
            		m_Ew = view.EquipmentWindowObj.GetComponent<EquipmentWindow>();
                	m_Ew.WindowClear();
            	break;
            	default: 
            	yield break;
            }
			view.bakeButton.onClick.AddListener(OnClickBakeButton);
			view.closeButton.onClick.AddListener(OnClickClose);
			view.matterialButton.onClick.AddListener(OnClickMaterial);
			view.SupplyButton.onClick.AddListener(OnClickSupply);
			SelecterButtonState();
			yield break;
		}
	    private void OnClickClose() {
	        dispatcher.RemoveAction( this );
	    }
	    /// <summary>
	    /// The button for the list already on screen is made non-interactable, so only the other
	    /// list can be chosen.
	    /// </summary>
	    private void SelecterButtonState() {
	    	if(isItemTypeMaterial) {
	    		view.matterialButton.interactable = false;
	    		view.SupplyButton.interactable = true;
	    	} else {
	    		view.matterialButton.interactable = true;
	    		view.SupplyButton.interactable = false;
	    	}
	    }
		private void OnClickMaterial()
		{
			// Reacts only on an item grill that is showing supply items. It clears the selection
			// and stops a running check, so a reply for the old list does not reach
			// BakeButtonStatus.
			if(!isItemTypeMaterial && m_Args.grill_type == (int)GrillType.Item) {
				_selectedItem = null;
				StopCoroutine("BakeCheck");
				view.bakeButton_dis.gameObject.SetActive(true);		
				view.bakeButton.gameObject.SetActive(false);
				//Material
				engine.rpc.Call(
					Event16072901.GetBakeMaterialItemsAll(),
					(JsonObject result) =>
					{
						OnLoadItems(0,(JsonCollection) result);
					}
				);
				// The flag flips right after the request is sent, before the reply arrives, so a
				// second press fails the guard and is ignored.
				isItemTypeMaterial = true;
				view.ItemWindowObj.SetActive(true);
				m_Iw = view.ItemWindowObj.GetComponent<ItemWindow>();
				m_Iw.WindowClear();
				SelecterButtonState();
			}
		}
	    private void OnClickSupply() 
	    {
	    	// Mirror of OnClickMaterial for going back to the supply list.
	    	if( isItemTypeMaterial && m_Args.grill_type == (int)GrillType.Item ) {
				_selectedItem = null;
				StopCoroutine("BakeCheck");
				view.bakeButton_dis.gameObject.SetActive(true);		
				view.bakeButton.gameObject.SetActive(false);
	    		//Supply
				engine.rpc.Call(
					Event16072901.GetBakeSupplyItemsAll(),
					(JsonObject result) =>
					{
						OnLoadItems(0,(JsonCollection) result);
					}
				);
				isItemTypeMaterial = false;
				view.ItemWindowObj.SetActive(true);
				m_Iw = view.ItemWindowObj.GetComponent<ItemWindow>();
				m_Iw.WindowClear();
				SelecterButtonState();
			}
	    }
	    private void OnLoadItems(int part, JsonCollection _coll)
		{
			UpdateListItems(_coll);
		}
		private void UpdateListItems(JsonCollection newItems = null)
		{
			//初期化
			if (newItems != null)
			{
				// Each element is cast to JsonDictionary. A null argument keeps the previous rows
				// and only rebuilds the list.
				_items = newItems.Select(a => (JsonDictionary)a).ToList();
			}
			
			SetListItems(_items);
		}
		private void SetListItems(List<JsonDictionary> items)
		{
			view.itemsScrollRect.ResetPosition();

			//リストから全部消す
			_listItems.ForEach(a => Destroy(a.gameObject));
			_listItems.Clear();

			//リスト作成
			CreateListItems(items);
		}
		// UniqueListItem 生成
		private void CreateListItems(List<JsonDictionary> items)
		{
			foreach (JsonDictionary item in items)
			{
				var listItem = CreateListItem(item);
				_listItems.Add(listItem);
			}
		}
		private Event17072801ListItem CreateListItem(JsonDictionary item)
		{
            GameObject obj = GameObject.Instantiate(view.ListItem);
			Event17072801ListItem l = obj.GetComponent<Event17072801ListItem>();
			
			l.SetItem(item, false);
			
        	// Each entry's button clears the selection marks of all entries, while the entry's own
        	// SelectedEvent separately reports the chosen row to OnSelected.
        	obj.GetComponentInChildren<Button>().onClick.AddListener(() => {OnClickListButton();} );
			l.SelectedEvent += OnSelected;
        	
			// With worldPositionStays false the entry takes its layout from the list parent
			// instead of keeping the prefab's world transform.
			obj.transform.SetParent(view.items.transform, false);

			return l;
		}
		//アイテム選択
		private void OnSelected(JsonDictionary item) {
			view.bakeButton_dis.gameObject.SetActive(true);		
			view.bakeButton.gameObject.SetActive(false);			
			_selectedItem = null;
			_selectedItem = item;
			BakeCheckInit();
		}
		//アイテム選択:他のアイテムを選択したらすでに選択しているアイテムは非選択にする
		private void OnClickListButton() { 
			for( int i = 0 ; i < _listItems.Count() ; i++ ) {
				_listItems[i].Unselect();
			}
		}
		private void OnClickBakeButton()
		{
			// Passes the check result together with the id and quantity captured by the last
			// BakeCheck, so the confirm popup receives exactly what was checked.
			Event17072801BakeConfirmPopupAction.Args _Args = new Event17072801BakeConfirmPopupAction.Args(_selectedItem,m_Check_resDict,m_Args.grill_id,m_Args.grill_type,m_bake_itemID,m_bake_quanty);
			dispatcher.AddPopupAction<Event17072801BakeConfirmPopupAction>(_Args,
				null,
				(ActionResult r) => { 
				// If the confirm popup closes without a result, this popup stays open for another
				// choice.
				if (r != null)
				{
					this.RemoveSelf(new Result());
				}
			});
		}
	   //------ 焼き台に乗せられるかチェック ---------
		private void BakeCheckInit()
		{
			// Stopping by name first cancels a check still waiting on the server, so only the
			// reply for the latest selection is applied.
			StopCoroutine("BakeCheck");
			StartCoroutine("BakeCheck");
		}
		private IEnumerator BakeCheck()
		{
			// Reset first, so a cancelled or empty check leaves no old id, quantity or result
			// behind.
			m_bake_quanty = 0;
			m_bake_itemID = 0;
			m_Check_resDict = null;
			// With nothing selected, the detail window is only cleared and no request is sent.
			if( _selectedItem == null ) {
				switch (m_Args.grill_type)
				{
		    		case 0 : 
		    			m_Iw.WindowClear();
		    		break;
		    		case 1 :
		    			m_Ew.WindowClear();
		    		break;
				}
				yield break;
			}
			RpcService.Response Check_res = engine.rpc.ObtainResponse();
			switch (m_Args.grill_type)
			{
		    	case 0 : 
					// The check uses the row's full quantity as the amount to bake.
					m_bake_itemID = (int)_selectedItem["item_id"];
					m_bake_quanty = (int)_selectedItem["quantity"];
					yield return engine.rpc.CallWait(
					Event16072901.CheckBakeItem(m_Args.grill_id,m_bake_itemID,m_bake_quanty),
					Check_res);
					m_Check_resDict = (JsonDictionary)Check_res.result;
					m_Iw.setWindowParams(_selectedItem,m_Check_resDict);
		    	break;
		    	case 1 :
					m_bake_itemID = (int)_selectedItem["equipment_seq_id"];
					// Equipment is checked by its sequence id alone, so the quantity stays 0.
					m_bake_quanty = 0;
					yield return engine.rpc.CallWait(
					Event16072901.CheckBakeEquipment(m_Args.grill_id,m_bake_itemID),
					Check_res);
					m_Check_resDict = (JsonDictionary)Check_res.result;
					m_Ew.setWindowParams(_selectedItem);
				break;
			}
			//ボタンのOn/Offはeachで調整
			BakeCheckFinalize();
			yield break;
		}
		private void BakeCheckFinalize()
		{
			//ボタンのステータス
			BakeButtonStatus();
			StopCoroutine("BakeCheck");
		}
		//焼くボタンのステータス
		private void BakeButtonStatus()
		{
			switch (m_Args.grill_type)
			{
	    		case 0 : 
	    			//焼ける&&個数チェック
	    			if ((bool)m_Check_resDict["is_bake"])
		    		{
		    			// need_quantity arrives as a string and is parsed. Example: a row with
		    			// quantity 3 against need_quantity "5" keeps the button disabled, while
		    			// quantity 5 or more enables it.
		    			if( m_bake_quanty < int.Parse((string)m_Check_resDict["item_data"]["need_quantity"]) ) {
			    			view.bakeButton_dis.SetActive(true);		
			    			view.bakeButton.gameObject.SetActive(false);
		    			} else {
		    				view.bakeButton_dis.SetActive(false);		
			    			view.bakeButton.gameObject.SetActive(true);
		    		
		    			}
		    		} else {
		    			view.bakeButton_dis.SetActive(true);		
		    			view.bakeButton.gameObject.SetActive(false);
		    		}	    		
	    		break;
	    		case 1 :
	    			// For equipment, the server's is_bake flag alone decides the button.
	    			if ((bool)m_Check_resDict["is_bake"])
		    		{
		    			view.bakeButton_dis.SetActive(false);		
		    			view.bakeButton.gameObject.SetActive(true);
		    		} else {
		    			view.bakeButton_dis.SetActive(true);		
		    			view.bakeButton.gameObject.SetActive(false);
		    		}
				break;
			}
		}
		
		//-----Bake関数 焼き台に登録--------
		private IEnumerator Bake()
		{
			switch (m_Args.grill_type)
			{
	    		case 0 : 
					if(m_Check_resDict != null) {
		        		RpcService.Response response = engine.rpc.ObtainResponse();
			                yield return engine.rpc.CallWait(
				        	Event16072901.SetGrillItem(m_Args.grill_id, m_bake_itemID, m_bake_quanty),
				        	response
				        );
					}
	    		break;
	    		case 1 :
					if(m_Check_resDict != null) {
		        		RpcService.Response response = engine.rpc.ObtainResponse();
			                yield return engine.rpc.CallWait(
				        	Event16072901.SetGrillEquipment(m_Args.grill_id, m_bake_itemID),
				        	response
				        );
					}
				break;
			}
	
			yield break;
		}

	}	
}
