/*
 * Drives one territory building's screen, which the args' type string switches between building
 * info, level-up, card assignment and equipment crafting. OnViewLoad fetches the building by id,
 * Initialized picks the mode and starts any further requests, and the coroutine then waits until
 * that mode's completion path sets m_loaded before it fires the tutorial checkpoint. OnViewAdd
 * wires the close button and the listeners for the chosen mode. Every assignment change (assign,
 * unassign, the remove-all button, slot release) ends in TerritoryGetBuilding, which stores the
 * fresh building and, in assign mode, refetches cards and rebuilds the list. A finished craft
 * refetches building, materials and products in turn and refreshes the make panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using Or.DI;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Net;
using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Views;
using Brirezo.Views.Territory;

namespace Brirezo.Views
{
	public class ProductBuildingAction : Brirezo.Core.Action<ProductBuildingView>
	{

		/// <summary>
		/// Carries the caller's building record, whose current.building_id is read for every
		/// building fetch, and the mode string: "info", "levelup", "assign", "make", or any other
		/// value.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly JsonDictionary productInfo;
			public readonly string type;

			public Args(JsonDictionary productInfo, string type)
			{
				this.productInfo = productInfo;
				this.type = type;
			}
		}

		// 引数
		private Args m_args;
		
		// 建物情報
		private JsonDictionary m_productInfo;
		
		// リソース
		private UserResource m_resource;
		
		// 施設情報
		private UserStatus m_status;
		
		// ロード済み
		private bool m_loaded;
		
		// カード
		private Card[] m_cards;
		
		// カード情報(All)
		private JsonCollection m_cardsInfo;
		
		// 職業
		private int m_jobId;
		
		// カードのソートタイプ
		private SortType m_sortType;
		
		/// <summary>
		/// Sort choices offered by the card filter popup for the assign list; they are passed
		/// unchanged to CardFilterPopupAction.
		/// </summary>
		private Brirezo.Types.SortType[] m_sortTypes = { Brirezo.Types.SortType.LEVEL, Brirezo.Types.SortType.RARITY , Brirezo.Types.SortType.CARD_SEQ_ID, Brirezo.Types.SortType.ASSIGN};
		
		// 製造対象の職種一覧
		private JsonCollection m_productItems;
		
		// 素材一覧
		private JsonCollection m_items;

		// 選択中の装備情報
		private JsonDictionary m_selectProductItem;
		
		// ユーザ設定取得
		private UserSettingsService m_setting;
		
		/// <summary>
		/// Set while an assign or unassign request is running so further icon or remove taps are
		/// ignored. It is cleared in the assign completion delegate, or right away when no slot is
		/// empty.
		/// </summary>
		private bool m_clicked;
		
		// 装備部位
		private int m_part;
		
		public ProductBuildingAction()
		{

		}
		
		/// <summary>
		/// The building id comes from the caller's args, but the screen uses the server's fresh
		/// copy in m_productInfo. If no completion path ever sets m_loaded, the coroutine keeps
		/// yielding every frame and the checkpoint never fires.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as ProductBuildingAction.Args;

			RpcService.Response response = engine.rpc.ObtainResponse();
			
			yield return engine.rpc.CallWait(Brirezo.Commands.Territory.GetBuilding((string)m_args.productInfo["current"]["building_id"]), response);
			m_productInfo = (JsonDictionary)response.result;
			
			Initialized();

			// Polls once per frame, because the level-up, assign and make setups finish in
			// callbacks after Initialized has returned.
			while(!m_loaded){
				yield return null;
			}
			
			Or.DI.Container.Get<TutorialService>().OnCheckPoint();			
		}

		private void OnViewAdd()
		{
            // 閉じる
            view.closeButton
                .OnClickAsObservable()
                .Subscribe(_ => { OnClickCloseButton(); });
			
			// Only levelup shows the arrow, with its movie started from frame 1. Assign and make
			// also attach their panel listeners here.
			if(m_args.type == "assign"){
				view.levelUp.arrow.gameObject.SetActive(false);
				SetAssignListener();
			}
			else if(m_args.type == "make"){
				view.levelUp.arrow.gameObject.SetActive(false);
				SetProductMakeListener();
			}
			else if(m_args.type == "levelup") {
				view.levelUp.arrow.gameObject.SetActive(true);
				view.levelUp.arrow.AttachMovie("arrow_territory_main_MC", null).GotoAndPlay(1);
			}
			else {
				view.levelUp.arrow.gameObject.SetActive(false);
			}
		}

		// 初期化
		private void Initialized()
		{
			// ユーザステータスから取得
			m_resource = engine.user.resource;
			m_status = engine.user.status;
			
			// 初期化して非表示にしておく
            view.DisableObj();

			// An unknown type keeps the emptied view and sets m_loaded directly.
			switch(m_args.type)
			{
				// Info is the only named mode that is ready as soon as Initialized runs.
				case "info":
					view.info.gameObject.SetActive(true);
					view.info.SetProductInfo(m_productInfo);
					m_loaded = true;
					break;
					
				// レベルアップ
				case "levelup":
					SetLevelUpInfo();
					break;
					
				// 配置
				case "assign":
					// For assign, m_loaded is set later by onAssignCompleteDelegate, once the
					// cards have arrived and the list is built.
					CardBoxGetCardsAll();
					break;
					
				// 製作
				case "make":
					// The delegate is assigned before the product and material requests start, so
					// it is already in place when the make panel reports completion.
					view.equipmentMake.onEquipMakeCompleteDelegate = () => {
						m_loaded = true;
					};
					TerritoryGetProducts();
					break;

				default:
					m_loaded = true;
					break;
			}
		}

		// レベルアップ情報の初期化
		private void SetLevelUpInfo()
		{
			// 表示
			view.levelUp.gameObject.SetActive(true);
			view.levelUp.arrow.Load("lwf/sp_arrow_territory_right.lwfdata/sp_arrow_territory_right");
			
			// レベルアップ初期化完了イベント
			view.levelUp.onLevelupCompleteDelegate = () => {
				
				// レベルアップ
				view.levelUp.button
					.OnClickAsObservable()
					.Subscribe (_ => OnClickLevelUpButton ());

				// m_loaded is set only after the level-up button has been subscribed, so the
				// button works before the tutorial checkpoint runs.
				m_loaded = true;
			};
			
			// 初期化
			view.levelUp.InitializeSetting(m_productInfo, m_resource, m_status);

		}
		
		// レベルアップボタンを押したとき
		private void OnClickLevelUpButton()
		{
			TerritoryUpgradeBuilding();
		}
		
		// アップグレード
		private void TerritoryUpgradeBuilding()
		{
			// Sends the building id together with the target level taken from next.level. On
			// success the action closes.
			engine.rpc.Call(Brirezo.Commands.Territory.UpgradeBuilding((string)m_productInfo["current"]["building_id"], (int)m_productInfo["next"]["level"]), OnRpcTerritoryUpgradeBuilding);
		}
		
		// アップグレード結果
		private void OnRpcTerritoryUpgradeBuilding(JsonObject result)
		{
			// The result is not read. The action simply removes itself.
			RemoveSelf();
		}

		// カードボックス取得ＲＰＣ
		private void CardBoxGetCardsAll(bool flg = false)
		{
			// Both branches send the same request. False routes the result to first-time setup,
			// while true routes it to UpdateAssign, which only rebuilds the list.
			if(!flg) {
				engine.rpc.Call(CardBox.GetCardsAll(false), OnRpcCardBoxGetCardsAll);
			} else {
				engine.rpc.Call(CardBox.GetCardsAll(false), UpdateAssign);
			}
		}

		// カードボックス取得結果
		private void OnRpcCardBoxGetCardsAll(JsonObject result)
		{
			JsonCollection cards = (JsonCollection)result;

			m_cardsInfo = cards;

			// The card data is stored in every mode, but the assign list is built only in assign
			// mode.
			if(m_args.type == "assign"){
				SetAssignInitilize();
			}
		}
		
		// 配置情報の初期化
		private void SetAssignInitilize()
		{
			// カードはモデルを作る
			m_cards = ModelHelper.GetArray<Card>(m_cardsInfo);
			// ユーザー設定のサービスを取得
			m_setting = Or.DI.Container.Get<UserSettingsService>();
			// ユーザ設定情報より取得
			m_sortType = (SortType)m_setting.cardSortTypeTerritoryAssign;
			// Sort and job filter start from the saved user settings. OnFilter later changes only
			// these in-memory copies.
			m_jobId = m_setting.cardFilterJobIdTerritoryAssign;

			// Sets m_loaded and clears the m_clicked guard, so taps stay blocked until the assign
			// view calls this delegate. It also closes the loading modal that the lock-button path
			// opens.
			view.assign.onAssignCompleteDelegate = () => {
				m_loaded = true;
				m_clicked = false;
				
				// 装備が空なら一括はずすボタン非活性化
				JsonCollection assignCards = (JsonCollection)m_productInfo["assign_cards"];
				// Reads assign_cards from the latest m_productInfo. The remove-all button is
				// enabled only when at least one card is assigned.
				if(assignCards.Count == 0) {
					view.allRemoveButton.interactable = false;
				} else {
					view.allRemoveButton.interactable = true;
				}
				// ローディング終了
				Or.DI.Container.Get<ModalService>().CloseLoading();
			};

			// カード一覧
			view.assign.gameObject.SetActive(true);
			
			// The slot items are created before SetAssignCharaList fills them, and
			// SetAssignListener loops over these same items.
			view.assign.createAssignCharacterItems();
			
			view.assign.SetAssignCharaList(m_cards,m_productInfo,m_sortType,m_jobId);
		}

		// 編成状況更新
		private void UpdateAssign(JsonObject result)
		{
			// Refresh path: it keeps the current sort and filter and passes true as the last
			// argument, which first-time setup does not pass.
			m_cardsInfo = (JsonCollection)result;
			
			// カードはモデルを作る
			m_cards = ModelHelper.GetArray<Card>(m_cardsInfo);
			
			// 配置コンテンツ生成
			view.assign.SetAssignCharaList(m_cards,m_productInfo,m_sortType,m_jobId,true);
		}

		// 配置リスナー
		private void SetAssignListener()
		{
			view.assign.cardBoxList.ClickIconEvent += (icon) =>
			{
				OnClickCardBoxIcon(icon);
			};

			view.assign.cardBoxList.ClickFilterButtonEvent += (button) =>
			{
				OnClickFilterButton();
			};
			
			// Each slot gets its own remove and lock subscriptions. The local button variable
			// gives each lambda its own slot object.
			foreach(AssignCharacter card in view.assign.getAssignCharacterItems()){
				
				// 外した時のイベント
				GameObject button = card.gameObject;
				card.removeButton
					.OnClickAsObservable()
					.Subscribe (_ => OnClickRemoveButton (button));
				
				card.lockButton
					.OnClickAsObservable()
					.Subscribe (_ => OnClickLockButton ());
			}

			view.allRemoveButton
				.OnClickAsObservable()
				.Subscribe (_ => OnClickAllRemoveButton ());
		}

		// カードアイコンをクリックしたとき
		private void OnClickCardBoxIcon(CardBoxIcon icon)
		{
			if(m_clicked){
				return;
			}
			m_clicked = true;
			icon.button.interactable = false;
			
			// The first empty slot in array order becomes the assign position. For example, with
			// slots 0 and 1 filled and slot 2 empty, the card goes to index 2. If no slot is
			// empty, the icon is re-enabled and the guard is released.
			foreach(AssignCharacter character in view.assign.getAssignCharacterItems()){
				if(character.empty){
					StartCoroutine(TerritoryAssign(icon.card.cardSeqId,Array.IndexOf(view.assign.getAssignCharacterItems(), character),icon.card.cardId));
					return;
				}
			}
			
			icon.button.interactable = true;
			m_clicked = false;
		}
		
		// assign
		private IEnumerator TerritoryAssign(long cardSeqId, int assignIndex, long cardId)
		{
			// The steps run in order: assign the card, load and play that card's "v019" voice,
			// then refetch the building. The list refresh therefore starts only after the voice
			// has started playing.
			RpcService.Response response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Territory.assign((string)m_productInfo["current"]["building_id"], cardSeqId, false, assignIndex), response);

			// 建物編成ボイス
			yield return Or.DI.Container.Get<SoundService>()
				.Voice.LoadVoiceWait (new int[] {
					(int)cardId
			},new string[]{"v019"});

			Or.DI.Container.Get<SoundService>().Voice.Play((int)cardId, "v019");

			// 更新
			TerritoryGetBuilding();
		}
		
		// はずすボタンを押したとき
		private void OnClickRemoveButton(GameObject button)
		{
			if(m_clicked){
				return;
			}
			m_clicked = true;

			// Disables only this slot's remove button. The card on that slot gives the seq id to
			// unassign.
			button.GetComponent<AssignCharacter>().removeButton.interactable = false;
			
			TerritoryUnassign(button.GetComponent<AssignCharacter>().card.cardSeqId);

		}
		
		// unassign
		private void TerritoryUnassign(long cardSeqId)
		{
			engine.rpc.Call(Brirezo.Commands.Territory.Unassign((string)m_productInfo["current"]["building_id"], cardSeqId), OnRpcTerritoryUnassign);
		}
		
		// 配置中止の結果
		private void OnRpcTerritoryUnassign(JsonObject result)
		{
			TerritoryGetBuilding();
		}
		
		// 　一括解除ボタンを押したとき
		private void OnClickAllRemoveButton()
		{
			
			// The button is disabled first. It is re-enabled here only when every slot is empty;
			// otherwise the request goes out and the completion delegate sets the button from
			// assign_cards.
			view.allRemoveButton.interactable = false;
			
			bool isAssign = false;
			
			// isAssign becomes true if any slot is occupied. The loop checks every slot and does
			// not stop early.
			for(int i = 0; i < view.assign.getAssignCharacterItems().Length; i++){
				if (!view.assign.getAssignCharacterItems()[i].empty) {
					isAssign = true;
				}
			}
			
			if(!isAssign){
				view.allRemoveButton.interactable = true;
			} else {
				TerritoryAssignAll ();
			}
		}
		
		// 一括配置
		private void TerritoryAssignAll()
		{
			// Sends the building id with null as the second argument. Its result goes through the
			// same building refetch as the other assignment changes.
			engine.rpc.Call(Brirezo.Commands.Territory.AssignAll((string)m_productInfo["current"]["building_id"], null), OnRpcTerritoryAssignAll);
		}
		
		// 一括配置の結果
		private void OnRpcTerritoryAssignAll(JsonObject result){
			TerritoryGetBuilding();
		}
		
		// 開放ボタンを押したとき
		private void OnClickLockButton()
		{
			// ローディング表示
			Or.DI.Container.Get<ModalService>().OpenLoading();
			// Loading is shown while the release popup opens and is closed by the first callback.
			// The second callback shows loading again and refetches, and onAssignCompleteDelegate
			// closes it once the list is rebuilt.
			TerritoryAssignLimitReleaseAction.Args args = new TerritoryAssignLimitReleaseAction.Args(m_productInfo);
			dispatcher.AddPopupAction<TerritoryAssignLimitReleaseAction>(args, e=> {
					// ローディング終了
					Or.DI.Container.Get<ModalService>().CloseLoading();
				}, result => {
					// ローディング表示
					Or.DI.Container.Get<ModalService>().OpenLoading();
					TerritoryGetBuilding();
				}
			);
		}
		
		private void OnClickFilterButton()
		{
			// The popup opens with the current sort and job as its selection.
			CardFilterPopupAction.Args args = new CardFilterPopupAction.Args(m_sortTypes, m_sortType, m_jobId);
			dispatcher.AddPopupAction<CardFilterPopupAction>(args, e=> {
				// 設定を追加する
				CardFilterPopupAction showAction = dispatcher.GetAction<CardFilterPopupAction>();
				showAction.OnDecide += (sortType, filteringJobId) =>
				{
					dispatcher.RemoveAction<CardFilterPopupAction>();

					OnFilter(sortType, filteringJobId);//並び替え処理
					
					Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE);
				};
				showAction.OnCancel += () =>
				{
					dispatcher.RemoveAction<CardFilterPopupAction>();
				};
			});
		}
		
		// 並び替え
		public void OnFilter(SortType sortType, int jobId)
		{
			// Re-sorts and filters the cached m_cards without any server request.
			m_jobId = jobId;
			m_sortType = sortType;
			
			view.assign.SetAssignCharaList(m_cards, m_productInfo, m_sortType, m_jobId,true);
		}
		
		// TerritoryGetProducts
		private void TerritoryGetProducts()
		{
			// Crafting setup chain: products, then a default selection, then materials, then
			// Initilize on the make panel.
			engine.rpc.Call(Brirezo.Commands.Territory.GetProducts(), OnRpcTerritoryGetProducts);
		}
		
		// TerritoryGetProductsの結果
		private void OnRpcTerritoryGetProducts(JsonObject result)
		{
			m_productItems = (JsonCollection)result;
			
			// Picks the first product whose part equals m_part and whose job_id is 0 or 101, or
			// null if there is none.
			m_selectProductItem = (JsonDictionary)m_productItems.Where(i => (int)i["part"] == m_part && ((int)i["job_id"] == 0 || (int)i["job_id"] == 101)).FirstOrDefault();

			ItemBoxGetMaterialItemsAll();
		}
		
		// ItemBoxGetMaterialItemsAll
		private void ItemBoxGetMaterialItemsAll()
		{
			engine.rpc.Call(ItemBox.GetMaterialItemsAll(false), OnRpcItemBoxGetMaterialItemsAll);
		}
		
		// ItemBoxGetMaterialItemsAllの結果
		private void OnRpcItemBoxGetMaterialItemsAll(JsonObject result)
		{
			m_items = (JsonCollection)result;
			
			// The make panel is shown only after both the product list and the material list have
			// arrived.
			view.equipmentMake.gameObject.SetActive(true);

			view.equipmentMake.Initilize(m_productItems, m_items, m_resource);
		}
		
		// 製作リスナー
		private void SetProductMakeListener()
		{
			// カテゴリ選択リスナー
			view.equipmentMake.equipBoxList.ClickIconEvent += (icon) => {
				OnClickEquipBoxIcon(icon);
			};
			
			view.equipmentMake.equipBoxList.ClickFilterButtonEvent += (button) => {
				OnClickEquipFilterButton();
			};
			
			// 詳細ボタン
			view.equipmentMake.itemDetail.detailButton
				.OnClickAsObservable()
				.Subscribe(_ => OnClickDetailButton());
			
			// 製作ボタン
			view.equipmentMake.itemDetail.productButton
				.OnClickAsObservable()
				.Subscribe(_ => OnClickProductButton());
			
			// Each rare-item subscription captures its own local button, so a tap reports the
			// button that was pressed.
			foreach(EquipRareItemButton rareItemButton in view.equipmentMake.itemDetail.equipRareItems.equipRareItemButtons){
				
				// レアアイテムボタン
				EquipRareItemButton button = rareItemButton;
				rareItemButton.button
					.OnClickAsObservable()
					.Subscribe(_ => OnClickRareItemButton(button));

			}
		}
		
		// 装備アイコンを押したとき
		private void OnClickEquipBoxIcon(EquipBoxIcon icon)
		{
			// Hides both detail panels and every selection mark before the newly chosen product's
			// detail is shown.
			view.equipmentMake.itemDetail.equipDetails.SetActive(false);
			view.equipmentMake.itemDetail.rareItemDetails.SetActive(false);

			foreach(EquipRareItemButton rareItemButton in view.equipmentMake.itemDetail.equipRareItems.equipRareItemButtons){
				
				// 選択状態の解除
				rareItemButton.selectImg.SetActive(false);
			}
			
			// 選択アイコンの点灯
			view.equipmentMake.equipBoxList.Select((int)icon.equipmentInfo["product_id"]);

			m_selectProductItem = icon.equipmentInfo;

			view.equipmentMake.SetEquipmentMakeItemDetail(m_selectProductItem, m_items, m_resource);
	
		}

		// フィルタリングボタンを押したとき
		private void OnClickEquipFilterButton()
		{
			view.equipmentMake.itemDetail.equipDetails.SetActive(false);
			view.equipmentMake.itemDetail.rareItemDetails.SetActive(false);

			foreach(EquipRareItemButton rareItemButton in view.equipmentMake.itemDetail.equipRareItems.equipRareItemButtons){
				rareItemButton.selectImg.gameObject.SetActive(false);
			}
			
			// The popup opens with the make panel's current part and job. A result that is not a
			// Result object applies nothing.
			TerritoryEquipFilterPopupAction.Args args = new TerritoryEquipFilterPopupAction.Args(view.equipmentMake.part, view.equipmentMake.jobId);
			dispatcher.AddPopupAction<TerritoryEquipFilterPopupAction>(args, null, r => {
				TerritoryEquipFilterPopupAction.Result result = r as TerritoryEquipFilterPopupAction.Result;
				if(result != null)
				{
					OnEquipFilter(result.selectPart, result.selectedJobId);
					
					Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE);
				}
			});
			
		}
		
		// 装備素材詳細ボタンを押したとき
		private void OnClickDetailButton()
		{
			// Toggles the equipment detail panel according to its current visibility in the
			// hierarchy.
			if(view.equipmentMake.itemDetail.equipDetails.activeInHierarchy){
				view.equipmentMake.itemDetail.equipDetails.SetActive(false);

			} else {
				view.equipmentMake.itemDetail.equipDetails.SetActive(true);

			}
		}
		
		// 素材ボタンを押したとき
		private void OnClickRareItemButton(EquipRareItemButton button)
		{
			view.equipmentMake.itemDetail.SetRareItemDetails(button, m_items);
		}
		
		// 製作ボタンを押したとき
		private void OnClickProductButton()
		{
			
			// The close callback runs the refresh coroutine whatever value the popup returns.
			ProductConFirmationAction.Args args = new ProductConFirmationAction.Args(m_selectProductItem);
			dispatcher.AddPopupAction<ProductConFirmationAction>(args, null, result => {
				
					OnRemoveProductResult();
				}
			);
			
			// チュートリアル用
			Or.DI.Container.Get<TutorialService>().OnClick();
		}
		
		// 素材を選択して製作完了したとき
		private void OnRemoveProductResult()
		{
			
			StartCoroutine(UpdateTerritoryProductBuilding());
		}
		
		/// <summary>
		/// Makes three requests in sequence through one shared response object, reading each result
		/// before the next call overwrites it. It then finds the previously selected product again
		/// in the new list, so the selection survives the refresh.
		/// </summary>
		private IEnumerator UpdateTerritoryProductBuilding()
		{
			RpcService.Response response = engine.rpc.ObtainResponse();

			yield return engine.rpc.CallWait(Brirezo.Commands.Territory.GetBuilding((string)m_args.productInfo["current"]["building_id"]), response);
			
			m_productInfo = (JsonDictionary)response.result;
			
			// 素材一覧
			yield return engine.rpc.CallWait(ItemBox.GetMaterialItemsAll(false), response);
			m_items = (JsonCollection)response.result;
			
			// 製作一覧
			yield return engine.rpc.CallWait(Brirezo.Commands.Territory.GetProducts(), response);

			// The product list is read through the response's collection property here, where
			// other places cast the result directly.
			m_productItems = response.result.collection;

			m_resource = engine.user.resource;
			
			// FirstOrDefault runs before the assignment, so the filter compares against the old
			// selection. For example, an old selection with part 2 and product_id 15 picks the new
			// record with those same two values.
			m_selectProductItem = (JsonDictionary)m_productItems.Where(i => (int)i.dictionary["part"] == (int)m_selectProductItem["part"] && (int)i.dictionary["product_id"] == (int)m_selectProductItem["product_id"]).FirstOrDefault();
			
			view.equipmentMake.Refresh(m_selectProductItem, m_productItems);
			
			view.equipmentMake.SetEquipmentMakeItemDetail(m_selectProductItem, m_items, m_resource);
			
		
		}

		/// <summary>
		/// Job id 0 means no job filter: the first product of that part is taken. Otherwise it
		/// takes the first product of that part whose job_id is 0 or matches; for example, part 1
		/// with job 5 accepts job_id 0 or 5.
		/// </summary>
		public void OnEquipFilter(int part, int jobId)
		{		
			if (jobId != 0) {
				m_selectProductItem = (JsonDictionary)m_productItems.Where(i => (int)i["part"] == part && ((int)i["job_id"] == 0 || (int)i["job_id"] == jobId)).FirstOrDefault();
			} else {
				m_selectProductItem = (JsonDictionary)m_productItems.Where(i => (int)i["part"] == part).FirstOrDefault();
			}

			view.equipmentMake.SetEquipmentMake(part, jobId, m_productItems, m_items, m_resource);
		}
		
		
		// 施設情報更新
		private void TerritoryGetBuilding()
		{
			// Always uses the building id from the original args, not from m_productInfo.
			engine.rpc.Call(Brirezo.Commands.Territory.GetBuilding((string)m_args.productInfo["current"]["building_id"]), OnRpcTerritoryGetBuilding);
		}
		
		// 施設情報取得の結果
		private void OnRpcTerritoryGetBuilding(JsonObject result)
		{
			JsonDictionary productInfo = (JsonDictionary)result;
			
			m_productInfo = productInfo;

			// 配置リストをセット		
			if(m_args.type == "assign"){
				// Only assign mode does more work after storing the building. Make and the other
				// modes just keep the new m_productInfo.
				CardBoxGetCardsAll(true);
			} else if (m_args.type == "make") {
			}
		}

		// 閉じる
		private void OnClickCloseButton()
		{
			RemoveSelf();
		}
		
		private void OnGlobalProductResultRemove()
		{
			OnRemoveProductResult();
		}
	
		
	}
}
