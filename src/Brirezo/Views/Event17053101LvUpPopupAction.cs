/*
 * Runs a two-stage level-up popup for a category. OnViewLoad asks the server for the current
 * level, next level and price, fills the confirm panel, and wires Enter, Cancel and the header
 * close button. Enter starts the Lvup coroutine, which sends the level-up request. On success it
 * switches to the complete panel through LvupFinalize, whose return button closes the action with
 * a Result carrying the new level. Cancel or close removes the action without a result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Services;
using UnityEngine;
using Or.DI;
using Or.Serialization;
using UnityEngine.UI;
using UniRx;
using Brirezo.Types;

namespace Brirezo.Views
{
	public class Event17053101LvUpPopupAction : Brirezo.Core.Action<Event17053101LvUpPopupView>
	{
        public class Args : ActionArgs
        {
            /// <summary>
            /// カテゴリ
            /// </summary>
            public readonly LvUpCategory Category;

            public Args(LvUpCategory _Category)
            {
                Category = _Category;
            }
        }

		/// <summary>
		/// パラメータ
		/// </summary>
        public class Result : ActionResult
        {
            public int afterlv;
            public Result(int afterlv)
            {
                this.afterlv = afterlv;
            }
        }

		/// <summary>
		/// カテゴリ
		/// </summary>
        public enum LvUpCategory
        {
            NONE = 0,
            PRODUCT = 1,
            SUPPLY = 2
        }


		Args m_args;
		/// <summary>
		/// New level taken from the level-up response; it stays 0 if the response never supplies
		/// one.
		/// </summary>
		int afterLv;
		/// <summary>
		/// Cleared in Lvup as soon as the response arrives, before the result is checked, so a
		/// failed request lets Enter be pressed again.
		/// </summary>
		bool m_lvupRequesting;

		public Event17053101LvUpPopupAction() : base()
		{

		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			view.CompletePopup.SetActive(false);

			m_args = eventData.args as Args;

			var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event17052601.GetNextLevelData((int)m_args.Category), response);
			var result = (JsonDictionary)response.result;
                       
            // The category value indexes titles directly, so NONE uses entry 0 and SUPPLY uses
            // entry 2.
            view.titles[(int)m_args.Category].SetActive(true);
            if(result.ContainsKey("level")){
                view.txt_before.text = (string)result["level"];
            }
            if(result.ContainsKey("next_level")){
                view.txt_after.text = (string)result["next_level"];
            }
            if(result.ContainsKey("price")){
                view.txt_needDrink.text = (string)result["price"];
            }
            // When the held drink count is below the price, e.g. 40 against 50, the caution shows
            // and Enter is disabled.
            if((int)result["drink_count"] <  (int)result["price"]){
                view.cautionText.SetActive(true);
                view.EnterButton.interactable = false;
            }

			view.EnterButton.OnClickAsObservable().Subscribe(_ =>
			{
				OnEnter();
			});
			view.CancelButton.OnClickAsObservable().Subscribe(_ =>
			{
				OnCancel();
			});
			view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
			{
				OnCancel();
			});
           	view.ConfirmPopup.SetActive(true);            
            yield break;
		}

		void OnCancel()
		{
			RemoveSelf();
		}

		void OnEnter()
		{
			// Repeated clicks are ignored while a level-up request is in flight.
			if(m_lvupRequesting) return;
			m_lvupRequesting = true;
			// The string overloads pair up, so stopping by name ends any earlier Lvup before the
			// new one starts.
			StopCoroutine("Lvup");
			StartCoroutine("Lvup");    //コルーチン
		}

		IEnumerator Lvup()
		{
			var response2 = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event17052601.Levelup((int)m_args.Category), response2);
			m_lvupRequesting = false;
			var result = (JsonDictionary)response2.result;
			// A false result changes nothing on screen and the confirm panel stays open.
			if((bool)result["result"])
			{
				if(result.ContainsKey("levelup_data")){
					var lvupdata = (JsonDictionary)result["levelup_data"];
					if(lvupdata.ContainsKey("level")){
						afterLv = (int)lvupdata["level"];
					}
					
					string caption = string.Empty;
					switch(m_args.Category){
						case LvUpCategory.PRODUCT:
							caption = "生産";
							break;
						case LvUpCategory.SUPPLY:
							caption = "補給";
							break;
					}
					// NONE leaves the caption empty; SUPPLY with level 3 gives "補給Lv3になりました。".
					view.txt_complete.text = caption + "Lv" + afterLv.ToString() + "になりました。";
				}
				LvupFinalize();
			}
        }

		void LvupFinalize()
		{  
            // Hiding the close button leaves returnButton as the only way out, and that path
            // reports afterLv to the caller.
            view.header.closeButton.gameObject.SetActive(false);
            view.ConfirmPopup.SetActive(false);
            view.CompletePopup.SetActive(true);
			Container.Get<SoundService>((string)null).Se.Play(SystemSoundType.Codes.SHOP_REGISTER,true);
            view.returnButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnComplete();
            });
		}
                
		void OnComplete()
		{            
            RemoveSelf(new Result(afterLv));
		}
	}
}
