// Gacha, item shop, magic stone shop (billing answers unpaid) and large boss shop, reached from my page.
using System.Linq;
using Brirezo.Views;
using Headless;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Brirezo.Tests
{
    /// <summary>
    /// Tests reach each shop from my page. Draws and purchases are checked both on screen and
    /// through the commands recorded on the server.
    /// </summary>
    public class ShopTests : GameTest
    {
        public ShopTests(ServerFixture f) : base(f) { }

        // Runs the game for this much game time (the fairy and envelope animations take seconds).
        static void Play(float seconds)
        {
            // The wait is measured in game time, not frames. Play(3f) at Time.time 12 runs until
            // Time.time reaches 15, within RunUntil's limit of 30.
            float end = Time.time + seconds;
            FrameLoop.RunUntil(() => Time.time >= end, 30f);
            Game.Settle();
        }

        /// <summary>
        /// Envelopes come in Game.Controls order, and tests index into this array, so [1] is the
        /// second envelope in that order.
        /// </summary>
        static GameObject[] Envelopes() { return Game.Controls().Where(c => c.name == "Envelope(Clone)").ToArray(); }

        // Starts again as the player the device remembers, up to the screen named.
        static void StartAgain()
        {
            // Used after BootTo<TitleAction>. The title's click area, the first world entry and
            // the decision button lead back in as the remembered player.
            Tap("clickArea");
            Tap("WorldButtonObjs0(Clone)");
            Tap("decisionButton");
        }

        void OpenGachaTop()
        {
            // This assumes my page is showing, since the gacha button is tapped from there.
            Tap("gachaButton");
            WaitFor<GachaTopAction>();
        }

        [Fact]
        public void APaidDrawGoesFromTheEnvelopesToTheResultAndBackToMyPage()
        {
            LoginToMypage();
            // The 500 stones are set after login, so the popup offers the use window. A draw costs
            // 250 of them.
            Server.Edit(d => d["user"]["resources"]["magic"] = 500);
            OpenGachaTop();
            Assert.Contains("Winter recruiting is open!", Game.Screen());
            Tap("postButton");
            WaitFor<ItemAction>();
            // The post button lists Letter Paper among the items, found through each ListItem's
            // item JSON.
            Assert.Contains(Object.FindObjectsOfType<Brirezo.Views.Item.ListItem>(), i => (string)i.getItemJson()["item_name"] == "Letter Paper");
            Tap("closeButton");
            Tap("adoptButton");
            WaitFor<GachaMagicStonePopupAction>();
            Assert.Contains("usePopupWindow_quantity: 250", Game.Screen());
            Tap("usePopupWindow_acceptButton");
            WaitFor<GachaSelectAction>();
            Assert.True(Server.WasCalled("Gacha.draw"));
            Play(3f);
            Assert.DoesNotContain("acceptButton", Game.Screen());   // no envelope confirmed yet

            var bella = Envelopes()[1];
            // The first tap on an envelope shows the card's name and job. The second tap on the
            // same envelope confirms it, and Play(2f) lets its description appear.
            TapObject(bella);
            Assert.Contains("cardName: Bella", Game.Screen());
            Assert.Contains("jobName: Mage", Game.Screen());
            TapObject(bella);
            Play(2f);
            Assert.Contains("description: Bella joins the company.", Game.Screen());
            Tap("acceptButton");
            WaitFor<GachaGetAction>();
            // The select argument is 1, the index of the envelope tapped.
            Assert.Contains(Server.Requests, r => r.Command == "Gacha.select" && r.Args[0].ToString() == "1");
            Assert.Contains("nameText: Court Mage Bella", Game.Screen());

            Tap("nextButton");
            WaitFor<GachaResultAction>();
            // The roster count after the draw is 7 of 100.
            Assert.Contains("cardCount: 7/100", Game.Screen());
            Assert.Contains("わぁ！すごい人を採用したね！", Game.Screen());
            Tap("itemAdoptButton");
            WaitFor<ItemAction>();
            Assert.Contains(Object.FindObjectsOfType<Brirezo.Views.Item.ListItem>(), i => (string)i.getItemJson()["item_name"] == "Recruit Ticket");
            Tap("closeButton");
            Tap("endButton");
            WaitFor<MypageAction>();
        }

        [Fact]
        public void ARefusedDrawShowsTheGamesAlertWhenNoSpecialGachaIsOn()
        {
            // get_looks answers 404 when no special gacha runs; that must not hide a later failure.
            Server.Edit(d => { d["rpc_status"]["Gacha.get_looks"] = 404; d["rpc_status"]["Gacha.draw"] = 500; });
            LoginToMypage();
            Server.Edit(d => d["user"]["resources"]["magic"] = 500);
            OpenGachaTop();
            Tap("adoptButton");
            WaitFor<GachaMagicStonePopupAction>();
            Tap("usePopupWindow_acceptButton");
            Play(3f);
            Assert.Contains("ModalAlert", Game.Screen());
        }

        [Fact]
        public void AFreeDrawSkipsTheStonesAndAFullRosterStopsTheDraw()
        {
            Server.Edit(d => d["rpc"]["Gacha.can_draw_free"] = true);
            RegisterANewPlayer();
            // A free draw on the first login opens the gacha before my page.
            WaitFor<GachaTopAction>();
            // Ten seconds let the opening animations finish before adoptButton is tapped.
            Play(10f);
            Tap("adoptButton");
            WaitFor<GachaSelectAction>();
            Assert.True(Server.WasCalled("Gacha.draw_free"));
            Assert.False(Server.WasCalled("Gacha.draw"));

            // A card_count of 100 equals the maximum of 100, which turns the next draw into the
            // full-roster error. ClearRequests makes the later draw_free check see only this
            // second run.
            Server.Edit(d => d["user"]["status"]["card_count"] = 100);
            Server.ClearRequests();
            BootTo<TitleAction>();
            StartAgain();
            WaitFor<GachaTopAction>();
            Play(10f);
            Tap("adoptButton");
            WaitFor<GachaErrorFullEmployeeAction>();
            Assert.Contains("quantity: 100", Game.Screen());
            Assert.Contains("maxQuantity: 100", Game.Screen());
            Assert.False(Server.WasCalled("Gacha.draw_free"));
        }

        [Fact]
        public void WithoutStonesTheDrawOffersTheStoneShop()
        {
            LoginToMypage();
            OpenGachaTop();
            Tap("adoptButton");
            WaitFor<GachaMagicStonePopupAction>();
            // Stones were never set, so only the purchase window shows, with 0 held.
            Assert.Contains("purchasePopupWindow_currentQuantity: 0", Game.Screen());
            Tap("purchasePopupWindow_purchaseButton");
            WaitFor<MagicShopAction_Google>();
            Assert.Contains("goodsName: 50 Magic Stones", Game.Screen());
            // Choosing to buy stones opens the Google stone shop and draws nothing.
            Assert.False(Server.WasCalled("Gacha.draw"));
        }

        [Fact]
        public void ARedrawablePrizeShowsTheEndlessEffectAndDrawsAgain()
        {
            LoginToMypage();
            // Both answers are edited after login, so tapping the gacha button opens the endless
            // effect popup first.
            Server.Edit(d => { d["rpc"]["Gacha.exists"] = true; d["rpc"]["Gacha.get_drawn_info"]["can_redraw"] = true; });
            Tap("gachaButton");
            WaitFor<EndressGacha_EF1_PopupAction>();
            Play(10f);
            Assert.DoesNotContain(Game.OpenActions(), a => a is EndressGacha_EF1_PopupAction);
            Assert.Equal(3, Envelopes().Length);
            // After the effect there are three envelopes and no fairy screen button.
            Assert.DoesNotContain("fairyScreenButton", Game.Screen());
            // Clearing here leaves only the redraw's own requests to check.
            Server.ClearRequests();
            Tap("redrawButton");
            Play(5f);
            Assert.True(Server.WasCalled("Gacha.redraw"));
            Assert.True(Server.WasCalled("Gacha.get_drawn_info"));
            // The redraw fetches the drawn info again and shows three envelopes once more.
            Assert.Equal(3, Envelopes().Length);
        }

        [Fact]
        public void TheShopSellsARowAndShowsWhatCameBack()
        {
            LoginToMypage();
            Tap("shopButton");
            WaitFor<ShopAction>();
            var screen = Game.Screen();
            Assert.Contains("goodsName: Training Sword", screen);
            Assert.Contains("price: 3,000", screen);
            Assert.Contains(Server.Requests, r => r.Command == "ItemShop.get_lineup" && r.Args[0].ToString() == "1");

            // The plus buttons are listed in control order. Tapping index 1 raises that row to 2,
            // and TapNth(…, 1) orders the same row.
            var rows = Game.Controls().Where(c => c.name == "plusButton").ToList();
            TapObject(rows[1]);
            Assert.Contains("quantity: 2", Game.Screen());
            TapNth("orderButton", 1);
            WaitFor<ShopOrderMoneyConfirmAction>();
            // The total is 2 × 3,000 = 6,000.
            Assert.Contains("price: 6,000", Game.Screen());
            // 6,000 is more than the 5,000 a new player holds.
            Assert.Contains("orderButton (disabled)", Game.Screen());
            Tap("cancelButton");

            // Back to 1: 3,000 fits within the 5,000 held, so no poor_ shortage fields show.
            TapNth("minusButton", 1);
            TapNth("orderButton", 1);
            WaitFor<ShopOrderMoneyConfirmAction>();
            Assert.DoesNotContain("poor_", Game.Screen());
            Server.ClearRequests();
            Tap("orderButton");
            WaitFor<ShopOrderResultAction>();
            // The arguments are item 102, count 1, and the money cost as the string "3000".
            Assert.Contains(Server.Requests, r => r.Command == "ItemShop.buy" && r.Args.ToJsonString() == "[102,1,{\"money\":\"3000\"}]");
            // The lineup is requested again after buying, since requests were cleared just before.
            Assert.True(Server.WasCalled("ItemShop.get_lineup"));
            Assert.Contains("itemName: Training Sword", Game.Screen());
            Assert.Contains("quantity: 1", Game.Screen());
            Tap("confirmButton");
            // The second tab shows its own category's goods.
            TapObject(Object.FindObjectsOfType<Brirezo.View.Shop.ShopEventTab>().First(t => t.category == 2).button.gameObject);
            Assert.Contains(Server.Requests, r => r.Command == "ItemShop.get_lineup" && r.Args[0].ToString() == "2");
            Assert.Contains("goodsName: Iron Shield", Game.Screen());
            Assert.DoesNotContain("Training Sword", Game.Screen());
            // Another good's order comes back with that good.
            Tap("orderButton");
            WaitFor<ShopOrderMoneyConfirmAction>();
            Tap("orderButton");
            WaitFor<ShopOrderResultAction>();
            Assert.Contains("itemName: Iron Shield", Game.Screen());
        }

        [Fact]
        public void ShopRulesSoldOutStonesShortAndTheEventTab()
        {
            LoginToMypage();
            Tap("shopButton");
            WaitFor<ShopAction>();
            var orders = Game.Controls().Where(c => c.name == "orderButton").ToList();
            // On the list itself, a sold-out good shows quantity 0 and a disabled order button.
            Assert.Contains("orderButton (disabled)", Game.Screen());
            Assert.Contains("quantity: 0", Game.Screen());
            // Stones are checked in the confirm: 50 is more than the 0 held.
            TapObject(orders[0]);
            WaitFor<ShopOrderMagicConfirmAction>();
            // The confirm disables ordering and offers no purchase_magic link.
            Assert.Contains("orderButton (disabled)", Game.Screen());
            Assert.DoesNotContain("purchase_magic", Game.Screen());
            Tap("cancelButton");

            Server.ClearRequests();
            // The event tab is the last control that carries a Button and whose parent has a
            // ShopEventTab.
            var tab = Game.Controls().Last(c => c.GetComponents<Component>().Any(x => x is UnityEngine.UI.Button) && c.transform.parent != null && c.transform.parent.GetComponent<Brirezo.View.Shop.ShopEventTab>() != null);
            TapObject(tab);
            Assert.Contains(Server.Requests, r => r.Command == "ItemShop.get_lineup" && r.Args[0].ToString() == "3");
            Assert.Contains("goodsName: Festival Lantern", Game.Screen());
            // The event shop's price is its event item: 3 of the 5 Iron Ore held.
            Tap("orderButton");
            WaitFor<ShopOrderItemConfirmAction>();
            // The price shown is 3, counted in the event item rather than money.
            Assert.Contains("price: 3", Game.Screen());
            Assert.DoesNotContain("poor_", Game.Screen());
        }

        [Fact]
        public void TheStoneShopEndsUnpaidUnlessTheStoreApproves()
        {
            LoginToMypage();
            Tap("magicButton");
            WaitFor<MagicShopAction_Google>();
            Assert.Contains("price: ¥600", Game.Screen());
            TapNth("orderButton", 1);
            // With no approval from the store, the purchase cannot be verified. The finish request
            // is never sent and no result screen opens.
            Assert.Contains("購入データの確認ができませんでした", Game.Screen());
            Assert.False(Server.WasCalled("/paymentgoogleplayproxy/finish"));
            Assert.DoesNotContain(Game.OpenActions(), a => a is MagicShopResultAction_Google);

            // The game restarts as the same player before the approved attempt.
            BootTo<TitleAction>();
            StartAgain();
            WaitFor<MypageAction>();
            Tap("magicButton");
            WaitFor<MagicShopAction_Google>();
            // The approval applies to the next purchase, so it is set before the order tap.
            StoreStandIn.ApproveNextPurchase();
            TapNth("orderButton", 1);
            WaitFor<MagicShopResultAction_Google>();
            Assert.Contains("itemName: 50 Magic Stones", Game.Screen());
            // The finish request's payload_json names the product magic_stone_050.
            Assert.Contains(Server.Requests, r => r.Path == "/paymentgoogleplayproxy/finish" && r.Form["payload_json"].Contains("magic_stone_050"));
            Tap("confirmButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is MagicShopAction_Google);
        }

        [Fact]
        public void TheWitchShopSellsAndShowsWhatWasBought()
        {
            LoginToMypage();
            Tap("witchShopButton");
            WaitFor<LargeBossShopAction>();
            Assert.Contains("goodsName: Witch Hat", Game.Screen());
            Assert.Contains("price: 2,000", Game.Screen());
            // One plus tap takes the quantity to 2.
            Tap("plusButton");
            Tap("orderButton");
            WaitFor<LargeBossShopOrderMoneyConfirmAction>();
            Assert.DoesNotContain("poor_", Game.Screen());   // enough gold: no shortage numbers
            Server.ClearRequests();
            Tap("orderButton");
            var result = WaitFor<LargeBossShopOrderResultAction>();
            // The money cost is 2 × 2,000 = 4,000, sent as the string "4000".
            Assert.Contains(Server.Requests, r => r.Command == "LargeBossShop.buy" && r.Args.ToJsonString() == "[201,2,{\"money\":\"4000\"}]");
            Assert.True(Server.WasCalled("LargeBossShop.get_lineup"));
            Assert.Contains("itemName: Witch Hat", Game.Screen());
            // The result view's quantity is 2, read from the view itself rather than from the
            // screen text.
            Assert.Equal(2, result.view.quantity.number);
        }

        [Fact]
        public void WithoutStonesTheUseWindowStaysHidden()
        {
            LoginToMypage();
            OpenGachaTop();
            Tap("adoptButton");
            WaitFor<GachaMagicStonePopupAction>();
            // With 0 stones, neither of the use window's buttons is present, only the purchase
            // window.
            Assert.Equal(0, Game.Find("usePopupWindow_acceptButton"));
            Assert.Equal(0, Game.Find("usePopupWindow_cancelButton"));
            Tap("purchasePopupWindow_cancelButton");
            // The purchase window's cancel closes the popup action itself.
            Assert.DoesNotContain(Game.OpenActions(), a => a is GachaMagicStonePopupAction);
        }
    }
}
