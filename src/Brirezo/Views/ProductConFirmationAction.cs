/*
 * Shows a confirmation popup for crafting one selected product: its icon, job, name, resource
 * costs, up to three required materials and the proficiency gauge. The craft button starts enabled
 * and is disabled by any shortfall in money, wood, stone or iron. Pressing it records the
 * product's base equipment id in a PlayerPrefs history, builds a cost dictionary and sends
 * Produce. The reply opens either an error popup or the craft animation, and closing either one
 * removes this action.
 */
using System;
using System.Collections;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Net;
using Brirezo.Types;
using Brirezo.Helpers;
using Brirezo.Views;
using Brirezo.Views.Territory;

namespace Brirezo.Views
{
	public class ProductConFirmationAction : Brirezo.Core.Action<ProductConFirmationView>
	{
		
		public class Args : ActionArgs
		{
			public readonly JsonDictionary selectEquipInfo; // 装備情報

			public Args(JsonDictionary selectEquipInfo)
			{
				this.selectEquipInfo = selectEquipInfo;
			}
		}

		// 引数
		private Args m_args;

		public ProductConFirmationAction()
		{

		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as ProductConFirmationAction.Args;
			
			// A part value of 3 shows the caution text. A missing part key, or any other value,
			// hides it.
			if(m_args.selectEquipInfo.ContainsKey("part") && (int)m_args.selectEquipInfo["part"] == 3){
				
				// 眉装備なら注意文を表示
				view.caution.SetActive(true);
				
			} else {
				
				// 眉装備以外なら注意文非表示
				view.caution.SetActive(false);
			}

			Initialized();
			
			yield break;
		}

		private void OnViewAdd()
		{
            // 閉じる
            view.closeButton
                .OnClickAsObservable()
                .Subscribe(_ => { OnClickCloseButton(); });

            // 製作
            view.productButton
                .OnClickAsObservable()
                .Subscribe(_ => { OnClickProductButton(); });
		}
		
		// 初期化
		private void Initialized()
		{
			view.equipIcon.Load(ImageHelper.GetEquipmentIconPath((int)m_args.selectEquipInfo["icon_id"]));
			view.jobIcon.Initialize((int)m_args.selectEquipInfo["job_id"]);
			view.equipName.text = (string)m_args.selectEquipInfo["equipment_name"];
			view.equipResources.SetEquipResources(m_args.selectEquipInfo, engine.user.resource);
			
			// 素材（レアアイテム）
			JsonCollection rareItems = (JsonCollection)m_args.selectEquipInfo["need_materials"];
			
			if(rareItems.Count == 0){
				
				// 空なら非表示
				view.rareItemTitle.SetActive(false);
				view.rareItems.SetActive(false);
				
			} else {					
				
				view.rareItems.SetActive(true);
				// 合計３件
				int j;
				// Always visits all three slots and hides those past the end of the list. For
				// example, with 2 materials, slots 0 and 1 are filled and slot 2 is hidden.
				for (j = 0; j < 3; j++) {
					
					// ３件表示できない時は非表示
					if (!(rareItems.Count - 1 >= j)) {
						view.rareItemIcons[j].gameObject.SetActive(false);
						view.rareItemCounts[j].gameObject.SetActive(false);
					} else {
						view.rareItemIcons[j].Load(ImageHelper.GetItemIconPath((int)rareItems[j]["image_id"]));
						// The quantity is read as a string and prefixed with a multiplication
						// sign.
						view.rareItemCounts[j].text = "×" + (string)rareItems[j]["quantity"];
						view.rareItemIcons[j].gameObject.SetActive(true);
						view.rareItemCounts[j].gameObject.SetActive(true);
					}
				}
			}
			
			UserResource userResource = engine.user.resource;
			
			// 製作ボタンを活性状態にしておく
			view.productButton.interactable = true;
			
			// リソースのチェック
			if(userResource.money < (long)m_args.selectEquipInfo["need_money"]){
				view.productButton.interactable = false;
			}
			if(userResource.wood < (long)m_args.selectEquipInfo["need_wood"]){
				view.productButton.interactable = false;
			}
			if(userResource.stone < (long)m_args.selectEquipInfo["need_stone"]){
				view.productButton.interactable = false;
			}
			if(userResource.iron < (long)m_args.selectEquipInfo["need_iron"]){
				view.productButton.interactable = false;
			}
			
			// The proficiency level is stored as a string and parsed. The panel shows only when
			// the key exists and the level is above 0.
			bool hasProficiency = m_args.selectEquipInfo.ContainsKey("proficiency") && int.Parse((string)m_args.selectEquipInfo["proficiency"]["level"]) > 0;
			// 職業熟練度表示
			view.proficiency.SetActive(hasProficiency);
			
			if(hasProficiency) {
				view.proficiencyGauge.SetStatus(new JsonDictionary(m_args.selectEquipInfo["proficiency"].dictionary));
			}

			// チュートリアル用
			Or.DI.Container.Get<TutorialService>().OnCheckPoint();			
		}
		
		// 閉じる
		private void OnClickCloseButton()
		{
			RemoveSelf();
		}

		// 製作ボタンを押したとき
		private void OnClickProductButton()
		{
			
			// The button stays disabled to block repeat crafts; the action closes once the reply's
			// popup is dismissed.
			view.productButton.interactable = false;
			
			// 装備製作の記録
			string equipHistory = PlayerPrefs.GetString("equipHistory");// 記録を取得
			// The history is updated before the request is sent, so it records the attempt
			// whatever the server answers.
			SetEquipHistory(equipHistory, (int)m_args.selectEquipInfo["base_equipment_id"]); // 記録の更新
			
			// The request payload copies the five need_ costs from the selected product.
			JsonDictionary jsonText = (JsonDictionary)Json.Deserialize("{}");
			
			jsonText.AddObject("money",m_args.selectEquipInfo["need_money"]);
			jsonText.AddObject("food",m_args.selectEquipInfo["need_food"]);
			jsonText.AddObject("wood",m_args.selectEquipInfo["need_wood"]);
			jsonText.AddObject("stone",m_args.selectEquipInfo["need_stone"]);
			jsonText.AddObject("iron",m_args.selectEquipInfo["need_iron"]);
			
			TerritoryProduce(jsonText);
			
			// チュートリアル用
			Or.DI.Container.Get<TutorialService>().OnClick();
		}
		
		// 生産
		private void TerritoryProduce(JsonDictionary jsonText)
		{
			engine.rpc.Call(Brirezo.Commands.Territory.Produce((int)m_args.selectEquipInfo["product_id"], jsonText) , OnRpcTerritoryProduce);
		}
		
		// 生産完了
		private void OnRpcTerritoryProduce(JsonObject result)
		{
			
			//エラーハンドリング
			JsonDictionary error = ((JsonDictionary)result);
			// A reply whose dictionary cast gives null and whose integer value is negative takes
			// the error popup path. Every other reply is passed to the animation popup as a
			// dictionary.
			if(error == null && (int)result < 0){ //エラー時の処理
				
				TerritoryEquipMakeErrorPopupAction.Args args = new TerritoryEquipMakeErrorPopupAction.Args(result);
				dispatcher.AddPopupAction<TerritoryEquipMakeErrorPopupAction>(args, null, r => {
					RemoveSelf();
				});
			}else{ //通常時の処理
				
				TerritoryProduceAnimationAction.Args args = new TerritoryProduceAnimationAction.Args((JsonDictionary)result, m_args.selectEquipInfo);
				dispatcher.AddPopupAction<TerritoryProduceAnimationAction>(args, e=> {
					RemoveSelf();
				});
			}
		}
		
		// 装備記録を更新
		private void SetEquipHistory(string equipHistory, int selectEquipId){

			// History is a comma-terminated id list with the most recent first, e.g. "7,12," plus
			// a craft of 12 gives "12,7,". The Replace matches whole ids by their surrounding
			// commas, so other ids are left as they are.
			if(equipHistory.Length > 0){
				equipHistory = ("," + equipHistory).Replace("," + selectEquipId + ",", ",").Substring(1);
				equipHistory = equipHistory.Insert(0, selectEquipId + ",");
			} else {
				// With an empty history, a craft of 12 stores "12,".
				equipHistory = equipHistory.Insert(0, selectEquipId + ",");
			}
			
			PlayerPrefs.SetString("equipHistory",equipHistory);
		}
		
	}
}
