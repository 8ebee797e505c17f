/*
 * Runs the large-boss gate screen. On load it checks the release, event-open and debut flags,
 * fetches the boss data over RPC, loads asset bundles, and fills in the gate level digits, key
 * count, best record, item list and equipment icon. The player picks one of three item slots and
 * an item from the list, then sets or removes it; the non-zero ids in setItemIDs go to the deck
 * popup on entry. Equipment changes go through popups whose callbacks fetch the boss data again
 * and rebuild the equipment state. Most click handlers share a 0.3-second m_isButtonClick lock,
 * and the enter and equipment clicks first refresh the user status to confirm the event is still
 * open.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UnityEngine.Events;
using Or;
using Or.Serialization;
using Or.Net;
using Or.DI;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Views;
using Brirezo.Services;
using Brirezo.Views.Item;

using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class LargeBossGateAction : Brirezo.Core.Action<LargeBossGateView>
	{
		/// <summary>
		/// Prefix placed in front of the key quantity in the key count label, so a quantity of "3"
		/// shows as "x3".
		/// </summary>
		const string key_count_header = "x";
		UserStatus m_status;
		/// <summary>
		/// Full response of the boss Get RPC; LargeBossGet fills it before any of the setters in
		/// OnViewLoad read from it.
		/// </summary>
		JsonObject m_LargeBossGet = null;
		JsonCollection m_decks = null;
		JsonDictionary m_LargeBossInfo = null;
		JsonDictionary m_Record;
		JsonDictionary m_keyItem = null;

		/// <summary>
		/// Parsed key quantity; only set when the response has a key_item.
		/// </summary>
		int m_keycount;
		/// <summary>
		/// Parsed next_level from the boss data; it drives the gate level digits, the no-equipment
		/// check on entry and the level passed to the equipment change popup.
		/// </summary>
		int m_NextLevel;
		/// <summary>
		/// True while a fixed-equipment popup is open, so OnFixedItem opens at most one at a time;
		/// the popup's close callback sets it back to false.
		/// </summary>
		bool m_equipment_popup = false;

		JsonDictionary m_EquipmentNotice = null;

		JsonCollection m_temporarily_equipments = null;
		/// <summary>
		/// Temporary equipments as dictionaries; the Fixed_On button and
		/// OnClickInnerEquipmentAction use its first entry.
		/// </summary>
		List<JsonDictionary> _temporarily_equipment = null;

		JsonCollection m_Items = null;
		List<LargeBossListItem> _ListItems = new List<LargeBossListItem>();
		List<JsonDictionary> _Items = new List<JsonDictionary>();
		/// <summary>
		/// Item id per slot, with 0 meaning the slot is empty; slot n (ItemSelectIndex n) is stored
		/// at index n-1.
		/// </summary>
		long[] setItemIDs;
		JsonDictionary selectedItem = null;
		/// <summary>
		/// Item JSON for each slot, kept parallel to setItemIDs by index, so the top window can
		/// show a set slot's details.
		/// </summary>
		JsonDictionary[] m_selectedSetItems;
		/// <summary>
		/// 0 means no slot is selected; 1 to 3 name the selected slot, which is why slot arrays are
		/// read at ItemSelectIndex - 1.
		/// </summary>
		int ItemSelectIndex = 0;
		/// <summary>
		/// True when the last selection came from the item list, false when it came from a set
		/// slot; SetListItems uses it to decide which item the top window shows again after a
		/// rebuild.
		/// </summary>
		bool lastClickIsListButton = false;
		/// <summary>
		/// Set by ItemListReset so that SetListItems relinks selections and slot contents to the
		/// rebuilt list; cleared at the end of SetListItems.
		/// </summary>
		bool m_isResetListMaking = false;
		bool isTopWindowActive = false;
		GameObject ItemsItem = null;

		JsonCollection m_Equipments = null;
		List<LargeBossListItem> _EquipmentListItems = new List<LargeBossListItem>();
		List<JsonDictionary> _EquipmentItems = new List<JsonDictionary>();
		JsonDictionary m_Set_Equipment = null;
		JsonDictionary m_selectedEquipmentItem = null;


		LargeBossListItem SetEquipmentItemIcon = null;
		GameObject EquipmentItem = null;

		/// <summary>
		/// Click lock: ButtonClickTimer holds it true for 0.3 seconds, and guarded handlers return
		/// early while it is set.
		/// </summary>
		bool m_isButtonClick = false;
		
		/// <summary>
		/// The three checks each send the player back to MypageAction and end the load when the
		/// boss feature is not released, the event is closed, or the boss has not debuted yet.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			Resources.UnloadUnusedAssets();

			m_status = engine.user.status;

			// 大乱闘が未リリースであれば呼ばない
			if (!m_status.isLARGE_BOSS_RELEASE())
			{
				dispatcher.MoveAction<MypageAction>();
				yield break;
			}

			// 大乱闘開催時間外であれば来ない用に制御
			if (!m_status.isLARGE_BOSS_EVENT_OPEN())
			{
				dispatcher.MoveAction<MypageAction>();
				yield break;
			}

			//大型ボス開始前の場合
			if (!m_status.isLARGE_BOSS_DEBUT())
			{
				dispatcher.MoveAction<MypageAction>();
				yield break;
			}
		
			// BGM設定
			SoundService sound = Container.Get<SoundService>();
			// The BGM bank must finish initializing before the "map" track can be played.
			yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.LARGE_BOSS));
			Container.Get<SoundService>().Bgm.Play("map");

			// APIで大型ボスデータ取得
			yield return StartCoroutine(LargeBossGet());

			// アセットファイルセット（暫定）
			yield return setAsset(m_LargeBossGet);

			// 右上アイテムメッセージ非表示化
			view.TopWindow.SetActive(false);

			// データ取得
			var resNotice = engine.rpc.ObtainResponse();
			// The notice is fetched after the boss data, so any popup it opens appears over a
			// screen whose data has already been loaded.
			yield return engine.rpc.CallWait(Brirezo.Commands.LargeBoss.GetEquipmentNotice(), resNotice);
			m_EquipmentNotice = (JsonDictionary)resNotice.result;
			EquipmentNotice(m_EquipmentNotice);	//初回限定「inifixed」当たり表示

			// GATELVセット
			setGateLvValue(m_LargeBossGet);

			// キーセット
			setKeyValue(m_LargeBossGet);

			// ベストスコアセット
			setScoreValue(m_LargeBossGet);

			// アイテム一覧取得
			getItems(m_LargeBossGet);

			// 装備一覧取得
			getEquipment(m_LargeBossGet);

			//装備セットがない場合のアイコンの透明化
			SetEquipNone();

			//アイコンの設置
			iconSetUp();

			// リスナー動作設置
			SetListener();

			// ゲーム説明が未見表示であれば表示
			if (m_LargeBossInfo != null)
			{
				// The how-to popup is shown once per boss id: the PlayerPrefs key combines the
				// prefix with the id, and the value is written before the popup opens so later
				// visits skip it.
				if (m_LargeBossInfo.ContainsKey("large_boss_id"))
				{

					string isFirstSeason = string.Empty;
					string idstr = "LargeBossHowto_" + (string)m_LargeBossInfo["large_boss_id"];
					isFirstSeason = PlayerPrefs.GetString(idstr);
					if (isFirstSeason == string.Empty || isFirstSeason == null)
					{
						PlayerPrefs.SetString(idstr, "Accessed");
						OnClickHowToButton();
					}

				}
			}

			yield break;
		}

		//APIで大型ボスデータ流し込み
		private IEnumerator LargeBossGet()
		{
			Container.Get<ModalService>().OpenLoading();

			// 大型ボスデータ流し込み
			RpcService.Response response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Commands.LargeBoss.Get(), response);
			// m_LargeBossGet, m_LargeBossInfo and the temporary equipment list are all replaced
			// here; ResetEquipIcon also restarts this coroutine by name to reload them.
			m_LargeBossGet = response.result;

			m_LargeBossInfo = (JsonDictionary)m_LargeBossGet["large_boss"];

			m_temporarily_equipments = (JsonCollection)m_LargeBossGet["temporarily_equipments"];
			if (m_temporarily_equipments != null)
			{
				if (m_temporarily_equipments != null) _temporarily_equipment = (m_temporarily_equipments.Select(a => { return (JsonDictionary)a; })).ToList();
				
			}

			// Switches between Fixed_On and Fixed_Off to match the temporary equipment list that
			// was just loaded.
			ChangeFixedButton();

			Container.Get<ModalService>().CloseLoading();

			yield break;
		}

		//大型ボスデータ取得
		private IEnumerator setAsset(JsonObject res)
		{
			JsonDictionary lb = (JsonDictionary)res["large_boss"];
			
			// The boss id picks the how-to bundle path, so boss 7 loads "LargeBoss/howto/7".
			int bossID = (int)lb["large_boss_id"];

			var path1 = "LargeBoss/howto/" + bossID.ToString();
			var path2 = "LargeBoss/TypeSelectButton";
			var path3 = "LargeBoss/TypeSelectedIcon";

			// The three bundles load one after another; each waits until its request reports done.
			yield return StartCoroutine(loadAssetImages(path1));
			yield return StartCoroutine(loadAssetImages(path2));
			yield return StartCoroutine(loadAssetImages(path3));

			yield break;
		}

		private IEnumerator loadAssetImages(string _path)
		{
			// Loads the bundle index before requesting the bundle, then polls isDone once per
			// frame.
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync(_path, null, false);
			req.Request();

			while (!req.isDone) { yield return null; }
		}

		//リスナーまとめ
		private void SetListener()
		{

			// Called once from OnViewLoad; calling it again would add a second listener to each
			// button.
			view.ButtonEnter.OnClickAsObservable().Subscribe(_ =>
			{
				OnClickEnterButton();
			});

			view.BackButton.onClick.AddListener(() =>
			{
				OnClickBackButton();
			});

			// Slot buttons 0 to 2 map to handlers that set ItemSelectIndex to 1 to 3.
			view.InnerItemButtons[0].onClick.AddListener(() =>
			{
				OnClickInnerItemButton_1();
			});
			view.InnerItemButtons[1].onClick.AddListener(() =>
			{
				OnClickInnerItemButton_2();
			});
			view.InnerItemButtons[2].onClick.AddListener(() =>
			{
				OnClickInnerItemButton_3();
			});

			view.ItemRemove.onClick.AddListener(() =>
			{
				OnClickItemRemoveButton();
			});

			view.ItemChange.onClick.AddListener(() =>
			{
				OnClickChangeButton();
			});


			var top = view.TopWindow.GetComponent<LargeBossTopWindow>();
			top.ButtonEqCaption.onClick.AddListener(() =>
			{
				OnClickTopWindowCaptionButton();
			});

			view.InnerButton.OnClickAsObservable().Subscribe(_ =>
			{
				OnClickInnerEquipmentButton();
			});

			// Fixed_On is only shown when the temporary equipment list has at least one entry (see
			// ChangeFixedButton), so index 0 exists while it can be clicked.
			view.Fixed_On.OnClickAsObservable().Subscribe(_ =>
			{
				OnFixedItem(_temporarily_equipment[0], LargeBossGateFixedPopupAction.Panels.Saved);
			});

			// The ranking button opens a web view page that includes the user's info access token;
			// the production environment key selects a different host than other environments.
			if ("production" == engine.config.general.ENVIROMENT_KEY)
			{
				view.Ranking.OnClickAsObservable().Subscribe(_ =>
				{
					string link = string.Format("http://info.game.example/boss/ranking/{0}", engine.user.infoAccessToken);
					Container.Get<WebViewService>().Open(link);
				});

			}
			else
			{
				view.Ranking.OnClickAsObservable().Subscribe(_ =>
				{
					string link = string.Format("http://test-login.game.example/info/boss/ranking/{0}", engine.user.infoAccessToken);
					Container.Get<WebViewService>().Open(link);
				});

			}

			view.HowTo.OnClickAsObservable().Subscribe(_ =>
			{
				OnClickHowToButton();
			});

		}


		//Gate叡智の表示
		private void setGateLvValue(JsonObject res)
		{
			//通常背景
			m_NextLevel = int.Parse((string)res["next_level"]);

			var level = m_NextLevel;
			// A single digit goes into image 1 and image 0 is hidden; for 23, image 1 shows sprite
			// 2 (tens) and image 0 shows sprite 3 (ones).
			if (level < 10)
			{
				view.textImage_GateLvs[1].sprite = view.GateLvSprites[level];
				view.textImage_GateLvs[0].gameObject.SetActive(false);
			}
			else
			{
				view.textImage_GateLvs[1].sprite = view.GateLvSprites[Mathf.FloorToInt(level / 10) % 10];
				view.textImage_GateLvs[0].sprite = view.GateLvSprites[Mathf.FloorToInt(level / 1) % 10];
			}

		}

		//Gateのキー表示
		private void setKeyValue(JsonObject res)
		{
			// With no key_item the label shows "x0" and ButtonEnter keeps its current interactable
			// state.
			m_keyItem = (JsonDictionary)res["key_item"];
			if (m_keyItem != null)
			{
				view.text_KeyCount.text = key_count_header + (string)m_keyItem["quantity"];
				m_keycount = int.Parse((string)m_keyItem["quantity"]);

				//キー数が０の時、ENTERボタンを押せなくする
				if (m_keycount > 0)
				{
					view.ButtonEnter.interactable = true;
				}
				else
				{
					view.ButtonEnter.interactable = false;
				}
			}
			else
			{
				view.text_KeyCount.text = "x0";

			}

		}

		//最高記録の表示
		private void setScoreValue(JsonObject res)
		{
			m_Record = (JsonDictionary)res["record"];
			if (m_Record != null)
			{
				view.text_BossLV.text = (string)m_Record["level"];
				view.text_minRound.text = (string)m_Record["min_round"];

			}
			else
			{
				view.text_BossLV.text = "--";
				view.text_minRound.text = "--";
			}
		}

		//ENTERボタンを押した機能
		private void OnClickEnterButton()
		{
			// The enter flow runs through OnClickNextAction, which first confirms over RPC that
			// the event is still open.
			if (m_isButtonClick) return;
			setIsButtonClick();
			StartCoroutine(OnClickNextAction("OnClickEnterAction"));
		}

		private void OnClickEnterAction()
		{
			// Box overflow checks come first: an over-full card box or any over-full item-type box
			// opens a limit popup and stops the entry.
			if (m_status.isOverCardBox)
			{
				// カードボックスの上限を超えている場合、抜けられない制限画面に遷移する
				dispatcher.AddPopupAction<UnitLimitErrorPopupAction>(null);
				return;
			}
			if ((m_status.isOverAccessoryBox) ||
				(m_status.isOverArmorBox) ||
				(m_status.isOverItemBox) ||
				(m_status.isOverWeaponBox) ||
				(m_status.isOverCostumeBox) ||
				(m_status.isOverRuneBox)||
				(m_status.isOverExpanderBox))
			{
				// 武器ボックスまたは装備ボックスの上限を超えている場合、抜けられない制限画面に遷移する
				dispatcher.AddPopupAction<ItemBoxLimitErrorPopupAction>(null);
				return;
			}


			// Entry goes ahead directly when equipment is set or the next level is above 1; only
			// at level 1 without equipment does the confirmation popup appear.
			if (isSetEquipment() == true)
			{
				GoLargeBossInit();
			}
			else
			{
				if (m_NextLevel > 1)
				{
					GoLargeBossInit();
				}
				else
				{
					//ポップアップを開く
					dispatcher.AddPopupAction<LargeBossGateNoSetCheckPopupAction>(null, null, r =>
					{
						// A null result goes straight to the boss; a result with isSet opens
						// equipment selection; a result without isSet does nothing.
						if (r != null)
						{
							var res = r as LargeBossGateNoSetCheckPopupAction.Result;
							if (res.isSet)
							{
								//即装備選択画面に飛ばす
								OnClickInnerEquipmentButton();
							}

						}
						else
						{
							//なし・・GateLV１ボスへ
							GoLargeBossInit();
						}
					});

				}
			}
		}

		private void GoLargeBossInit()
		{
			// Starting and stopping by name keeps at most one GoLargeBoss running, because
			// StopCoroutine with a string only stops coroutines started with that name.
			StopCoroutine("GoLargeBoss");
			StartCoroutine("GoLargeBoss");
		}

		//GateLV１ボスへ
		private IEnumerator GoLargeBoss()
		{
			Debug.Log("Go To LargeBoss !!!");

			//戻ってきた時の不具合対応
			StartCoroutine("ItemListReset");

			//デッキ一覧を取得済みでない場合は取得
			if (m_decks == null)
			{
				RpcService.Response response = engine.rpc.ObtainResponse();
				yield return engine.rpc.CallWait(Commands.Deck.GetAll(), response);
				m_decks = (JsonCollection)response.result;
			}

			long[] itemIds = new long[0];
			List<long> arrayitemId = new List<long>(itemIds);
			// Empty slots (id 0) are left out, so slots {5, 0, 9} send item ids {5, 9}.
			for (int i = 0; i < setItemIDs.Length; i++)
			{
				if (setItemIDs[i] != 0)
				{
					//配列に入れておく
					arrayitemId.Add(setItemIDs[i]);
				}
			}
			itemIds = arrayitemId.ToArray();

			//ボス獲得特徴追加
			QuestDeckPopupAction.Args Qargs= new QuestDeckPopupAction.Args(m_decks, (long)m_LargeBossInfo["large_boss_id"], itemIds, "large_boss");
			dispatcher.AddPopupAction<QuestDeckPopupAction>(Qargs, null, null);
			// Stops this coroutine by name once the deck popup has been queued.
			GoLargeBossFinish();

		}

		private void GoLargeBossFinish()
		{
			StopCoroutine("GoLargeBoss");
		}

		//アイテムを扱うための関数まとめ
		void getItems(JsonObject res)
		{
			// Clears the reset flag, empties all slots and allocates three slot entries before
			// building the list, so a fresh list carries no earlier selections.
			m_isResetListMaking = false;
			setItemIdsInitialize();
			m_selectedSetItems = new JsonDictionary[3];
			m_Items = (JsonCollection)res["items"];
			UpdateListItems(m_Items);

		}

		//アイテムリストを再構築する
		private IEnumerator ItemListReset()
		{
			// The flag keeps a second overlapping reset from sending another RPC; SetListItems
			// clears it once the rebuild is done.
			if (m_isResetListMaking == false)
			{
				m_isResetListMaking = true;

				RpcService.Response response = engine.rpc.ObtainResponse();
				yield return engine.rpc.CallWait(Commands.LargeBoss.Get(), response);
				JsonObject largeboss = response.result;

				m_Items = (JsonCollection)largeboss["items"];
				UpdateListItems(m_Items);
			}

			yield return null;
		}

		//アイテム設定用リストを初期化する
		private void setItemIdsInitialize()
		{
			// Slot ids are reset to 0 and each slot's icon is shown as empty.
			setItemIDs = new long[view.InnerItemButtons.Length];

			for (int i = 0; i < view.SetItemObjs.Length; i++)
			{
				setItemIDs[i] = 0;
				view.SetItemObjs[i].GetComponent<LargeBossListItem>().SetNone();
			}

		}

		//アイテムリストを再構築
		void UpdateListItems(JsonCollection newItems = null)
		{
			// A null argument rebuilds from the cached _Items.
			if (newItems != null)
			{
				_Items = (newItems.Select(a => { return (JsonDictionary)a; })).ToList();
			}

			SetListItems(_Items);
		}

		//アイテムリストを再構築メソッド
		void SetListItems(List<JsonDictionary> items)
		{
			// All existing list objects are destroyed before new ones are created, so the list
			// never holds duplicates.
			_ListItems.ForEach(a =>
			{
				GameObject.Destroy(a.gameObject);
			});
			_ListItems.Clear();

			foreach (var item in items)
			{
				var listItem = CreateListItem(item);
				_ListItems.Add(listItem);
			}

			//戻ってきた時の不具合
			if (m_isResetListMaking)
			{
				// After a reset the list holds new JSON objects, so selections are matched again
				// by item_id instead of by reference.
				for (int i = 0; i < _ListItems.Count(); i++)
				{
					var ItemJson = _ListItems[i].getItemJson();

					// A matching list selection is reapplied, which opens the top window again; a
					// matching slot-based selection just points selectedItem at the new object.
					if (selectedItem != null)
					{
						if (long.Parse((string)selectedItem["item_id"]) == long.Parse((string)ItemJson["item_id"]))
						{
							selectedItem = null;
							if (lastClickIsListButton)
							{
								if (isTopWindowActive)
								{
									ListItemSelected(ItemJson);
									_ListItems[i].Grow(true);
									setItemTopWindowSet(selectedItem);
								}
							}
							else
							{
								selectedItem = ItemJson;
							}
						}
					}

					//既に使っているアイテムに関してのボタンの操作ができないようにしている
					for (int j = 0; j < setItemIDs.Length; j++)
					{
						if (setItemIDs[j] != 0)
						{
							if (setItemIDs[j] == (long)ItemJson["item_id"])
							{
								m_selectedSetItems[j] = ItemJson;
							}

							_ListItems[i].SetItemButtonInteractable(false, setItemIDs[j]);
						}
					}
				}
			}

			// After a slot-based click with no list selection, the open top window is refilled
			// from the selected slot's item.
			if (lastClickIsListButton == false)
			{
				if (isTopWindowActive)
				{
					if (selectedItem == null)
					{
						if (ItemSelectIndex > 0)
						{
							setItemTopWindowSet(m_selectedSetItems[ItemSelectIndex - 1]);
						}
					}
				}
			}

			m_isResetListMaking = false;
			StopCoroutine("ItemListReset");
		}

		//アイテムリストを生成するメソッド
		LargeBossListItem CreateListItem(JsonDictionary item)
		{
			var obj = GameObject.Instantiate(view.ListItemObj) as GameObject;

			var listItem = obj.GetComponent<LargeBossListItem>();
			listItem.SetLargeBossItem(item);

			// Tapping a list entry's button collapses every entry; SelectedEvent then reports the
			// chosen item through OnSelected.
			var button = obj.GetComponentInChildren<Button>();
			button.onClick.AddListener(() =>
			{
				OnClickListButton();
			});

			listItem.SelectedEvent += OnSelected;

			obj.transform.SetParent(view.ItemsContentRoot.transform, false);
			return listItem;
		}

		//リスト展開時、タップした単体ボタン以外が折りたたむ
		private void OnClickListButton()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			ListItemGrowReset();
		}

		private void ListItemGrowReset()
		{
			for (int i = 0; i < _ListItems.Count(); i++)
			{
				_ListItems[i].Unselect();
			}
		}

		//アイテムリストから選ばれたかどうかを送り戻す
		private void OnSelected(JsonDictionary item)
		{
			if (item == null) return;

			ListItemSelected(item);
		}

		//アイテムリストから選ばれたとき
		private void ListItemSelected(JsonDictionary item)
		{
			// Picking the item that is already selected deselects it and hides the top window; any
			// other item becomes selectedItem and is shown in the top window.
			if (item == selectedItem)
			{
				ListItemGrowReset();
				selectedItem = null;
				topWindowActive(false);
			}
			else
			{
				selectedItem = item;
				setItemTopWindowSet(item);
				lastClickIsListButton = true;
			}

			// The change and remove buttons are refreshed after every selection change.
			ItemChangeActive();

		}

		//右上ウィンドウの表示
		void topWindowActive(bool isActive)
		{
			isTopWindowActive = isActive;
			view.TopWindow.SetActive(isActive);
		}

		//右上ウィンドウの操作
		void setItemTopWindowSet(JsonDictionary item)
		{
			topWindowActive(true);
			// Clears the equipment detail panel so that leftover equipment data is not shown next
			// to an item.
			view.eqp.Clear();

			var top = view.TopWindow.GetComponent<LargeBossTopWindow>();
			top.text_ItemName.text = (string)item["item_name"];
			top.TopWindowCaption(false, (string)item["description"]);
			top.ItemCountTitle.SetActive(true);
			top.text_ItemCount.text = (string)item["quantity"];
			var icon = top.ItemIcon.GetComponent<LargeBossListItem>();
			icon.SetLargeBossItem(item);
		}

		//アイテムの操作UI関数まとめ
		void ItemChangeActive()
		{
			// Change needs both a selected slot and a selected list item.
			if (isItemChangeOK())
			{
				ItemChangeInteractable(true);
			}
			else
			{
				ItemChangeInteractable(false);
			}

			ItemRemoveActive();
		}

		//アイテム交代OK
		bool isItemChangeOK()
		{
			bool setOK = false;
			if (ItemSelectIndex != 0)
			{
				if (selectedItem != null)
				{
					setOK = true;
				}
			}
			return setOK;
		}

		//アイテムを交代するボタン機能
		void ItemChangeInteractable(bool isInteractable)
		{
			view.ItemChange.interactable = isInteractable;
		}

		//アイテムを解除するボタン機能
		void ItemRemoveInteractable(bool isInteractable)
		{
			view.ItemRemove.interactable = isInteractable;
		}

		//アイテム解除ボタンの操作UI関数
		void ItemRemoveActive()
		{
			if (isItemRemoveOK())
			{
				ItemRemoveInteractable(true);
			}
			else
			{
				ItemRemoveInteractable(false);
			}
		}

		//アイテム解除OK
		bool isItemRemoveOK()
		{
			bool setOK = false;

			// Remove needs a selected slot that holds an item, i.e. a non-zero id at
			// ItemSelectIndex - 1.
			if (ItemSelectIndex != 0)
			{
				if (setItemIDs != null)
				{
					if (setItemIDs[ItemSelectIndex - 1] != 0)
					{
						setOK = true;
					}
				}
			}
			return setOK;
		}

		//リスナー設定：アイテムセット箇所のボタン操作に反応するもの

		private void OnClickInnerItemButton_1()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			// Tapping the already selected slot deselects every slot; tapping another slot selects
			// it.
			if (ItemSelectIndex != 1)
			{
				ItemSelectIndex = 1;
				InnerItemButtunEFActive(ItemSelectIndex - 1);
			}
			else
			{
				AllInnerItemUnSelect();
			}
		}

		private void OnClickInnerItemButton_2()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			if (ItemSelectIndex != 2)
			{
				ItemSelectIndex = 2;
				InnerItemButtunEFActive(ItemSelectIndex - 1);
			}
			else
			{
				AllInnerItemUnSelect();
			}
		}

		private void OnClickInnerItemButton_3()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			if (ItemSelectIndex != 3)
			{
				ItemSelectIndex = 3;
				InnerItemButtunEFActive(ItemSelectIndex - 1);
			}
			else
			{
				AllInnerItemUnSelect();
			}
		}

		//アイテムセット箇所のどれが反応したか
		void InnerItemButtunEFActive(int index)
		{
			// Only the selection effect at index is turned on; all the others are turned off.
			for (int i = 0; i < view.InnerItemButtonSelectedEFs.Length; i++)
			{
				if (i != index)
				{
					view.InnerItemButtonSelectedEFs[i].SetActive(false);
				}
				else
				{
					view.InnerItemButtonSelectedEFs[i].SetActive(true);
				}
			}

			// A filled slot shows its item in the top window and marks the selection as
			// slot-based; an empty slot hides the window unless a list item is still selected.
			if (setItemIDs[ItemSelectIndex - 1] != 0)
			{
				setItemTopWindowSet(m_selectedSetItems[ItemSelectIndex - 1]);
				lastClickIsListButton = false;
			}
			else
			{

				if (selectedItem == null)
				{
					topWindowActive(false);
				}
			}


			ItemChangeActive();
		}

		//アイテムセット箇所を全て反応しないようにする
		void AllInnerItemUnSelect()
		{
			// Resetting ItemSelectIndex to 0 also disables change and remove through
			// ItemChangeActive.
			ItemSelectIndex = 0;

			for (int i = 0; i < view.InnerItemButtonSelectedEFs.Length; i++)
			{
				view.InnerItemButtonSelectedEFs[i].SetActive(false);
			}

			ItemChangeActive();
		}

		//リスナー設定：アイテム解除ボタンのボタン操作に反応するもの
		private void OnClickItemRemoveButton()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			RemoveItem();
		}

		//アイテムの解除機能
		private void RemoveItem()
		{
			// Requires a selected slot: index ItemSelectIndex - 1 is read, so it must run while
			// ItemSelectIndex is 1 to 3, which isItemRemoveOK makes sure of before the button is
			// enabled.
			Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CANCEL, true);
			// List buttons are told the slot's old id before it is cleared, so the list can update
			// for the item being removed.
			ListItemInteractable(true);
			m_selectedSetItems[ItemSelectIndex - 1] = null;
			setItemIDs[ItemSelectIndex - 1] = 0;
			SetItemNone();
			selectedItem = null;
			ListItemGrowReset();
			AllInnerItemUnSelect();
		}

		//ListItemボタンを機能させるかどうかを与える
		void ListItemInteractable(bool isActive)
		{
			for (int i = 0; i < _ListItems.Count(); i++)
			{
				_ListItems[i].SetItemButtonInteractable(isActive, setItemIDs[ItemSelectIndex - 1]);
			}
		}

		//アイテムセット箇所の状態を不動化（見た目をNOntにするだけ）
		void SetItemNone()
		{
			for (int i = 0; i < view.SetItemObjs.Length; i++)
			{
				// Only empty slots are switched to the blank look; filled slots keep their icons.
				if (setItemIDs[i] == 0)
				{
					view.SetItemObjs[i].GetComponent<LargeBossListItem>().SetNone();
				}
			}
		}

		//リスナー設定：アイテム交代ボタンのボタン操作に反応するもの
		private void OnClickChangeButton()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			ChangeItem();
		}

		//設定ボタンのリスナーの機能
		private void ChangeItem()
		{
			Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EQUIPMENT_CHANGE, true);
			// List buttons are first told the slot's old id, then the slot takes the new item_id
			// and the list is told that new id, so both the previous and the new item get updated.
			ListItemInteractable(true);
			setItemIDs[ItemSelectIndex - 1] = long.Parse((string)selectedItem["item_id"]);
			ListItemInteractable(false);
			view.SetItemObjs[ItemSelectIndex - 1].GetComponent<LargeBossListItem>().SetLargeBossItem(this.selectedItem);

			SetItemNone();

			m_selectedSetItems[ItemSelectIndex - 1] = selectedItem;
			selectedItem = null;
			ListItemGrowReset();
			AllInnerItemUnSelect();
		}


		//画面右上ウィンドウのリスナー設定
		private void OnClickTopWindowCaptionButton()
		{
			var top = view.TopWindow.GetComponent<LargeBossTopWindow>();
			top.TopWindowCaptionMessageActive();
		}

		//EquipmentのNotice（ポップアップ呼出）
		private void EquipmentNotice(JsonDictionary _notice = null)
		{

			// A null notice opens no popup. Reroll asks the server for a new notice and shows this
			// popup again; fix clears the set equipment and reloads the boss data.
			if (_notice != null)
			{
				//Notive呼出でPopUP

				var args = new LargeBossGateGrowPopupAction.Args(_notice);
				dispatcher.AddPopupAction<LargeBossGateGrowPopupAction>(args, null, r =>
				{
					var res = r as LargeBossGateGrowPopupAction.Result;
					if (res != null)
					{
						if (res.isRerollClose)
						{
							RerollInit();
						}
						else if (res.isFix)
						{
							ResetEquipIcon();
							
						}
					}

				});
			}
		}

		//リロールの通信
		private void RerollInit()
		{
			StopCoroutine("RerollWaiting");
			StartCoroutine("RerollWaiting");
		}

		//リロールのRPC通信
		private IEnumerator RerollWaiting()
		{
			// The reroll response becomes the next notice, so the popup can repeat until the
			// player closes it without rerolling.
			var resNotice = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Commands.LargeBoss.RerollEquipment(), resNotice);
			var equipmentNotice = (JsonDictionary)resNotice.result;
			
			EquipmentNotice(equipmentNotice);
			yield return null;
		}

		//装備リスト再構築と装備アイコンのリフレッシュ
		public void OnRerollUpdate()
		{
			// Public entry point that fetches the boss data again and rebuilds the equipment
			// state, restarted by name so only one refresh runs at a time.
			StopCoroutine("refreshEquiped");
			StartCoroutine("refreshEquiped");
		}

		private IEnumerator refreshEquiped()
		{
			RpcService.Response response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Commands.LargeBoss.Get(), response);
			JsonObject largeboss = response.result;

			//スキルが付いている場合は、装備アイコンに合わせて表示
			m_Set_Equipment = (JsonDictionary)largeboss["set_equipment"];
			getEquipment(largeboss);
			yield return null;
		}

		//装備していない場合の状況
		bool isSetEquipment()
		{
			bool res = false;

			// Equipment counts as set only when the response's set_equipment was non-null.
			if (m_Set_Equipment != null)
			{
				res = true;
			}
			else
			{
				res = false;
			}
			return(res);
		}

		//装備を扱うための関数纏め
		void getEquipment(JsonObject res)
		{

			m_Set_Equipment = (JsonDictionary)res["set_equipment"];

			// The type icon is shown when equipment is set, but its image only loads when both
			// growth_type_name and growth_type_id are present.
			if (isSetEquipment())
			{
				view.TypeIconNoneObj.SetActive(false);
				view.TypeIconObj.SetActive(true);

				if (m_Set_Equipment.ContainsKey("growth_type_name") && m_Set_Equipment.ContainsKey("growth_type_id"))
				{
					var path = ImageHelper.GetLargeBossTypeSelectedIcon((string)m_Set_Equipment["growth_type_name"]);
					view.TypeIcon.Load(path, -1, false);
				}

			}
			else
			{
				view.TypeIconNoneObj.SetActive(true);
				view.TypeIconObj.SetActive(false);
			}


			// An equipments key that is null would throw in the loop below.
			m_Equipments = (JsonCollection)res["equipments"];
			
			foreach (var eqp in m_Equipments)
			{
				var a = eqp;
				JsonDictionary json = (JsonDictionary)a;

				if (Brirezo.Exclusion.Everyone.Item.CheckEveryoneId((int)json["equipment_id"]))
				{
					continue;
				}
			}

			// The rebuild picks the first equipment entry as m_selectedEquipmentItem.
			UpdateEquipmentListItems(m_Equipments);
			
		}


		//装備リストを再構築
		void UpdateEquipmentListItems(JsonCollection newItems = null)
		{

			if (newItems != null)
			{
				_EquipmentItems = (newItems.Select(a => { return (JsonDictionary)a; })).ToList();
			}

			SetEquipmentListItems(_EquipmentItems);
		}

		//装備リストを再構築メソッド
		void SetEquipmentListItems(List<JsonDictionary> items)
		{
			_EquipmentListItems.ForEach(a =>
			{
				GameObject.Destroy(a.gameObject);
			});
			_EquipmentListItems.Clear();


			// Only the first entry of the equipment list becomes the selectable equipment, so an
			// empty list leaves none selected; no list objects are created, only old ones destroyed.
			m_selectedEquipmentItem = items.Count > 0 ? items[0] : null;
		}

		//右上ウィンドウの操作
		void setEquipmentTopWindowSet(JsonDictionary item)
		{
			// Same top window as for items, but with the equipment caption mode, the equipment
			// detail panel filled and the quantity row hidden.
			topWindowActive(true);

			var top = view.TopWindow.GetComponent<LargeBossTopWindow>();
			top.text_ItemName.text = (string)item["equipment_name"];
			top.TopWindowCaption(true, (string)item["description"]);
			view.eqp.SetData(item);
			top.ItemCountTitle.SetActive(false);

			var icon = top.ItemIcon.GetComponent<LargeBossListItem>();
			icon.SetLargeBossEquipments(item);

		}

		//装備の表示を全て非表示にする
		private void SetEquipNone()
		{
			// Only blanks the icon when no equipment is set, so a set icon placed later by
			// iconSetUp is kept.
			if (isSetEquipment() == false)
			{
				view.SetEquipmentItemObj.GetComponent<LargeBossListItem>().SetNone();
			}
		}

		private void ResetEquipIcon()
		{
			// Clears local equipment state straight away and then reloads the boss data to pick up
			// the server's state.
			m_Set_Equipment = null;
			view.SetEquipmentItemObj.GetComponent<LargeBossListItem>().SetNone();
			view.TypeIconNoneObj.SetActive(true);
			view.TypeIconObj.SetActive(false);
			StopCoroutine("LargeBossGet");
			StartCoroutine("LargeBossGet");
		}

		//操作ボタン全部を非機能にする
		void AllSelectedReset()
		{
			// Hides the top window, collapses the list, deselects slots and the equipment effect,
			// and drops the list selection.
			topWindowActive(false);
			ListItemGrowReset();
			AllInnerItemUnSelect();
			selectedItem = null;
			view.InnerButtonSelectedEF.SetActive(false);
		}

		//装備のアイテムに対しての固定化についての通信まとめ
		private void OnFixedItem(JsonDictionary _equip, LargeBossGateFixedPopupAction.Panels _panel)
		{
			// Nothing opens unless the boss data included a temporary equipment list, and
			// m_equipment_popup blocks a second popup while one is open.
			if (m_temporarily_equipments != null)
			{
				if (!m_equipment_popup)
				{
					m_equipment_popup = true;
					var args = new LargeBossGateFixedPopupAction.Args(_equip, _panel);
					dispatcher.AddPopupAction<LargeBossGateFixedPopupAction>(args, null, r =>
					{
						m_equipment_popup = false;
					});
				}
			}
		}

		private void ChangeFixedButton()
		{
			// Fixed_Off is the default; Fixed_On replaces it only when the temporary list has at
			// least one entry.
			view.Fixed_On.gameObject.SetActive(false);
			view.Fixed_Off.gameObject.SetActive(true);

			if (m_temporarily_equipments != null)
			{
				if (m_temporarily_equipments.Count > 0)
				{
					view.Fixed_On.gameObject.SetActive(true);
					view.Fixed_Off.gameObject.SetActive(false);
				}
			}
		}

		//ショップでアイテム交換をしときの処理・・・ただ単純に一覧を取得し直すだけで
		private void OnLargeBossShopConfirmed()
		{
			// Restarted by name so only one item list reload runs at a time.
			StopCoroutine("ItemListReset");
			StartCoroutine("ItemListReset");
		}

		//遊び方リスナー設定
		void OnClickHowToButton()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			dispatcher.AddPopupAction<LargeBossHowToPopupAction>(null);
		}


		//戻るボタンのリスナー設定（QuestActionへ
		public void OnClickBackButton()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			// Sets the last quest mode to "quest" before moving to QuestAction.
			engine.userSettings.lastQuestMode = "quest";
			dispatcher.MoveAction<QuestAction>();
		}

		//ER901対策

		//動作直前にデータ量を確認する
		IEnumerator OnClickNextAction(string _action){
			// Calls the top RPC before reading engine.user.status again, so the event-open check
			// uses status from that call.
			RpcService.Response gen = Container.Get<Engine>().rpc.ObtainResponse();
			yield return Container.Get<Engine>().rpc.CallWait(Commands.General.Top(), gen);

			m_status = engine.user.status;
			// A closed event shows a return popup, and closing it moves to MypageAction; the
			// requested action does not run.
			if (!m_status.isLARGE_BOSS_EVENT_OPEN()){
				dispatcher.AddPopupAction<LargeBossReturnPopupAction>(null,null, (r) => 
					{
						dispatcher.MoveAction<MypageAction>();
					});	

				yield break;

			}

			// Action names not listed here do nothing.
			switch(_action){
			case "OnClickEnterAction":
				OnClickEnterAction();
				break;
			case "OnClickInnerEquipmentAction":
				OnClickInnerEquipmentAction();
				break;
			}

			yield break;
		}


		//連打対策
		private void setIsButtonClick()
		{
			// Each call starts a timer that sets the lock, waits 0.3 seconds and then clears it.
			StopCoroutine(ButtonClickTimer());
			StartCoroutine(ButtonClickTimer());
		}

		private IEnumerator ButtonClickTimer()
		{
			m_isButtonClick = true;
			yield return new WaitForSeconds(0.3f);
			m_isButtonClick = false;
		}

		//ボスの緑の装備をクリックした時の動作＆装備の遷移
		private void OnClickInnerEquipmentButton()
		{
			if (m_isButtonClick) return;
			setIsButtonClick();
			StartCoroutine(OnClickNextAction("OnClickInnerEquipmentAction"));
		}

		private void OnClickInnerEquipmentAction()
		{
			// While a fixed-equipment popup is open, equipment clicks do nothing.
			if (m_equipment_popup) return;

			//装備が選ばれている時・・レベルアップ
			if (isSetEquipment())
			{
				if (m_selectedEquipmentItem != null)
				{
					OnFixedItem(m_selectedEquipmentItem, LargeBossGateFixedPopupAction.Panels.Growth);
				}
			}
			else
			{
				//置き換えでの装備交換・・アップポップの表示

				AllSelectedReset();
				AllInnerItemUnSelect();

				ChangeEquipment();
			}

			// This runs in both branches after the popup above when temporary equipment exists,
			// and is guarded by m_equipment_popup and m_temporarily_equipments.
			if (_temporarily_equipment != null && _temporarily_equipment.Count > 0)
				OnFixedItem(_temporarily_equipment[0], LargeBossGateFixedPopupAction.Panels.Saved);
		}

		//装備を変更するための設定部分
		private void ChangeEquipment()
		{
			int id = 0;
			int value = 0;
			// With no equipment entry there is nothing to change, so no popup opens.
			if (m_selectedEquipmentItem == null) return;
			id = (int)m_selectedEquipmentItem["equipment_id"];
			value = m_NextLevel;

			var args = new LargeBossGateEqChangePopupAction.Args(id, value, m_selectedEquipmentItem);
			
			// Whatever the popup returns, the boss data is fetched again so the set equipment
			// matches the server.
			dispatcher.AddPopupAction<LargeBossGateEqChangePopupAction>(args, null, r =>
			{
				StartCoroutine("checkSetEquiped");

			});

		}

		private IEnumerator checkSetEquiped()
		{
			RpcService.Response response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Commands.LargeBoss.Get(), response);
			JsonObject largeboss = response.result;

			m_Set_Equipment = (JsonDictionary)largeboss["set_equipment"];
			getEquipment(largeboss);

			// isSetEquipment is read after getEquipment has replaced m_Set_Equipment, so it
			// reflects the new response.
			equipmentItemSet(isSetEquipment(), (JsonObject)largeboss);
			yield return null;
		}

		//装備を設定したときのオペレーションや音の機能
		private void equipmentItemSet(bool isSeted, JsonObject json)
		{
			StopCoroutine("checkSetEquiped");

			if (isSeted)
			{
				LargeBossListItem objres = view.SetEquipmentItemObj.GetComponent<LargeBossListItem>();
				Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EQUIPMENT_CHANGE, true);

				// The icon shows the first equipment entry with the text "Lv -".
				objres.SetLargeBossEquipments(this.m_selectedEquipmentItem);
				objres.setText("Lv -");
			}

		}

		//ボス画面の緑色の装備セットボタンのアイコンまわり一式かな
		private void iconSetUp()
		{
			//装備セットICON
			SetEquipmentItemIcon = view.SetEquipmentItemObj.GetComponent<LargeBossListItem>();

			// OnSelected sends taps on the set-equipment icon down the same path as item list
			// selections.
			if (isSetEquipment())
			{
				SetEquipmentItemIcon.SetLargeBossEquipments(m_Set_Equipment);
			}

			//遷移の発射設定
			SetEquipmentItemIcon.SelectedEvent += OnSelected;
		}


		//ボスの装備セットボタンのアイコンのリセット
		private void EquipmentItemIconReset()
		{
		}
	}
}
