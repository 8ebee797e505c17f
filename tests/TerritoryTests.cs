// Territory jobs: the territory map and its panels, the buildings' popups (office, resource,
// publicity, workshop, atelier) and the popups they open (level-up, skip, limit releases, resource
// purchase, equipment filter, production and its result, publicity preview and confirmation).
using System.Linq;
using Brirezo.Views;
using Headless;
using UnityEngine;
using Xunit;

namespace Brirezo.Tests
{
    public class TerritoryTests : GameTest
    {
        /// <summary>
        /// Each test class gets the shared server fixture and hands it to the GameTest base.
        /// </summary>
        public TerritoryTests(ServerFixture f) : base(f) { }

        /// <summary>
        /// Logs in, reaches the map through the sub menu and waits for the territory action. The
        /// recorded requests are cleared last, so Args and WasCalled in a test only see calls made
        /// on the territory, not those of login or the map's first load.
        /// </summary>
        void OpenTerritory()
        {
            LoginToMypage();
            Tap("subMenuButton");
            Tap("territoryButton");
            WaitFor<TerritoryAction>();
            Server.ClearRequests();
        }

        /// <summary>Opens a building's panel on the map and one of its buttons.</summary>
        static void OpenPanel(string building, string button)
        {
            // A building's map button is its name plus "Button", and the panel's buttons are
            // tapped by their plain names. For example, "office", "info" taps officeButton and
            // then info.
            Tap(building + "Button");
            Tap(button);
        }

        string Args(string command)
        {
            // The most recent request for the command is taken, so a command called twice is
            // checked by its second call. When no call was recorded, the assertion fails with the
            // command's name before r.Args is read.
            var r = Server.Requests.LastOrDefault(q => q.Command == command);
            Assert.True(r != null, command + " was not called");
            // The arguments are compared as JSON text, so the tests match exact strings such as
            // ["office"].
            return r.Args.ToJsonString();
        }

        [Fact]
        public void TerritoryShowsTheBuildingsAndTheirPanels()
        {
            OpenTerritory();
            var screen = Game.Screen();
            // The office is being upgraded to level 4: the map shows level 3 and the time left.
            Assert.Contains("officeLevel: Lv:3", screen);
            // Only the start of the time left is matched, so the check holds for any remaining
            // time from 01:20:00 to 01:29:59.
            Assert.Contains("officeTime: 01:2", screen);
            Assert.Contains("resourceLevel: Lv:3", screen);
            Assert.Contains("publicityLevel: Lv:1", screen);
            Assert.Contains("productLevel: Lv:2", screen);
            Tap("officeButton");
            // While upgrading, the office offers the skip (its magic cost) in place of the level-up.
            Assert.Contains("button nowlevelup \"20\"", Game.Screen());
            // Find returning 0 is how these tests say a control is not on screen. Here the
            // level-up button is absent while the skip is offered.
            Assert.Equal(0, Game.Find("levelup"));
            Tap("resourceButton");
            // The resource building is not upgrading, so it shows no skip button but does show its
            // lineup button.
            Assert.Equal(0, Game.Find("nowlevelup"));
            Assert.True(Game.Find("lineup") > 0);
            Tap("homeButton");
            WaitFor<MypageAction>();
        }

        [Fact]
        public void OfficeShowsItsInfoAndReleasesThePartyAndStaffLimits()
        {
            // With 500 magic both limit releases below are affordable: the party release shows a
            // cost of 50.
            Server.Edit(d => d["new_user"]["resources"]["magic"] = 500);
            OpenTerritory();
            OpenPanel("office", "info");
            var screen = Game.Screen();
            Assert.Contains("detailText: The company office: staff and parties.", screen);
            Assert.Contains("levelText: Lv3", screen);
            Assert.Contains("charaCountText: 7/100", screen);
            // Opening the info view asks the server for the office building alone.
            Assert.Equal("[\"office\"]", Args("Territory.get_building"));
            Tap("closeButton");

            Tap("party");
            // No parties are released yet, so the release popup below offers the first of three,
            // 1/3.
            Assert.Contains("partyCount: 0/3", Game.Screen());
            Tap("entryPartyUpButton_google");
            WaitFor<TerritoryUpperLimitReleaseAction>();
            screen = Game.Screen();
            Assert.Contains("upperLimitTitle: 部隊数上限", screen);
            Assert.Contains("addCount: 1/3", screen);
            Assert.Contains("okNeedMagicCount: 50", screen);
            Tap("entryUpperLimitReleaseButton");
            // The party limit is sent as research 9002 with level 1, the level the popup's
            // addCount 1/3 names. The staff limit below is research 9001 with level 2, matching
            // its addCount 2/20.
            Assert.Equal("[9002,1]", Args("Territory.research"));
            Tap("closeButton");

            Tap("chara");
            Tap("entryCharaUpButton_google");
            Assert.Contains("upperLimitTitle: 社員数上限", Game.Screen());
            Assert.Contains("addCount: 2/20", Game.Screen());
            Tap("entryUpperLimitReleaseButton");
            Assert.Equal("[9001,2]", Args("Territory.research"));
        }

        [Fact]
        public void LimitsAtTheirMaximumCannotBeReleasedAgain()
        {
            Server.Edit(d =>
            {
                // The office is patched both in the general answer for get_all_buildings and in
                // the per-argument answer for get_building, so the map and the panel read the same
                // data.
                foreach (var key in new[] { "rpc", "rpc_by_arg" })
                {
                    var office = key == "rpc" ? d[key]["Territory.get_all_buildings"]["office"] : d[key]["Territory.get_building"]["office"];
                    // Research 9002, the party limit, is put at level 3 of a maximum of 3 with no
                    // next level.
                    office["researches"]["9002"] = System.Text.Json.Nodes.JsonNode.Parse("{\"current\":{\"research_id\":9002,\"level\":3,\"max_level\":3},\"next\":null}");
                }
            });
            OpenTerritory();
            Tap("officeButton");
            // Only the party button is disabled. The staff limit, research 9001, is left as it was
            // and stays enabled.
            Assert.Contains("button party (disabled)", Game.Screen());
            Assert.DoesNotContain("button chara (disabled)", Game.Screen());
        }

        [Fact]
        public void NowLevelUpSkipsTheWaitAndTheMapRefetchesAfterTheAnimation()
        {
            Server.Edit(d => d["new_user"]["resources"]["magic"] = 500);
            OpenTerritory();
            OpenPanel("office", "nowlevelup");
            WaitFor<TerritoryNowLevelUpAction>();
            var screen = Game.Screen();
            // The skip takes the current wait of 01:30:00 to zero and the level from 3 to 4 for 20
            // magic. Because 500 is held, the ok cost shows and the ng cost does not.
            Assert.Contains("nowTime: 01:30:00", screen);
            Assert.Contains("nextTime: 00:00:00", screen);
            Assert.Contains("haveMagicCount: 500", screen);
            Assert.Contains("nowLevel: 3", screen);
            Assert.Contains("nextLevel: 4", screen);
            Assert.Contains("okMagicCount: 20", screen);
            Assert.DoesNotContain("ngMagicCount", screen);
            // The requests are cleared before the tap, so the get_all_buildings check below proves
            // a refetch after the skip and not a call made earlier.
            Server.ClearRequests();
            Tap("levelUpButton");
            Assert.Equal("[\"office\"]", Args("Territory.skip_wait"));
            // The map refetches only after the level-up animation, so frames are run until the
            // call appears or the limit of 30 is reached. The assertion that follows fails the
            // test if the loop ran out.
            FrameLoop.RunUntil(() => Server.WasCalled("Territory.get_all_buildings"), 30);
            Assert.True(Server.WasCalled("Territory.get_all_buildings"));
        }

        [Fact]
        public void NowLevelUpWithoutEnoughMagicOffersTheMagicShop()
        {
            // Magic is not raised here, so the user holds 0, below the skip's cost of 20. Only the
            // ng cost and the buy button appear.
            OpenTerritory();
            OpenPanel("office", "nowlevelup");
            WaitFor<TerritoryNowLevelUpAction>();
            Assert.Contains("haveMagicCount: 0", Game.Screen());
            Assert.Contains("ngMagicCount: 20", Game.Screen());
            Assert.DoesNotContain("okMagicCount", Game.Screen());
            Tap("buyButton");
            WaitFor<MagicShopAction_Google>();
        }

        [Fact]
        public void OfficeSkillsListTheSkillsAndSetOneIntoASlot()
        {
            OpenTerritory();
            OpenPanel("office", "skill");
            var office = WaitFor<OfficeBuildingAction>();
            var screen = Game.Screen();
            Assert.Contains("detail: Guard", screen);
            // A skill above the company's level shows its unlock level. The level 20 lock appears,
            // and no level 5 lock does.
            Assert.Contains("lockText: Lv20で開放", screen);
            Assert.DoesNotContain("lockText: Lv5で開放", screen);
            // The Guard button is found by its detail text among the skill view's SkillButton
            // children, not by its position in the list.
            var guard = office.view.skill.GetComponentsInChildren<Brirezo.Components.SkillButton>().First(b => b.detail.text == "Guard");
            TapObject(guard.button.gameObject);
            Tap("slot2Button");
            Tap("changeButton");
            // Guard goes into slot 2 and is sent as skill 41002.
            Assert.Equal("[2,41002]", Args("PlayerSkill.set_quest_slot"));
        }

        [Fact]
        public void ResourceInfoAndLevelUpFollowTheCompanyLevelAndResources()
        {
            OpenTerritory();
            OpenPanel("resource", "info");
            var screen = Game.Screen();
            Assert.Contains("detail: The fields and mines: food, wood, stone and iron.", screen);
            // Only the staff panel offers to remove everyone.
            Assert.Equal(0, Game.Find("allRemoveButton"));
            Assert.Contains("food: 120", screen);
            Assert.Contains("iron: 30", screen);
            // The info view's food and iron amounts come from get_resource_status.
            Assert.True(Server.WasCalled("Territory.get_resource_status"));
            Tap("closeButton");

            // A new company (level 1) cannot build the level 4 fields, which need level 3.
            Tap("levelup");
            screen = Game.Screen();
            Assert.Contains("nowLevelText: 3", screen);
            Assert.Contains("nextLevelText: 4", screen);
            Assert.Contains("levelText: 3", screen);
            Assert.Contains("timeText: 03:00:00", screen);
            // The level-up view still shows its level, time and cost texts while its button stays
            // disabled.
            Assert.Contains("button levelUpButton (disabled)", screen);
            Tap("closeButton");

            // The publicity office needs level 1 and less than the company holds.
            OpenPanel("publicity", "levelup");
            // The trailing newline shows that the button line ends there, with no "(disabled)"
            // marker.
            Assert.Contains("button levelUpButton\n", Game.Screen());
            Assert.Equal(0, Game.Find("allRemoveButton"));
            Tap("levelUpButton");
            // Upgrading publicity asks for level 2, one above the level 1 shown on the map.
            Assert.Equal("[\"publicity\",2]", Args("Territory.upgrade_building"));
            WaitFor<TerritoryAction>();
            // After the upgrade the territory action is back and no publicity view is left on
            // screen.
            Assert.DoesNotContain("PublicityBuildingView", Game.Screen());
        }

        [Fact]
        public void BuyResourceSpendsMagicOnTheChosenPackAndRefreshesTheLineup()
        {
            Server.Edit(d => d["new_user"]["resources"]["magic"] = 500);
            OpenTerritory();
            OpenPanel("resource", "lineup");
            Assert.Contains("foodCount: 500個", Game.Screen());
            Tap("foodAdd");
            // One tap on foodAdd doubles the pack from 500 to 1000, priced at 9 magic.
            Assert.Contains("foodCount: 1000個", Game.Screen());
            Assert.Contains("foodMagic: ×9", Game.Screen());
            Tap("foodBuy");
            WaitFor<TerritoryBuyResourceAction>();
            var screen = Game.Screen();
            Assert.Contains("resourceName: 食料", screen);
            Assert.Contains("resourceCount: +1000", screen);
            Assert.Contains("needCount: 9", screen);
            // With 500 magic the plain purchase is offered, not the magic shop button that the
            // no-magic test expects.
            Assert.Equal(0, Game.Find("spBuyButton"));
            // Clearing here lets the get_shop_lineup check prove a refresh caused by this
            // purchase.
            Server.ClearRequests();
            Tap("recoverButton");
            // The chosen 1000 food pack is sent as 1002.
            Assert.Equal("[1002]", Args("Resource.buy"));
            Assert.True(Server.WasCalled("Resource.get_shop_lineup"));
            // After the refreshed lineup is drawn, the food count is back at 500.
            Assert.Contains("foodCount: 500個", Game.Screen());
        }

        [Fact]
        public void BuyResourceRulesWithoutMagicAndOnAFailedPurchase()
        {
            OpenTerritory();
            OpenPanel("resource", "lineup");
            Tap("woodBuy");
            // No magic: the purchase is replaced by the magic shop button.
            Assert.Equal(0, Game.Find("recoverButton"));
            Assert.True(Game.Find("spBuyButton") > 0);
            Tap("closeButton");

            // A purchase the server refuses ends on my page.
            Server.Edit(d => { d["user"]["resources"]["magic"] = 500; d["rpc"]["Resource.buy"] = false; });
            Tap("closeButton");
            Tap("lineup");
            Tap("woodBuy");
            Tap("recoverButton");
            WaitFor<MypageAction>();
        }

        [Fact]
        public void AssignPlacesAndRemovesStaffAndReleasesASlot()
        {
            Server.Edit(d => d["new_user"]["resources"]["magic"] = 500);
            OpenTerritory();
            OpenPanel("resource", "assign");
            var resource = WaitFor<ResourceBuildingAction>();
            var screen = Game.Screen();
            Assert.Contains("unitNameUI: Bella", screen);
            // The icons are read from the assign view's card list, in the order that list holds
            // them.
            var icons = resource.view.assign.cardBoxList.icons;
            // Alice and Bianca are in a deck and not listed; Bella and Carol are already assigned.
            Assert.Equal(new long[] { 6, 7, 5, 4, 3 }, icons.Select(i => i.card.cardSeqId).ToArray());
            // The first listed card cannot be tapped.
            Assert.False(icons[0].button.interactable);
            TapObject(icons.First(i => i.card.cardName == "Dana").button.gameObject);
            // Tapping Dana sends the building, card 4, false and 1 to Territory.assign.
            Assert.Equal("[\"resource\",4,false,1]", Args("Territory.assign"));

            Tap("removeButton");
            // The remove button takes card 6 off the building.
            Assert.Equal("[\"resource\",6]", Args("Territory.unassign"));

            Tap("lockButton");
            WaitFor<TerritoryAssignLimitReleaseAction>();
            // The release adds one slot to the current 2 for 40 magic. Because 500 is held, the
            // release button is offered, and expand_assign asks for 3 slots, 2 + 1.
            Assert.Contains("addAssignCount: 2 + 1", Game.Screen());
            Assert.Contains("needCount: 40", Game.Screen());
            Tap("releaseButton");
            Assert.Equal("[\"resource\",3]", Args("Territory.expand_assign"));

            Tap("allRemoveButton");
            // Removing everyone sends assign_all with null in place of a card.
            Assert.Equal("[\"resource\",null]", Args("Territory.assign_all"));
        }

        [Fact]
        public void WorkshopMakesEquipmentThroughConfirmationAnimationAndResult()
        {
            OpenTerritory();
            OpenPanel("product", "make");
            var screen = Game.Screen();
            Assert.Contains("equipName: Iron Sword", screen);
            Assert.Equal(0, Game.Find("allRemoveButton"));
            Assert.Contains("front: Slash", screen);
            Assert.Contains("attack: +25", screen);
            Assert.Contains("itemCount: ×2", screen);
            Tap("material1Button");
            // Choosing the first material shows its rare item count, 2 of the 5 needed.
            Assert.Contains("rareItemCount: 2/5", Game.Screen());
            Tap("productButton");
            WaitFor<ProductConFirmationAction>();
            Assert.Contains("iron: 300", Game.Screen());
            Tap("productButton");
            // Product 101 is sent with each resource cost as a string. The iron value is the 300
            // the confirmation showed.
            Assert.Equal("[101,{\"money\":\"1000\",\"food\":\"100\",\"wood\":\"200\",\"stone\":\"100\",\"iron\":\"300\"}]", Args("Territory.produce"));
            var result = WaitFor<TerritoryProductResultAction>();
            screen = Game.Screen();
            // The result is Iron Sword+2: the base attack of 25 plus the effect of 2 gives 27.
            Assert.Contains("equipName: Iron Sword+2", screen);
            Assert.Contains("attack: +27", screen);
            Assert.Contains("effect1Text: +2", screen);
            Assert.True(result.view.UI.activeSelf);
            Tap("LockButton");
            // The lock is sent for the made equipment, 9001, and the result view shows its lock
            // icon afterwards.
            Assert.Equal("[[9001]]", Args("EquipmentBox.lock"));
            Assert.True(result.view.LockIcon.activeSelf);
            // The result makes the same product again.
            Server.ClearRequests();
            Tap("productButton");
            Assert.Equal("[101,{\"money\":\"1000\",\"food\":\"100\",\"wood\":\"200\",\"stone\":\"100\",\"iron\":\"300\"}]", Args("Territory.produce"));
            // Producing again opens a new result action instead of reusing the first one.
            Assert.NotSame(result, WaitFor<TerritoryProductResultAction>());
            // Clearing here makes the get_products check prove that closing the result refetches
            // the workshop's products.
            Server.ClearRequests();
            Tap("closeButton");
            Assert.True(Server.WasCalled("Territory.get_products"));
            WaitFor<ProductBuildingAction>();
        }

        [Fact]
        public void WorkshopRulesShortMaterialsAndTheProductionErrorPopup()
        {
            // The per-argument produce answer for 102 is set to -1. The test then produces Oak
            // Staff and expects the error popup, so this is the answer that Oak Staff's production
            // receives.
            Server.Edit(d => d["rpc_by_arg"]["Territory.produce"]["102"] = -1);
            OpenTerritory();
            OpenPanel("product", "make");
            var product = WaitFor<ProductBuildingAction>();
            // The steel blade needs more iron than the company holds.
            TapObject(product.view.equipmentMake.equipBoxList.icons.First(i => (string)i.equipmentInfo["equipment_name"] == "Steel Blade").button.gameObject);
            Assert.Contains("equipName: Steel Blade", Game.Screen());
            Assert.Contains("button productButton (disabled)", Game.Screen());
            TapObject(product.view.equipmentMake.equipBoxList.icons.First(i => (string)i.equipmentInfo["equipment_name"] == "Oak Staff").button.gameObject);
            // The first tap opens the confirmation, and the second confirms and calls produce.
            Tap("productButton");
            Tap("productButton");
            WaitFor<TerritoryEquipMakeErrorPopupAction>();
            Assert.Contains("アイテムの効果が切れました。", Game.Screen());
            Tap("closeButton");
            // Closing the error popup leaves no confirmation view on screen.
            Assert.DoesNotContain("ProductConFirmationView", Game.Screen());
        }

        [Fact]
        public void EquipFilterNarrowsTheWorkshopListByPartAndJob()
        {
            OpenTerritory();
            OpenPanel("product", "make");
            var product = WaitFor<ProductBuildingAction>();
            // Without a filter the workshop lists three items.
            Assert.Equal(3, product.view.equipmentMake.equipBoxList.icons.Length);
            Tap("equipFilterButton");
            WaitFor<TerritoryEquipFilterPopupAction>();
            Tap("armor");
            Tap("entryButton");
            Assert.Contains("equipName: Leather Armor", Game.Screen());
            // The armor filter leaves a single entry, Leather Armor.
            Assert.Single(product.view.equipmentMake.equipBoxList.icons);
            Tap("equipFilterButton");
            Tap("weapon");
            Tap("archer");
            Tap("entryButton");
            // No archer weapon is made here: only the staff any job can use.
            Assert.Contains("equipName: Oak Staff", Game.Screen());
            Assert.Single(product.view.equipmentMake.equipBoxList.icons);
        }

        [Fact]
        public void PublicityMakesAnAdvertFromACharacterAndAPhrase()
        {
            OpenTerritory();
            OpenPanel("publicity", "info");
            Assert.Contains("effect: 経験者から履歴書が届く可能性が上昇", Game.Screen());
            Tap("closeButton");
            Tap("make");
            var publicity = WaitFor<PublicityBuildingAction>();
            Assert.Contains("companyName: たろうさんの会社", Game.Screen());
            // Erin is picked from the publicity view's card list by name.
            TapObject(publicity.view.publicityMake.cardBoxList.icons.First(i => i.card.cardName == "Erin").button.gameObject);
            Tap("phraseChangeButton");
            Tap("Students welcome!");
            // Choosing the phrase puts its word, Students, into the effect text.
            Assert.Contains("phraseText: Studentsから履歴書が届く可能性が上昇", Game.Screen());
            Tap("previewButton");
            WaitFor<PublicityPreviewAction>();
            Tap("closeButton");
            Tap("publicityMakeButton");
            WaitFor<PublicityMakeComfirmationAction>();
            // The confirmation's descriotion joins the phrase's effect with a second effect whose
            // ending is "rises".
            Assert.Contains("descriotion: Studentsから履歴書が届く可能性が上昇 / 有能な人材から履歴書が届く可能性がrises", Game.Screen());
            Tap("makeButton");
            // Erin is sent as object 2005 with card 10100501, and the phrase is sent as object
            // 3002. Both are checked against the same publish call.
            Assert.Contains("\"object_id\":\"2005\",\"card_id\":\"10100501\"", Args("Territory.publish"));
            Assert.Contains("\"object_id\":\"3002\"", Args("Territory.publish"));
            // The publicity data is fetched again after publishing.
            Assert.True(Server.WasCalled("Territory.get_publicity"));
        }

        [Fact]
        public void PublicityInfoShowsThePublishedPhrase()
        {
            // The description answer gives a word and a suffix. The info view puts the word into
            // the first effect and the suffix at the end of the second.
            Server.Edit(d => d["rpc"]["Territory.get_publicity_description"] = System.Text.Json.Nodes.JsonNode.Parse("{\"word\":\"Students\",\"word_suffix\":\"rises\"}"));
            OpenTerritory();
            OpenPanel("publicity", "info");
            Assert.Contains("effect: Studentsから履歴書が届く可能性が上昇 / 有能な人材から履歴書が届く可能性がrises", Game.Screen());
        }

        [Fact]
        public void AtelierOpensItsInfoAndTurnsItsPages()
        {
            OpenTerritory();
            OpenPanel("atelier", "info");
            var atelier = WaitFor<AtelierBuildingAction>();
            // The pages are the direct children of the info view whose names end in "Page", keyed
            // by name so that each page's active state can be read.
            var pages = atelier.view.atelierInfo.transform.Cast<Transform>().Where(t => t.name.EndsWith("Page")).ToDictionary(t => t.name, t => t.gameObject);
            // The expander page is the one shown first.
            Assert.True(pages["expanderPage"].activeSelf);
            // Each correction page carries the button to the other one.
            Assert.Equal(0, Game.Find("strong1Button"));
            Tap("strongButton");
            Assert.True(pages["strong1Page"].activeSelf);
            Assert.False(pages["expanderPage"].activeSelf);
            Assert.Equal(0, Game.Find("strong2Button"));
            Tap("strong1Button");
            Assert.True(pages["strong2Page"].activeSelf);
            Assert.Equal(0, Game.Find("strong1Button"));
            Tap("strong2Button");
            // From strong2 its button leads back to the strong1 page.
            Assert.True(pages["strong1Page"].activeSelf);
        }

        [Fact]
        public void TooFewStonesOfferNoLevelUpOrRelease()
        {
            // Magic is not raised here, so the user holds 0. The skip and both releases show their
            // costs as lacking and offer no button to go ahead.
            OpenTerritory();
            OpenPanel("office", "nowlevelup");
            var levelUp = WaitFor<TerritoryNowLevelUpAction>();
            Assert.Equal(0, Game.Find("levelUpButton"));
            // The skip popup is closed through its view's own close button object.
            TapObject(levelUp.view.closeButton.gameObject);
            OpenPanel("office", "party");
            Tap("entryPartyUpButton_google");
            WaitFor<TerritoryUpperLimitReleaseAction>();
            Assert.Contains("ngNeedMagicCount: 50", Game.Screen());
            Assert.Equal(0, Game.Find("entryUpperLimitReleaseButton"));
            Tap("closeButton");
            Tap("closeButton");
            OpenPanel("resource", "assign");
            Tap("lockButton");
            WaitFor<TerritoryAssignLimitReleaseAction>();
            // The assign release shows its 40 magic as lacking, and no release button is present.
            Assert.Contains("ngNeedCount: 40", Game.Screen());
            Assert.Equal(0, Game.Find("releaseButton"));
        }
    }
}
