// Units and items: all units (info, equipment, class-up tabs, costume, layoff), deck, compose,
// class-up, transmigration, the item box and its popups, and the equipment expanders.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Brirezo.Components;
using Brirezo.Views;
using Brirezo.Views.Item;
using Brirezo.Views.Mypage;
using Headless;
using UnityEngine;
using Xunit;

namespace Brirezo.Tests
{
    /// <summary>
    /// The tests share one server fixture through GameTest. Each test drives the game by tapping
    /// named controls and waiting for views, then checks the requests the server recorded, their
    /// JSON arguments, and the text dump from Game.Screen().
    /// </summary>
    public class UnitsTests : GameTest
    {
        /// <summary>
        /// The fixture is passed straight to GameTest, which supplies the Server, Tap, WaitFor and
        /// login helpers used below.
        /// </summary>
        public UnitsTests(ServerFixture f) : base(f) { }

        // ---- helpers ---------------------------------------------------------------------

        /// <summary>Taps the icon of this card in the card list on the screen.</summary>
        static void TapCard(string cardName)
        {
            // The touchable controls are taken once before the search. An icon counts only if its
            // button is among them, so a hidden list's icon for the same card is never tapped.
            var controls = Game.Controls();
            // FirstOrDefault returns the first touchable icon whose card has this name. Icons
            // without a card are skipped by the null check before cardName is read.
            var icon = UnityEngine.Object.FindObjectsOfType<CardBoxIcon>()
                .FirstOrDefault(i => i.card != null && i.card.cardName == cardName && controls.Contains(i.button.gameObject));
            // If no icon matches, the test fails with the whole screen dump, which shows which
            // lists were open instead.
            Assert.True(icon != null, cardName + " is not in a card list:\n" + Game.Screen());
            TapObject(icon.button.gameObject);
        }

        /// <summary>Taps the item box entry with this name (item_name, equipment_name, ...).</summary>
        static void TapItem(string name)
        {
            // Any primitive value of the entry's JSON is compared to the name. The same helper
            // therefore finds weapons by equipment_name, supplies by item_name, and gems or runes
            // by their own name fields. Entries with no JSON are passed over.
            var item = UnityEngine.Object.FindObjectsOfType<ListItem>()
                .FirstOrDefault(i => i.getItemJson() != null && i.getItemJson().Values.Any(v => v != null && v.IsPrimitive && v.ToString() == name));
            // The failure message carries the screen so a missing entry can be told apart from a
            // list that never opened.
            Assert.True(item != null, name + " is not listed:\n" + Game.Screen());
            TapObject(item.button.gameObject);
        }

        /// <summary>Taps the n-th (from 0) touchable object with this name.</summary>
        static bool Disabled(string name)
        {
            // First throws if no touchable control has this name, so the helper also demands that
            // the control is present. It then reports whether the object's Selectable is not
            // interactable; the object must carry one, or GetComponent returns null.
            var go = Game.Controls().First(g => g.name == name);
            return !go.GetComponent<UnityEngine.UI.Selectable>().IsInteractable();
        }

        /// <summary>
        /// Waits on a condition when no single view type marks the end of a step, such as a popup
        /// closing or an animation reaching a frame.
        /// </summary>
        static void RunUntil(Func<bool> done, string what)
        {
            // The wait is capped at 60f passed to FrameLoop.RunUntil, double the 30f used for the
            // fairy voices in the start tests.
            FrameLoop.RunUntil(done, 60f);
            // The condition is checked again after the loop, so a wait that runs out fails here,
            // naming the awaited step and dumping the screen.
            Assert.True(done(), what + "; screen:\n" + Game.Screen());
            // Settling after the condition holds lets the frames that follow the change finish
            // before the next tap or assert.
            Game.Settle();
        }

        /// <summary>
        /// Uses the most recent request with this command, so a repeated call such as
        /// Synthesis.simulate is checked at its latest arguments. Last throws when the command was
        /// never sent, which also asserts that it was sent.
        /// </summary>
        JsonNode Args(string command) { return Server.Requests.Last(r => r.Command == command).Args; }

        // ---- 13. All units ---------------------------------------------------------------

        [Fact]
        public void AllUnitsListsTheCardsAndShowsTheChosenCardsStatus()
        {
            // Each test starts at my page with a logged-in user; the card names and ids below come
            // from the server's default data.
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            // The card box is fetched when All units opens, before any card is chosen.
            Assert.True(Server.WasCalled("CardBox.get_cards_all"));

            // Choosing a card fills the info tab; the stats below are the card's values as the
            // screen dump prints them.
            TapCard("Cecil");
            var screen = Game.Screen();
            Assert.Contains("nameText: Cecil", screen);
            Assert.Contains("className: Archer", screen);
            Assert.Contains("atkText: 53", screen);
            Assert.Contains("frontSkillText: Shot", screen);

            Tap("lockButton");
            // CardBox.lock takes a list of card seq ids. Cecil is seq 3, the same id that
            // CardBox.sale and Deck.set_slot receive in later tests.
            Assert.Equal("[[3]]", Args("CardBox.lock").ToJsonString());
            // The shipped user holds the secretary item (effect 5).
            Tap("secretaryButton");
            // Unlike lock, CardBox.set_main takes the single seq id without an outer list.
            Assert.Equal("[3]", Args("CardBox.set_main").ToJsonString());

            Tap("filterButton");
            WaitFor<CardFilterPopupAction>();
            // Sorting by card seq id puts Carol at the head of the list, which the next lines read
            // from the AllUnitView's list icons.
            Tap("cardSeqIdSort");
            Tap("decideButton");
            var list = UnityEngine.Object.FindObjectOfType<AllUnitView>().allMode.cardBoxList;
            Assert.Equal("Carol", list.icons.First().card.cardName);

            // No ronin: the old card's status and buttons go, and the simple list has no filter button.
            Tap("filterButton");
            Tap("ronin");
            Tap("decideButton");
            Assert.DoesNotContain("atkText", Game.Screen());
            // A Find result of 0 means no such control is shown: the info tab's buttons go along
            // with the status text.
            Assert.Equal(0, Game.Find("synthesisButton"));
            Assert.Equal(0, Game.Find("layoffButton"));
            // The class-up tab with no card hides its item buttons with the rest of its parts.
            Tap("tabButtons2");
            // The class-up tab's item buttons are read from the view itself, because they are
            // checked by object rather than by name.
            var buttons = UnityEngine.Object.FindObjectOfType<AllUnitClassupTabView>().buttons;
            Assert.DoesNotContain(buttons[0].button.gameObject, Game.Controls());
            Tap("simpleButton");
            // After switching to the simple list, the same filter check shows that buttonUI is not
            // shown at all.
            Assert.Equal(0, Game.Find("buttonUI"));
        }

        [Fact]
        public void AWeaponLockWithNoCardListedLeavesNoLoadingOpen()
        {
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            // The ronin filter leaves no card listed before the menu is used to reach the item
            // box.
            Tap("filterButton");
            Tap("ronin");
            Tap("decideButton");
            Tap("menuButton");
            Tap("itemButton");
            Tap("weaponTab");
            TapItem("Steel Sword");
            // The Steel Sword is locked in the shipped data, so tapping its lock button sends
            // EquipmentBox.unlock.
            Tap("lockButton");
            Assert.True(Server.WasCalled("EquipmentBox.unlock"));
            // Extra frames run so that a loading overlay opened for the unlock has time to close
            // before its absence is checked.
            Game.Settle();
            Assert.DoesNotContain("ModalLoading", Game.Screen());
        }

        [Fact]
        public void TheInfoTabTakesTheCardToCompose()
        {
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            TapCard("Bianca");
            // The info tab's compose button opens Compose with the chosen card already set as the
            // base, which the name text confirms.
            Tap("synthesisButton");
            WaitFor<ComposeAction>();
            Assert.Contains("nameText: Bianca", Game.Screen());
        }

        [Fact]
        public void LayoffSellsTheCardAndTakesItOffTheList()
        {
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            TapCard("Cecil");
            Tap("layoffButton");
            WaitFor<AllUnitLayoffAction>();
            // The layoff popup lists what the sale returns; for Cecil, an Archer, that is the
            // Archer Emblem.
            Assert.Contains("itemName: Archer Emblem", Game.Screen());

            // The popup's own layoffButton sells; it shares its name with the info tab's button
            // that opened it.
            Tap("layoffButton");
            // The popup closing marks the end of the sale, so the request and the list are checked
            // only after that.
            RunUntil(() => Game.OpenActions().OfType<AllUnitLayoffAction>().Count() == 0, "the layoff popup closes");
            Assert.Equal("[[3]]", Args("CardBox.sale").ToJsonString());
            // The list is rebuilt without the sold card: no icon anywhere still holds Cecil.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<CardBoxIcon>(), i => i.card != null && i.card.cardName == "Cecil");
        }

        [Fact]
        public void LayingOffARaisedCardAsksFirst()
        {
            // Raising the level of the third card in the card box answer (index 2, Cecil) to 5
            // turns on the level warning and not the rarity one.
            Server.Edit(d => d["rpc"]["CardBox.get_cards_all"][2]["level"] = 5);
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            TapCard("Cecil");
            Tap("layoffButton");
            WaitFor<AllUnitLayoffAction>();
            Tap("layoffButton");
            // The warning popup has separate texts for level and rarity; only the level one should
            // be active here.
            var warning = UnityEngine.Object.FindObjectOfType<AllUnitBulkLayoffWarningPopupView>();
            Assert.True(warning.WarningText_Lv.activeSelf);
            Assert.False(warning.WarningText_Rarity.activeSelf);
            // Cancel closes the warning without any sale being sent, so a second layoff tap is
            // needed to reach the warning again.
            Tap("CancelButton");
            Assert.False(Server.WasCalled("CardBox.sale"));

            Tap("layoffButton");
            // Confirming the warning goes on to the same sale as an unraised card, with the same
            // [[3]] argument.
            Tap("ConfirmButton");
            RunUntil(() => Game.OpenActions().OfType<AllUnitLayoffAction>().Count() == 0, "the layoff popup closes");
            Assert.Equal("[[3]]", Args("CardBox.sale").ToJsonString());
        }

        [Fact]
        public void BulkLayoffPicksOnlyUntouchedLowCards()
        {
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            Tap("bulkLayoffButton");
            WaitFor<AllUnitBulkLayoffAction>();
            // The bulk layoff screen turns off the filter button while cards are being picked.
            Assert.True(Disabled("filterButton"));
            // Alice (main card, deck) and Bianca (deck, level 40) cannot be picked.
            Tap("AutoSelectButton");
            // A picked card's empty equipment slots show no clickable button.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<EquipBoxIcon>(), i => i.equipmentInfo == null && i.button.interactable);
            // With the auto-picked cards, the confirm step totals the items they return; four
            // feathers are shown.
            Tap("confirmButton");
            WaitFor<AllUnitBulkLayoffConfirmAction>();
            Assert.Contains("featherItemText: x4", Game.Screen());

            Tap("layoffButton");
            RunUntil(() => Game.OpenActions().OfType<AllUnitBulkLayoffConfirmAction>().Count() == 0, "the bulk layoff ends");
            // The sold ids are sorted before comparing, so the order the client sends them in does
            // not matter: Cecil 3 and Dana 4.
            var sold = Args("CardBox.sale")[0].AsArray().Select(n => (int)n).OrderBy(n => n);
            Assert.Equal(new[] { 3, 4 }, sold);
        }

        [Fact]
        public void EquipTabChangesTheWeapon()
        {
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            TapCard("Alice");
            Tap("tabButtons1");
            WaitFor<AllUnitEquipTabActoin>();
            // The equip tab asks for the equipment that Alice, seq 1, may wear.
            Assert.Equal("[1]", Args("EquipmentBox.get_available_equipments").ToJsonString());

            // Icons whose parent is EquipBoxIconRoot are the card's own slots. The other
            // EquipBoxIcons are the spare equipment offered for the chosen slot.
            var slots = UnityEngine.Object.FindObjectsOfType<EquipBoxIcon>().Where(i => i.transform.parent.name == "EquipBoxIconRoot").ToList();
            TapObject(slots[0].button.gameObject);
            Assert.Contains("equipName: Long Sword", Game.Screen());
            // A spare is found by its equipmentInfo name; icons without equipment info are skipped
            // before the cast.
            var spare = UnityEngine.Object.FindObjectsOfType<EquipBoxIcon>().First(i => i.equipmentInfo != null && (string)i.equipmentInfo["equipment_name"] == "Iron Sword");
            TapObject(spare.button.gameObject);
            Assert.Contains("equipName: Iron Sword", Game.Screen());

            Tap("changeButton");
            // CardBox.equip sends the card id and the list of equipment ids: Alice 1 with the Iron
            // Sword 201.
            Assert.Equal("[1,[201]]", Args("CardBox.equip").ToJsonString());
            // The answer is Alice's own card with the sword.
            Tap("tabButtons0");
            var screen = Game.Screen();
            Assert.Contains("nameText: Alice", screen);
            Assert.Contains("className: Swordsman", screen);
            Assert.Contains("atkText: 125", screen);
            Assert.Contains("frontSkillText: Cleave", screen);
        }

        [Fact]
        public void CostumeChangeEquipsTheCostumeForTheChosenClass()
        {
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            TapCard("Bianca");
            Tap("tabButtons1");
            WaitFor<AllUnitEquipTabActoin>();
            var slots = UnityEngine.Object.FindObjectsOfType<EquipBoxIcon>().Where(i => i.transform.parent.name == "EquipBoxIconRoot").ToList();
            // The fourth slot of Bianca's card (index 3) is the one from which the Maid Dress is
            // offered.
            TapObject(slots[3].button.gameObject);
            var costume = UnityEngine.Object.FindObjectsOfType<EquipBoxIcon>().First(i => i.equipmentInfo != null && (string)i.equipmentInfo["equipment_name"] == "Maid Dress");
            TapObject(costume.button.gameObject);
            Tap("changeButton");
            WaitFor<AllUnitCostumeChangeAction>();
            Assert.Contains("equipName: Maid Dress", Game.Screen());
            // The costume popup's change button, named ChangeBUtton in the scene, stays off until
            // a class is chosen.
            Assert.True(Disabled("ChangeBUtton"));

            // Choosing the first class in the list enables the change button.
            Tap("characterList0");
            Tap("ChangeBUtton");
            RunUntil(() => Game.OpenActions().OfType<AllUnitCostumeChangeAction>().Count() == 0, "the costume popup closes");
            // Bianca is seq 2 and the Maid Dress seq 204. The costume is equipped first, then
            // CardBox.change_costume receives the card and the class value 1.
            Assert.Equal("[2,[204]]", Args("CardBox.equip").ToJsonString());
            Assert.Equal("[2,1]", Args("CardBox.change_costume").ToJsonString());
        }

        [Fact]
        public void AWrongAnswerForTheCardBoxShowsTheGamesAlert()
        {
            // An HTTP status of 500 for the card box call makes the game show its own alert rather
            // than the All units screen.
            Server.Edit(d => d["rpc_status"]["CardBox.get_cards_all"] = 500);
            LoginToMypage();
            OpenFromMenu("AllUnit");
            // No view type marks the alert, so the loop waits for its name in the screen dump.
            RunUntil(() => Game.Screen().Contains("ModalAlert"), "the alert shows");
            Assert.Contains("通信に失敗しました", Game.Screen());
        }

        // ---- 16. Class-up ----------------------------------------------------------------

        [Fact]
        public void ClassupSpendsTheEmblemAndPlaysTheEffect()
        {
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            TapCard("Bianca");
            Tap("tabButtons2");
            var screen = Game.Screen();
            Assert.Contains("nextClassName: Mage II", screen);
            // The tab shows the gold with thousands separators and a color tag, while the confirm
            // popup prints the raw value 1200.
            Assert.Contains("needGold: <color=white>1,200</color>", screen);
            // Three Mage Emblems are held against the one needed, so the first button is enabled.
            Assert.Contains("itemQuantity: <color=white>3</color>/1", screen);
            // The Hero Medal is not held: its button stays off.
            var buttons = UnityEngine.Object.FindObjectOfType<AllUnitClassupTabView>().buttons;
            Assert.True(buttons[0].button.interactable);
            Assert.False(buttons[1].button.interactable);

            TapObject(buttons[0].button.gameObject);
            WaitFor<AllUnitClassupConfirmAction>();
            // Closing the confirm and opening it again shows that closeButton removes it from the
            // open actions.
            Tap("closeButton");
            Assert.Empty(Game.OpenActions().OfType<AllUnitClassupConfirmAction>());
            TapObject(buttons[0].button.gameObject);
            WaitFor<AllUnitClassupConfirmAction>();
            Assert.Contains("needGoldValue: 1200", Game.Screen());
            Tap("classupButton");
            var effect = WaitFor<AllUnitClassupEffectAction>();
            // Classup.classup sends Bianca's seq 2 and the item id 90002, the same id ItemBox.sale
            // uses for the Mage Emblem.
            Assert.Equal("[2,90002]", Args("Classup.classup").ToJsonString());
            RunUntil(() => Game.Screen().Contains("nextName: Mage II"), "the class names show");
            // The effect counts as done when the LWF root movie's attached "root" reaches frame
            // 100; the button is tapped only after that.
            RunUntil(() => effect.view.classup.lwf.rootMovie.GetAttachedMovie("root").currentFrame >= 100, "the effect ends");

            Tap("button");
            WaitFor<AllUnitAction>();
        }

        [Fact]
        public void ACardAtTopClassCannotOpenTheClassupTab()
        {
            // Setting job_rank to 3 for the second card (index 1, Bianca) leaves her no next
            // class; Cecil keeps his.
            Server.Edit(d => d["rpc"]["CardBox.get_cards_all"][1]["job_rank"] = 3);
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            TapCard("Bianca");
            Assert.True(Disabled("tabButtons2"));
            TapCard("Cecil");
            Assert.False(Disabled("tabButtons2"));
            // The class-up tab is disabled before any cost is asked for, so Classup.get_cost is
            // never sent.
            Assert.False(Server.WasCalled("Classup.get_cost"));
        }

        // ---- 14. Deck --------------------------------------------------------------------

        [Fact]
        public void DeckShowsTheDeckAndPlacesACardInAnEmptyCell()
        {
            LoginToMypage();
            OpenFromMenu("Deck");
            WaitFor<DeckAction>();
            // Deck.get receives the deck index; the first deck is 0.
            Assert.Equal("[0]", Args("Deck.get").ToJsonString());
            Assert.Contains("deckIndexText: 第１部隊", Game.Screen());

            Tap("cell1");
            TapCard("Cecil");
            // The empty cell is chosen first, then the card. Deck.set_slot gets deck 0, cell 1 and
            // Cecil's seq 3.
            Assert.Equal("[0,1,3]", Args("Deck.set_slot").ToJsonString());

            // The second flag shows the second deck.
            TapObject(UnityEngine.Object.FindObjectsOfType<DeckFlag>().First(f => f.index == 1).buttonUI.gameObject);
            Assert.Equal("[1]", Args("Deck.get").ToJsonString());
            Assert.Contains("deckIndexText: 第２部隊", Game.Screen());
        }

        [Fact]
        public void DeckShowsTheChosenMembersStatusAndMakesItLeader()
        {
            LoginToMypage();
            OpenFromMenu("Deck");
            WaitFor<DeckAction>();
            Tap("cell3");
            var screen = Game.Screen();
            Assert.Contains("nameText: Bianca", screen);
            Assert.Contains("cardLvUI: 40", screen);
            Assert.Contains("backSkillUI: Heal", screen);

            Tap("changeLeaderButton");
            // The 3 here matches the tapped cell3, not Bianca's seq 2, as seen in her other calls.
            Assert.Equal("[0,3]", Args("Deck.set_leader").ToJsonString());
        }

        [Fact]
        public void TheLastLeaderOfTheFirstDeckCannotBeRemoved()
        {
            // Removing the second card from deck 0's answer leaves Alice as the only and leading
            // member.
            Server.Edit(d => d["rpc_by_arg"]["Deck.get"]["0"]["cards"].AsArray().RemoveAt(1));
            LoginToMypage();
            OpenFromMenu("Deck");
            WaitFor<DeckAction>();
            Tap("cell0");
            Assert.Contains("nameText: Alice", Game.Screen());
            // With one member left, both removing her and changing the leader are turned off.
            Assert.True(Disabled("removeButton"));
            Assert.True(Disabled("changeLeaderButton"));
        }

        [Fact]
        public void DeckSnapshotsSaveAndLoad()
        {
            LoginToMypage();
            OpenFromMenu("Deck");
            WaitFor<DeckAction>();
            Tap("deckSaveLoadButton");
            WaitFor<DeckSnapsShotAction>();
            // The snapshot screen's saveButton opens the confirm, whose own saveButton performs
            // the save; the load path below is built the same way.
            Tap("saveButton");
            WaitFor<DeckSaveConfirmAction>();
            Tap("saveButton");
            WaitFor<DeckSaveResultAction>();
            Assert.Equal("[0]", Args("DecksSnapshot.save").ToJsonString());
            Tap("confirmButton");

            Tap("deckSaveLoadButton");
            Tap("loadButton");
            WaitFor<DeckLoadConfirmAction>();
            Tap("loadButton");
            WaitFor<DeckLoadSuccessResultAction>();
            Assert.True(Server.WasCalled("DecksSnapshot.load"));
        }

        [Fact]
        public void ASnapshotMissingCardsEndsInTheFailurePopup()
        {
            // Marking the load answer's second element with incomplete_cards steers the result to
            // the failure popup instead of the success one.
            Server.Edit(d => d["rpc"]["DecksSnapshot.load"][1]["incomplete_cards"] = true);
            LoginToMypage();
            OpenFromMenu("Deck");
            WaitFor<DeckAction>();
            Tap("deckSaveLoadButton");
            Tap("loadButton");
            // The second loadButton tap belongs to the load confirm popup.
            Tap("loadButton");
            WaitFor<DeckLoadFailureResultAction>();
        }

        // ---- 15. Compose -----------------------------------------------------------------

        [Fact]
        public void ComposeFeedsAMaterialAndShowsTheResult()
        {
            LoginToMypage();
            OpenFromMenu("Compose");
            WaitFor<ComposeAction>();
            TapCard("Erin");
            TapCard("Dana");
            // Synthesis.simulate is sent on each change of materials with the base and material
            // list: Erin 5 and Dana 4.
            Assert.Equal("[5,[4]]", Args("Synthesis.simulate").ToJsonString());
            // The material sits in the first slot; a tap there takes it out.
            Tap("sackChara0");
            // Taking the material out sends the simulation again with an empty list.
            Assert.Equal("[5,[]]", Args("Synthesis.simulate").ToJsonString());
            Assert.True(Disabled("sackChara0"));
            TapCard("Dana");
            var screen = Game.Screen();
            // With Dana set again, the simulated gold cost is 300 and the experience 240; the
            // confirm shows the same 300.
            Assert.Contains("coinCount: 300", screen);
            Assert.Contains("expText: 240", screen);

            Tap("composeButton");
            WaitFor<ComposeConfirmationAction>();
            Assert.Contains("cost: 300", Game.Screen());
            Tap("composeButton");
            WaitFor<ComposeAnimationAction>();
            // The real synthesis is sent with the same base and material as the last simulation.
            Assert.Equal("[5,[4]]", Args("Synthesis.synthesize").ToJsonString());
            Assert.Contains("message: Erin grew stronger!", Game.Screen());
            var animation = UnityEngine.Object.FindObjectOfType<ComposeAnimationView>();
            // The animation's material player turns off once the materials are taken in; 300 more
            // frames then let it reach its end before the tap.
            RunUntil(() => !animation.materialPlayer.gameObject.activeSelf, "the materials are taken in");
            FrameLoop.Run(300);

            Tap("button");
            WaitFor<ComposeResultAction>();
            screen = Game.Screen();
            // The result shows Erin at level 9 and a bonus of +6.
            Assert.Contains("m_lvText: 9", screen);
            Assert.Contains("bonusStatus: +6", screen);
            Tap("nextButton");
            WaitFor<ComposeAction>();
        }

        [Fact]
        public void ComposeIsRefusedWithoutTheGold()
        {
            // A simulated cost of 999999 is more gold than the user holds, so the confirm button
            // is turned off.
            Server.Edit(d => d["rpc"]["Synthesis.simulate"]["cost"] = 999999);
            LoginToMypage();
            OpenFromMenu("Compose");
            WaitFor<ComposeAction>();
            TapCard("Alice");
            TapCard("Dana");
            Tap("composeButton");
            WaitFor<ComposeConfirmationAction>();
            Assert.True(Disabled("composeButton"));
        }

        // ---- 17. Transmigration ----------------------------------------------------------

        [Fact]
        public void TransmigrationRebornsTheCardAndReturns()
        {
            LoginToMypage();
            Tap("transmigrationButton");
            WaitFor<TransmigrationAction>();
            TapCard("Bianca");
            var screen = Game.Screen();
            Assert.Contains("jobNameText: Mage III", screen);
            Assert.Contains("needMoneyText: 5,000", screen);
            // The Rebirth Stone is held once against two needed, shown as 1/2, yet the decide
            // button stays enabled here.
            Assert.Contains("needItemText: 1/2", screen);

            Tap("decideButton");
            WaitFor<TransmigrationConfirmAction>();
            Assert.Contains("needItemNameText: Rebirth Stone×1", Game.Screen());
            Tap("decideButton");
            WaitFor<TransmigrateAnimationAction>();
            // Transmigration.transmigrate receives only Bianca's seq 2.
            Assert.Equal("[2]", Args("Transmigration.transmigrate").ToJsonString());
            Assert.Contains("transmigrationText: 本日付けをもって、主任に命ずる。", Game.Screen());
            // The closing message can be tapped only once m_clickableArea appears, after the
            // animation has run.
            RunUntil(() => Game.Find("m_clickableArea") > 0, "the message shows");
            Assert.Contains("m_target: Bianca was reborn!", Game.Screen());

            Tap("m_clickableArea");
            WaitFor<TransmigrationAction>();
        }

        [Fact]
        public void TransmigrationWantsTheStone()
        {
            // Setting has_quantity of the first card's first needed item to 0 turns the decide
            // button off.
            Server.Edit(d => d["rpc"]["Transmigration.get_cards"][0]["transmigration_need_items"][0]["has_quantity"] = 0);
            LoginToMypage();
            Tap("transmigrationButton");
            WaitFor<TransmigrationAction>();
            TapCard("Bianca");
            Assert.True(Disabled("decideButton"));
        }

        [Fact]
        public void TheTransmigrationButtonIsHiddenUntilItOpens()
        {
            // The user status flag alone decides whether my page shows the transmigration button.
            Server.Edit(d => d["user"]["status"]["is_transmigration_opened"] = false);
            LoginToMypage();
            Assert.Equal(0, Game.Find("transmigrationButton"));
        }

        // ---- 18. Items -------------------------------------------------------------------

        [Fact]
        public void ItemBoxShowsEachKindAndSellsAWeapon()
        {
            LoginToMypage();
            Tap("itemButton");
            WaitFor<ItemAction>();
            Tap("weaponTab");
            // The weapon tab asks for part 0; the two booleans are sent as given.
            Assert.Equal("[0,true,true]", Args("EquipmentBox.get_equipments_at_part").ToJsonString());
            // Before a choice the detail's buttons are hidden with it. The count holds the two
            // listed and the seven the cards wear.
            Assert.Equal(0, Game.Find("sellButton"));
            Assert.Equal(0, Game.Find("lockButton"));
            // The quantity component is read by reference, so after each tab switch below
            // count.number holds the new tab's total.
            var count = UnityEngine.Object.FindObjectOfType<ItemBoxQuantity>().quantity;
            Assert.Equal(9, count.number);
            TapItem("Iron Sword");
            var screen = Game.Screen();
            Assert.Contains("equipmentName: Iron Sword", screen);
            Assert.Contains("_attack: 45", screen);
            Assert.Contains("frontSkill: Cleave", screen);

            Tap("sellButton");
            WaitFor<ItemSellConfirmAction>();
            Assert.Contains("price: 50", Game.Screen());
            Tap("sellButton");
            Assert.Equal("[[201]]", Args("EquipmentBox.sale").ToJsonString());

            // Each equipment tab lists its own part, and its count agrees.
            var tabs = new[] { "weaponTab", "armorTab", "accessoryTab", "hengenTab" };
            // The loop starts at 1 because the weapon tab, part 0, was checked above. Tab index
            // equals part: armor 1, accessory 2, hengen 3.
            for (int part = 1; part < tabs.Length; part++)
            {
                Tap(tabs[part]);
                var listed = UnityEngine.Object.FindObjectsOfType<ListItem>().Select(i => i.getItemJson()).ToList();
                Assert.NotEmpty(listed);
                // Each listed entry's part field must equal the tab's index, so no entry leaks
                // from another part.
                Assert.All(listed, e => Assert.Equal(part, (int)e["part"]));
                Assert.Equal(listed.Count, count.number);
                TapObject(UnityEngine.Object.FindObjectOfType<ListItem>().button.gameObject);
                // Once an entry is chosen the detail's sell button appears, and only one control
                // of that name is touchable.
                Assert.Equal(1, Game.Controls().Count(c => c.name == "sellButton"));
            }

            Tap("materialTab");
            // Material, expander and rune tabs show no sell button before a choice; each then
            // shows its own detail field.
            Assert.Equal(0, Game.Find("sellButton"));
            TapItem("Mage Emblem");
            Assert.Contains("uniPrice: 50", Game.Screen());
            Tap("expanderTab");
            Assert.Equal(0, Game.Find("sellButton"));
            TapItem("Guard Gem");
            Assert.Contains("usedCost: 1", Game.Screen());
            Tap("runeTab");
            Assert.Equal(0, Game.Find("sellButton"));
            TapItem("Flame Rune");
            // The rune's cost range, 1 to 2, is the one that the rune set's total of 2 reflects in
            // the atelier test.
            Assert.Contains("costText: 1 〜 2", Game.Screen());
        }

        [Fact]
        public void ALockedOrWornWeaponCannotBeSoldAndTheLockTurnsOff()
        {
            LoginToMypage();
            Tap("itemButton");
            Tap("weaponTab");
            TapItem("Steel Sword");
            Assert.True(Disabled("sellButton"));
            Tap("lockButton");
            // EquipmentBox.unlock takes a list of ids as its first argument: the Steel Sword, 205.
            Assert.Equal("[205]", Args("EquipmentBox.unlock")[0].ToJsonString());
            // Once unlocked, the sword can be sold, so its lock alone had turned the sell button
            // off.
            Assert.False(Disabled("sellButton"));
        }

        [Fact]
        public void SuppliesAreUsedAndFilteredByTag()
        {
            LoginToMypage();
            Tap("itemButton");
            Tap("supplyTab");
            // The use button appears only after an item is chosen.
            Assert.Equal(0, Game.Find("useButton"));
            TapItem("Food Crate");
            Assert.Contains("description: Food Crate.", Game.Screen());
            Tap("useButton");
            WaitFor<ItemUseConfirmAction>();
            Assert.Contains("description: Fills the food store.", Game.Screen());
            Tap("useButton");
            // ItemBox.use sends the item id 80010, the image_id the event gift test also gives the
            // Food Crate, and a second argument.
            Assert.Equal("[80010,\"\"]", Args("ItemBox.use").ToJsonString());
            var crate = UnityEngine.Object.FindObjectsOfType<ListItem>().First(i => (string)i.getItemJson()["item_name"] == "Food Crate");
            // After one use the crate's quantity in the list has dropped to 1.
            Assert.Equal(1, (int)crate.getItemJson()["quantity"]);

            // The sort button opens the supply tag filter.
            Tap("_button");
            WaitFor<ItemSortFilterPopupAction>();
            Tap("boostFilter");
            Tap("acceptButton");
            var names = UnityEngine.Object.FindObjectsOfType<ListItem>().Select(i => (string)i.getItemJson()["item_name"]).ToList();
            // With the boost tag filter, EXP Incense is the only supply left in the list.
            Assert.Equal(new[] { "EXP Incense" }, names);
        }

        [Fact]
        public void TheWeaponFilterCanShowTheWornWeapons()
        {
            LoginToMypage();
            Tap("itemButton");
            Tap("weaponTab");
            // By default the weapon list leaves out worn weapons; Long Sword, worn by a card, is
            // missing.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ListItem>(), i => (string)i.getItemJson()["equipment_name"] == "Long Sword");
            Tap("_button");
            WaitFor<ItemWeaponSortFilterAction>();
            Tap("equipedFilter");
            Tap("acceptButton");
            // The weapon each of the seven cards wears.
            var names = UnityEngine.Object.FindObjectsOfType<ListItem>().Select(i => (string)i.getItemJson()["equipment_name"]).OrderBy(n => n).ToList();
            // The names are sorted, so duplicates such as the three Oak Staffs are compared by
            // count and not by order.
            Assert.Equal(new[] { "Knife", "Long Sword", "Oak Staff", "Oak Staff", "Oak Staff", "Short Bow", "Short Bow" }, names);
        }

        [Fact]
        public void MaterialsAreSoldByQuantityAndTheRenameTicketRenamesTheCompany()
        {
            LoginToMypage();
            Tap("itemButton");
            Tap("materialTab");
            TapItem("Mage Emblem");
            Tap("sellButton");
            WaitFor<ItemSellQuantitySelectAction>();
            // All three are offered; one fewer is sold.
            Assert.Contains("_numericText: 3", Game.Screen());
            Tap("_downButton");
            // Two emblems at the unit price of 50, shown in the material tab, give a price of 100.
            Assert.Contains("price: 100", Game.Screen());
            Tap("sellButton");
            WaitFor<ItemSellQuantityConfirmAction>();
            Tap("sellButton");
            // ItemBox.sale sends the list of item ids and the quantity: the Mage Emblem 90002 and
            // 2.
            Assert.Equal("[[90002],2]", Args("ItemBox.sale").ToJsonString());

            Tap("supplyTab");
            TapItem("Rename Ticket");
            Tap("useButton");
            WaitFor<ItemRenameInputAction>();
            Assert.True(Game.Type(Game.Find("newName"), "ねこ"));
            Tap("confirmButton");
            WaitFor<ItemRenameConfirmAction>();
            Tap("confirmButton");
            // The rename ticket, 80006, is used with the name chosen for the company as its second
            // argument.
            Assert.Equal("[80006,\"t100001\"]", Args("ItemBox.use").ToJsonString());
            Assert.Contains("companyName: ねこ", Game.Screen());
        }

        [Fact]
        public void ABoostCannotBeUsedWhileTheSameBoostRuns()
        {
            LoginToMypage();
            Tap("itemButton");
            Tap("supplyTab");
            TapItem("EXP Incense");
            // EXP Incense cannot be used while the experience x2 effect shown by the status button
            // is running.
            Assert.True(Disabled("useButton"));
        }

        [Fact]
        public void TheStatusButtonListsTheRunningTimeLimitedEffects()
        {
            LoginToMypage();
            Tap("statusButton");
            WaitFor<TimeLimitItemEffectAction>();
            var screen = Game.Screen();
            Assert.Contains("detail: Experience x2", screen);
            Assert.Contains("timer: 2017/12/01 10:00:00", screen);
            Tap("closeButton");
            Assert.Empty(Game.OpenActions().OfType<TimeLimitItemEffectAction>());
        }

        [Fact]
        public void AFullWeaponBoxStopsTheQuestWithTheLimitPopup()
        {
            // Both the flag on the user and the weapon count are set, so the quest check stops and
            // the popup has a number to show.
            Server.Edit(d => { d["user"]["status"]["is_over_weapon_box"] = true; d["new_user"]["status"]["weapon_count"] = 120; });
            LoginToMypage();
            OpenFromMenu("Quest");
            WaitFor<QuestAction>();
            Tap("questRecieveButton");
            WaitFor<ItemBoxLimitErrorPopupAction>();
            // The count over the limit of 100 is printed in red.
            Assert.Contains("weaponCount: <color=red>120</color>/100", Game.Screen());
            Tap("button");
            Assert.Empty(Game.OpenActions().OfType<ItemBoxLimitErrorPopupAction>());
            // Closing the popup also leaves no quest deck popup behind, so the quest never starts.
            Assert.Empty(Game.OpenActions().OfType<QuestDeckPopupAction>());
        }

        [Fact]
        public void AnEventsFirstGiftShowsInTheItemGetPopup()
        {
            Running("17111701");
            // The event answer gains a first_add_item object; the popup reads its name and
            // quantity from it.
            Server.Edit(d => d["rpc"]["Event17111701.get"]["first_add_item"] = JsonNode.Parse("{\"item_name\": \"Food Crate\", \"image_id\": 80010, \"usable_type\": 1, \"quantity\": 3}"));
            LoginToMypage();
            Tap("EventButtonPlayer(Clone)");
            WaitFor<EventItemGetPopupAction>();
            var screen = Game.Screen();
            Assert.Contains("itemName: Food Crate", screen);
            Assert.Contains("itemCount: 3個", screen);
            Tap("button");
            Assert.Empty(Game.OpenActions().OfType<EventItemGetPopupAction>());
            // After the gift popup closes, the event screen that was opened stays open.
            Assert.NotEmpty(Game.OpenActions().OfType<Event17111701Action>());
        }

        [Fact]
        public void TheEquipmentGrillShowsTheChosenWeaponsWindow()
        {
            Running("17072801");
            Server.Edit(d =>
            {
                // DeepClone is needed because a JsonNode can belong to one parent only; assigning
                // the same node a second time would throw.
                d["rpc"]["Event16072901.get_bake_equipments_at_part"] = d["rpc_by_arg"]["EquipmentBox.get_equipments_at_part"]["0"].DeepClone();
                // With is_bake true, the check answers that the chosen weapon can be baked, so its
                // window is shown.
                d["rpc"]["Event16072901.check_bake_equipment"] = JsonNode.Parse("{\"is_bake\": true}");
            });
            LoginToMypage();
            Tap("EventButtonPlayer(Clone)");
            WaitFor<Event17072801Action>();
            TapNth("bts0", 3);      // grill 4 bakes equipment
            WaitFor<Event17072801ItemPopupAction>();
            TapItem("Iron Sword");
            // The check receives the grill's number and the chosen weapon: grill 4 and the Iron
            // Sword 201.
            Assert.Equal("[4,201]", Args("Event16072901.check_bake_equipment").ToJsonString());
            var screen = Game.Screen();
            Assert.Contains("text_ItemName: Iron Sword", screen);
            Assert.Contains("text_SkillName_1: Cleave", screen);
            // The window shows the same attack 45 and skill that the item box shows for the Iron
            // Sword.
            Assert.Contains("StandardValues0: 45", screen);
        }

        // ---- 19. Equipment expanders -----------------------------------------------------

        /// <summary>Opens the territory from the menu and the atelier's page of this kind
        /// ("attach", "strong" or "detach").</summary>
        AtelierBuildingAction OpenAtelier(string type)
        {
            // Each call logs in again, so every atelier test starts from a fresh my page.
            LoginToMypage();
            Tap("subMenuButton");
            Tap("territoryButton");
            WaitFor<TerritoryAction>();
            Tap("atelierButton");
            // The atelier's page is chosen by the control name given in type.
            Tap(type);
            // The AtelierBuildingAction is returned so callers can wait on it or inspect it.
            return WaitFor<AtelierBuildingAction>();
        }

        [Fact]
        public void ExpanderSetPutsAGemInTheFreeSlot()
        {
            OpenAtelier("attach");
            // The sort popup takes the worn weapons in too and closes.
            Tap("_button");
            WaitFor<AtelierEquipFilterPopupAction>();
            Tap("allFilter");
            Tap("entryButton");
            // The entry button both applies the filter and closes the popup.
            Assert.Empty(Game.OpenActions().OfType<AtelierEquipFilterPopupAction>());
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<ListItem>(), i => i.getItemJson() != null && (string)i.getItemJson()["equipment_name"] == "Long Sword");
            TapItem("Steel Sword");
            // The sword's gem shows in its expander popup only.
            Assert.DoesNotContain("Power Gem", Game.Screen());
            Tap("expanderButton");
            Assert.Contains("name: Power Gem", Game.Screen());
            Tap("changeEquipButton");
            // The chosen sword shows an expander limit of 1.
            Assert.Contains("expanderLimitText: 1", Game.Screen());
            TapItem("Guard Gem");
            Tap("changeExpanderButton");
            // The selection count goes up as a gem is chosen for the free slot.
            Assert.Contains("selectExpanderCountText: 1", Game.Screen());
            Tap("setExpanderButton");
            WaitFor<ExpanderSetConfirmAction>();
            // The confirmation adds the gem's attack 5 and critical 1 to the sword.
            Assert.Contains("_attack: 65", Game.Screen());

            Tap("confirmButton");
            // The attach call gets the sword 205 and the list of chosen gems, here only Guard Gem
            // 302.
            Assert.Equal("[205,[302]]", Args("EquipmentExpanderBox.attach_expander_to_equipment").ToJsonString());
            WaitFor<ExpanderSetResultAction>();
            Tap("expanderButton");
            // The result's expander popup now lists Guard Gem on the sword.
            Assert.Contains("name: Guard Gem", Game.Screen());
            Tap("confirmButton");
            Assert.Empty(Game.OpenActions().OfType<ExpanderSetResultAction>());
        }

        [Fact]
        public void ExpanderSetWithTwoGemsCountsTheSwordsOwnSpecialOnce()
        {
            // The ninth entry of the part-0 equipment answer gets a slot_count of 3, and with it
            // two gems reach the selection count below.
            Server.Edit(d => d["rpc_by_arg"]["EquipmentBox.get_equipments_at_part"]["0"][8]["slot_count"] = 3);
            OpenAtelier("attach");
            TapItem("Steel Sword");
            Tap("changeEquipButton");
            TapItem("Guard Gem");
            Tap("changeExpanderButton");
            // The unused Power Gem shows with every gem listed.
            Tap("_button");
            Tap("expander0Filter");
            Tap("acceptButton");
            TapItem("Power Gem");
            Tap("changeExpanderButton");
            // Both gems are counted as chosen for the sword.
            Assert.Contains("selectExpanderCountText: 2", Game.Screen());
            Tap("setExpanderButton");
            WaitFor<ExpanderSetConfirmAction>();
            // The sword's ATK+5 and the two gems' ATK+5 each.
            Assert.Contains("ATK+15", Game.Screen());
        }

        [Fact]
        public void ExpanderStrongFusesARuneIntoAGem()
        {
            OpenAtelier("strong");
            TapItem("Guard Gem");
            Tap("changeExpanderButton");
            TapItem("Flame Rune");
            Tap("changeRuneButton");
            // The total max cost equals the Flame Rune's top cost of 2.
            Assert.Contains("totalMaxCostText: 2", Game.Screen());
            // The set's rune is marked for removal before the confirm; the set stays as it is.
            var runes = UnityEngine.Object.FindObjectOfType<Views.Territory.ExpanderStrong>().selectRuneList;
            // Tapping the rune set's first icon marks it for removal and turns on the remove
            // button.
            TapObject(runes.icons[0].button.gameObject);
            Assert.False(Disabled("removeRuneButton"));
            Tap("confirmButton");
            WaitFor<ExpanderStrongConfirmAction>();
            // The protection items are in the popup that the item use button opens.
            Assert.Equal(0, Game.Find("lowItemButton"));
            Tap("itemUseButton");
            Assert.Contains("lowItemCurrentText: 1", Game.Screen());
            Tap("confirmButton");
            // EquipmentExpanderBox.attach_runes receives the gem 302, the rune list with 401 and a
            // third value of 0.
            Assert.Equal("[302,[401],0]", Args("EquipmentExpanderBox.attach_runes").ToJsonString());
            Assert.Equal("Guard Gem", WaitFor<ExpanderStrongResultAction>().view.expander.name.text);
            // The result shows the gem's name and a value of +9.
            Assert.Contains("_valueText: +9", Game.Screen());
            Tap("confirmButton");
            // Back at the first step: the rune set, its add icons, its rune buttons and its costs are hidden with their panels.
            Assert.DoesNotContain(runes.icons[0].button.gameObject, Game.Controls());
            Assert.Equal(0, Game.Find("removeRuneButton"));
            Assert.Equal(0, Game.Find("changeRuneButton"));
            Assert.Equal(0, Game.Find("addButton"));
            Assert.DoesNotContain("totalMaxCostText", Game.Screen());
        }

        [Fact]
        public void ExpanderDetachTakesTheGemOffWithTongs()
        {
            OpenAtelier("detach");
            // Two pairs of tongs are held; removing one gem needs one.
            Assert.Contains("currentItemQuantity: 2", Game.Screen());
            TapItem("Steel Sword");
            Tap("changeEquipButton");
            var gem = UnityEngine.Object.FindObjectsOfType<ExpanderBoxIcon>().First(i => i.expanderInfo != null && (string)i.expanderInfo["expander_name"] == "Power Gem");
            TapObject(gem.button.gameObject);
            Tap("changeExpanderButton");
            Assert.Contains("needItemQuantity: 1", Game.Screen());
            Tap("confirmButton");
            WaitFor<ExpanderDetachConfirmAction>();
            Tap("confirmButton");
            // Detaching sends the sword 205 and the list of gems taken off: the Power Gem 303.
            Assert.Equal("[205,[303]]", Args("EquipmentExpanderBox.detach_expanders").ToJsonString());
            WaitFor<ExpanderDetachResultAction>();
            Tap("confirmButton");
        }

        [Fact]
        public void DetachWithoutTongsIsRefused()
        {
            // With no tongs held, confirm is turned off even after a gem is chosen.
            Server.Edit(d => d["rpc"]["EquipmentExpanderBox.get_detach_expander_item"]["quantity"] = 0);
            OpenAtelier("detach");
            TapItem("Steel Sword");
            Tap("changeEquipButton");
            var gem = UnityEngine.Object.FindObjectsOfType<ExpanderBoxIcon>().First(i => i.expanderInfo != null && (string)i.expanderInfo["expander_name"] == "Power Gem");
            TapObject(gem.button.gameObject);
            Tap("changeExpanderButton");
            Assert.True(Disabled("confirmButton"));
        }

        [Fact]
        public void DeckChoosingACardThenACellSetsTheCardThere()
        {
            LoginToMypage();
            OpenFromMenu("Deck");
            WaitFor<DeckAction>();
            var controls = Game.Controls();
            // The first touchable card icon is taken, whatever card it holds, so the expected
            // request is built from that card.
            var icon = UnityEngine.Object.FindObjectsOfType<CardBoxIcon>().First(i => i.card != null && controls.Contains(i.button.gameObject));
            TapObject(icon.button.gameObject);
            Tap("cell1");
            // Choosing the card first and the cell second sends the same Deck.set_slot as the
            // cell-first order.
            Assert.Equal("[0,1," + icon.card.cardSeqId + "]", Args("Deck.set_slot").ToJsonString());
        }

        /// <summary>
        /// Each case names an atelier page and the button that would confirm it; before anything is
        /// chosen that button is absent.
        /// </summary>
        [Theory]
        [InlineData("attach", "setExpanderButton")]
        [InlineData("strong", "confirmButton")]
        [InlineData("detach", "confirmButton")]
        public void AtelierConfirmWaitsForAChoice(string type, string confirm)
        {
            OpenAtelier(type);
            Assert.Equal(0, Game.Find(confirm));
        }

        [Fact]
        public void TheItemBoxShowsNoDetailLeftFromAnEarlierChoice()
        {
            LoginToMypage();
            Tap("itemButton");
            Tap("weaponTab");
            TapItem("Iron Sword");
            Tap("armorTab");
            Assert.DoesNotContain("Iron Sword", Game.Screen());
            // One entry is chosen in each of four tabs, so every tab has a detail to lose.
            var chosen = new[] { new[] { "materialTab", "Mage Emblem" }, new[] { "supplyTab", "Food Crate" }, new[] { "expanderTab", "Guard Gem" }, new[] { "runeTab", "Flame Rune" } };
            foreach (var c in chosen) { Tap(c[0]); TapItem(c[1]); }
            // Coming back to each tab shows no name left from the choice made there before.
            foreach (var c in chosen) { Tap(c[0]); Assert.DoesNotContain(c[1], Game.Screen()); }
        }

        [Fact]
        public void ARuneWithoutParamsShowsNoRowOfTheRuneBefore()
        {
            // A rune with an empty params array is appended to the rune answer.
            Server.Edit(d => d["rpc"]["EquipmentExpanderBox.get_runes_all"].AsArray().Add(JsonNode.Parse(
                "{\"rune_seq_id\": 402, \"rune_id\": 4502, \"icon_id\": 4502, \"rune_name\": \"Blank Rune\", \"sale_price\": 100, \"min_cost\": 1, \"max_cost\": 1, \"new\": 0, \"priority\": 1, \"tags\": [1], \"sort_tags\": [], \"mounted\": false, \"params\": []}")));
            LoginToMypage();
            Tap("itemButton");
            Tap("runeTab");
            TapItem("Flame Rune");
            // The Flame Rune's param row shows +4; after the Blank Rune is chosen, that row must
            // be gone from the screen.
            Assert.Contains("+4", Game.Screen());
            TapItem("Blank Rune");
            Assert.DoesNotContain("+4", Game.Screen());
        }

        [Fact]
        public void AllUnitsShowsHomeAgainAfterTheBulkLayoff()
        {
            LoginToMypage();
            OpenFromMenu("AllUnit");
            WaitFor<AllUnitAction>();
            Tap("bulkLayoffButton");
            WaitFor<AllUnitBulkLayoffAction>();
            // Leaving the bulk layoff goes back to All units, whose home button then returns to my
            // page.
            Tap("backButton");
            Tap("homeButton");
            WaitFor<MypageAction>();
        }
    }
}
