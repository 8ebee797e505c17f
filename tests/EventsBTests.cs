// The events of late 2016 to 2017, each switched on for its own test and opened from my page's event button.
using System.Linq;
using System.Text.Json.Nodes;
using Brirezo.Views;
using Headless;
using UnityEngine;
using Xunit;

namespace Brirezo.Tests
{
    /// <summary>
    /// Each test arranges canned server replies through Server.Edit or Answer before any screen
    /// opens. It then drives the client by tapping controls by name and checks both the text dump
    /// of the screen and the RPC requests the client sent.
    /// </summary>
    public class EventsBTests : GameTest
    {
        public EventsBTests(ServerFixture f) : base(f) { }

        /// <summary>
        /// Replaces the whole canned reply for one RPC command with the parsed JSON. It has to run
        /// before the screen that issues the command, because the client reads the reply only when
        /// it calls. Malformed JSON throws from JsonNode.Parse and fails the test at once.
        /// </summary>
        void Answer(string command, string json) { Server.Edit(d => d["rpc"][command] = JsonNode.Parse(json)); }

        /// <summary>
        /// Returns the open action of type T so a test can keep it and later reach its view's
        /// buttons and progress objects, as the ruins tests do with main.view.
        /// </summary>
        T Open<T>(string id) where T : Core.Action
        {
            // The event is marked running before login. The out-of-period test shows that clearing
            // it after login makes the same button tap report the event as over.
            Running(id);
            LoginToMypage();
            // When several events run at once there are several of these buttons; the shop test
            // picks one with TapNth instead of this Tap.
            Tap("EventButtonPlayer(Clone)");
            return WaitFor<T>();
        }

        // Taps the n-th control (from 1) of this name.
        static void Frames(int n) { FrameLoop.Run(n); Game.Settle(); }

        /// <summary>
        /// Each text is checked as a substring of the whole dump, so "txt_food: 100" would also
        /// pass on "txt_food: 1000". On failure the message carries the full screen.
        /// </summary>
        static void Shows(params string[] texts)
        {
            // The dump is taken once, so every text is checked against the same frame and no
            // frames run between checks.
            var screen = Game.Screen();
            foreach (var t in texts) Assert.True(screen.Contains(t), "\"" + t + "\" is not on the screen:\n" + screen);
        }

        // The command was sent with these args (as JSON).
        void Sent(string command, string args)
        {
            // Collects the args of every request with this command as compact JSON strings, for
            // example "[[1]]", and compares them as exact text, so spacing and key order matter.
            var sent = Server.Requests.Where(r => r.Command == command).Select(r => r.Args.ToJsonString()).ToList();
            // Requests pile up over a test, so an earlier send with the same args also passes.
            // Tests clear the request list before a tap when the request must come from that tap.
            Assert.True(sent.Contains(args), command + " " + args + " was not sent; sent: " + string.Join(" ", sent));
        }

        [Fact]
        public void BathEventMensBathGiftsAndWomensBathBathing()
        {
            // Opening the event also sends the entry log, which is checked on the first screen.
            Open<Event16102801Action>("16102801");
            Shows("EventResourceCount_text: 7");
            Assert.True(Server.WasCalled("Event16102801.save_enter_log"));

            Tap("MenButton");
            WaitFor<Event16102801MenBathTopAction>();
            Tap("RivalButton");
            Shows("ショウ・フジヤマ", "また来たのか");
            // The first tap advances the rival's talk; the second ends it and brings up the gift
            // popup.
            Tap("m_clickableArea");
            Tap("m_clickableArea");
            WaitFor<Event16102801MenBathItemGetPopupAction>();
            Shows("text_ItemName: 湯ッキングマジック");
            Assert.True(Server.WasCalled("Event16102801.rival_talk_finish"));
            Tap("confirmButton");
            Tap("backButton");

            WaitFor<Event16102801Action>();
            Tap("WomenButton");
            WaitFor<Event16102801WomenBathTopAction>();
            Shows("bathCount: 1/16", "unitNameUI: Dana", "入浴中 残り25分");
            // Counting the matching lines of the dump gives how many such controls are shown.
            var lines = Game.Screen().Split('\n');
            Assert.Equal(1, lines.Count(l => l.Contains("removeButton")));   // the empty slots' parts are hidden
            Assert.Equal(3, lines.Count(l => l.TrimEnd().EndsWith("button button")));  // three staff, no blank row
            TapNth("button", 1);    // Alice, level 20 (the list is sorted by level)
            // Tapping a staff fills the next slot, so the count goes from 1/16 to 2/16.
            Shows("bathCount: 2/16", "unitNameUI: Alice");
            Tap("allRemoveButton");
            Assert.DoesNotContain("unitNameUI: Alice", Game.Screen());
            // After the slots are emptied, the same staff is chosen again, so one staff goes into
            // the bath request.
            TapNth("button", 1);
            // Cleared so the Sent check below can only match the request made by the bath-in tap.
            Server.ClearRequests();
            Tap("bathInButton");
            Sent("Event16102801.bathing_start", "[[1]]");
            WaitFor<Event16102801_EF1_PopupAction>();
            // Running 600 frames with no tap checks that the effect popup closes by itself.
            Frames(600);
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event16102801_EF1_PopupAction);
            Assert.True(Server.WasCalled("Event16102801.get"));
        }

        [Fact]
        public void BathEventRivalTalkWithoutAGiftStillFinishes()
        {
            // The finish reply carries only result true and no gift data, to check that the talk
            // still closes and moves on.
            Answer("Event16102801.rival_talk_finish", "{\"result\":true}");
            Open<Event16102801Action>("16102801");
            Tap("MenButton");
            WaitFor<Event16102801MenBathTopAction>();
            Tap("RivalButton");
            Tap("m_clickableArea");
            // Cleared before the last tap so both calls asserted below must come from the end of
            // the talk.
            Server.ClearRequests();
            Tap("m_clickableArea");
            // Gives the client frames to send the finish and then the follow-up talk request.
            Frames(120);
            Assert.True(Server.WasCalled("Event16102801.rival_talk_finish"));
            Assert.True(Server.WasCalled("Event16102801.rival_talk"));     // the finish step fetches the next talk
        }

        [Fact]
        public void BathEventShopAndRestingStaffReturn()
        {
            Open<Event16102801Action>("16102801");
            Tap("ShopButton");
            WaitFor<Event16102801ShopPopupAction>();
            Shows("goodsName: フルーツ牛乳", "eventPointCount: 7");
            // Raises the order from 1 to 2. The buy args then carry 2 as the count and "6" as the
            // price, matching the confirm screen's "price: 6".
            Tap("plusButton");
            Tap("orderButton");
            WaitFor<Event16102801ShopOrderEventPointConfirmAction>();
            Shows("price: 6");
            Assert.DoesNotContain("poor_price", Game.Screen());     // the points are enough
            // The second order tap, on the confirm step, sends the purchase.
            Tap("orderButton");
            WaitFor<Event16102801ShopOrderResultAction>();
            Sent("Event16102801.buy", "[1610280101,2,{\"40061002\":\"6\"}]");
            Tap("confirmButton");
            Tap("backButton");

            Tap("WomenButton");
            WaitFor<Event16102801WomenBathTopAction>();
            // A resting staff opens the return popup instead of taking a slot.
            TapNth("button", 2);    // Cora is resting
            WaitFor<Event16102801WomenReturnAction>();
            Shows("time: 50分", "itemName: フルーツ牛乳", "itemCarryCount: 4");
            // Picks the drink item that cuts the 50-minute rest.
            TapNth("button", 1);
            Tap("returnButton");
            WaitFor<Event16102801WomenReturnResultAction>();
            // The nested list holds the returning staff, in the same shape as the bath start
            // request.
            Sent("Event16102801.skip_break_time", "[[3]]");
            Shows("itemName: ・フルーツ牛乳1個");
        }

        [Fact]
        public void BathEventTalkOnEntryAndARefusedBath()
        {
            // With is_first_access false and message_data present, entering the event opens the
            // fairy's talk on top of the main screen before anything else.
            Answer("Event16102801.get", "{\"is_first_access\":false,\"ticket_item_data\":{\"quantity\":2},\"message_data\":{\"card_data\":{\"card_id\":20000109,\"card_name\":\"妖精ユノ\",\"honor_name\":\"湯の妖精\"},\"talk\":[{\"message\":\"ようこそ\"}]}}");
            // A refused bath, whose error text should appear while the women's bath screen stays
            // open.
            Answer("Event16102801.bathing_start", "{\"result\":false,\"error\":\"入浴できる社員がいません\"}");
            Running("16102801");
            LoginToMypage();
            Tap("EventButtonPlayer(Clone)");
            WaitFor<Event16102801TalkPopupAction>();
            Shows("WindowName: 妖精ユノ", "ようこそ");
            Tap("m_clickableArea");
            // A single-line talk closes with one tap.
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event16102801TalkPopupAction);

            Tap("WomenButton");
            WaitFor<Event16102801WomenBathTopAction>();
            TapNth("button", 1);
            Tap("bathInButton");
            Shows("入浴できる社員がいません");
            Assert.Contains(Game.OpenActions(), a => a is Event16102801WomenBathTopAction);
        }

        [Fact]
        public void BathEventStaffTalkShowsABalloonAfterAWindowLine()
        {
            // A line is appended after the canned staff_talk entries, so the talk ends with a
            // window line and then this balloon.
            Server.Edit(d => d["rpc"]["Event16102801.listen_staff_talk"]["staff_talk"].AsArray().Add(JsonNode.Parse(
                "{\"card_id\":\"10100101\",\"card_name\":\"Alice\",\"honor_name\":\"\",\"staff_type\":\"2\",\"is_damaged\":\"0\",\"frame_type\":\"1\",\"message\":\"またね\"}")));
            Open<Event16102801Action>("16102801");
            Tap("MenButton");
            WaitFor<Event16102801MenBathTopAction>();
            Tap("ListenButton");
            // Gives the staff talk frames to start before the first tap.
            Frames(100);
            Tap("m_clickableArea");     // the window line
            Tap("m_clickableArea");     // a balloon again
            Shows("またね");
        }

        [Fact]
        public void LampEventHandsInOilAndShowsTheItem()
        {
            Open<Event16120901Action>("16120901");
            Shows("Text_CounterValue: 0");
            Assert.Equal(0, Game.Find("ClickArea"));   // the chat window waits for a prologue or epilogue
            // The second counter button adds 10, so the counter goes from 0 to 10 and the request
            // carries [10].
            TapNth("myBt", 2);      // +10
            Shows("Text_CounterValue: 10");
            Tap("EnterButton");
            Sent("Event16120901.hang_down_oil", "[10]");
            // Stops as soon as the item popup opens, or at the limit. WaitFor then fails clearly
            // if the popup never came.
            FrameLoop.RunUntil(() => Game.OpenActions().Any(a => a is Event16120901ItemGetAction), 60);
            WaitFor<Event16120901ItemGetAction>();
            Shows("itemName: キャンドルの欠片", "itemCount: 3個");
        }

        [Fact]
        public void RuinsSearchAssignsStartsAndStops()
        {
            // Kept to reach the stop, start and result buttons and the progress boxes of the main
            // view.
            var main = Open<Event16122801Action>("16122801");
            // Floor, food needed and the progress message all come from the canned get reply.
            Shows("txt_Floor: 地下3階", "txt_NeedFoods: 500", "探索隊が地下1階に到達しました");
            Tap("AssignButton");
            var popup = WaitFor<Event16122801AssignPopupAction>();
            Shows("unitNameUI: Dana");
            Assert.NotEqual(0, Game.Find("buttonUI"));     // the list's filter button
            // The first interactable icon is a free card; its seq id is kept because the assign
            // and enter requests must carry it.
            var icon = popup.view.cardBoxList.icons.First(i => i.button.interactable);    // a free card of the box
            var free = icon.card.cardSeqId;
            // Another card first, taken off the middle slot once both are in.
            TapObject(popup.view.cardBoxList.icons.Last(i => i.button.interactable).button.gameObject);
            Frames(60);     // the popup takes taps again after 0.8 s
            TapObject(icon.button.gameObject);
            Frames(60);
            // Removing the middle slot moves the later card up. The free card, put in last, ends
            // in slot 1 and the last slot is emptied, which the next three checks confirm.
            TapObject(popup.view.ac[1].removeButton.gameObject);
            Sent("Event16122801.assign", "[[4," + free + "]]");
            Assert.Equal(free, popup.view.ac[1].card.cardSeqId);
            // Splitting on the label counts its occurrences: two names give three parts, minus one
            // is 2.
            Assert.Equal(2, Game.Screen().Split("unitNameUI: ").Length - 1);    // the emptied last slot shows no name
            Tap("closeButton");
            Tap("startButton");
            WaitFor<Event16122801EnterPopupAction>();
            Shows("text_FoodCount: 500");
            Tap("ConfirmButton");
            Sent("Event16122801.enter_conquest", "[[4," + free + "]]");
            // A running search is seen by its stop button showing; the wait ends early once it
            // does.
            FrameLoop.RunUntil(() => main.view.stopButton.gameObject.activeSelf, 30f);
            Assert.True(main.view.stopButton.gameObject.activeSelf, "no search runs:\n" + Game.Screen());
            // 25 of the 60 minutes are left: the boxes of places 2 and 5 are passed and drawn, that of 9 not yet.
            var boxes = main.view.Iprogress.BoxesObjs;
            // The boxes are indexed from 0, so indices 1, 4 and 8 are places 2, 5 and 9.
            Assert.True(boxes[1].activeSelf && boxes[4].activeSelf && !boxes[8].activeSelf);

            Tap("stopButton");
            WaitFor<Event16122801SuspendPopupAction>();
            Tap("ConfirmButton");
            FrameLoop.RunUntil(() => main.view.startButton.gameObject.activeSelf, 30f);
            Assert.True(main.view.startButton.gameObject.activeSelf, "the search was not suspended:\n" + Game.Screen());
            Assert.True(Server.WasCalled("Event16122801.suspend_conquest"));
            // After the search is suspended, the progress box drawn for place 2 is hidden again.
            Assert.False(boxes[1].activeSelf);
        }

        [Fact]
        public void RuinsSearchRunsOutAndShowsPrizesThenTheDeck()
        {
            var main = Open<Event16122801Action>("16122801");
            Tap("startButton");
            WaitFor<Event16122801EnterPopupAction>();
            Tap("ConfirmButton");
            // The screen asks again each minute and finds the search further on, over by the fourth minute.
            FrameLoop.Speed = 60f;
            FrameLoop.RunUntil(() => main.view.resultButton.gameObject.activeSelf, 600f);
            // Set back to 8 before the assertion can fail.
            FrameLoop.Speed = 8f;
            Assert.True(main.view.resultButton.gameObject.activeSelf, "the search did not end:\n" + Game.Screen());
            Game.Settle();
            Tap("resultButton");
            WaitFor<Event16122801ResultPrizeAction>();
            Shows("txt_FloorCount: 地下4階", "valueMoneyUI: 1,500", "quantityUI: ×30");
            // The counters have run: one tap moves on.
            Tap("nextButton");
            WaitFor<Event16122801ResultDeckAction>();
            Shows("unitName: Dana");
            // Gives the deck screen 300 frames before its next button is tapped.
            Frames(300);
            // The deck screen's second next button closes it and sends the finish request.
            TapNth("nextButton", 1);
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event16122801ResultDeckAction);
            Assert.True(Server.WasCalled("Event16122801.finish_conquest"));
            // Start again, on the floor the search reached.
            FrameLoop.RunUntil(() => main.view.startButton.gameObject.activeSelf, 30f);
            Assert.True(main.view.startButton.gameObject.activeSelf, "the finished search still shows:\n" + Game.Screen());
            // The floor shown now matches the floor the result reported, 地下4階.
            Shows("txt_Floor: 地下4階");
        }

        [Fact]
        public void RuinsSearchWithTooLittleFoodOpensTheFoodShop()
        {
            // 100 food against the 500 needed makes the confirm tap open the food shop and send no
            // enter request.
            Server.Edit(d => d["rpc"]["Event16122801.get"]["food"] = 100);
            Open<Event16122801Action>("16122801");
            Tap("startButton");
            Tap("ConfirmButton");
            WaitFor<Event16122801FoodShopAction>();
            Sent("Resource.get_shop_lineup", "[1000]");
            Shows("foodNeedCount: 500");
            Assert.False(Server.WasCalled("Event16122801.enter_conquest"));
        }

        [Fact]
        public void RuinsSearchThatEndedWhileOnMyPageGoesBack()
        {
            Running("16122801");
            LoginToMypage();
            // With no ids, no event runs any more, so the tap after login gets the out-of-period
            // message and no get request is sent.
            Running();
            Tap("EventButtonPlayer(Clone)");
            Shows("イベント期間外です。社長室に戻ります。");
            Assert.False(Server.WasCalled("Event16122801.get"));
        }

        [Fact]
        public void NewYearLuckyBagAndDedication()
        {
            // 100 stones cover the 30-stone bag bought below, whose buy args carry "30".
            Server.Edit(d => d["new_user"]["resources"]["magic"] = 100);
            Open<Event17010101Action>("17010101");
            Assert.True(Server.WasCalled("Event17010101.save_enter_log"));
            Shows("needCount: 30", "needCount: 20000");
            TapNth("detailButton", 0);
            WaitFor<Event17010101LuckybagDetailAction>();
            Shows("・福袋の衣装 x1", "・魔法石 x5");
            Tap("closeButton");
            TapNth("buyButton", 0);
            WaitFor<Event17010101LuckybagConfirmAction>();
            Tap("itemOrderButton");
            WaitFor<Event17010101LuckybagResultAction>();
            Sent("Event17010101.buy", "[1701010101,1,{\"magic\":\"30\"}]");
            // Closes the purchase result before the shrine is opened.
            Tap("button");

            Tap("dedicationButton");
            WaitFor<Event17010101DedicationAction>();
            Tap("itemOrderButton");
            Assert.True(Server.WasCalled("Event17010101.buy_temple"));
            FrameLoop.RunUntil(() => Game.OpenActions().Any(a => a is Event17010101DedicationResultAction), 60);
            WaitFor<Event17010101DedicationResultAction>();
            Shows("itemName: 大吉のお守り");
            Tap("button");
            // The effect is set only after the result popup is closed.
            Assert.True(Server.WasCalled("Event17010101.set_effect"));
        }

        [Fact]
        public void NewYearLuckyBagRulesAndARefusedPurchase()
        {
            // 20 stones are short of the 30-stone bag but enough for the 10-stone one. The buy
            // reply has result true yet error_code 2, which should still end in the purchase
            // error.
            Server.Edit(d => d["new_user"]["resources"]["magic"] = 20);
            Answer("Event17010101.buy", "{\"result\":true,\"error_code\":2}");
            Open<Event17010101Action>("17010101");
            TapNth("buyButton", 2);     // sold out
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event17010101LuckybagConfirmAction);
            TapNth("buyButton", 0);     // 30 stones, 20 held
            WaitFor<Event17010101LuckybagConfirmAction>();
            Shows("haveCount: 20");
            // The order button is shown disabled because 20 stones are held and 30 are needed.
            Assert.Contains("itemOrderButton (disabled)", Game.Screen());
            Tap("closeButton");
            TapNth("buyButton", 1);     // 10 stones
            Tap("itemOrderButton");
            Shows("購入エラー");
        }

        [Fact]
        public void NewYearHowToClosesWhenItsImageFailsToLoad()
        {
            // Takes the event's image bundle out of the list, so the how-to image fails to load.
            // First throws if the bundle is not there.
            Server.Edit(d => d["asset_bundles"].AsArray().Remove(d["asset_bundles"].AsArray().First(b => b.ToString() == "EventImages/17010101")));
            Open<Event17010101Action>("17010101");
            Tap("howToButton");
            WaitFor<Event17010101HowToAction>();
            Tap("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event17010101HowToAction);
        }

        [Fact]
        public void AliceBookShowsPageQuestsMovesByBookmarkAndShops()
        {
            Open<Event17022401Action>("17022401");
            // The book's opening runs over these frames before its bookmarks are tapped.
            Frames(700);
            Shows("EventResourceCount_text: 25", "txt_food: 100", "txt_money: 1,500");
            TapNth("enterbutton", 1);   // page 2's bookmark
            Frames(900);
            Shows("txt_food: 250", "txt_money: 1,200");
            // Moving to page 2 replaces the page 1 values instead of adding to them.
            Assert.DoesNotContain("txt_food: 100", Game.Screen());

            TapNth("enterbutton", 2);   // the shop's bookmark
            WaitFor<Event17022401ShopPopupAction>();
            Shows("goodsName: アリスのリボン", "eventPointCount: 25");
            Tap("orderButton");
            Assert.DoesNotContain("poor_price", Game.Screen());     // the points are enough
            Tap("orderButton");
            WaitFor<Event17022401ShopOrderResultAction>();
            // One item at 10 event points, out of the 25 held.
            Sent("Event17022401.buy", "[1702240101,1,{\"40070001\":\"10\"}]");
        }

        [Fact]
        public void AliceBookQuestOpensTheDeckPopup()
        {
            Open<Event17022401Action>("17022401");
            Frames(700);
            TapNth("enterButton", 0);
            WaitFor<QuestDeckPopupAction>();
            Shows("titletext: 不思議の国の入口");
            Tap("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is QuestDeckPopupAction);
        }

        [Fact]
        public void AliceBookPrologueOpensTheTalk()
        {
            Open<Event17022401Action>("17022401");
            Frames(700);
            // Closing the book brings up the prologue button after the closing frames.
            Tap("BookCloseButton");
            Frames(900);
            Tap("button_prologue");
            WaitFor<TalkAction>();
            // The enter request goes out when the talk opens; the finish request goes out only
            // after its last line.
            Assert.True(Server.WasCalled("Event17022401.prologue_enter"));
            Shows("m_characterName: アリス", "不思議の国へようこそ、社長。");
            Tap("m_clickableArea");
            // Waits up to the limit for the finish request, then settles so the talk has closed
            // before it is checked.
            FrameLoop.RunUntil(() => Server.WasCalled("Event17022401.prologue_finish"), 10);
            Game.Settle();
            Assert.DoesNotContain(Game.OpenActions(), a => a is TalkAction);
            Assert.True(Server.WasCalled("Event17022401.prologue_finish"));
        }

        [Fact]
        public void EventShopsOfSpringAutumnAndWinter()
        {
            // Three events run at once, so my page shows three event buttons.
            Running("17042801", "17111701", "17113001");
            LoginToMypage();
            // The index passed is n - 1: spring taps index 2, autumn index 1 and winter index 0.
            // Each entry also lists the item, points and exact buy args for that event.
            foreach (var shop in new[] { new { n = 3, item = "goodsName: 春の花冠", points = "eventPointCount: 40", cmd = "Event17042801.buy", args = "[1704280101,1,{\"40068001\":\"15\"}]" },
                                         new { n = 2, item = "goodsName: 紅葉の髪飾り", points = "eventPointCount: 30", cmd = "Event17111701.buy", args = "[1711170101,1,{\"40059001\":\"12\"}]" },
                                         new { n = 1, item = "goodsName: 雪の結晶", points = "eventPointCount: 18", cmd = "Event17113001.buy", args = "[1711300101,1,{\"40058001\":\"6\"}]" } })
            {
                // Each loop ends with homeButton, so every pass starts from my page again.
                WaitFor<MypageAction>();
                TapNth("EventButtonPlayer(Clone)", shop.n - 1);
                Tap("ShopButton");
                Shows(shop.item, shop.points);
                Tap("orderButton");
                Assert.DoesNotContain("poor_price", Game.Screen());     // the points are enough
                Tap("orderButton");
                Sent(shop.cmd, shop.args);
                Tap("confirmButton");
                Tap("closeButton");
                Tap("homeButton");
            }
            // Every one of the three events logged its entry.
            Assert.True(Server.WasCalled("Event17042801.save_enter_log"));
            Assert.True(Server.WasCalled("Event17111701.save_enter_log"));
            Assert.True(Server.WasCalled("Event17113001.save_enter_log"));
        }

        [Fact]
        public void HerbMachineSuppliesLevelsUpAndShips()
        {
            Open<Event17053101Action>("17053101");
            Frames(200);
            // Herbs, minutes left, maximum supply and supply level all come from the canned get
            // reply.
            Shows("herbCount_txt: 6", "time_left_min_txt: 10", "text_maxSupplyCount: 10", "supply_level_txt: 2");
            Tap("HerbChrageMaxButton");
            Assert.True(Server.WasCalled("Event17052601.add_max_fuel"));
            // Charging to the maximum uses all 6 herbs and raises the time left from 10 to 55
            // minutes.
            Shows("herbCount_txt: 0", "time_left_min_txt: 55");

            Tap("ChargeLvUpButton");
            WaitFor<Event17053101LvUpPopupAction>();
            Shows("txt_before: 2", "txt_after: 3", "txt_needDrink: 100");
            Assert.DoesNotContain("returnButton", Game.Screen());   // the complete step's button
            var lvUp = Object.FindObjectOfType<Event17053101LvUpPopupView>();
            // Neither the shortage caution nor the second title shows.
            Assert.False(lvUp.cautionText.activeSelf || lvUp.titles[1].activeSelf);   // enough drinks; the supply title only
            Tap("EnterButton");
            Sent("Event17052601.levelup", "[2]");
            // After the level-up request the popup moves to its complete step, whose return button
            // closes it.
            Assert.DoesNotContain("EnterButton", Game.Screen());    // the confirm step is gone
            Tap("returnButton");
            Tap("ProductLvUpButton");
            WaitFor<Event17053101LvUpPopupAction>();
            // The product level-up uses the same popup with its own levels, going from 3 to 4.
            Shows("txt_before: 3", "txt_after: 4");                 // product_level 3
            Tap("CancelButton");

            Tap("QuestEnterButton");
            WaitFor<Event17053101ShipmentPopupAction>();
            Shows("txt_Name: パン屋 様", "txt_need_drink: 200");
            Assert.Contains("ButtonEnter (disabled)", Game.Screen());   // 120 drinks, 200 needed
            // The first shipment needs only 50 of the 120 drinks, so its button works and opens
            // the deck choice.
            TapNth("ButtonEnter", 0);   // 50 drinks needed
            WaitFor<QuestDeckPopupAction>();
            Tap("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is QuestDeckPopupAction);
            TapNth("ButtonDetail", 0);
            Shows("txt_description: パン屋への出荷依頼", "txt_money: 800");
            Assert.DoesNotContain("txt_Name: ", Game.Screen());     // the list's rows are hidden under the detail
            Assert.DoesNotContain("ButtonDetail", Game.Screen());
            Tap("closeButton");                                     // back to the list
            Shows("txt_Name: パン屋 様", "txt_drink: 120");
            Assert.DoesNotContain("txt_name: ", Game.Screen());     // the detail's texts and prize rows are gone
            Assert.DoesNotContain("txt_money: 800", Game.Screen());
            Assert.DoesNotContain("txt_description: ", Game.Screen());

            // Choosing the quest again and starting it sends the shipment request and opens a
            // battle.
            TapNth("ButtonEnter", 0);
            WaitFor<QuestDeckPopupAction>();
            Tap("questButton");
            WaitFor<BattleAction>();
            Sent("Event17052601.shipment_quest_enter", "[17053101,1705310101,0,false,{\"food\":100},null]");
            // The first-prize result gets a longer wait, 120, than the other waits.
            WaitFor<BattleResultFirstPrizeAction>(120);
        }

        [Fact]
        public void HerbMachineSpecialCustomerTalksAndLastShipmentPaysOut()
        {
            Server.Edit(d =>
            {
                var get = d["rpc"]["Event17052601.get"];
                // A shipment result in the get reply makes entry open the item popup before the
                // main screen can be used.
                get["shipment_result"] = JsonNode.Parse("{\"prize_data\":{\"items\":[{\"item_id\":17053113,\"item_name\":\"特製ハーブティー\",\"usable_type\":0,\"image_id\":17053113,\"quantity\":2}]}}");
            });
            Open<Event17053101Action>("17053101");
            Frames(200);
            WaitFor<Event17053101ItemGetAction>();
            Shows("itemName: 特製ハーブティー", "itemCount: 2個");
            Tap("button");
            Tap("SpecialQuestCharaButton");
            WaitFor<Event17053101TalkPopupAction>();
            Shows("特別なお客様からの注文が届きました！");
            Tap("m_clickableArea");
            // The second tap ends the customer's talk, which sends the rare shipment request.
            Tap("m_clickableArea");
            Assert.True(Server.WasCalled("Event17052601.set_rare_shipment_quest"));
        }

        [Fact]
        public void HerbMachineFairyWalksAndBringsAnItem()
        {
            // is_ruka true puts the fairy on the screen next to the slimes.
            Server.Edit(d => d["rpc"]["Event17052601.get"]["is_ruka"] = true);
            Open<Event17053101Action>("17053101");
            Frames(200);
            // The last ClickButton is taken; with five of them, for example, the index is 4.
            TapNth("ClickButton", Game.Controls().Count(c => c.name == "ClickButton") - 1);   // the fairy's fields (FLY_1, FLY_2) come after the slimes'
            WaitFor<Event17053101ItemGetAction>();
            Shows("itemName: 妖精の粉");
        }

        [Fact]
        public void BakeEventFinishesBakesAndSkips()
        {
            Open<Event17072801Action>("17072801");
            Shows("text_fuel_Count: 12", "text_BakeCounter: 0");
            Tap("BaloonMessageButton");
            // Either of two hint lines may show, so the pattern accepts both.
            Assert.Matches("messageText: (炭を足すと早く焼けるよ|焼き上がったら受け取ってね)", Game.Screen());
            TapNth("bts0", 2);      // grill 3 is baked
            WaitFor<Event17072801FinishPopupAction>();
            Shows("text_ItemName_Before: 小麦粉 x5", "text_ItemName_After: 焼きたてパン x2");
            // The request numbers grills from 1, so the grill at index 2 is sent as 3.
            Sent("Event16072901.finish_baked", "[3]");
            Tap("ItemConfirmButton");

            TapNth("bts0", 0);      // grill 1 is empty
            WaitFor<Event17072801ItemPopupAction>();
            // Picks the first item; 8 are held and 5 are needed per bake.
            TapNth("button", 0);
            Shows("text_have: 8", "text_need: 5");
            Tap("bakeButton");
            Tap("confirmButton");
            // Grill 1, the chosen item and the held count 8 make up the request.
            Sent("Event16072901.set_grill_item", "[1,17072811,8]");
            // Lets the baking start before the next grill is tapped.
            Frames(500);

            TapNth("bts0", 1);      // grill 2 is baking
            WaitFor<Event17072801SkipConfirmPopupAction>();
            // The skip can cost 3 stones or use one of the 2 held skip items; the item path is
            // taken.
            Shows("needCount_Stone: 3", "haveCount_Item: 2");
            Tap("ItemConfirm");
            Sent("Event16072901.skip_bake_use_item", "[2]");
            // A skipped bake ends at once in the finish popup.
            WaitFor<Event17072801FinishPopupAction>();
        }

        [Fact]
        public void BakeEventWithoutHintsIgnoresTheBalloonTap()
        {
            // With an empty hint list the balloon tap should do nothing, and the screen stays on
            // the main view.
            Server.Edit(d => d["rpc"]["Event16072901.get"]["hint_message"] = new JsonArray());
            Open<Event17072801Action>("17072801");
            Tap("BaloonMessageButton");
            Shows("text_fuel_Count: 12");
        }

        [Fact]
        public void BakeEventFuelStoneGrillAndLockedGrill()
        {
            Server.Edit(d => d["new_user"]["resources"]["magic"] = 5);
            Open<Event17072801Action>("17072801");
            Tap("HowToButton");     // the how-to image is in the event-image cache
            WaitFor<HowToPopupAction>();
            Tap("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is HowToPopupAction);
            // Grill 5 is locked until 10 bakes; the first tap shows the hint and a second tap
            // closes it.
            TapNth("bts0", 4);      // grill 5 opens after 10 bakes
            Shows("needCount: 10");
            TapNth("bts0", 4);      // again: the hint closes
            Assert.DoesNotContain("needCount:", Game.Screen());
            TapNth("bts0", 6);      // the stone grill
            WaitFor<Event17072801StoneBakeConfirmPopupAction>();
            // One stone of the 5 held is needed for the stone grill at index 6, sent as grill 7.
            Shows("text_haveCount: 5", "text_needCount: 1");
            Tap("confirmButton");
            Sent("Event16072901.set_grill_magic_stone", "[7]");
            Frames(500);
            Tap("AddFuel_Button");  // the fire is out until fuel goes in
            Sent("Event16072901.add_fuel", "[1]");
            // Adding fuel uses one held fuel item, so the count goes from 12 to 11.
            Shows("text_fuel_Count: 11");
        }

        [Fact]
        public void AnniversaryTalkGiftDetailAndVote()
        {
            // Entering this event opens the talk popup first, so Open waits for that type instead
            // of the main action.
            Open<Event17083101TalkPopupAction>("17083101");
            Shows("WindowName: Alice", "3周年ありがとう！");
            Tap("m_clickableArea");
            Tap("m_clickableArea");
            WaitFor<Event17083101ItemGetAction>();
            Assert.True(Server.WasCalled("Event17083101.message_finish"));
            Shows("titleText: Aliceからアイテムをもらいました", "itemName: 記念メダル");
            Tap("button");
            Tap("detailButton");
            WaitFor<Event17083101DetailAction>();
            Tap("closeButton");
            Tap("voteButton");
            var web = Object.FindObjectOfType<WebViewObject>();
            Assert.NotNull(web);
            // The vote page is opened in a web view whose URL carries the canned user's id.
            Assert.Contains("/vote?user_id=100001", web.url);
        }

        [Fact]
        public void AliceBookClosesWithOneTapEachTime()
        {
            Open<Event17022401Action>("17022401");
            Frames(700);
            Tap("BookCloseButton");
            Frames(900);
            // Closing the book disables its close button.
            Assert.Contains("BookCloseButton (disabled)", Game.Screen());
            TapNth("enterbutton", 0);   // page 1's bookmark
            Frames(900);
            // Opening a page through a bookmark enables the close button again, and one tap closes
            // the book each time.
            Tap("BookCloseButton");
            Frames(900);
            Assert.Contains("BookCloseButton (disabled)", Game.Screen());
        }

        [Fact]
        public void BakeEventItemFinishShowsOnlyTheItemWindowsButton()
        {
            Open<Event17072801Action>("17072801");
            TapNth("bts0", 2);      // grill 3 is baked
            WaitFor<Event17072801FinishPopupAction>();
            // An item-baked finish shows neither the plain confirm nor the stone confirm button,
            // only the item one.
            Assert.Equal(0, Game.Find("confirmButton"));
            Assert.Equal(0, Game.Find("StoneConfirmButton"));
            Tap("ItemConfirmButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event17072801FinishPopupAction);
        }
    }
}
