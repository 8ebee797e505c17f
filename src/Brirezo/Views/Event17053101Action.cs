/*
 * Runs an event screen where a herb planter, a fuel-fed drink machine, shipment quests and
 * wandering monsters are all drawn from one server state dictionary, m_event_getdata. Each
 * Event17052601 call that changes that state replaces the dictionary and then calls setParams.
 * setParams pushes herb, machine, gauge and button state into the view, and while time remains it
 * restarts AutoRefresh, which ticks the drink counter locally and refetches after a set interval.
 * Button handlers are attached only after loading and a two-second wait, and each goes through the
 * BTResetInit debounce. Most long steps are started by string name, so a later StopCoroutine with
 * that name cancels the earlier run. AllHitActive blocks canvas input while a refresh or monster
 * reward is in flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Or;
using Brirezo.Types;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Views;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class Event17053101Action:Brirezo.Core.Action<Event17053101View>
	{
        /// <summary>
        /// Read from "is_first_access" in setMachineParams. When set, ViewWaitFinalize shows the
        /// how-to popup in first-time mode instead of the shipment prize, and the how-to close
        /// callback clears it.
        /// </summary>
        private bool m_isFirstAccess;
        
        int m_event_id = 17053101;
        /// <summary>
        /// Filled by setMachineParams. AutoRefresh adds product_count to the drink counter once per
        /// accumulated second. Each max level disables its level-up button once the current level
        /// reaches it.
        /// </summary>
        int product_level, product_max_level,  product_count;
        /// <summary>
        /// supply_count acts as the full capacity of the fuel gauge, in the same units as the
        /// remaining time (gauge percent = time left / supply_count * 100).
        /// </summary>
        int supply_level, supply_max_level, supply_count, supply_color_type;    
        long drink_count;
        /// <summary>
        /// time_left_sec is the machine's remaining run time at the last fetch. By the arithmetic
        /// in setSupplyParams, add_time is what one unit of herb fuel adds to that time.
        /// </summary>
        int time_left_sec,time_left_min, add_time;
        /// <summary>
        /// Seconds elapsed and drinks made locally by AutoRefresh since the last fetch.
        /// setMachineParams zeroes both, so the server values become the new base.
        /// </summary>
        float add_time_left_sec;
        long add_drink_count;
        /// <summary>
        /// Reset and reread by every setHerbParams call; 0 and false when the data carries no
        /// herb_data.
        /// </summary>
        int PlanterHerbLevel;
        bool isPlanterRareHerb;
        /// <summary>
        /// Holds the player's herb stock. Its "quantity" decides whether setSupplyParams enables
        /// the charge buttons.
        /// </summary>
        JsonDictionary herb_item_data;
        JsonDictionary herb_data;
        /// <summary>
        /// Monster flags and the slime cap are read once at load by setMonstersParams. slime_count
        /// counts slimes spawned by SlimeEnter and drops by one when one is destroyed.
        /// </summary>
        bool is_ruka, is_monster;
        int slime_max_count, slime_count;
        bool is_rare_shipment_quest;
        /// <summary>
        /// shipment_result carries the prize that ItemGetInit shows. The two quest lists come from
        /// separate calls and are handed to the shipment popup.
        /// </summary>
        JsonDictionary shipment_result;
        JsonDictionary shipment_quest_list;
        JsonDictionary rare_shipment_quest_list;
        /// <summary>
        /// The latest server state. It is replaced whole after each call, and every set*Params
        /// method reads from it.
        /// </summary>
        JsonDictionary m_event_getdata;
        /// <summary>
        /// How many fuel units still fit, clamped to 0..9999. The press-and-hold charge stops once
        /// its count reaches this.
        /// </summary>
        int maxSupplyCount;
        /*@cond*/
        float reGetTimerMin = 60f;
        /*@endcond*/
        bool isAutoRefreshRunning;
        /// <summary>
        /// Herb quantity from the previous setHerbParams call. Right after a harvest it decides
        /// whether the stock image is shown again.
        /// </summary>
        int harb_quantity_dump;
        /// <summary>
        /// Herb stock available to a press-and-hold charge. m_AddFuelCount is clamped so it never
        /// ends above this.
        /// </summary>
        int m_fuel_quantity;
        /// <summary>
        /// True while the charge button is held. The AddFuel loop runs until this turns false,
        /// either on release or when a limit is reached.
        /// </summary>
        bool m_isAddFuel;
        int m_AddFuelCount;
        /// <summary>
        /// Set by HerbGetFinalize so the next setHerbParams knows it follows a harvest; that call
        /// consumes and clears it.
        /// </summary>
        bool isHerbGet;
        /// <summary>
        /// True from a quest button press until the shipment popup closes with a result. Meanwhile
        /// setMachineParams skips DrinkMakeStop and pause handling is ignored.
        /// </summary>
        bool isShipmentOpen;
        /*@cond*/
        bool isClickBT;
        /*@endcond*/
        bool isResume;

        /*@cond*/
        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
            // Load order matters. The event data must arrive before setParams and
            // setMonstersParams read it, and the event-specific bundles and BGM load before the
            // view parts that use them are started.
            UnityEngine.Resources.UnloadUnusedAssets();
            // Event images are downloaded only when SpriteCacheService has not flagged them as
            // cached, so later visits skip the download and the cache fill.
            if (!DI.Container.Get<SpriteCacheService>().getIsEventImageCache())
            {
                DI.Container.Get<SpriteCacheService>().EventImageCacheClear();
                yield return StartCoroutine(loadAssetImages());
                setEventImageCache();
            }

            var response = engine.rpc.ObtainResponse ();
            yield return engine.rpc.CallWait (Event17052601.Get (), response);
            m_event_getdata = (JsonDictionary)response.result;
           
            yield return StartCoroutine(loadLWFAsset());
            yield return StartCoroutine(loadSounds());

            // The gauge is reset to its default before setParams writes the first percentage.
            // setParams(true) starts AutoRefresh if the machine still has time left.
            view.supply_gauge.setDefault();
            setParams(true);

            // The notice character starts hidden. It is set up again only when notice_card_data is
            // present and non-null, and its enter event then starts the talk-popup flow in
            // SpecialCharaPopupGetTalkInit.
            view.rare_shipment_notice.SpecialQuestCharaDesable();
            if(m_event_getdata.ContainsKey("notice_card_data"))
            {
                JsonDictionary _noticeData = (JsonDictionary)m_event_getdata["notice_card_data"];
                if (_noticeData != null)
                {
                    view.rare_shipment_notice.CharaEnterEvent += SpecialCharaPopupGetTalkInit;
                    yield return StartCoroutine(view.rare_shipment_notice.setSpecialQuestChara(_noticeData));
                }
            }

            // The monster flags must be read before MonsterInit, which uses them to choose the
            // FAILY and GOLD monsters to spawn.
            setMonstersParams();
            MonsterInit();

            view.LWF_FIRE.Init();
            view.LWF_FIRE.Play("");

            // Both quest lists are cached here. setQuestList refetches them through refresh before
            // any popup opens.
            yield return StartCoroutine(set_shipment_quest_list());
            yield return StartCoroutine(set_rare_shipment_quest_list());
            
            // The enter log is sent with a null response, so its result is not read.
            yield return engine.rpc.CallWait(Event17052601.SaveEnterLog(), null);
            engine.sound.Bgm.Play("scenario2", false, 0f, 0f);

            // Listeners are attached only after ViewWait's two-second delay, so buttons do nothing
            // until then.
            yield return StartCoroutine(ViewWait ());
		}
        /*@endcond*/

        /*@cond*/
		IEnumerator loadSounds ()
		{
			// Loads the "scenario2" BGM that OnViewLoad plays once loading ends.
			SoundService sound = DI.Container.Get<SoundService> ();
			yield return StartCoroutine(sound.loadBGMs (new string[] { "scenario2" }));
		}
        /*@endcond*/

        /*@cond*/
        void SetListener ()
		{
            // The charge button uses press and release delegates instead of onClick. Press starts
            // the hold loop in AddFuel and release ends it; the press-time argument is ignored.
            // The other buttons use onClick and pass through BTResetInit.
            view.HerbChargeButton.onPointerDownAddFuelDelegate = () => {OnAddFuelButton();}; 
            view.HerbChargeButton.onPointerUpAddFuelDelegate = (float presstime) => {OnPointerUpFuelButton();}; 
            view.HerbChrageMaxButton.onClick.AddListener (OnclickHerbChrageMaxButton);
            view.HerbGetButton.onClick.AddListener (OnclickHerbGetButton);
            view.ChargeLvUpButton.onClick.AddListener (OnclickSupplyLvUpButton);
            view.ProductLvUpButton.onClick.AddListener (OnclickProductLvUpButton);
            view.QuestEnterButton.onClick.AddListener (OnclickQuestEnterButton);
            view.SpecialQuestEnterButton.onClick.AddListener (OnclickSpecialQuestEnterButton);
            view.HowtoButton.onClick.AddListener (OnClickHowToButton);
            view.header.homeButton.onClick.AddListener (OnClickHomeButton);
		}
        /*@endcond*/

        /*@cond*/
        IEnumerator ViewWait ()
		{
			yield return new UnityEngine.WaitForSeconds (2);
			ViewWaitFinalize ();
		}
        /*@endcond*/

        /*@cond*/
        void ViewWaitFinalize ()
		{
			// On first access it opens the how-to popup in first-time mode. Otherwise it shows the
			// prize from shipment_result, if there is one.
			SetListener ();
            if (m_isFirstAccess)
            {
                HowToInit(m_isFirstAccess);
            }
            else
            {
                ItemGetInit ();
            }
            view.rare_shipment_notice.NoticeCharaInAnimationInit();
        }
        /*@endcond*/

        void setParams(bool _isAutoRefresh = true)
        {
            // Does nothing until data has arrived. Herb params must come before machine params,
            // because setSupplyParams inside setMachineParams reads the herb quantity from
            // herb_item_data.
            if (m_event_getdata != null)
            {
                setHerbParams();
                setMachineParams(_isAutoRefresh);

                // A missing key keeps the previous shipment_result, so ItemGetInit may show an
                // earlier prize.
                if (m_event_getdata.ContainsKey("shipment_result"))
                {
                    shipment_result = (JsonDictionary)m_event_getdata["shipment_result"];
                }

                // The special quest button is touched only when the key is present. When the quest
                // is available, the notice character is hidden, since its flow only leads to
                // opening that quest.
                if (m_event_getdata.ContainsKey("is_rare_shipment_quest"))
                {
                    is_rare_shipment_quest = (bool)m_event_getdata["is_rare_shipment_quest"];
                    view.SpecialQuestEnterButton.interactable = is_rare_shipment_quest;

                    if (is_rare_shipment_quest)
                    {
                        view.rare_shipment_notice.SpecialQuestCharaDesable();
                    }
                }
            }
        }

        /// <summary>
        /// Missing keys keep their previous values. With slime_max_count at 0, SlimeEnter never
        /// spawns, because slime_count &lt; 0 fails.
        /// </summary>
        void setMonstersParams()
        {
            if (m_event_getdata.ContainsKey("slime_max_count"))
            {
                slime_max_count = (int)m_event_getdata["slime_max_count"];
            }

            if (m_event_getdata.ContainsKey("is_ruka"))
            {
                is_ruka = (bool)m_event_getdata["is_ruka"];
            }

            if (m_event_getdata.ContainsKey("is_monster"))
            {
                is_monster = (bool)m_event_getdata["is_monster"];
            }
        }

        /// <summary>
        /// Each key is optional, and a missing key keeps the value from the previous fetch.
        /// </summary>
        void setMachineParams(bool _isAutoRefresh = true)
        {
            // Clears the local accumulators so AutoRefresh counts again from the new server
            // values.
            add_time_left_sec = 0;
            add_drink_count = 0;

            if (m_event_getdata.ContainsKey("drink_count"))
            {
                drink_count = (long)m_event_getdata["drink_count"];
                view.drink_counter.setnumbers(drink_count);
            }
            if (m_event_getdata.ContainsKey("supply_level"))
            {
                supply_level = (int)m_event_getdata["supply_level"];
                view.supply_level_txt.text = supply_level.ToString();
            }
            if (m_event_getdata.ContainsKey("product_level"))
            {
                product_level = (int)m_event_getdata["product_level"];
                view.product_level_txt.text = product_level.ToString();
            }
            if (m_event_getdata.ContainsKey("supply_max_level"))
            {
                supply_max_level = (int)m_event_getdata["supply_max_level"];
            }
            if (m_event_getdata.ContainsKey("product_max_level"))
            {
                product_max_level = (int)m_event_getdata["product_max_level"];
            }
            // Level-up buttons are only disabled here, once the level reaches its cap.
            if (supply_level >= supply_max_level)
            {
                view.ChargeLvUpButton.interactable = false;
            }
            if (product_level >= product_max_level)
            {
                view.ProductLvUpButton.interactable = false;
            }
            // Seconds are read before minutes because the minute display depends on them.
            if (m_event_getdata.ContainsKey("time_left_sec"))
            {
                time_left_sec = (int)m_event_getdata["time_left_sec"];
            }
            if(m_event_getdata.ContainsKey("time_left_min"))
            {
                time_left_min = (int)m_event_getdata["time_left_min"];
                // Minutes round up whenever seconds remain. time_left_min 4 with time_left_sec 250
                // shows 5; with time_left_sec 0 it shows 0 whatever time_left_min is. The display
                // caps at 999.
                int minute = 0;
                if(time_left_sec > 0)
                {
                    minute = time_left_min + 1;
                }
                if(minute <= 0)
                {
                    minute = 0;
                }

                if(minute >= 999)
                {
                    minute = 999;
                }
                
                view.time_left_min_txt.text = minute.ToString();
            }
            if (m_event_getdata.ContainsKey("add_time"))
            {
                add_time = (int)m_event_getdata["add_time"];
            }

            if (m_event_getdata.ContainsKey("supply_count"))
            {
                supply_count = (int)m_event_getdata["supply_count"];
            }

            if (m_event_getdata.ContainsKey("supply_color_type"))
            {
                supply_color_type = (int)m_event_getdata["supply_color_type"];
                view.supply_gauge.setGaugeImageColor(supply_color_type);
            }

            if (m_event_getdata.ContainsKey("product_count"))
            {
                product_count = (int)m_event_getdata["product_count"];
            }

            if(m_event_getdata.ContainsKey("is_first_access"))
            {
                m_isFirstAccess = (bool)m_event_getdata["is_first_access"];
            }

            // Uses the full server time here. AutoRefresh later calls it with the locally
            // decreasing value.
            setSupplyParams(time_left_sec);

            // With auto refresh on and time left, the machine speed follows product_level, the
            // animation starts and AutoRefresh restarts; at zero time the machine stops. Without
            // auto refresh (the quest popup path), AutoRefresh is not restarted, and the machine
            // stops only when no shipment popup is open.
            if (_isAutoRefresh)
            {
                if (time_left_sec > 0)
                {   
                    view.herb_machine.ChangeMakeSpeed(product_level);
                    view.herb_machine.DrinkMakeInit();
                    
                    AutoRefreshInit();
                }
                else
                {   
                    view.herb_machine.DrinkMakeStop();
                }
            }
            else
            {
                if(isShipmentOpen == false)
                    view.herb_machine.DrinkMakeStop();
            }
        }
        void setSupplyParams(float _time_left_sec)
        {
            // Gauge percent is time over capacity: 300 left with supply_count 1200 gives 25.
            float gaugePer = (_time_left_sec / supply_count) * 100;
            view.supply_gauge.setGaugePer(gaugePer);

            // Integer division gives the units that still fit: (1200 - 300) / 60 = 15. It is 0
            // when supply_count or add_time is 0, and clamped to 0..9999. Both text fields get the
            // number; limitFlag picks which one is visible.
            maxSupplyCount = 0;
            if (supply_count != 0 && add_time != 0)
            {
                maxSupplyCount = (supply_count - (int)_time_left_sec) / add_time;
            }
            if (maxSupplyCount <= 0)
            {
                maxSupplyCount = 0;
            }

            if(maxSupplyCount >= 9999)
            {
                maxSupplyCount = 9999;
            }

            view.text_maxSupplyCount.text = maxSupplyCount.ToString();
            view.text_maxSupplyCount_failed.text = maxSupplyCount.ToString();
            // Charging is enabled only when the player holds herbs and one more unit fits. With
            // supply_count 1200 and add_time 60, 1150 left gives 1210 > 1200 and disables; 1100
            // left gives 1160 and enables.
            bool limitFlag = false;

            int m_quantity = 0;
            if(herb_item_data != null && herb_item_data.ContainsKey("quantity"))
            {
                m_quantity = (int)herb_item_data["quantity"];
            }

            if(m_quantity > 0)
            {
                if(_time_left_sec + add_time <= supply_count)
                {
                    limitFlag = true;
                }
            }

            // The disabled state swaps in the OFF button objects instead of making the real
            // buttons non-interactable.
            if(!limitFlag)
            {
                view.HerbChargeButtonOFF.gameObject.SetActive(true);
                view.HerbChrageMaxButtonOFF.gameObject.SetActive(true);
                view.HerbChargeButton.gameObject.SetActive(false);
                view.HerbChrageMaxButton.gameObject.SetActive(false);
                view.text_maxSupplyCount.gameObject.SetActive(false);
                view.text_maxSupplyCount_failed.gameObject.SetActive(true);
            }
            else
            {
                view.HerbChargeButton.gameObject.SetActive(true);
                view.HerbChrageMaxButton.gameObject.SetActive(true);
                view.HerbChargeButtonOFF.gameObject.SetActive(false);
                view.HerbChrageMaxButtonOFF.gameObject.SetActive(false);

                view.text_maxSupplyCount.gameObject.SetActive(true);
                view.text_maxSupplyCount_failed.gameObject.SetActive(false);
            }
        }

        void AutoRefreshInit()
        {
            // Stopping by name before starting keeps a single AutoRefresh running.
            StopCoroutine("AutoRefresh");
            StartCoroutine("AutoRefresh");
        }

        /// <summary>
        /// Simulates the machine between fetches. The loop ends when local time runs out or the
        /// accumulated timer reaches reGetTimerMin. It then refetches, and AutoRefreshFinalize
        /// calls setParams(true), which starts a new run if time remains.
        /// </summary>
        IEnumerator AutoRefresh()
        {
            isAutoRefreshRunning = true;
            float timer = 0;
            float one_sec_timer = 0;
            long dumpCount = 0;
            while(isAutoRefreshRunning)
            {
                // The whole accumulated frame time counts once it passes a second. A 1.3 s frame
                // adds 1.3 s to the elapsed time but only one product_count of drinks.
                one_sec_timer += UnityEngine.Time.deltaTime;
                if(one_sec_timer >= 1)
                {
                    timer += one_sec_timer;
                    add_drink_count += product_count;
                    long _drink_count = add_drink_count + drink_count;
                    // The counter is redrawn only when the total is not lower than the last
                    // computed total.
                    if(_drink_count >= dumpCount)
                    {
                        view.drink_counter.setnumbers(_drink_count);
                    }
                    dumpCount = _drink_count;

                    add_time_left_sec += one_sec_timer;
                    // Remaining time is server time minus local elapsed time. At zero it clamps
                    // and ends the loop, forcing a fetch.
                    float left_time = time_left_sec - add_time_left_sec;
                    if(left_time <= 0)
                    {
                        left_time = 0;
                        isAutoRefreshRunning = false;
                    }

                    setSupplyParams(left_time);
                    one_sec_timer = 0;

                    // Each tick has a 99 in 1000 chance of spawning a slime.
                    SlimeEnter(900);
                }

                // timer is in seconds. With reGetTimerMin at 60, the server is reread about once a
                // minute even while time remains.
                if(timer >= reGetTimerMin)
                {
                    isAutoRefreshRunning = false;
                }
                yield return null;
            }

            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event17052601.Get(), response);
            m_event_getdata = (JsonDictionary)response.result;

            AutoRefreshFinalize();

        }
        void AutoRefreshFinalize()
        {
            StopCoroutine("AutoRefresh");
            setParams(true); 
        }

        void refreshInit(bool _isAutoRefresh = true)
        {
            // Blocks canvas input, cancels any AutoRefresh and earlier refresh, then starts
            // refresh by name. refresh restores input when it finishes.
            AllHitActive(false);
            StopCoroutine("AutoRefresh");
            StopCoroutine("refresh");
            StartCoroutine("refresh", _isAutoRefresh);
        }

        /// <summary>
        /// Refetches state, applies it, then refetches both quest lists before input returns.
        /// setQuestList passes false so the machine loop is not restarted while a quest popup
        /// opens.
        /// </summary>
        IEnumerator refresh(bool _isAutoRefresh = true)
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event17052601.Get(), response);
            m_event_getdata = (JsonDictionary)response.result;

            setParams(_isAutoRefresh);

            yield return StartCoroutine(set_shipment_quest_list());  
            yield return StartCoroutine(set_rare_shipment_quest_list());  

            AllHitActive(true);
        }

        void setHerbParams()
        {
            // Resets planter values first, so a missing herb_data or growth_level reads as level
            // 0, not rare.
            PlanterHerbLevel = 0;
            isPlanterRareHerb = false;

            if (m_event_getdata.ContainsKey("herb_data"))
            {
                herb_data = (JsonDictionary)m_event_getdata["herb_data"];
                if(herb_data.ContainsKey("growth_level"))
                {
                    PlanterHerbLevel = (int)herb_data["growth_level"];

                    // The harvest button shows at growth_level 3 or above; level 2 hides it.
                    if(PlanterHerbLevel < 3)
                    {
                        view.HerbGetButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        view.HerbGetButton.gameObject.SetActive(true);
                    }

                    if(herb_data.ContainsKey("is_rare"))
                    {
                        isPlanterRareHerb = (bool)herb_data["is_rare"];
                    }
                }

                view.planter.setHerbParams(PlanterHerbLevel, isPlanterRareHerb);
            }

            if(m_event_getdata.ContainsKey("herb_item_data"))
            {
                herb_item_data = (JsonDictionary)m_event_getdata["herb_item_data"];

                if(herb_item_data.ContainsKey("quantity"))
                {
                    int m_quantity = (int)herb_item_data["quantity"];

                    // A positive stock normally shows the stock image. Right after a harvest it is
                    // shown only if the previous quantity was 0 or less, and otherwise left as it
                    // was. Zero stock hides it.
                    if(m_quantity > 0)
                    {
                        if(isHerbGet)
                        {
                            isHerbGet = false;
                            if(harb_quantity_dump <= 0)
                            {
                                view.HerbStockImage.SetActive(true);
                            }
                        }
                        else
                        {
                            view.HerbStockImage.SetActive(true);
                        }
                    }
                    else
                    {
                        view.HerbStockImage.SetActive(false);
                    }

                    // The count text caps at 99999 and shows negatives as 0.
                    if(m_quantity >= 99999)
                    {
                        view.herbCount_txt.text = "99999";
                    }
                    else
                    {
                        if(m_quantity <= 0)
                        { 
                            m_quantity = 0;
                        }
                        view.herbCount_txt.text = m_quantity.ToString();
                    }
                    
                    // m_fuel_quantity becomes the limit for the next charge hold, and
                    // harb_quantity_dump is kept for the next post-harvest check.
                    m_fuel_quantity = m_quantity;
                    harb_quantity_dump = m_quantity;

                }
            }

        }
        /// <summary>
        /// Previews the stock left during a charge hold: 0 or less shows "0", 1..99998 shows the
        /// number, 99999 and up shows "99999".
        /// </summary>
        void eventPointSet(int quantity){

            if(quantity <= 0){

                view.herbCount_txt.text = "0";
                return ;
            }

            if(quantity > 0 && quantity < 99999)
            {
                view.herbCount_txt.text = quantity.ToString();
            }
            else if(quantity >= 99999)
            {
                view.herbCount_txt.text = "99999";
            }
            else
            {
                view.herbCount_txt.text = string.Empty;
            }
        }

        public void OnAddFuelButton()
        {
            // Repeated presses are ignored while the button is held. Each new press restarts the
            // count from zero.
            if(m_isAddFuel) { return; }

            m_isAddFuel = true;
            m_AddFuelCount = 0;
            AddFuelInit();
        }

        public void OnPointerUpFuelButton()
        {
            // Only clears the flag. The AddFuel loop sees it on its next frame and sends the
            // accumulated count.
            m_isAddFuel = false;
        }

        void AddFuelInit()
        {
            StopCoroutine(AddFuel());
            StartCoroutine(AddFuel());
        }

        IEnumerator AddFuel()
        {
            // The countdown timer starts at the limit, so the first unit is added on the first
            // frame. After each unit the interval shrinks by 10%: 0.2, 0.18, 0.162 and so on,
            // never below 0.05 s.
            float pressTimer = 0;
            float FuelCountDownLimit = 0.2f;
            float FuelCountDownTimer = FuelCountDownLimit;
            
            while(m_isAddFuel)
            {
                pressTimer += UnityEngine.Time.deltaTime;
                FuelCountDownTimer += UnityEngine.Time.deltaTime;

                if(FuelCountDownTimer >= FuelCountDownLimit)
                {
                    FuelCountDownLimit *= 0.9f;
                    if(FuelCountDownLimit <= 0.05f)
                    {
                        FuelCountDownLimit = 0.05f;
                    }
                    FuelCountDownTimer = 0;
                    setAddFuelCount(pressTimer);
                    eventPointSet(m_fuel_quantity - m_AddFuelCount);
                }

                yield return null;
            } 
            // Whether the loop ended on release or on a limit, SupplyInit sends the accumulated
            // count in one call.
            SupplyInit();
        }

        void setAddFuelCount(float _PressTimer)
        {
            // Each tick adds 1 plus a bonus by total hold time: +2 in [0.3, 0.5), +4 in [0.5,
            // 1.5), +10 from 1.5 s. A tick at 0.6 s adds 5, one at 2 s adds 11.
            m_AddFuelCount ++;
            if(_PressTimer >= 0.3f && _PressTimer < 0.5f)
            {
                m_AddFuelCount += 2;
            }
            else if(_PressTimer >= 0.5f && _PressTimer < 1.5f)
            {
                m_AddFuelCount += 4;
            }
            else if(_PressTimer >= 1.5f)
            {
                m_AddFuelCount += 10;
            }

            view.herb_machine.HerbFromBagInit();
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT17053101_SUPPLY,true);

            // Reaching maxSupplyCount ends the hold without clamping the count. Reaching the stock
            // clamps it: stock 7 with count 5, then +5, gives 10 clamped to 7.
            if(m_AddFuelCount >= maxSupplyCount)
            {
                m_isAddFuel = false;
            }

            if(m_AddFuelCount >= m_fuel_quantity)
            {
                m_AddFuelCount = m_fuel_quantity;
                m_isAddFuel = false;
            }
        }
        void SupplyInit()
        {
            StopCoroutine("Supply");
            StartCoroutine("Supply");
        }
        IEnumerator Supply()
        {
            // Starts the stock animation, sends m_AddFuelCount, applies the returned state, then
            // gives a 499 in 1000 slime chance.
            view.herb_machine.HerbStockInit("start",true);
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT17053101_HARBSET,true);
            
            var response = engine.rpc.ObtainResponse ();
            yield return engine.rpc.CallWait (Event17052601.AddFuel(m_AddFuelCount), response);
            m_event_getdata = (JsonDictionary)response.result;
            view.herb_machine.HerbStockEnd();
            setParams(true); 
            SlimeEnter(500);
        }

        void OnclickHerbChrageMaxButton()
        {
            if(!BTResetInit())
            {
                return;
            }
            SupplyMaxInit();
        }

        void SupplyMaxInit()
        {
            StopCoroutine("SupplyMax");
            StartCoroutine("SupplyMax");
        }

        /// <summary>
        /// Asks the server to add the maximum fuel, with no count from the client, then follows the
        /// same steps as Supply.
        /// </summary>
        IEnumerator SupplyMax()
        {
            view.herb_machine.HerbFromBagInit();
            view.herb_machine.HerbStockInit("start",true);
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT17053101_HARBSET,true);

            var response = engine.rpc.ObtainResponse ();
            yield return engine.rpc.CallWait (Event17052601.AddMaxFuel(), response);

            m_event_getdata = (JsonDictionary)response.result;
            view.herb_machine.HerbStockEnd();
            
            setParams(true);
            SlimeEnter(500);
        }

        void HerbGetInit()
        {
            StopCoroutine("HerbGet");
            StartCoroutine("HerbGet");
        }

        IEnumerator HerbGet()
        {
            var response = engine.rpc.ObtainResponse ();
            // The planter's harvest animation plays only when the response holds herb_count. The
            // refresh follows either way.
            yield return engine.rpc.CallWait (Event17052601.HerbHarvest(), response);

            JsonDictionary result = (JsonDictionary)response.result;
            if(result.ContainsKey("herb_count"))
            {
                view.planter.HervestHerb();
            }

            HerbGetFinalize();
        }

        void HerbGetFinalize()
        {
            // The flag is set before refresh so setHerbParams treats the next data as
            // post-harvest.
            isHerbGet = true;
            refreshInit(true);
            SlimeEnter(500);
        }

        void OnclickHerbGetButton()
        {
            if(!BTResetInit())
            {
                return;
            }
            HerbGetInit();
        }

        void OnclickSupplyLvUpButton()
        {
            if(!BTResetInit())
            {
                return;
            }

            // A non-null popup result triggers a refresh and a 499 in 1000 slime chance; a null
            // result changes nothing.
            Event17053101LvUpPopupAction.Args args = new Event17053101LvUpPopupAction.Args(Event17053101LvUpPopupAction.LvUpCategory.SUPPLY);
            dispatcher.AddPopupAction<Event17053101LvUpPopupAction>(args, null, (r) => {
                if(r != null)
                {
                    refreshInit(true);
                    SlimeEnter(500);
                }
            },true,null);
        }
        void OnclickProductLvUpButton()
        {
            if(!BTResetInit())
            {
                return;
            }

            Event17053101LvUpPopupAction.Args args = new Event17053101LvUpPopupAction.Args(Event17053101LvUpPopupAction.LvUpCategory.PRODUCT);
            dispatcher.AddPopupAction<Event17053101LvUpPopupAction>(args, null, (r) => {
                if(r != null)
                {  
                    refreshInit(true);   
                    SlimeEnter(500);                                  
                }
            },true,null);
        }

        void OnclickQuestEnterButton()
        {
            if(!BTResetInit())
            {
                return;
            }

            // Marks the shipment as open before cancelling the refresh coroutines, so
            // setMachineParams leaves the machine running while the list is refetched.
            isShipmentOpen = true;
            StopCoroutine("AutoRefresh");
            StopCoroutine("refresh");
            StopCoroutine("setQuestList");
            StartCoroutine("setQuestList",false);
        }

        void OnclickSpecialQuestEnterButton()
        {
            if(!BTResetInit())
            {
                return;
            }

            isShipmentOpen = true;
            StopCoroutine("AutoRefresh");
            StopCoroutine("refresh");
            StopCoroutine("setQuestList");
            StartCoroutine("setQuestList",true);
        }

        IEnumerator set_rare_shipment_quest_list()
        {
            var response = engine.rpc.ObtainResponse ();
            yield return engine.rpc.CallWait (Event17052601.GetRareShipmentQuest(), response);

            rare_shipment_quest_list = (JsonDictionary)response.result;
        }

        IEnumerator set_shipment_quest_list()
        {
            var response = engine.rpc.ObtainResponse ();
            yield return engine.rpc.CallWait (Event17052601.GetShipmentQuestList(), response);

            shipment_quest_list = (JsonDictionary)response.result;
        }

        IEnumerator setQuestList(bool _isSpecial)
        {
            // Waits for refresh(false) so the popup gets freshly fetched lists without restarting
            // AutoRefresh.
            yield return StartCoroutine(refresh(false));

            ShipmentPopup(_isSpecial);
        }

        void ShipmentPopup(bool _isSpecial)
        {
            // A null list opens no popup. A non-null close result refreshes and clears
            // isShipmentOpen.
            if (_isSpecial)
            {
                if (rare_shipment_quest_list != null)
                {
                    Event17053101ShipmentPopupAction.Args args = new Event17053101ShipmentPopupAction.Args(rare_shipment_quest_list, true);
                    dispatcher.AddPopupAction<Event17053101ShipmentPopupAction>(args, null, (r) => {
                        if(r != null)
                        {
                            refreshInit(true);
                            isShipmentOpen = false;
                        }
                    }, true);
                }
            }
            else
            {
                if (shipment_quest_list != null)
                {
                    Event17053101ShipmentPopupAction.Args args = new Event17053101ShipmentPopupAction.Args(shipment_quest_list, false);
                    dispatcher.AddPopupAction<Event17053101ShipmentPopupAction>(args, null, (r) => {
                        if(r != null)
                        {
                            refreshInit(true);
                            isShipmentOpen = false;
                        }
                    }, true);
                }
            }
        }

        public void SpecialCharaPopupGetTalkInit(JsonDictionary _noticedata)
        {
            // Called by the notice character's enter event with its notice data. The talk text is
            // fetched before the popup opens.
            StopCoroutine("SpecialCharaPopupGetTalk");
            StartCoroutine("SpecialCharaPopupGetTalk", _noticedata);
        }

        IEnumerator SpecialCharaPopupGetTalk(JsonDictionary _noticedata)
        {
            var response = engine.rpc.ObtainResponse ();
            yield return engine.rpc.CallWait (Event17052601.GetRareShipmentOpenMessage(), response);
            JsonDictionary talks = (JsonDictionary)response.result;

            SpecialCharaPopupOpen(talks,_noticedata);
        }

        void SpecialCharaPopupOpen(JsonDictionary _talks, JsonDictionary _noticedata)
        {
            StopCoroutine("SpecialCharaPopupGetTalk");
            // card_id is read by direct index and cast, so the notice data must contain it.
            Event17053101TalkPopupAction.Args args = new Event17053101TalkPopupAction.Args(_talks, (int)_noticedata["card_id"]);
            dispatcher.AddPopupAction<Event17053101TalkPopupAction>(args, null, (r) => {
                // On a non-null result, hides the character and runs SpecialQuestOpen. That sets
                // the rare quest on the server, plays a click and refreshes, which enables the
                // special quest button.
                if(r != null)
                {
                    view.rare_shipment_notice.SpecialQuestCharaDesable();
                    SpecialCharaPopupOpenFinalize();
                }
            },true,null);
        }
        void SpecialCharaPopupOpenFinalize()
        {
            StopCoroutine("SpecialQuestOpen");
            StartCoroutine("SpecialQuestOpen");
        }

        IEnumerator SpecialQuestOpen()
        {
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event17052601.SetRareShipmentQuest(), response);
            SpecialQuestOpenFinalize();
        }

        void SpecialQuestOpenFinalize()
        {
            StopCoroutine("SpecialQuestOpen");
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.LARGECLICK, true);
            refreshInit(true);
        }

        void MonsterInit()
        {
            // Subscribes the click and destroy handlers. FAILY and GOLD spawn once at load
            // according to their flags; slimes come later from SlimeEnter.
            view.monster_controller.ClickEvent += OnMonsterClickEvent;
            view.monster_controller.DestroyEvent += OnDestroyMonster;

            if(is_ruka)
            {
                view.monster_controller.MonsterInit(MonsterController.MonsterTypes.FAILY);
            }
            if(is_monster)
            {
                view.monster_controller.MonsterInit(MonsterController.MonsterTypes.GOLD);
            }
        }

        public void OnMonsterClickEvent(MonsterController.MonsterTypes _type, int _id)
        {
            // Input stays blocked until the reward handler for the destroyed monster restores it.
            AllHitActive(false);
            view.monster_controller.DestroyMonster(_type, _id);
        }

        public void OnDestroyMonster(MonsterController.MonsterTypes _type, int _id)
        {
            // Each case ends by restoring input, either directly (GOLD, SLIME) or through the
            // refresh that follows the item popup (FAILY).
            switch(_type)
            {
                case MonsterController.MonsterTypes.GOLD:
                    StopCoroutine("GoldMonsterClick");
                    StartCoroutine("GoldMonsterClick", _id);
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT17053101_SLIME,true);
                    break;
                case MonsterController.MonsterTypes.FAILY:
                    StopCoroutine("FailyClick");
                    StartCoroutine("FailyClick", _id);
                    break;
                case MonsterController.MonsterTypes.SLIME:
                    StopCoroutine("MonsterClick");
                    StartCoroutine("MonsterClick", _id);
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT17053101_SLIME,true);
                    break;
            }
        }

        IEnumerator FailyClick(int _id)
        {
            // Gets the reward first, loads voice "v015" before playing it, then shows the item.
            var response = engine.rpc.ObtainResponse ();
            yield return engine.rpc.CallWait (Event17052601.RukaPresent(), response);
            
            JsonDictionary items = (JsonDictionary)response.result;

            SoundService sound = DI.Container.Get<SoundService> ();
            yield return sound.Voice.LoadFairyVoiceWait (new string[]{ "v015" }, null);
            
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EVENT16102801_CLICK_1,true);
            DI.Container.Get<SoundService>().Voice.PlayFairy("v015", true);
            
            FailyItemGetInit(items);
        }

        IEnumerator GoldMonsterClick(int _id)
        {
            var response = engine.rpc.ObtainResponse ();
            yield return engine.rpc.CallWait (Event17052601.MonsterPresent(), response);
            
            JsonDictionary items = (JsonDictionary)response.result;

            // Restores input right after the response; the returned items are not displayed here.
            AllHitActive(true);
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.SHOP_REGISTER,true);
        }

        IEnumerator MonsterClick(int _id)
        {
            // Frees a slot so SlimeEnter can spawn another slime.
            slime_count --;
            AllHitActive(true);
            yield break;
        }

        /// <summary>
        /// Shows only the first entry of "items". Without items it refreshes at once; either way
        /// OnItemGet refreshes, which restores input.
        /// </summary>
        void FailyItemGetInit(JsonDictionary _items)
        {
            JsonCollection items = null;
            JsonDictionary item_data = null;
            bool item_flag = false;
            if(_items != null)
            {
                item_data = _items;
                JsonDictionary getItem = null;
                if(item_data != null)
                {
                    if(item_data.ContainsKey("items") && item_data["items"].collection.Count > 0)
                    {
                        items = item_data["items"].collection;
                        getItem = items[0].dictionary;
                        item_flag = true;
                    }

                    if(item_flag)
                    {
                        Event17053101ItemGetAction.Args args = new Event17053101ItemGetAction.Args(getItem);
                        dispatcher.AddPopupAction<Event17053101ItemGetAction>(args, null, (r) => {
                        OnItemGet();
                        },true);
                    }
                    else
                    {
                        OnItemGet();
                    }
                }
            }
        }

        void SlimeEnter(int _range = 800)
        {
            // Random.Range with ints excludes the upper bound, so percent is 0..999 and a spawn
            // needs a value above _range. That gives 900 → 99/1000, 500 → 499/1000 and the default
            // 800 → 199/1000. Spawning happens only while under slime_max_count.
            int percent = UnityEngine.Random.Range (0, 1000);
            if (percent > _range)
            {
                if (slime_count < slime_max_count)
                {
                    view.monster_controller.MonsterInit(MonsterController.MonsterTypes.SLIME);
                    slime_count ++;
                }
            }
        }

        /// <summary>
        /// Checks items, then recipes, then resource, and later checks overwrite getItem. So
        /// resource wins over recipes, and recipes over items; lists give only their first entry.
        /// Without a prize nothing opens.
        /// </summary>
        void ItemGetInit()
        {
            JsonCollection items = null;
            JsonDictionary item_data = null;
            bool item_flag = false;
            if(shipment_result != null)
            {
                if(shipment_result.ContainsKey("prize_data"))
                {
                    item_data = (JsonDictionary)shipment_result["prize_data"];
                }

                JsonDictionary getItem = null; 

                if(item_data != null)
                {
                    if(item_data.ContainsKey("items") && item_data["items"].collection.Count > 0)
                    {
                        items = item_data["items"].collection;
                        getItem = items[0].dictionary;
                        item_flag = true;
                    }
                    if(item_data.ContainsKey("recipes") && item_data["recipes"].collection.Count > 0)
                    {
                        items = item_data["recipes"].collection;
                        getItem = items[0].dictionary;
                        item_flag = true;
                    }
                    if(item_data.ContainsKey("resource"))
                    {
                        getItem = (JsonDictionary)item_data["resource"];
                        item_flag = true;
                    }
                }

                if(item_flag)
                {
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PRIZE,true);
                    Event17053101ItemGetAction.Args args = new Event17053101ItemGetAction.Args(getItem);
                    dispatcher.AddPopupAction<Event17053101ItemGetAction>(args, null, (r) => {
                        OnItemGet();
                    },true);
                }
            }
        }

        void OnItemGet()
        {
            refreshInit(true);
        }
        void OnClickHowToButton ()
        {
            if(!BTResetInit())
            {
                return;
            }
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK,true);
            HowToInit();
        }

        void HowToInit(bool _isFirst = false)
        {
            // Passes the first-time flag and m_event_id. The close callback clears m_isFirstAccess
            // whatever the result.
            HowToPopupAction.Args args = new HowToPopupAction.Args(_isFirst, m_event_id);
            dispatcher.AddPopupAction<HowToPopupAction>(args, null, (r) => {
                m_isFirstAccess = false;
            },true);
        }

        void OnClickHomeButton ()
        {
            if(!BTResetInit())
            {
                return;
            }
            dispatcher.MoveAction<MypageAction>();
        }

        /// <summary>
        /// A 0.3 s debounce. The first press returns true and starts the timer; presses inside the
        /// window return false and are dropped.
        /// </summary>
        bool BTResetInit()
        {
            if(isClickBT == false)
            {
                isClickBT = true;
                StopCoroutine("BTReset");
                StartCoroutine("BTReset");
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counts frame time up to 0.3 s before clearing isClickBT.
        /// </summary>
        IEnumerator BTReset()
        {
            float timer = 0;
            bool isTimer = true;
            while(isTimer)
            {
                timer += UnityEngine.Time.deltaTime;
                if(timer >= 0.3f)
                {
                    timer = 0;
                    isTimer = false;
                }
                yield return null;
            }
            BTResetFinalize();
        }
        void BTResetFinalize()
        {
            StopCoroutine("BTReset");
            isClickBT = false;
        }

        void setEventImageCache()
        {
            // Loads the title PNG and howto JPG sprites from the bundle fetched by loadAssetImages
            // and caches them by path. The flag is set last so the next OnViewLoad skips
            // reloading.
            string m_imagePath = ImageHelper.GetEventImagePath(m_event_id, "title", ImageHelper.EventImageTypes.PNG);
            AssetLoadService m_service = DI.Container.Get<AssetLoadService>();
            UnityEngine.Sprite m_sprite = m_service.LoadBundleAsset<UnityEngine.Sprite>(m_imagePath);
            DI.Container.Get<SpriteCacheService>().EventImageCache(m_imagePath, m_sprite);
            
            m_imagePath = ImageHelper.GetEventImagePath(m_event_id, "howto", ImageHelper.EventImageTypes.JPG);
            m_service = DI.Container.Get<AssetLoadService>();
            m_sprite = m_service.LoadBundleAsset<UnityEngine.Sprite>(m_imagePath);
            DI.Container.Get<SpriteCacheService>().EventImageCache(m_imagePath, m_sprite);
 
            DI.Container.Get<SpriteCacheService>().setIsEventImageCache(true);
        }

        IEnumerator loadAssetImages()
        {
            // Polls once per frame until the bundle request reports done.
            ParallelRequest req = new ParallelRequest ();
            req.LoadIndex (null);
            req.LoadBundleAsync("EventImages/17053101", null, false);
            req.Request (null);
            while (!req.isDone) {
                yield return null;
            }
        }

        IEnumerator loadLWFAsset()
        {
            ParallelRequest req = new ParallelRequest ();
            req.LoadIndex (null);
            req.LoadBundleAsync ("LwfdatasEvent/17053101", null, false);
            req.Request (null);
            while (!req.isDone) {
                yield return null;
            }
        }

        void AllHitActive(bool _isHitActive)
        {
            // With blocksRaycasts false, the main canvas ignores pointer input.
            view.mainCanvas.blocksRaycasts = _isHitActive;
        }

        /// <summary>
        /// Unity calls this on pause and resume. It acts only while AutoRefresh runs and no
        /// shipment popup is open. Pausing clears isResume, and the next unpause starts Resume.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if(isAutoRefreshRunning == false) { return; }
            if(isShipmentOpen == true) { return; }

            if(pauseStatus)
            {
                isResume = false;
            }
            else
            {
                if(!isResume)
                {
                    StopCoroutine(Resume());
                    StartCoroutine(Resume());
                }
            }
        }

        IEnumerator Resume()
        {
            UnityEngine.Debug.Log("Resume");
            // Conditions are checked again, since they may change between the unpause and this
            // coroutine.
            if(isAutoRefreshRunning == false) { yield break; }
            if(isShipmentOpen == true) { yield break; }
            
            AllHitActive(false);
            StopCoroutine("AutoRefresh");
            StopCoroutine("refresh");
            // Replaces the locally accumulated counters with server values; setParams inside
            // refresh restarts AutoRefresh if time remains.
            yield return StartCoroutine(refresh(true));
            isResume = true;
        }
	}
}
