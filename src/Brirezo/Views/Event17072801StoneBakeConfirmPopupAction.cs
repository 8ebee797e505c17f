/*
 * Confirms placing magic stone on a grill. On load it starts a server check for the grill and
 * compares the user's magic count against a cost of one. When the user is short, it colors the
 * have count red, shows a caution and disables confirm. On confirm it closes the popup if the
 * check said the grill cannot bake; otherwise the Bake coroutine sends the placement request once,
 * broadcasts OnBakeSet with the server reply, and removes the popup with a Result.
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
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Views.Item;
using Brirezo.Types;
using Brirezo.Commands;

namespace Brirezo.Views
{
	public class Event17072801StoneBakeConfirmPopupAction : Action<Event17072801StoneBakeConfirmPopupView>
	{
		public class Args : ActionArgs
		{
			public readonly int grill_id;
			
			public Args(int _grill_id)
			{
				grill_id = _grill_id;
			}
		}
		
		public class Result : ActionResult
		{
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
		//ストーン数
		private UserResource m_userResource;
		//消費ストーンポイント
		private int need_stone = 1;
		private JsonDictionary m_Check_resDict;
		private JsonDictionary m_setGrillRes;
		private bool m_isBaking;
		
		//----- menuLoad ---------
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_Args = eventData.args as Event17072801StoneBakeConfirmPopupAction.Args;
			
			//ユーザーデータ取得
			m_userResource = engine.user.resource;
			//チェック
			BakeCheckInit();
			//ストーンUI
			need_stone = 1;
			//ストーンが必要数以下だったら
			UnityEngine.Debug.Log("have magic : "+m_userResource.magic);
			
			Color defaultColor = view.text_needCount.color;			
			// Example: magic 0 against need 1 turns the have count red, and the next branch shows
			// the caution and disables confirm.
			if( m_userResource.magic < need_stone) {
				view.text_haveCount.color = Color.red;
			} else {
				view.text_haveCount.color = defaultColor;
			}
			
			view.text_haveCount.text = m_userResource.magic.ToString();
			view.text_needCount.text = need_stone.ToString();
			
			if( m_userResource.magic < need_stone) {
				view.text_caution.SetActive(true);
				view.confirmButton.interactable = false;
			} else {
				view.text_caution.SetActive(false);
			}
			
			view.confirmButton.onClick.AddListener(OnClickConfirm);
			view.closeButton.onClick.AddListener(OnClickClose);
			
			yield break;
		}
		//------ 焼き台に乗せられるかチェック---------
		private void BakeCheckInit()
		{
			StopCoroutine("BakeCheck");
			StartCoroutine("BakeCheck");
		}
		private IEnumerator BakeCheck()
		{
			RpcService.Response Check_res = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(
			Event16072901.CheckBakeMagicStone(m_Args.grill_id),
			Check_res);
			m_Check_resDict = (JsonDictionary)Check_res.result;
			// Both flags are only logged here; of the two, only is_bake is read later, in
			// BakeInit.
			UnityEngine.Debug.Log("Check_resDict : "+(string)m_Check_resDict["is_bake"]);
			UnityEngine.Debug.Log("Check_resDict : "+(string)m_Check_resDict["is_in_time"]);
			BakeCheckFinalize();
			yield break;
		}
		private void BakeCheckFinalize()
		{
			StopCoroutine("BakeCheck");
		}
		private void OnClickClose() {
		    dispatcher.RemoveAction( this );
		}
	
	   //焼くボタンタップ
		private void OnClickConfirm()
		{
			BakeInit();
		}
		//----- Bake ---------
		private void BakeInit()
		{
			// A negative check result closes the popup instead of sending a request.
			if ( !(bool)m_Check_resDict["is_bake"] )
    		{
		    	dispatcher.RemoveAction( this );
    			return;
    		}
    		
			// Presses after the grill request has started are ignored, so it is sent only once.
			if (m_isBaking) return;
			m_isBaking = true;
			StopCoroutine("Bake");
			StartCoroutine("Bake");
		}
		//-----Bake関数--------
		private IEnumerator Bake()
		{
	        RpcService.Response response = engine.rpc.ObtainResponse();
	        yield return engine.rpc.CallWait(
	        Event16072901.SetGrillMagicStone(m_Args.grill_id),
	        response
	        );
	        m_setGrillRes = (JsonDictionary)response.result;
	        
	        BakeFinalize();	 
		}
		private void BakeFinalize()
		{
	        StopCoroutine("Bake");
			// Listeners receive the server's placement reply through the OnBakeSet event before
			// this popup removes itself.
			dispatcher.BroadcastEvent("OnBakeSet", m_setGrillRes);
            RemoveSelf(new Result());
		}
	}
}
