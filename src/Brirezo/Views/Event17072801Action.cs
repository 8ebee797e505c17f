/*
 * Drives the grill event screen from server state. Every reply that carries event data goes
 * through SetParams. SetParams copies the fuel and fire values into fields, redraws the counters,
 * and creates or updates the GrillItem for each grill_id, so m_event and these fields hold the
 * latest reply. Actions that change a grill end in a popup whose close callback calls Get, which
 * fetches the state again and feeds it back to SetParams. OnViewLoad keeps a fixed order: bundles,
 * title and how-to images, the first Get, then listeners, then the first-time popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views
{
	/// <summary>
	/// アクション : 焼き台イベント トップ
	/// 焼き台(GrillItem)をサーバーの情報で並べ、空きなら素材選択・ストーン焼き、焼き上がりなら完成、
	/// 焼き途中ならスキップへ進む。燃料ボタンを押している間だけ燃料を足し、離したときに送る。
	/// </summary>
	public class Event17072801Action : Brirezo.Core.Action<Event17072801View>
	{
		//焼き台の種類 (GrillItem と同じ並び)
		private enum GrillType
		{
			Item        = 0,
			Equipment   = 1,
			/// <summary>
			/// Only MagicStone is tested in OnClickGrill; any other type opens the item popup with
			/// its type number.
			/// </summary>
			MagicStone  = 2,
		}

		private int m_event_id = 17072801;
		/// <summary>
		/// Replaced on every SetParams; the hint balloon and FirstAccess read it.
		/// </summary>
		private JsonDictionary m_event;
		/// <summary>
		/// Keyed by grill_id, which starts at 1 since GrillItemRoots is indexed with grill_id - 1.
		/// </summary>
		private Dictionary<int, GrillItem> m_grills = new Dictionary<int, GrillItem>();
		/// <summary>
		/// Last values from the server. A reply missing one of these keys leaves the old value in
		/// place.
		/// </summary>
		private int m_fuel_count;
		private int m_fire_lv;
		private int m_fire_power;
		private int m_time_left_sec;
		//燃料ボタンを押している間に足した数
		private int m_addFuelCount;
		/// <summary>
		/// True while the button is held and the AddFuel loop is counting. OnAddFuelDown refuses a
		/// second press while it is set.
		/// </summary>
		private bool m_isAddFuel = false;
		private bool isClickBT = false;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// Both bundles are loaded before anything reads them; the title and how-to images come
			// from them.
			yield return StartCoroutine(loadAsset("EventImages/17072801"));
			yield return StartCoroutine(loadAsset("LwfdatasEvent/17072801"));

			string titlePath = ImageHelper.GetEventImagePath(m_event_id, "title", ImageHelper.EventImageTypes.PNG);
			view.titleImage.Load(titlePath);
			setHowtoSprite();

			//イベント情報取得
			yield return StartCoroutine(Get());
			// Passing null means the reply of the enter log is not read.
			yield return engine.rpc.CallWait(Event16072901.SaveEnterLog(), null);

			view.LWF_BG.Init();
			view.OpenHintUI.Init();
			view.BaloonHintUI.setEvent();
			// Needs m_event, so it runs after Get.
			view.BaloonHintUI.setBaloonHintMessage(m_event, false);
			SetListener();
			engine.sound.Bgm.Play("summer");

			//初回報酬・遊び方
			if (m_event.ContainsKey("first_add_items") && m_event["first_add_items"] != null)
			{
				dispatcher.AddPopupAction<Event17072801FirstItemgetPopupAction>(
					new Event17072801FirstItemgetPopupAction.Args(m_event["first_add_items"].collection), null, r => FirstAccess());
			}
			else
			{
				FirstAccess();
			}
		}

		private IEnumerator loadAsset(string _path)
		{
			var req = new ParallelRequest();
			// The index is requested before the bundle. The loop below then polls isDone once per
			// frame.
			req.LoadIndex();
			req.LoadBundleAsync(_path, null, false);
			req.Request();
			while (!req.isDone) yield return null;
		}

		//遊び方の画像はキャッシュに置くだけ (HowToPopupAction がキャッシュから表示する)
		private void setHowtoSprite()
		{
			string pathName = ImageHelper.GetEventImagePath(m_event_id, "howto", ImageHelper.EventImageTypes.JPG);
			Sprite sprite = Container.Get<AssetLoadService>().LoadBundleAsset<Sprite>(pathName);
			Container.Get<SpriteCacheService>().EventImageCache(pathName, sprite);
		}

		private void FirstAccess()
		{
			// A missing or false is_first_access shows nothing.
			if (m_event.ContainsKey("is_first_access") && (bool)m_event["is_first_access"])
			{
				HowToInit(true);
			}
		}

		//イベント情報を取得して画面に反映
		private IEnumerator Get()
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Event16072901.Get(), response);
			SetParams((JsonDictionary)response.result);
		}

		/// <summary>
		/// 燃料・火力・焼き台を反映する。焼き台は grill_id の順に GrillItemRoots へ置き、二度目からは置いたものを更新する。
		/// </summary>
		private void SetParams(JsonDictionary _event)
		{
			m_event = _event;
			if (m_event.ContainsKey("fuel_count")) m_fuel_count = (int)m_event["fuel_count"];
			if (m_event.ContainsKey("fire_lv")) m_fire_lv = (int)m_event["fire_lv"];
			if (m_event.ContainsKey("fire_power")) m_fire_power = (int)m_event["fire_power"];
			if (m_event.ContainsKey("time_left_sec")) m_time_left_sec = (int)m_event["time_left_sec"];

			// Shows the full count; AddFuel shows the remaining count while the button is held.
			view.text_fuel_Count.text = m_fuel_count.ToString();
			view.GrillBaseImage.setBaseImages(m_fire_lv);
			// The max-level image is shown once fire_lv reaches max_fire_lv, and never when that
			// key is missing.
			view.GrillAmiImage.setBaseImages(m_event.ContainsKey("max_fire_lv") && m_fire_lv >= (int)m_event["max_fire_lv"]);
			SetFuelButton();
			view.magicUI.SetValue(engine.user.resource.magic);

			// A reply without "grills" leaves the existing grill items untouched.
			if (!m_event.ContainsKey("grills")) return;
			foreach (JsonObject g in m_event["grills"].collection)
			{
				var grill = (JsonDictionary)g;
				int grill_id = (int)grill["grill_id"];
				GrillItem item;
				// Each grill is created and subscribed to only once, so later SetParams calls
				// update it without adding duplicate click handlers.
				if (!m_grills.TryGetValue(grill_id, out item))
				{
					var obj = Instantiate(view.GrillItemObj);
					// For example, grill_id 1 goes to GrillItemRoots[0]. An id beyond the root
					// count throws.
					obj.transform.SetParent(view.GrillItemRoots[grill_id - 1], false);
					item = obj.GetComponent<GrillItem>();
					item.GrillButton.Init(grill_id);
					item.GrillButton.ClickEvent += OnClickGrill;
					m_grills.Add(grill_id, item);
				}
				bool is_open = (bool)grill["is_open"];
				if (is_open)
				{
					JsonDictionary material = grill.ContainsKey("material") ? (JsonDictionary)grill["material"] : null;
					// material is null when the reply has none.
					item.Init(grill_id, (int)grill["grill_type"], true, (int)grill["rest_time_sec"], material, m_fire_power, m_fire_lv, m_time_left_sec);
				}
				else
				{
					// A locked grill without display_at gets an empty string.
					string display_at = grill.ContainsKey("display_at") ? (string)grill["display_at"] : string.Empty;
					item.Init_Rocked(grill_id, false, (int)grill["need_baked_count"], display_at, m_fire_power, m_fire_lv, m_time_left_sec);
				}
			}
		}

		//燃料が無ければ燃料ボタンを押せない見た目にする
		private void SetFuelButton()
		{
			// Zero fuel makes the button inactive; OnAddFuelDown also refuses presses then.
			bool isActive = m_fuel_count > 0;
			view.AddFuel_Button_active.gameObject.SetActive(isActive);
			view.AddFuel_Button_inactive.SetActive(!isActive);
			view.AddFuel_Button.setImage(isActive);
		}

		private void SetListener()
		{
			view.HowToButton.onClick.AddListener(OnClickHowToButton);
			view.QuestButton.onClick.AddListener(OnClickQuestButton);
			view.header.homeButton.onClick.AddListener(OnClickHomeButton);
			view.magicButton.OnClickAsObservable().Subscribe(_ => OnClickMagicButton());
			view.AddFuel_Button.onPointerDownAddFuelDelegate = OnAddFuelDown;
			view.AddFuel_Button.onPointerUpAddFuelDelegate = OnAddFuelUp;
		}

		#region 焼き台
		/// <summary>
		/// 未開放なら開放条件を、空きなら素材選択(ストーン台はストーン確認)を、焼き上がりなら完成を、焼き途中ならスキップを開く。
		/// </summary>
		private void OnClickGrill(int _grill_id)
		{
			// The id comes from a grill's own button, so it is always a key added by SetParams.
			GrillItem grill = m_grills[_grill_id];
			if (!grill.m_is_open)
			{
				view.OpenHintUI.Open(_grill_id, view.GrillItemRoots[_grill_id - 1], grill.m_need_baked_count);
				return;
			}
			view.OpenHintUI.Close();

			// Checked in this order. A grill that matches none of the three states does nothing on
			// click.
			if (grill.isItemWindowOpen())
			{
				if (grill.m_grill_type == (int)GrillType.MagicStone)
				{
					dispatcher.AddPopupAction<Event17072801StoneBakeConfirmPopupAction>(new Event17072801StoneBakeConfirmPopupAction.Args(_grill_id));
				}
				else
				{
					dispatcher.AddPopupAction<Event17072801ItemPopupAction>(new Event17072801ItemPopupAction.Args(_grill_id, grill.m_grill_type));
				}
			}
			else if (grill.isItemBakeComplete())
			{
				StartCoroutine(Finish(_grill_id, 0));
			}
			else if (grill.isItemBakeSkip())
			{
				StartCoroutine(SkipCheck(grill));
			}
		}

		//素材・ストーンを焼き台に置いた (確認ポップアップから)
		private void OnBakeSet(JsonDictionary _result)
		{
			dispatcher.AddPopupAction<Event17072801_EF1_PopupAction>(
				new Event17072801_EF1_PopupAction.Args("sp_201707_bake_effect", "bake_set_MC", true, 0.2f), null, r => StartCoroutine(Get()));
		}

		//スキップに必要な数を確かめてから確認を出す
		private IEnumerator SkipCheck(GrillItem _grill)
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Event16072901.SkipBakeCheck(_grill.m_grill_id), response);
			var check = (JsonDictionary)response.result;

			var args = new Event17072801SkipConfirmPopupAction.Args(_grill.m_grill_id, _grill.m_grill_type,
				(int)check["have_item"], (int)engine.user.resource.magic,
				(int)check["need_item_count"], (int)check["need_magic_stone"], check, _grill);
			dispatcher.AddPopupAction<Event17072801SkipConfirmPopupAction>(args, null, r =>
			{
				// Any result that is not a SkipConfirm Result, including null, skips nothing.
				var result = r as Event17072801SkipConfirmPopupAction.Result;
				if (result != null)
				{
					StartCoroutine(Skip(_grill.m_grill_id, result.isStone, (int)check["need_magic_stone"]));
				}
			});
		}

		private IEnumerator Skip(int _grill_id, bool _isStone, int _need_magic_stone)
		{
			var response = engine.rpc.ObtainResponse();
			// The stone or item endpoint is chosen by the popup's choice. The reply is not read;
			// Finish fetches the outcome.
			if (_isStone)
			{
				yield return engine.rpc.CallWait(Event16072901.SkipBakeUseMagicStone(_grill_id), response);
			}
			else
			{
				yield return engine.rpc.CallWait(Event16072901.SkipBakeUseItem(_grill_id), response);
			}
			// For example, need_magic_stone 3 passes 3 when stones were used and 0 for items.
			// Clicking a finished grill also passes 0.
			yield return StartCoroutine(Finish(_grill_id, _isStone ? _need_magic_stone : 0));
		}

		//焼き上がりを受け取って結果を出す
		private IEnumerator Finish(int _grill_id, int _bakeSkip)
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Event16072901.FinishBaked(_grill_id), response);
			var result = (JsonDictionary)response.result;
			dispatcher.AddPopupAction<Event17072801FinishPopupAction>(
				new Event17072801FinishPopupAction.Args((JsonDictionary)result["before"], (JsonDictionary)result["after"], _bakeSkip),
				null, r => StartCoroutine(Get()));
		}
		#endregion

		#region 燃料
		private void OnAddFuelDown()
		{
			// Ignored while already counting or when no fuel is left.
			if (m_isAddFuel || m_fuel_count <= 0) return;
			m_isAddFuel = true;
			m_addFuelCount = 0;
			StartCoroutine(AddFuel());
		}

		private void OnAddFuelUp(float _pressTime)
		{
			// Only clears the flag; the AddFuel loop sees it on its next frame and sends the
			// total.
			m_isAddFuel = false;
		}

		/// <summary>
		/// 押している間 0.2 秒ごとに 1 つ足す (押した瞬間に 1 つ)。離すか手持ちが尽きたらまとめて送る。
		/// </summary>
		private IEnumerator AddFuel()
		{
			// Starting at 0.2 counts one fuel on the first pass. StartCoroutine runs that pass at
			// once, so the request never sends 0. Holding for 0.5 s counts about 3: at 0, 0.2 and
			// 0.4 s.
			float timer = 0.2f;
			// Also stops when the count reaches the fuel on hand.
			while (m_isAddFuel && m_addFuelCount < m_fuel_count)
			{
				timer += Time.deltaTime;
				if (timer >= 0.2f)
				{
					timer = 0f;
					m_addFuelCount++;
					view.text_fuel_Count.text = (m_fuel_count - m_addFuelCount).ToString();
				}
				yield return null;
			}
			m_isAddFuel = false;
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Event16072901.AddFuel(m_addFuelCount), response);
			// SetParams refreshes the grills in the reply; the loop below pushes the new fire
			// values to every grill item.
			SetParams((JsonDictionary)response.result);
			foreach (var grill in m_grills.Values)
			{
				grill.setFireLv(m_fire_power, m_fire_lv, m_time_left_sec);
			}
		}
		#endregion

		#region ボタン
		private void HowToInit(bool _isFirst = false)
		{
			dispatcher.AddPopupAction<HowToPopupAction>(new HowToPopupAction.Args(_isFirst, m_event_id));
		}

		private void OnClickHowToButton()
		{
			if (BTResetInit()) HowToInit();
		}

		private void OnClickQuestButton()
		{
			if (!BTResetInit()) return;
			// Set before moving so the quest screen opens with these settings.
			engine.userSettings.lastQuestMode = "quest";
			engine.userSettings.currentQuestTab = "special";
			dispatcher.MoveAction<QuestAction>(new QuestAction.Args(true));
		}

		private void OnClickHomeButton()
		{
			if (BTResetInit()) dispatcher.MoveAction<MypageAction>();
		}

		private void OnClickMagicButton()
		{
			// Both shops refresh the shown magic count when closed.
			if (engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				dispatcher.AddPopupAction<AppleShopAction>(null, null, r => view.magicUI.SetValue(engine.user.resource.magic));
			}
			else
			{
				dispatcher.AddPopupAction<MagicShopAction>(null, null, r => view.magicUI.SetValue(engine.user.resource.magic));
			}
		}

		//ボタン連打防止 (0.3 秒)
		private bool BTResetInit()
		{
			if (isClickBT) return false;
			isClickBT = true;
			// Unity's string overload of StopCoroutine only stops coroutines started by name, as
			// BTReset is here.
			StopCoroutine("BTReset");
			StartCoroutine("BTReset");
			return true;
		}

		private IEnumerator BTReset()
		{
			yield return new WaitForSeconds(0.3f);
			isClickBT = false;
		}
		#endregion
	}
}
