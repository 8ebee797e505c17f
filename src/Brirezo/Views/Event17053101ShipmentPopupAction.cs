/*
 * Runs a shipment quest popup. On load it fetches the player's decks and a food shop lineup, shows
 * the current food and drink counts, and then builds the quest list. The list is either one
 * special quest row with a minute countdown or a set of normal quest rows, and rows already
 * reported as cleared are removed. Clicking a row either opens a detail pane built from that
 * quest's dictionary, or checks box limits and food and then opens the deck selection popup. The
 * flags isDetailMode, isQuestMode and isTimer block re-entry across these paths. If the app
 * resumes while the countdown runs, the special quest is fetched again from the server.
 */
using System;

using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Commands;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using System.Collections.Generic;
using System.Linq;
using Brirezo.Helpers;
using Brirezo.Components;



namespace Brirezo.Views
{
    /// <summary>
    /// The view, engine and dispatcher members used throughout are inherited, since none are
    /// declared here.
    /// </summary>
    public class Event17053101ShipmentPopupAction : Brirezo.Core.Action<Event17053101ShipmentPopupView>
    {
        /// <summary>
        /// Input taken from the view load event. quest_list is the raw server dictionary, read for
        /// drink_count and either quest_list or quest_data. is_special picks which layout is used
        /// and which prize row style the detail pane builds.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly JsonDictionary quest_list;
            public readonly bool is_special;


            public Args(JsonDictionary _quest_list, bool _is_special)
            {
                this.quest_list = _quest_list;
                this.is_special = _is_special;
            }
        }

        /// <summary>
        /// Passed to RemoveSelf when the popup closes; OnCancel is the only place here that builds
        /// one, and it always passes true.
        /// </summary>
        public class Result : ActionResult
        {
            public bool isCloseButtonRemove;


            public Result(bool _isCloseButtonRemove)
            {
                this.isCloseButtonRemove = _isCloseButtonRemove;
            }
        }

        private class raredropInfo
        {
            public int quest_id;
            public int display_index;
            public int item_image_id;
            public int item_id;
            public int recipe_id;
            public int recipe_name;
            public bool isRecipe;
            public bool has_recipe;
            public string item_name = string.Empty;
        }



        /// <summary>
        /// Set once in OnViewLoad. setNormalQuestList and DetailInit dereference it, so they depend
        /// on that load having received an Args.
        /// </summary>
        Args m_args;

        /// <summary>
        /// Latest drink count, clamped to 0 when it is not positive. It is handed to every quest
        /// row's setParams.
        /// </summary>
        long drink_count;
        JsonCollection quest_list;
        List<Or.Serialization.JsonDictionary> _QuestListItems;

        Color default_color;

        /// <summary>
        /// The single special quest row. A non-null value means one is on screen, and
        /// SpecialQuestClose only acts in that case.
        /// </summary>
        GameObject special_quest_list_Item = null;
        int specialQuest_left_min;
        /// <summary>
        /// first_time_left_sec keeps the server value from the last SpecialQuestTimerInit;
        /// time_left_sec is the copy that SpecialQuestTimer decrements.
        /// </summary>
        int first_time_left_sec = 0;
        int time_left_sec = 0;


        /// <summary>
        /// True while SpecialQuestTimer loops. Setting it false ends the loop on the next frame,
        /// and OnApplicationPause ignores pauses while it is false.
        /// </summary>
        bool isTimer = false;
        /// <summary>
        /// Stops Resume from being started again after it has already run for the current unpause.
        /// </summary>
        bool isResume = false;
        /// <summary>
        /// True while the detail pane is shown. It blocks further detail and quest-entry clicks and
        /// turns the close button into a back button.
        /// </summary>
        bool isDetailMode = false;
        /// <summary>
        /// True from the start of a stage quest entry until the deck popup returns or a check
        /// aborts, so a second tap is ignored.
        /// </summary>
        bool isQuestMode = false;

        /// <summary>
        /// Prize rows built in the detail pane. They are destroyed and replaced whenever a
        /// prize_list group is rebuilt.
        /// </summary>
        private List<GameObject> PrizeListItems;


        /// <summary>
        /// m_decks and m_foodShop are fetched once during load and passed on to
        /// QuestDeckPopupAction.
        /// </summary>
        JsonCollection m_decks;
        JsonDictionary m_foodShop;
        /// <summary>
        /// Refreshed from engine.user at each stage quest entry, before the box and food checks
        /// read them.
        /// </summary>
        UserStatus m_status;
        UserResource m_resource;



        /// <summary>
        /// Both RPC fetches are awaited before any row exists, so m_decks and m_foodShop are ready
        /// before a quest can be entered. The close button subscription runs even when no Args
        /// arrived.
        /// </summary>
        protected override System.Collections.IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
        {
           
            m_args = eventData.args as Args;

            yield return StartCoroutine(GetDecks());
            yield return StartCoroutine(GetFoodShop());

            this.setFood();

            if(m_args != null)  
            {
                if(m_args.quest_list != null)
                {
                    if (m_args.quest_list.ContainsKey("drink_count") == true)
                    {
                        // Only the text is capped: a count of 999999999 or more displays as that
                        // text while drink_count keeps the full value. A count of zero or less is
                        // stored and shown as 0, so -5 becomes "0".
                        this.drink_count = (long)m_args.quest_list["drink_count"];

                        if (this.drink_count >= 999999999)
                        {
                            this.view.txt_drink.text = "999999999";
                        }
                        else
                        {
                            if (this.drink_count <= 0)
                            {
                                this.drink_count = 0;
                            }
                            this.view.txt_drink.text = this.drink_count.ToString();
                        }
                        
                    }


                    // A special payload carries one quest under quest_data, while a normal payload
                    // carries a collection under quest_list.
                    if (m_args.is_special == true)
                    {
                        setSpecialQuestData (m_args.quest_list);
                    }
                    else
                    {
                        setNormalQuestList();
                    }


                    this.view.QuestListUI.SetActive(true);

                }
            }
           
       


            //Setup Action

            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnCancel());
         



          
            yield break;
        }

        /// <summary>
        /// Restarts both the countdown and the server re-fetch by name. The string form of
        /// StopCoroutine only stops routines that were started with the same string, so both calls
        /// use names.
        /// </summary>
        private void reset_rare_shipment_quest_listInit()
        {
            StopCoroutine("SpecialQuestTimer");
            StartCoroutine("SpecialQuestTimer");

            StopCoroutine("reset_rare_shipment_quest_list");
            StartCoroutine("reset_rare_shipment_quest_list");
        }

        /// <summary>
        /// Re-fetches the special quest and rebuilds its row, using the same drink count display
        /// rules as OnViewLoad. Resume triggers this so the countdown is re-read from the server
        /// instead of relying on the frame-driven count.
        /// </summary>
        private System.Collections.IEnumerator reset_rare_shipment_quest_list()
        {
            Debug.Log("reset_rare_shipment_quest_list");

            var response = this.engine.rpc.ObtainResponse();
            // CallWait yields until the response object is filled, so response.result is ready on
            // the next line.
            yield return this.engine.rpc.CallWait(Event17052601.GetRareShipmentQuest(), response);
            JsonDictionary rare_shipment_quest_list = (JsonDictionary)response.result;


            if (rare_shipment_quest_list != null)
            {
                if (rare_shipment_quest_list.ContainsKey("drink_count") == true)
                {
                    this.drink_count = (long)rare_shipment_quest_list["drink_count"];


                    if (this.drink_count >= 999999999)
                    {
                        this.view.txt_drink.text = "999999999";
                    }
                    else
                    {
                        if (this.drink_count <= 0)
                        {
                            this.drink_count = 0;
                        }
                        this.view.txt_drink.text = this.drink_count.ToString();
                    }

                }

                // Rebuilding destroys the previous row and, through SpecialQuestTimerInit,
                // restarts the countdown from the fresh time_left_sec.
                setSpecialQuestData(rare_shipment_quest_list);
            }

        
            yield break;
        }


        /// <summary>
        /// Only refreshes the food text; eventType is not read.
        /// </summary>
        public void OnGlobalItemUsed(int eventType)
        {
            this.setFood();

        }

        /// <summary>
        /// Reads food from the UserService in the DI container rather than the m_resource field,
        /// and casts it to int for display.
        /// </summary>
        void setFood()
        {
            UserService m_UserService = Or.DI.Container.Get<UserService>();
            UserResource m_resource = m_UserService.resource;



            int foodNum = (int)m_resource.food;

            this.view.txt_bread.text = foodNum.ToString();
        }




        // // SpecialQuest
        private void setSpecialQuestData (JsonDictionary _quest_list)
        {
            // Without quest_data nothing changes, and any existing special row stays.
            if (_quest_list.ContainsKey("quest_data") == true)
            {
                var spQuestData = (JsonDictionary)_quest_list["quest_data"];


                // The old row is destroyed first so that at most one special row exists.
                if (this.special_quest_list_Item != null) {
                    Destroy (special_quest_list_Item);
                    special_quest_list_Item = null;
                
                }



                this.special_quest_list_Item = GameObject.Instantiate (this.view.QuestListItem);
                this.special_quest_list_Item.transform.SetParent (this.view.QuestListContentRoot);

                var item = this.special_quest_list_Item.GetComponent<ShipmentQuestListItem> ();



                // The third argument marks the row as special. A true result means the quest is
                // cleared, so the row is closed at once and gets no handlers. Otherwise clicks are
                // routed here and the countdown starts.
                bool _isClear = item.setParams(spQuestData, this.drink_count, true);





                if (_isClear == true) {
                	SpecialQuestClose ();
                } else {
                	item.DetailEvent += this.OnDatailEnter;
                	item.QuestEnterEvent += this.OnQuestEnter;

                    SpecialQuestTimerInit(spQuestData);
                }

            }
        }



        private void SpecialQuestTimerInit(JsonDictionary _quest_data)
        {
            // With no time_left_sec key, neither a timer nor a close happens. A positive value
            // restarts the countdown; zero or less shows 0 and closes the row immediately.
            if(_quest_data.ContainsKey("time_left_sec") == true)
            {
                this.first_time_left_sec = (int)_quest_data["time_left_sec"];
                time_left_sec = first_time_left_sec;




                if (time_left_sec > 0)
                {

                    StopCoroutine("SpecialQuestTimer");
                    StartCoroutine("SpecialQuestTimer");
                }
                else
                {
                    view.txt_minCount.text = "0";
                    SpecialQuestClose ();
                }
            }

        }


  


        // 1[sec] 
        private System.Collections.IEnumerator SpecialQuestTimer()
        {
            // Adds each frame's deltaTime and ticks once a full second has built up. Resetting to
            // 0 drops any overshoot, so a tick can come slightly later than every second.
            view.txt_minCount.text = string.Empty;

            isTimer = true;

            float one_sec_timer = 0;
            while (isTimer == true)
            {
                one_sec_timer += Time.deltaTime;

                //タイマー周期用
                if(one_sec_timer >= 1f)
                {
                    one_sec_timer = 0;
                    time_left_sec--;
                    
                    if (time_left_sec < 1)
                    {
                        specialQuest_left_min = 0;
                        isTimer = false;
                    }
                    else
                    {
                        // Integer division plus one: 125 s shows 3, 60 s shows 2, and 59 s shows
                        // 1. Once the count drops below 1 the display shows 0 and the loop stops.
                        specialQuest_left_min = (time_left_sec/60)+1;
                    }

                    view.txt_minCount.text = specialQuest_left_min.ToString();
                }

                yield return null;
            }

            // Reached once isTimer turns false, here or elsewhere, which removes the special row.
            SpecialQuestClose ();


            yield break;
        }

       

   

      
        /// <summary>
        /// Unity calls this on pause and unpause. It only acts while the countdown runs. Pausing
        /// clears isResume so that the next unpause runs Resume once and re-syncs the quest from
        /// the server.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {


            if (this.isTimer == false)
            {
                return;
            }


            if (pauseStatus == true)
            {
                this.isResume = false;
            }
            else
            {
                if (this.isResume == false)
                {
                    StopCoroutine(Resume());
                    StartCoroutine(Resume());
                }
            }
               

        }


        /// <summary>
        /// Checks isTimer again because the countdown may have ended between the unpause and this
        /// routine starting.
        /// </summary>
        private System.Collections.IEnumerator Resume()
        {
            Debug.Log("Resume");
            if (this.isTimer == false)
            {
                yield break;
            }

            this.reset_rare_shipment_quest_listInit ();

            this.isResume = true;


            yield break;
        }


        /// <summary>
        /// Does nothing when no special row exists, so repeated calls from the timer and the clear
        /// checks have no further effect. Otherwise it returns to the list pane and shows the end
        /// text.
        /// </summary>
        void SpecialQuestClose ()
        {
            if (special_quest_list_Item != null)
            {
                Destroy (special_quest_list_Item);
                special_quest_list_Item = null;


                view.QuestListUI.SetActive (true);
                view.DetailUI.SetActive (false);

                this.isDetailMode = false;

                view.txt_rare_end.gameObject.SetActive (true);
            }




        }






        /// <summary>
        /// Creates one row per entry. Rows whose setParams reports them cleared are destroyed at
        /// once, so only open quests remain and only those receive the click handlers.
        /// </summary>
        void setNormalQuestList()
        {
            if(m_args.quest_list.ContainsKey("quest_list") == true)
            {
                this.quest_list = (JsonCollection)m_args.quest_list["quest_list"];

        
                this._QuestListItems = new List<JsonDictionary>();
                this._QuestListItems = quest_list.Select(a => (JsonDictionary)a).ToList();

              

                foreach (var questData in this._QuestListItems)
                {
                    GameObject listItem = GameObject.Instantiate(this.view.QuestListItem);
					listItem.transform.SetParent (view.QuestListContentRoot);

                    var item = listItem.GetComponent<ShipmentQuestListItem>();

                    bool _isClear = item.setParams(questData, this.drink_count, false);

                    if (_isClear == true)
                    {
                        Destroy(listItem);

                    }
                    else
                    {
                        item.DetailEvent += this.OnDatailEnter;
                        item.QuestEnterEvent += this.OnQuestEnter;

                    }
                }

            }
        }








        /// <summary>
        /// In detail mode the close button only returns to the list; otherwise the popup removes
        /// itself.
        /// </summary>
        void OnCancel()
        {
            if (isDetailMode == true)
            {
                view.QuestListUI.SetActive(true);
                view.DetailUI.SetActive(false);
                isDetailMode = false;
                return;


            }


            this.RemoveSelf(new Result(true));

        }


        
		/// <summary>
		/// Ignores clicks while a detail pane is already open; the flag is cleared by OnCancel or
		/// SpecialQuestClose.
		/// </summary>
		public void OnDatailEnter(JsonDictionary _shhipment_data)
        {
         
			if (isDetailMode == true) {
				return;
			}


			isDetailMode = true;
         
		

			this.DetailInit (_shhipment_data);
			
        }




        /// <summary>
        /// Fills the detail pane from one quest dictionary and swaps it in for the list. The money,
        /// needed drink, shipment count, needed food and description texts are cleared first, so
        /// keys missing from this quest do not leave values from the previous one.
        /// </summary>
        void DetailInit(JsonDictionary _quest_data)
        {
            StartCoroutine("NewIconClear", _quest_data);


        
            // Slot indexes follow each drop's position. A drop without item_image_id leaves its
            // slot cleared but still uses up an index, so the second drop always goes to slot 1.
            for (int t = 0; t < 3; t++)
            {
                this.clearItemIconImage (t);
            }

            //レアドロップ
            if (_quest_data.ContainsKey("rare_drops") == true) {
                var rare_drops = (JsonCollection)_quest_data["rare_drops"];
                List<Or.Serialization.JsonDictionary> raredropInfos = new List<Or.Serialization.JsonDictionary> ();
                raredropInfos = rare_drops.Select (a => (JsonDictionary)a).ToList ();
                if (raredropInfos != null) {

                    int _type = 0;
                    foreach (var iconInfo in raredropInfos) {
                        if (iconInfo.ContainsKey ("item_image_id") == true) {
                            this.setItemIconImage (_type, (int)iconInfo ["item_image_id"]);
                        }

                        _type += 1;

                    }

                }



            }

            //報酬額
            view.txt_money.text = string.Empty;
            if (_quest_data.ContainsKey("prize") == true) {
                var prize = (JsonDictionary)_quest_data["prize"];
                if (prize.ContainsKey("resource") == true) {
                    var resource = (JsonDictionary)prize ["resource"];
                    if (resource.ContainsKey("money") == true) {
                        view.txt_money.text = (string)resource ["money"];
                            
                    }
                }


            }





            //ショップ名
            if (_quest_data.ContainsKey("quest_name") == true)
            {
                view.txt_name.text = (string)_quest_data["quest_name"];
            }



            // Shows the detail pane before the shipment data is read, so the pane becomes visible
            // even if that data is absent.
            view.DetailUI.SetActive(true);
            view.QuestListUI.SetActive(false);




            //shipment_data
            if (_quest_data.ContainsKey("shipment_data") == true)
            {
                var shipment_data = (JsonDictionary)_quest_data["shipment_data"];
                if (shipment_data != null)
                {
                    if (shipment_data.ContainsKey("quest_id") == true && shipment_data.ContainsKey("card_data") == true)
                    {
       
                        var cardinfo = (JsonDictionary)shipment_data["card_data"];
                        if (cardinfo != null)
                        {

                            // The sprite is cleared before the lazy load starts, so the previous
                            // quest's character is not shown while the new icon loads.
                            view.charaIcon.gameObject.GetComponent<Image>().sprite = (Sprite)null;
                            view.charaIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)cardinfo["card_id"]), -1f, false);

                        }
                    }



                    view.txt_needdrink.text = string.Empty;
                    if (shipment_data.ContainsKey("need_drink_count") == true)
                    {
                        view.txt_needdrink.text = (string)shipment_data ["need_drink_count"];
                    }

	
                    // This local, not the drink_count field, holds the shipment drink count, and
                    // it is compared with each prize quantity below.
                    int drink_count = 0;
                    view.txt_shipment_drink_count.text = string.Empty;
                    if (shipment_data.ContainsKey("shipment_drink_count") == true)
                    {
                        drink_count = (int)shipment_data ["shipment_drink_count"];
                        view.txt_shipment_drink_count.text = drink_count.ToString();


                    }


                    if (shipment_data.ContainsKey("shipment_prize_list") == true)
                    {
                        var prize_list = (JsonCollection)shipment_data ["shipment_prize_list"];


                        List<JsonDictionary> prize_datas = null;

                        if (prize_list != null)
                        {
					
                            prize_datas = new List<JsonDictionary>();
                            prize_datas = prize_list.Select(a => (JsonDictionary)a).ToList();


							

							// Each group resets the caution text, so only the last group's
							// warning_word stays on screen.
							foreach (var pdata in prize_datas)
							{
								

								//注意喚起ワード
								this.view.txt_SpecialPrizeCaution.text = string.Empty;


								if (pdata.ContainsKey ("warning_word") == true) {
									this.view.txt_SpecialPrizeCaution.text = (string)pdata ["warning_word"];


								}
																
								// Both roots are hidden first, and the root that matches
								// is_special is turned on again only once at least one prize row
								// is built.
								if (pdata.ContainsKey ("prize_list") == true) {

									this.view.NormalUIroot.SetActive (false);
									this.view.SpecialUIroot.SetActive (false);


									float addHeight = 0;





									// Rows from an earlier quest or group are destroyed before the
									// new list is started.
									if (this.PrizeListItems != null) {

										foreach (GameObject obj in PrizeListItems) {
											Destroy (obj);
										}

										PrizeListItems = null;
									}



									this.PrizeListItems = new List<GameObject> ();


									var p_list = (JsonCollection)pdata ["prize_list"];

									var p_datas = new List<JsonDictionary> ();
									p_datas = p_list.Select (a => (JsonDictionary)a).ToList ();


									foreach (var p in p_datas) {

										if (p.ContainsKey("quantity") == true)
										{
										}


										if (p.ContainsKey("prize_name") == true)
										{
										}




										if (this.m_args.is_special == false) {
											this.view.NormalUIroot.SetActive(true); 
										

											GameObject obj = GameObject.Instantiate (this.view.DatailListItem);
											obj.transform.SetParent (view.NormalUIContentRoot);

											var item0 = obj.GetComponent<NormalPrizeListItem> ();

											bool iscalor = false;
											// A prize counts as reached when the shipment drink
											// count is at least its quantity. Each reached prize
											// adds 40 to addHeight.
											if (drink_count >= (int)p ["quantity"]) {
												iscalor = true;

												addHeight = addHeight + 40;

											}

											item0.setParams ((string)p ["prize_name"], (int)p ["quantity"], iscalor);

											PrizeListItems.Add(obj);
										}else{

											this.view.SpecialUIroot.SetActive(true); 

											GameObject obj = GameObject.Instantiate(this.view.SpecialDatailListItem);
											obj.transform.SetParent(view.SpecialUIContentRoot);

											var item = obj.GetComponent<SpecialPrizeListItem>();

											item.setParams((string)p ["prize_name"]);

											PrizeListItems.Add(obj);
										}
										

									}

									// The normal list is offset to y = addHeight - 40: three
									// reached prizes give 120 - 40 = 80, and none gives -40. The
									// special list always resets to 0.
									if (this.m_args.is_special == false) {
										RectTransform recttran = this.view.NormalUIContentRoot.gameObject.GetComponent<RectTransform> ();
										recttran.anchoredPosition3D = new Vector3 (recttran.anchoredPosition3D.x, 0 + (addHeight - 40), recttran.anchoredPosition3D.z);
									} else 
									{
										RectTransform recttran = this.view.SpecialUIContentRoot.gameObject.GetComponent<RectTransform> ();
										recttran.anchoredPosition3D = new Vector3 (recttran.anchoredPosition3D.x, 0, recttran.anchoredPosition3D.z);
									}

								}

									// Appended as a final normal row after the group's prizes, so
									// the next prize_list rebuild destroys it with the others. The
									// special layout adds no such row.
									if (pdata.ContainsKey("last_prize") == true)
									{

										if (this.m_args.is_special == false) {
											GameObject obj = GameObject.Instantiate (this.view.DatailListItem);
											obj.transform.SetParent (view.NormalUIContentRoot);

											var item0 = obj.GetComponent<NormalPrizeListItem> ();
											item0.setLastParams ((string)pdata ["last_prize"] ["prize_name"], (int)pdata ["last_prize"] ["quantity"], false);

											PrizeListItems.Add (obj);
										}
									}

							}


                        }




                    }





                }
            }

			// The needed food comes from need_resource.food as a string.
			view.txt_needbread.text = string.Empty;
			if (_quest_data.ContainsKey("need_resource") == true)
			{
				var needResource = (JsonDictionary)_quest_data["need_resource"];

				view.txt_needbread.text = (string)needResource ["food"];
			}


            view.txt_description.text = string.Empty;
            if (_quest_data.ContainsKey("description") == true)
            {
                view.txt_description.text = (string)_quest_data["description"];
            }


        }




		/// <summary>
		/// Keeps the deck collection for the deck popup opened by OnQuestEnter.
		/// </summary>
		private System.Collections.IEnumerator GetDecks()
		{
			
			var repsonse = this.engine.rpc.ObtainResponse();
			yield return this.engine.rpc.CallWait(Commands.Deck.GetAll(), repsonse);

			m_decks = repsonse.result.collection;

			yield break;
		}

		/// <summary>
		/// Requests the lineup for the single shop id listed and keeps the result dictionary for
		/// the deck popup.
		/// </summary>
		private System.Collections.IEnumerator GetFoodShop()
		{
           
			int[] shops = {1000};
			var repsonse = this.engine.rpc.ObtainResponse();
			yield return this.engine.rpc.CallWait(Resource.GetShopLineup(shops), repsonse);

			m_foodShop = repsonse.result.dictionary;

			yield break;
		}



        
        /// <summary>
        /// Stops whatever that slot is loading, starts loading the item icon for the given image
        /// id, and then calls white() on it.
        /// </summary>
        public void setItemIconImage(int _type,int _item_image_id)
        {
            string icon_path = ImageHelper.GetItemIconPath(_item_image_id);

            view.ItemIcons[_type].Stop();
            view.ItemIcons[_type].Load(icon_path, -1f, false);
            view.ItemIcons[_type].white();
        }

        public void clearItemIconImage(int _type)
        {
            view.ItemIcons[_type].Stop();
            view.ItemIcons[_type].clear();


        }

    


        
        /// <summary>
        /// Ignored while the detail pane is open or a quest start is in progress. isQuestMode is
        /// set only when the dictionary has stage_id, so other entries just clear their news and go
        /// no further.
        /// </summary>
        public void OnQuestEnter(JsonDictionary _questinfo = null)
        {
         

          
            if (isDetailMode == true) {
                return;
            }

            if (isQuestMode == true) {
                return;
            }

            isQuestMode = _questinfo != null && _questinfo.ContainsKey("stage_id");




            StartCoroutine("NewIconClear", _questinfo);


            if (_questinfo != null)
            {
                if(_questinfo.ContainsKey("stage_id") == true)
                {
                    // Loading is opened here, and every exit below closes it and resets
                    // isQuestMode.
                    Or.DI.Container.Get<ModalService>().OpenLoading();




                    this.m_status = this.engine.user.status;
                    this.m_resource = this.engine.user.resource;

                    // A full card box, or any of the listed item boxes, aborts with its error
                    // popup so the player can free space and try again.
                    if (this.m_status.isOverCardBox == true)
                    {
                        this.dispatcher.AddPopupAction<UnitLimitErrorPopupAction>(null, null, null, true, null);
                        Or.DI.Container.Get<ModalService>().CloseLoading(false);
                        this.isQuestMode = false;
                        return;
                    }

                    if (this.m_status.isOverItemBox == true || this.m_status.isOverRuneBox == true || this.m_status.isOverExpanderBox == true ||
                        this.m_status.isOverAccessoryBox == true || this.m_status.isOverArmorBox == true || this.m_status.isOverWeaponBox == true
                        || this.m_status.isOverCostumeBox == true)
                    {
                        this.dispatcher.AddPopupAction<ItemBoxLimitErrorPopupAction>(null, null, null, true, null);
                        Or.DI.Container.Get<ModalService>().CloseLoading(false);
                        this.isQuestMode = false;
                        return;
                    }


                    JsonDictionary questdata = new JsonDictionary();
                    questdata = _questinfo;




                    // The quest's food cost must fit within the maximum food. For example, a cost
                    // of 120 against a maximum of 100 shows the alert and aborts.
                    if (m_resource.maxFood < (long)questdata["need_resource"].dictionary["food"])
                    {
                        Or.DI.Container.Get<ModalService>().OpenAlert("クエスト受注不可", "クエストの消費食料が食料上限を超えているため\nクエストを受注できません。", null, true, 0.8f);

                        Or.DI.Container.Get<ModalService>().CloseLoading(false);
                        this.isQuestMode = false;
                        return;
                    }





                    // Loading closes before the deck popup opens. The popup callback refreshes
                    // food only when a result comes back, and it clears isQuestMode in both cases.
                    var args = new QuestDeckPopupAction.Args(m_decks, questdata, m_foodShop, "shipment");


                    Or.DI.Container.Get<ModalService>().CloseLoading(false);

                    this.dispatcher.AddPopupAction<QuestDeckPopupAction>(args, null, 
                        delegate(ActionResult r) { 

                            if (r != null)
                            {
                                this.setFood();
                                this.isQuestMode = false;
                            }
                            else
                            {
                                this.isQuestMode = false;
                            }
                            
                     

                        }, true, null);


                }


            }



        }









        /// <summary>
        /// Uses quest_id before special_quest_id. Null info or an id of 0 sends nothing, and the
        /// response is not kept.
        /// </summary>
        private System.Collections.IEnumerator NewIconClear(JsonDictionary _info)
        {
            int _id = 0;

            if (_info != null)
            {
                if (_info.ContainsKey("quest_id") == true)
                {
                    _id = (int)_info["quest_id"];
                }
                else if (_info.ContainsKey("special_quest_id") == true)
                {
                    _id = (int)_info["special_quest_id"];
                }


                if (_id != 0)
                {
                    yield return this.engine.rpc.CallWait(Event17052601.QuestResetNews(_id), null);
                }


            }


            yield break;
        }



	}
}
