// Event jobs of 2015 to mid 2016: each event runs only in its own test (the user status's events and
// event_swf), opens from my page's event button and is played through its main screen and buttons.
using System.Linq;
using System.Text.Json.Nodes;
using Brirezo.Views;
using Headless;
using UnityEngine;
using Xunit;

namespace Brirezo.Tests
{
    /// <summary>
    /// Each test puts its server answers in place with Server.Edit before the event opens. It then
    /// drives the screens by tapping controls by name or by object, and checks two things: the text
    /// dump from Game.Screen and the RPC requests recorded in Server.Requests.
    /// </summary>
    public class EventsATests : GameTest
    {
        /// <summary>
        /// The fixture goes straight to GameTest. This class keeps no fields, so tests share
        /// nothing through it.
        /// </summary>
        public EventsATests(ServerFixture f) : base(f) { }

        /// <summary>Runs this event for the player, logs in and taps its button on my page.</summary>
        T OpenEvent<T>(string id, int magic = 0) where T : Core.Action
        {
            // Running has to come before LoginToMypage. NoEventButtonWhileNoEventRuns shows that
            // when Running gets no id, my page has no event button to tap.
            Running(id);
            LoginToMypage();
            // The new account's resources are set on creation; the next answer carries these.
            Server.Edit(d => d["user"]["resources"]["magic"] = magic);
            // The event button is found by the name of its instantiated prefab, including the
            // "(Clone)" suffix.
            Tap("EventButtonPlayer(Clone)");
            // The action that comes back lets a test reach the event's view, such as
            // valentine.view.press or main.view.startButton.
            return WaitFor<T>();
        }

        /// <summary>
        /// Each line is matched as a substring of one screen dump, in order, and the first one
        /// missing fails with the whole dump. Because it is a substring match, "price: 30" would
        /// also pass if the screen showed "price: 300".
        /// </summary>
        static void See(params string[] lines)
        {
            // The screen is read once and See never waits, so callers reach the state they want
            // with WaitFor or Wait first.
            var screen = Game.Screen();
            foreach (var line in lines) Assert.True(screen.Contains(line), line + " is not on the screen:\n" + screen);
        }

        /// <summary>
        /// This taps a control by name, but only inside the newest open action of type TAction.
        /// Names such as orderButton, closeButton and nextButton appear in several screens that are
        /// open at once, and plain Tap would not tell them apart.
        /// </summary>
        static void TapIn<TAction>(string name) where TAction : Core.Action
        {
            // Last throws if no action of this type is open, so calling TapIn before the popup has
            // appeared fails at this line.
            var root = Game.OpenActions().OfType<TAction>().Last().gameObject;
            var controls = Game.Controls();
            // FindIndex gives -1 when no control matches, which makes n 0. Otherwise the +1 turns
            // the 0-based list position into the 1-based number Game.Click takes. For example, a
            // match at position 2 gives n = 3.
            int n = controls.FindIndex(c => c.name == name && c.transform.IsChildOf(root.transform)) + 1;
            // The tests treat 0 as absent, the same way Game.Find is checked against 0 below.
            Assert.True(n > 0, name + " is not in " + typeof(TAction).Name + ":\n" + Game.Screen());
            // Game.Click reports whether the click went through, and that result is asserted.
            Assert.True(Game.Click(n));
            // The game is settled before returning, as in Wait, so the caller's next check sees
            // the screen after the tap.
            Game.Settle();
        }

        /// <summary>
        /// This polls done for up to the 30f limit and then asserts done once more. A timeout
        /// therefore fails with the caller's text and the screen dump, even though the result of
        /// RunUntil itself is not used.
        /// </summary>
        void Wait(System.Func<bool> done, string what)
        {
            FrameLoop.RunUntil(done, 30f);
            // done is called again here because FrameLoop.RunUntil returns no value that the test
            // reads.
            Assert.True(done(), what + "; screen:\n" + Game.Screen());
            Game.Settle();
        }

        [Fact]
        public void SummerFes2015TradesAnItemForMarbles()
        {
            OpenEvent<SummerFes2015Action>("15073101");
            // The event's get request is checked right after opening, before any button is tapped.
            Assert.True(Server.WasCalled("Event15073101.get"));
            Tap("tradeButton");
            WaitFor<SummerFes2015TradeAction>();
            // The trade screen reads its goods, price and marble count from the fixture's answer.
            See("goodsName: Summer Ticket", "price: 30", "mableQuantity: 120");
            // orderButton appears on both the trade screen and the confirm screen, so each tap is
            // scoped with TapIn.
            TapIn<SummerFes2015TradeAction>("orderButton");
            WaitFor<SummerFes2015TradeConfirmAction>();
            See("itemName: Summer Ticket", "description: A ticket for the summer quest.");
            TapIn<SummerFes2015TradeConfirmAction>("orderButton");
            WaitFor<SummerFes2015TradeResultAction>();
            // Single throws if buy was sent zero times or more than once, so a second purchase
            // fails the test.
            var buy = Server.Requests.Single(r => r.Command == "Event15073101.buy");
            // The first argument carries the goods id. The third argument maps the currency to the
            // amount paid, here marble 30, which is the same number as the "price: 30" shown.
            Assert.Equal("7301", buy.Args[0].ToString());
            Assert.Equal("30", buy.Args[2]["marble"].ToString());
        }

        [Fact]
        public void SummerFes2015FirstVisitRaisesTheLevelAndShowsTheHowTo()
        {
            // With event_level set to 0, opening the event sends levelup and shows the how-to.
            Server.Edit(d => d["rpc"]["Event15073101.get"]["event_level"] = 0);
            OpenEvent<SummerFes2015Action>("15073101");
            Assert.True(Server.WasCalled("Event15073101.levelup"));
            WaitFor<SummerFes2015HowtoAction>();
            TapIn<SummerFes2015HowtoAction>("closeButton");
            // Closing the how-to must take its action out of the open actions, not just hide it.
            Assert.DoesNotContain(Game.OpenActions(), a => a is SummerFes2015HowtoAction);
            // The header's home button is the top's home button: it leads to my page.
            TapObject(Object.FindObjectOfType<SummerFes2015View>().header.homeButton.gameObject);
            // Here WaitFor gets a 5f limit instead of being left to its default.
            WaitFor<MypageAction>(5f);
        }

        [Fact]
        public void SummerFes2015ShootingSendsTheChosenBowAndTarget()
        {
            OpenEvent<SummerFes2015Action>("15073101");
            Tap("shootingButton");
            var shooting = WaitFor<SummerFes2015ShootingActioin>();
            See("glassQuantity: 45");
            // The bow is chosen before the target. The target tap is what sends the shot.
            Tap("shortBowButton");
            // The target's button is the one under its image.
            TapObject(shooting.view.centerImage.GetComponentInChildren<UnityEngine.UI.Button>().gameObject);
            // The play request goes out after the target tap and not at once, so the test waits
            // for it.
            Wait(() => Server.WasCalled("Event15073101.play"), "no shot was sent");
            // The whole argument list is compared as JSON, so the order of both choices is fixed:
            // the short bow and the centre target must give [1,0].
            Assert.Equal("[1,0]", Server.Requests.Single(r => r.Command == "Event15073101.play").Args.ToJsonString());
            WaitFor<ShootingSuccessAction>();
            See("itemName: Goldfish", "quantity: 2");
            TapIn<ShootingSuccessAction>("confirmButton");
            // After the success popup is confirmed, the shooting screen's top button must be
            // usable again.
            Assert.True(shooting.view.topButton.interactable);
        }

        [Fact]
        public void SummerFes2015MissedShotShowsTheMissPopup()
        {
            // Setting result to false turns the play answer into a miss.
            Server.Edit(d => d["rpc"]["Event15073101.play"]["result"] = false);
            OpenEvent<SummerFes2015Action>("15073101");
            Tap("shootingButton");
            var shooting = WaitFor<SummerFes2015ShootingActioin>();
            Tap("oowashiBowButton");
            // IndexOf gives -1 if the left target's button is not among the controls. The +1 then
            // clicks number 0, and the assert on Click's result catches it.
            Assert.True(Game.Click(Game.Controls().IndexOf(shooting.view.leftImage.GetComponentInChildren<UnityEngine.UI.Button>().gameObject) + 1));
            WaitFor<ShootingFalseAction>();
            // A miss must open only the miss popup, not the success popup as well.
            Assert.DoesNotContain(Game.OpenActions(), a => a is ShootingSuccessAction);
        }

        [Fact]
        public void HalloweenMakesTheRecommendedMix()
        {
            OpenEvent<Event2015HalloweenAction>("15102301");
            // The three held counts are 12, 7 and 3. Each mix needs 60 points, and 240 points are
            // held in total.
            See("m_hasQuantityIndicator: 12", "m_hasQuantityIndicator: 7", "m_hasQuantityIndicator: 3", "needPointIndicator: 60", "totalPointIndicator: 240");
            // setButton fills in the recommended mix and makeButton sends it. Both are plain taps
            // because neither name is shared with an open popup.
            Tap("setButton");
            Tap("makeButton");
            // The first argument maps item ids to the count of each used. The recommended mix is
            // 2, 1 and 1.
            var make = Server.Requests.Single(r => r.Command == "Event15102301.make").Args[0];
            Assert.Equal("2", make["40092001"].ToString());
            Assert.Equal("1", make["40092002"].ToString());
            Assert.Equal("1", make["40092003"].ToString());
            // The animation action is checked right after the tap, before the result is waited
            // for. This pins that the animation opens first.
            Assert.Contains(Game.OpenActions(), a => a is Event2015HalloweenAnimationAction);
            WaitFor<Event2015HalloweenResultAction>();
            See("pointText: 15", "descriptionText: A pie baked from pumpkins.");
            TapIn<Event2015HalloweenResultAction>("confirmButton");
            // After confirming, the first item drops from 12 to 10 (the 2 that were used), and the
            // total goes from 240 to 255 (the 15 points that were earned).
            See("m_hasQuantityIndicator: 10", "totalPointIndicator: 255");
            WaitFor<Event2015HalloweenRewardAction>();
            See("descriptionText: A lantern for reaching the point.");
        }

        [Fact]
        public void XmasDrawsFiveErudoraidoAndShowsTheGift()
        {
            OpenEvent<Event2015XmasAction>("15121101");
            // 64 draws are held before drawing.
            See("haveCount: 64");
            Tap("fiveButton");
            WaitFor<Event2015XmasErudoraidoUseAction>();
            See("itemCount: 5個");
            TapIn<Event2015XmasErudoraidoUseAction>("button");
            WaitFor<Event2015XmasGiftOneAction>();
            // Five draws send [0], while the fifty-draw test sends [1].
            Assert.Equal("[0]", Server.Requests.Single(r => r.Command == "Event15121101.buy").Args.ToJsonString());
            // The held count falls from 64 to 59, which is the five draws spent.
            See("itemName: Candy Cane", "itemCount: 3個", "haveCount: 59");
        }

        [Fact]
        public void XmasFiftyDrawsThatGrowTheTreeShowTheBlessing()
        {
            // A growth answer with is_levelup true adds the blessing popup after the gift list,
            // and its levelup_message is the text shown there.
            Server.Edit(d => d["rpc"]["Event15121101.buy"]["growth"] = new JsonObject { ["is_levelup"] = true, ["level"] = 4, ["levelup_message"] = "The tree grew!" });
            OpenEvent<Event2015XmasAction>("15121101");
            Tap("fiftyButton");
            WaitFor<Event2015XmasErudoraidoUseAction>();
            See("itemCount: 50個");
            TapIn<Event2015XmasErudoraidoUseAction>("button");
            // Fifty draws open the ten-gift popup instead of the one-gift popup.
            WaitFor<Event2015XmasGiftTenAction>();
            See("itemNames0: Candy Cane", "itemCounts0: 3個");
            Assert.Equal("[1]", Server.Requests.Single(r => r.Command == "Event15121101.buy").Args.ToJsonString());
            TapIn<Event2015XmasGiftTenAction>("button");
            WaitFor<Event2015XmasBressAction>();
            See("message: The tree grew!");
            TapIn<Event2015XmasBressAction>("button");
            // Closing the blessing fetches the tree again. A count of 2 is the get at opening plus
            // this refresh.
            Wait(() => Server.Requests.Count(r => r.Command == "Event15121101.get") == 2, "the tree was not fetched again");
        }

        [Fact]
        public void XmasOpensTheTreePresent()
        {
            var xmas = OpenEvent<Event2015XmasAction>("15121101");
            // The present is clicked by its position in the control list, plus one for the 1-based
            // numbering Click uses.
            Assert.True(Game.Click(Game.Controls().IndexOf(xmas.view.treePresents.present.gameObject) + 1));
            WaitFor<Event2015XmasPresentAction>();
            Assert.True(Server.WasCalled("Event15121101.get_tree_present"));
            See("itemName: Star Ornament", "itemCount: 2個");
            TapIn<Event2015XmasPresentAction>("button");
            // As with the blessing, closing the present popup refreshes the main screen with a
            // second get.
            Wait(() => Server.Requests.Count(r => r.Command == "Event15121101.get") == 2, "the tree was not fetched again");
        }

        [Fact]
        public void XmasGivesAPresentToAGirl()
        {
            OpenEvent<Event2015XmasAction>("15121101");
            Tap("girlPresentButton");
            var girls = WaitFor<Event2015XmasGirlPresentAction>();
            See("presentCount: 2", "charaName: Alice");
            Tap("buttonUI");                  // the filter; deciding writes the choice back on the one filter button
            WaitFor<CardFilterPopupAction>();
            Tap("decideButton");
            // GetComponentsInChildren(true) also finds inactive objects. Assert.Single then
            // requires exactly one FilterButton in the list, and it must be filterButtonUI itself,
            // so deciding the filter has not added a second one.
            Assert.Same(girls.view.cardBoxList.filterButtonUI, Assert.Single(girls.view.cardBoxList.GetComponentsInChildren<Components.FilterButton>(true)));
            Tap("presentButton");
            var confirm = WaitFor<Event2015XmasGirlPresentConfirmAction>();
            // The confirm's control is simply named "button", so it is clicked through its view's
            // field instead.
            Assert.True(Game.Click(Game.Controls().IndexOf(confirm.view.button.gameObject) + 1));
            WaitFor<Event2015XmasAnimationAction>();
            // The thank-you text shows up some frames after the animation opens. RunUntil only
            // waits for it, and See makes the assert.
            FrameLoop.RunUntil(() => Game.Screen().Contains("text: Thank you for the present!"), 30f);
            See("text: Thank you for the present!");
            // send_present carries the id of the girl the present went to.
            Assert.Equal("[10100101]", Server.Requests.Single(r => r.Command == "Event15121101.send_present").Args.ToJsonString());
        }

        [Fact]
        public void XmasSortedByNameListsBothGirlsOfTheSameName()
        {
            // A second card named Alice is added, with its own card_id and card_no, so that two
            // entries share a name.
            Server.Edit(d => d["rpc"]["Event15121101.get_send_card_list"]["card_list"].AsArray().Add(new JsonObject { ["card_id"] = 10100102, ["card_name"] = "Alice", ["card_no"] = 2, ["job_id"] = 101, ["base_job_rank"] = 4, ["is_send"] = false }));
            OpenEvent<Event2015XmasAction>("15121101");
            Tap("girlPresentButton");
            var girls = WaitFor<Event2015XmasGirlPresentAction>();
            Tap("buttonUI");
            WaitFor<CardFilterPopupAction>();
            Tap("cardNameSort");
            Tap("decideButton");
            // Only active icons count as shown. The ids are ordered before comparing, so the test
            // checks that both appear but not their order under the name sort.
            var shown = girls.view.cardBoxList.icons.Where(i => i.gameObject.activeSelf).Select(i => (int)i.card["card_id"]);
            Assert.Equal(new[] { 10100101, 10100102 }, shown.OrderBy(id => id));
        }

        [Fact]
        public void NewYearBuysALuckyBagWithMagic()
        {
            OpenEvent<Event2016NewYearAction>("16010101", magic: 500);
            Tap("buyButton");
            WaitFor<Event2016NewYearLuckybackConfirmAction>();
            // 300 is needed and 500 is held, so the order is allowed.
            See("itemName: Lucky Bag", "needCount: 300", "haveCount: 500");
            TapIn<Event2016NewYearLuckybackConfirmAction>("itemOrderButton");
            WaitFor<Event2016NewYearLuckybackResultAction>();
            // The first argument of buy is the same 1601 that the detail test sends to
            // get_lineup_goods_name_list.
            Assert.Equal("1601", Server.Requests.Single(r => r.Command == "Event16010101.buy").Args[0].ToString());
            See("Omamori x2");
        }

        [Fact]
        public void NewYearLuckyBagDetailListsTheGoods()
        {
            OpenEvent<Event2016NewYearAction>("16010101");
            Tap("detailButton");
            WaitFor<Event2016NewYearLuckybackDetailAction>();
            Assert.Equal("[1601]", Server.Requests.Single(r => r.Command == "Event16010101.get_lineup_goods_name_list").Args.ToJsonString());
            See("itemName: Lucky Bag", "Omamori x2", "Lucky Arrow x1");
            TapIn<Event2016NewYearLuckybackDetailAction>("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event2016NewYearLuckybackDetailAction);
        }

        [Fact]
        public void NewYearLuckyBagShortOfMagicOffersTheMagicShop()
        {
            // With only 100 magic held, the confirm must leave out its order button and offer the
            // stone shop.
            OpenEvent<Event2016NewYearAction>("16010101", magic: 100);
            Tap("buyButton");
            WaitFor<Event2016NewYearLuckybackConfirmAction>();
            See("haveCount: 100");
            // A Find result of 0 means the order button is not on the screen.
            Assert.Equal(0, Game.Find("itemOrderButton"));
            // The platform's stone shop opens and closes back onto the confirm.
            Tap("spOrderButton");
            WaitFor<MagicShopAction_Google>();
            TapIn<MagicShopAction_Google>("closeButton");
            // Closing the shop must bring the confirm back as the top action. The held count stays
            // at 100 because nothing was bought.
            Assert.IsType<Event2016NewYearLuckybackConfirmAction>(Game.OpenActions().Last());
            See("haveCount: 100");
        }

        [Fact]
        public void NewYearHowToRaisesTheEventLevel()
        {
            OpenEvent<Event2016NewYearAction>("16010101");
            Tap("howToButton");
            WaitFor<Event2016NewYearHowToAction>();
            // levelup is sent when the how-to opens, not when it closes.
            Assert.True(Server.WasCalled("Event16010101.levelup"));
            TapIn<Event2016NewYearHowToAction>("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event2016NewYearHowToAction);
        }

        [Fact]
        public void NewYearTradesMochiForAnItem()
        {
            OpenEvent<Event2016NewYearAction>("16010101");
            Tap("tradeButton");
            WaitFor<Event2016NewYearTradeAction>();
            // The trade screen shows 25 mochi, 2 tickets and the goods.
            See("mochiCount: 25", "ticketCount: 2", "goodsName: Kagami Mochi");
            TapIn<Event2016NewYearTradeAction>("orderButton");
            WaitFor<Event2016NewYearTradeOrderConfirmAction>();
            TapIn<Event2016NewYearTradeOrderConfirmAction>("orderButton");
            WaitFor<Event2016NewYearTradeOrderResultAction>();
            var trade = Server.Requests.Single(r => r.Command == "Event16010101.trade");
            // The first argument of trade is the goods id, and the third maps migarami to 5.
            Assert.Equal("1611", trade.Args[0].ToString());
            Assert.Equal("5", trade.Args[2]["migarami"].ToString());
        }

        [Fact]
        public void NewYearDedicationPaysMoneyAtTheTemple()
        {
            OpenEvent<Event2016NewYearAction>("16010101");
            Tap("dedicationButton");
            WaitFor<Event2016NewYearDedicationAction>();
            TapIn<Event2016NewYearDedicationAction>("button");
            WaitFor<Event2016NewYearDedicationResultAction>();
            // The dedication sends buy_temple with 1621 as its first argument.
            Assert.Equal("1621", Server.Requests.Single(r => r.Command == "Event16010101.buy_temple").Args[0].ToString());
            See("itemName: Lucky Arrow", "detail: An arrow that wards off evil.");
            TapIn<Event2016NewYearDedicationResultAction>("button");
            // Confirming the result sends set_effect and closes both the result and the animation.
            Assert.True(Server.WasCalled("Event16010101.set_effect"));
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event2016NewYearDedicationResultAction || a is Event2016NewYearAnimationAction);
        }

        [Fact]
        public void ValentineTradesChocolateForAnItem()
        {
            OpenEvent<Event2016ValentineAction>("16012901");
            // The main screen shows 8 cacao before anything is spent.
            See("cacaoCount: 8");
            Tap("tradeButton");
            WaitFor<Event2016ValentineTradeAction>();
            // Prices are shown with a thousands separator ("1,000"), while the buy request below
            // carries 1000 as a plain number.
            See("goodsName: Choco Cake", "price: 1,000", "price: 5,000", "chocoCount: 1250");
            TapIn<Event2016ValentineTradeAction>("orderButton");
            WaitFor<Event2016ValentineTradeOrderConfirmAction>();
            TapIn<Event2016ValentineTradeOrderConfirmAction>("orderButton");
            WaitFor<Event2016ValentineTradeOrderResultAction>();
            Assert.Equal("[2901,1000]", Server.Requests.Single(r => r.Command == "Event16012901.buy").Args.ToJsonString());
        }

        [Fact]
        public void ValentineMaxFuelMakesChocolate()
        {
            OpenEvent<Event2016ValentineAction>("16012901");
            Tap("maxButton");
            Wait(() => Server.WasCalled("Event16012901.add_max_fuel"), "no fuel was added");
            // The max button spends all 8 cacao, leaving 0 and a product level of 4.
            See("productLevel: 4", "cacaoCount: 0");
            // The digits are joined from the active number objects only, so hidden leading places
            // add nothing. Four active digits 1, 3, 0 and 0 give "1300".
            Assert.Equal("1300", string.Concat(Game.OpenActions().OfType<Event2016ValentineAction>().Single().view.choco.numbers.Where(n => n.gameObject.activeSelf).Select(n => n.selectedKey)));
        }

        [Fact]
        public void ValentineLongPressSpendsCacao()
        {
            var valentine = OpenEvent<Event2016ValentineAction>("16012901");
            var press = valentine.view.press.gameObject;
            // The same PointerEventData is used for the down and the up, so the release belongs to
            // the same press.
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            UnityEngine.EventSystems.ExecuteEvents.Execute(press, data, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            // The condition is never true, so this holds the press for the whole limit before
            // releasing.
            FrameLoop.RunUntil(() => false, 1f);
            UnityEngine.EventSystems.ExecuteEvents.Execute(press, data, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
            Wait(() => Server.WasCalled("Event16012901.add_fuel"), "no cacao was spent");
            // The amount of fuel sent only has to be positive. Its exact value is not pinned.
            Assert.True(int.Parse(Server.Requests.Single(r => r.Command == "Event16012901.add_fuel").Args[0].ToString()) > 0);
            // The held cacao goes from 8 to 3, so 5 were spent during the hold.
            See("cacaoCount: 3");
        }

        [Fact]
        public void FirstAnniversaryOrdersAnItemWithMagic()
        {
            OpenEvent<FirstAnniversaryAction>("15090101", magic: 500);
            // Both goods and their magic prices, 50 and 120, are shown.
            See("itemName: Anniversary Set", "magicCount: x50", "itemName: Anniversary Costume", "magicCount: x120");
            TapIn<FirstAnniversaryAction>("orderButton");
            WaitFor<FirstAnniversaryOrderMagicConfirmAction>();
            See("purchaseNeedMagicCount: 50");
            // 500 magic is held and only 50 is needed.
            Assert.DoesNotContain("poorNeedMagicCount", Game.Screen());     // the magic is enough
            TapIn<FirstAnniversaryOrderMagicConfirmAction>("orderButton");
            WaitFor<FirstAnniversaryOrderResultAction>();
            var buy = Server.Requests.Single(r => r.Command == "Event15090101.buy");
            Assert.Equal("9001", buy.Args[0].ToString());
            // The third argument of buy maps magic to the 50 paid.
            Assert.Equal("50", buy.Args[2]["magic"].ToString());
        }

        [Fact]
        public void FirstAnniversaryAnsweredWithAnErrorGoesBackToMyPage()
        {
            // An error answer to get_lineup stops the event from opening. OpenEvent's WaitFor is
            // therefore not used, and the steps are written out.
            Server.Edit(d => d["rpc"]["Event15090101.get_lineup"] = new JsonObject { ["error"] = "event_id" });
            Running("15090101");
            // The my page action from login is kept so that a new one can be told apart from it.
            var mypage = LoginToMypage();
            Tap("EventButtonPlayer(Clone)");
            // Passing means a different MypageAction opened. The old one alone is not enough.
            FrameLoop.RunUntil(() => Game.OpenActions().OfType<MypageAction>().Any(a => a != mypage), 30f);
            Assert.Contains(Game.OpenActions(), a => a is MypageAction && a != mypage);
        }

        [Fact]
        public void FirstAnniversaryShowsTheDetailAndOpensTheVote()
        {
            OpenEvent<FirstAnniversaryAction>("15090101");
            Tap("detailButton");
            WaitFor<FirstAnniversaryDetailAction>();
            TapIn<FirstAnniversaryDetailAction>("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is FirstAnniversaryDetailAction);
            Tap("popularityButton");
            // The vote opens in a WebViewObject, whose url is the last page it was told to load.
            var web = Object.FindObjectOfType<WebViewObject>();
            Assert.NotNull(web);
            // The address must carry the player's user id and a session_id parameter.
            Assert.Contains("/vote/?user_id=100001&session_id=", web.url);
        }

        [Fact]
        public void Event16042201ShowsItsPointsAndOpensTheShop()
        {
            OpenEvent<Event16042201Action>("16042201");
            // Entering the event sends save_enter_log.
            Assert.True(Server.WasCalled("Event16042201.save_enter_log"));
            // 330 points are held, which is enough for the price of 100 below.
            See("eventPointCount: 330");
            Assert.Equal(0, Game.Find("tapArea"));    // the clear popup waits for the event's end
            Tap("ShopButton");
            WaitFor<Event16042201ShopPopupAction>();
            Assert.True(Server.WasCalled("Event16042201.get_lineup"));
            See("goodsName: Magic Chalk");
            TapIn<Event16042201ShopPopupAction>("orderButton");
            WaitFor<Event16042201ShopOrderEventPointConfirmAction>();
            See("price: 100");
            // The poor_price text must not show, because 330 covers 100.
            Assert.DoesNotContain("poor_price", Game.Screen());     // the points are enough
            TapIn<Event16042201ShopOrderEventPointConfirmAction>("orderButton");
            WaitFor<Event16042201ShopOrderResultAction>();
            var buy = Server.Requests.Single(r => r.Command == "Event16042201.buy");
            Assert.Equal("4201", buy.Args[0].ToString());
            // This shop's third argument is keyed by an item id instead of a currency name, with
            // 100 as the amount.
            Assert.Equal("100", buy.Args[2]["40085011"].ToString());
            TapIn<Event16042201ShopOrderResultAction>("confirmButton");
            // Closing the shop after the result reloads the map, and a second get counts as that
            // reload.
            TapIn<Event16042201ShopPopupAction>("backButton");
            Wait(() => Server.Requests.Count(r => r.Command == "Event16042201.get") == 2, "the map was not reloaded");
        }

        [Fact]
        public void Event16042201TalksInARoomAndShowsTheHowTo()
        {
            OpenEvent<Event16042201Action>("16042201");
            // bts0 is the first room button, and it asks is_message with [1].
            Tap("bts0");
            WaitFor<Event16042201_TalkPopupAction>();
            Assert.Equal("[1]", Server.Requests.Single(r => r.Command == "Event16042201.is_message").Args.ToJsonString());
            // The message only shows some frames after the popup opens, so the test waits before
            // See.
            FrameLoop.RunUntil(() => Game.Screen().Contains("MessageText: Welcome to the magic school."), 30f);
            See("CharaNametext: Alice", "MessageText: Welcome to the magic school.");
            TapIn<Event16042201_TalkPopupAction>("closeButton");
            Tap("HowToButton");
            WaitFor<Event16042201HowToPopupAction>();
        }

        [Fact]
        public void Event16042201FirstVisitShowsTheHowToThenTheNewQuest()
        {
            // Both flags are set together so that the order can be checked: the how-to must come
            // first, and the new-quest effect only after it closes.
            Server.Edit(d => { d["rpc"]["Event16042201.get"]["is_first_access"] = true; d["rpc"]["Event16042201.get"]["is_add_quest"] = true; });
            OpenEvent<Event16042201Action>("16042201");
            WaitFor<Event16042201HowToPopupAction>();
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event16042201_EF1_PopupAction);
            TapIn<Event16042201HowToPopupAction>("closeButton");
            WaitFor<Event16042201_EF1_PopupAction>();
            // The new-quest effect has no close tap here. The test waits for it to go away by
            // itself.
            Wait(() => !Game.OpenActions().Any(a => a is Event16042201_EF1_PopupAction), "the new-quest effect did not close itself");
        }

        [Fact]
        public void Event16042201ShowsTheClearRewardOnceComplete()
        {
            // A complete object in the get answer adds the clear effect and its reward.
            Server.Edit(d => d["rpc"]["Event16042201.get"]["complete"] = new JsonObject { ["item_name"] = "Crystal Wand", ["description"] = "The school is repaired.", ["quantity"] = 1, ["image_id"] = 4202 });
            OpenEvent<Event16042201Action>("16042201");
            // The tap area answers once the effect's text has run.
            Wait(() => Game.Screen().Contains("よろしくお願いいたします！"), "the effect's text");
            Tap("tapArea");
            WaitFor<Event16042201ClearResultPopupAction>();
            See("itemName: Crystal Wand", "description_text: The school is repaired.");
            TapIn<Event16042201ClearResultPopupAction>("confirmButton");
            Assert.DoesNotContain("よろしくお願いいたします！", Game.Screen());    // the effect's text went with it
        }

        [Fact]
        public void Event16052701AssignsACardAndEntersTheRuins()
        {
            var main = OpenEvent<Event16052701Action>("16052701");
            // The screen shows floor 4 and a need of 120 food.
            See("txt_Floor: 4", "txt_NeedFoods: 120");
            Tap("AssignButton");
            var popup = WaitFor<Event16052701AssignPopupAction>();
            Assert.True(Server.WasCalled("CardBox.get_cards_all"));
            // A result other than 0 means the filter button is on the screen.
            Assert.NotEqual(0, Game.Find("buttonUI"));     // the list's filter button
            // Dana (4) is assigned already; a free card of the box joins the team.
            var icon = popup.view.cardBoxList.icons.First(i => i.button.interactable);
            // The sequence id is kept so it can be compared with the filled slot and with both
            // requests.
            var seq = icon.card.cardSeqId;
            TapObject(icon.button.gameObject);
            // The tapped card goes into slot 1, not slot 0.
            Wait(() => popup.view.ac[1].card != null, "the assigned card did not fill a slot");
            Assert.Equal(seq, popup.view.ac[1].card.cardSeqId);
            // The assign request must be exactly one pair, with the tapped card's sequence id
            // second.
            Assert.Equal("[[4," + seq + "]]", Server.Requests.Single(r => r.Command == "Event16052701.assign").Args.ToJsonString());
            // A remove empties the slot: the card's name, level, icon and badge leave with it.
            Wait(() => !popup.m_isButtonClick, "the popup stayed locked");
            TapObject(popup.view.ac[1].removeButton.gameObject);
            Wait(() => popup.view.ac[1].empty, "the slot was not emptied");
            // Erin Lv7 was the card taken out.
            Assert.False(Game.Screen().Contains("unitNameUI: Erin") || Game.Screen().Contains("m_lvText: 7"), Game.Screen());
            // Every emptied part must be inactive in the hierarchy, not just its own object.
            Assert.DoesNotContain(new[] { popup.view.ac[1].status.gameObject, popup.view.ac[1].charaIcon.gameObject, popup.view.ac[1].badgeIcon }, g => g.activeInHierarchy);
            Wait(() => !popup.m_isButtonClick, "the popup stayed locked");
            // The same icon is tapped once more, so the card goes back into the empty slot.
            TapObject(icon.button.gameObject);
            Wait(() => popup.view.ac[1].card != null, "the card did not fill the slot again");
            TapIn<Event16052701AssignPopupAction>("closeButton");
            // The start button is usable after closing because a team is assigned.
            Assert.True(main.view.startButton.interactable);
            Tap("startButton");
            WaitFor<Event16052701EnterPopupAction>();
            // The enter popup shows 120 food, the same as the need shown on the main screen.
            See("text_FoodCount: 120");
            TapIn<Event16052701EnterPopupAction>("ConfirmButton");
            Wait(() => Server.WasCalled("Event16052701.enter_conquest"), "the ruins were not entered");
            // enter_conquest sends the same pair that assign sent.
            Assert.Equal("[[4," + seq + "]]", Server.Requests.Single(r => r.Command == "Event16052701.enter_conquest").Args.ToJsonString());
            Wait(() => main.view.stopButton.gameObject.activeSelf, "no search runs");
            // About half the time is left: the boxes of the two places passed are drawn, the third is not yet.
            var boxes = main.view.Iprogress.BoxesObjs;
            Assert.True(boxes[0].activeSelf && boxes[1].activeSelf && !boxes[2].activeSelf);
            // The box of the second place passed is fully opaque.
            Assert.Equal(1f, boxes[1].GetComponent<UnityEngine.UI.Image>().color.a);

            Tap("stopButton");
            WaitFor<Event16052701SuspendPopupAction>();
            TapIn<Event16052701SuspendPopupAction>("ConfirmButton");
            Wait(() => main.view.startButton.gameObject.activeSelf, "the search was not suspended");
            Assert.True(Server.WasCalled("Event16052701.suspend_conquest"));
            // Suspending the search hides the progress boxes again.
            Assert.False(boxes[0].activeSelf);
            Tap("startButton");
            WaitFor<Event16052701EnterPopupAction>();
            TapIn<Event16052701EnterPopupAction>("ConfirmButton");
            // Entering again starts a new search, shown by the stop button.
            Wait(() => main.view.stopButton.gameObject.activeSelf, "the search did not run again");
        }

        [Fact]
        public void Event16052701FirstVisitShowsTheHowTo()
        {
            // is_first_access alone opens the how-to on entering.
            Server.Edit(d => d["rpc"]["Event16052701.get"]["is_first_access"] = true);
            OpenEvent<Event16052701Action>("16052701");
            WaitFor<Event16052701HowToPopupAction>();
            TapIn<Event16052701HowToPopupAction>("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event16052701HowToPopupAction);
        }

        [Fact]
        public void Event16052701ShortOfFoodBuysFoodBeforeEntering()
        {
            // With food at 50, confirming the entry opens the food shop instead of entering.
            Server.Edit(d => d["rpc"]["Event16052701.get"]["food"] = 50);
            OpenEvent<Event16052701Action>("16052701", magic: 100);
            Tap("startButton");
            WaitFor<Event16052701EnterPopupAction>();
            TapIn<Event16052701EnterPopupAction>("ConfirmButton");
            WaitFor<Event16052701FoodShopAction>();
            Assert.True(Server.WasCalled("Resource.get_shop_lineup"));
            // The shop offers 500 food for 5 magic, and the test gave the player 100 magic.
            See("buyCount: 500", "magicNeedCount: 5");
            TapIn<Event16052701FoodShopAction>("replaceButton");
            WaitFor<Event16052701FoodShopConfirmAction>();
            TapIn<Event16052701FoodShopConfirmAction>("button");
            Wait(() => Server.WasCalled("Resource.buy"), "no food was bought");
            // Resource.buy carries the lineup id of the food.
            Assert.Equal("[1001]", Server.Requests.Single(r => r.Command == "Resource.buy").Args.ToJsonString());
        }

        [Fact]
        public void Event16052701ShortOfFoodClosingTheShopDoesNotEnter()
        {
            Server.Edit(d => d["rpc"]["Event16052701.get"]["food"] = 50);
            OpenEvent<Event16052701Action>("16052701");
            // This edit comes after login, so the answer that follows carries 50 food, and the
            // shop shows it as held.
            Server.Edit(d => d["user"]["resources"]["food"] = 50);
            Tap("startButton");
            WaitFor<Event16052701EnterPopupAction>();
            TapIn<Event16052701EnterPopupAction>("ConfirmButton");
            WaitFor<Event16052701FoodShopAction>();
            See("foodHaveCount: 50");
            TapIn<Event16052701FoodShopAction>("closeButton");
            // Closing the shop refreshes the screen with another get.
            Wait(() => Server.Requests.Count(r => r.Command == "Event16052701.get") >= 2, "the screen was not refreshed");
            // Entering must not happen when the shop is closed without buying.
            Assert.False(Server.WasCalled("Event16052701.enter_conquest"));
        }

        [Fact]
        public void Event16052701SearchRunsOutAndShowsTheResult()
        {
            var main = OpenEvent<Event16052701Action>("16052701");
            Tap("startButton");
            WaitFor<Event16052701EnterPopupAction>();
            TapIn<Event16052701EnterPopupAction>("ConfirmButton");
            // The screen asks again each minute and finds the search further on, over by the third minute.
            FrameLoop.Speed = 60f;
            // The limit is raised to 600f together with the speed, so the search can reach its end
            // within one run.
            FrameLoop.RunUntil(() => main.view.resultButton.gameObject.activeSelf, 600f);
            // The speed goes back to 8 before the assert, so a search that never ends does not
            // leave the loop at 60 for the rest of the test.
            FrameLoop.Speed = 8f;
            Assert.True(main.view.resultButton.gameObject.activeSelf, "the search did not end:\n" + Game.Screen());
            Game.Settle();
            Tap("resultButton");
            var result = WaitFor<Event16052701ResultPrizeAction>();
            // Opening the result sends finish_conquest.
            Assert.True(Server.WasCalled("Event16052701.finish_conquest"));
            See("txt_FloorCount: 3");
            // A plain resource box (food) names its resource.
            TapObject(result.view.content.GetComponentInChildren<Brirezo.Components.BattleResult.PrizeIcon>().buttonUI.gameObject);
            // The resource's name and its amount of 500 are checked as separate substrings.
            See("食料 / ", ": 500");
            // The first tap skips the count-up if it still runs, the next one goes on.
            TapIn<Event16052701ResultPrizeAction>("nextButton");
            // A second tap is needed only if the first one just skipped the count-up and left the
            // prize screen open.
            if (!Game.OpenActions().Any(a => a is Event16052701ResultDeckAction)) TapIn<Event16052701ResultPrizeAction>("nextButton");
            WaitFor<Event16052701ResultDeckAction>();
            See("unitName: Dana");
            TapIn<Event16052701ResultDeckAction>("nextButton");
            // The deck screen is handled the same way: a second tap only if it is still open.
            if (Game.OpenActions().Any(a => a is Event16052701ResultDeckAction)) TapIn<Event16052701ResultDeckAction>("nextButton");
            Wait(() => !Game.OpenActions().Any(a => a is Event16052701ResultDeckAction || a is Event16052701ResultPrizeAction), "the result stayed open");
            // Once the result closes, the main screen goes back to its start button.
            Wait(() => main.view.startButton.gameObject.activeSelf, "the finished search still shows");
        }

        [Fact]
        public void Event16083101OpensAnUpdatePopup()
        {
            OpenEvent<Event16083101Action>("16083101");
            Tap("update2Button");
            var popup = WaitFor<Event16083101UpdatePopupAction>();
            // update2Button must show the text element at index 1.
            Assert.True(popup.GetComponent<Event16083101UpdatePopupView>().TextObj[1].activeSelf);
            Tap("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is Event16083101UpdatePopupAction);
        }

        [Fact]
        public void AnEventAnsweredOutOfItsPeriodGoesBackToMyPage()
        {
            // An error answer to get makes opening the event show an out-of-period message, with a
            // button that leads back to my page.
            Server.Edit(d => d["rpc"]["Event15073101.get"] = new JsonObject { ["error"] = "event_id" });
            OpenEvent<SummerFes2015Action>("15073101");
            See("イベント期間外です。マイページに戻ります。");
            // The message's only control here is named "button".
            Tap("button");
            WaitFor<MypageAction>();
        }

        [Fact]
        public void NoEventButtonWhileNoEventRuns()
        {
            // When Running gets no id, no event is running.
            Running();
            LoginToMypage();
            // A Find result of 0 means the event button is not on my page.
            Assert.Equal(0, Game.Find("EventButtonPlayer(Clone)"));
        }

        /// <summary>
        /// The button names differ in case between events, and each is used exactly as it stands.
        /// </summary>
        [Theory]
        [InlineData("15102301", "guideButton")]
        [InlineData("15121101", "howToButton")]
        [InlineData("16012901", "howtoButton")]
        public void TheEventHowToClosesFromItsCloseButton(string id, string button)
        {
            Running(id);
            LoginToMypage();
            Tap("EventButtonPlayer(Clone)");
            // The event opens over several frames, so the test waits for its how-to button to
            // appear.
            Wait(() => Game.Find(button) > 0, button + " did not show");
            Tap(button);
            // The newest open action is taken to be the how-to the tap just opened.
            var howTo = Game.OpenActions().Last();
            // Any of the three how-to types is accepted, without checking which one belongs to
            // which id.
            Assert.Contains(howTo.GetType().Name, new[] { "Event2015HalloweenGuideAction", "Event2015XmasHowToAction", "Event2016ValentineHowToAction" });
            // First throws if the how-to has no closeButton of its own.
            TapObject(Game.Controls().First(c => c.name == "closeButton" && c.transform.IsChildOf(howTo.transform)));
            // The very action that was opened must be gone, not just some how-to.
            Assert.DoesNotContain(howTo, Game.OpenActions());
        }

        [Fact]
        public void ValentineShowsTheCacaoItCanSpend()
        {
            var valentine = OpenEvent<Event2016ValentineAction>("16012901");
            // Ten steps of fuel are free but only 8 cacao are held.
            var digits = valentine.view.press.bar.cacaoMaxConsumptionCount.numbers.Where(n => n.gameObject.activeSelf).Select(n => n.selectedKey);
            // The counter shows the 8 cacao held instead of the ten free steps.
            Assert.Equal("8", string.Concat(digits));
        }
    }
}
