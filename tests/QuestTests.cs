// Quests and battles (jobs 20-25): reached from my page as the game joins them, run against the
// server stand-in's data (stubs/Server/data/30-quest.json).
using System;
using System.Linq;
using Brirezo.Views;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Brirezo.Tests
{
    public class QuestTests : GameTest
    {
        /// <summary>
        /// The class declares no fields, so tests share nothing through it; each test builds its
        /// own state by logging in or registering, and the Server.Edit calls change only the data
        /// that test reads.
        /// </summary>
        public QuestTests(ServerFixture f) : base(f) { }

        /// <summary>Taps a control that has no caption of its own: the button of the first open part of this kind.</summary>
        static void TapPart<T>(Func<T, Component> button, int nth = 0) where T : Component
        {
            // The selector lets a caller reach a public button field or, through Private, a
            // private one. ElementAt throws when fewer than nth+1 parts of type T are open, so a
            // missing part fails the test here instead of tapping nothing. Unity does not promise
            // an order for FindObjectsOfType, so callers that need one specific part work out its
            // index first.
            TapObject(button(UnityEngine.Object.FindObjectsOfType<T>().ElementAt(nth)).gameObject);
        }

        QuestAction OpenQuests()
        {
            LoginToMypage();
            OpenFromMenu("Quest");
            // Most callers ignore the returned action; the list they work with is whatever the
            // quest screen shows right after it opens.
            return WaitFor<QuestAction>();
        }

        /// <summary>From the quest list to the large boss gate, whose equipment grew in the last battle,
        /// past the season's how-to; with saveGrowth the grown equipment is saved and its popup closed.</summary>
        void OpenGate(bool saveGrowth = true)
        {
            OpenQuests();
            Tap("largeBossButton");
            // The grow popup is awaited before the how-to, and both stay open together; the
            // closeButton tap that follows shuts only the how-to.
            WaitFor<LargeBossGateGrowPopupAction>();
            WaitFor<LargeBossHowToPopupAction>();
            Tap("closeButton");
            // Callers that pass false get the grow popup still open and unsaved, so they can tap
            // its confirm, reroll or choice buttons themselves.
            if (!saveGrowth) return;
            Tap("confirmButton");
            // Thirty frames give the confirm's request and the popup's closing time to finish
            // before the caller's next tap.
            FrameLoop.Run(30);
        }

        /// <summary>From the quest list into the battle of the newest stage, past its talk and choice.</summary>
        void EnterTheMillBattle()
        {
            OpenQuests();
            // No stage is tapped first, so the stage taken is the one the list selects on opening;
            // the first test shows this is Bandits at the Mill.
            Tap("questRecieveButton");
            WaitFor<QuestDeckPopupAction>();
            Tap("questButton");
            WaitFor<BattleAction>();
            // The skip button only appears once the battle's talk has begun, so frames run until
            // Find reports it, for up to 30 frames.
            FrameLoop.RunUntil(() => Game.Find("scenarioSkipButton") > 0, 30);
            Tap("scenarioSkipButton");
            WaitFor<BattleScenarioSkipPopupAction>();
            Tap("skipButton");
            WaitFor<BattleChoicesAction>();
            // Tap is given the choice's caption here, not an object name; this branch leads
            // Quest.battle to be sent with [2], while the other branch sends [6].
            Tap("Charge the gate");
        }

        [Fact]
        public void TheQuestListShowsStagesAndSpecialQuestsAndOpensTheDeckPopup()
        {
            OpenQuests();
            // The newest open chapter's stages, the first one's detail.
            var screen = Game.Screen();
            // These texts belong to the stage selected on opening; recieveText 30 is the same 30
            // that the next test sees sent as the food in Quest.main_enter.
            Assert.Contains("titleText: 第一部 旅立ちの港", screen);
            Assert.Contains("title: Bandits at the Mill", screen);
            Assert.Contains("title: Road to the Mill", screen);
            Assert.Contains("recieveText: 30", screen);
            Assert.Contains("rewardText1: 1200", screen);
            // A stage with neither helper nor rule shows no helper button nor helper; no labyrinth lights.
            Assert.Equal(0, Game.Find("HelperButton"));
            // FindObjectsOfType only returns active objects, so an empty result means no
            // CardBoxIcon is shown anywhere on the screen.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Components.CardBoxIcon>());
            // The main tab shows no special chapter; its only unlabeled buttons are the two stages
            // (each tab's button is its own tab button).
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Views.Quest.SpecialChapter>());
            // Two stages, so exactly two controls are named "button"; a third would mean a special
            // chapter or another unlabeled control has appeared on the main tab.
            Assert.Equal(2, Game.Controls().Count(c => c.name == "button"));
            Assert.Equal(0, Game.Find("blackLightImg"));
            // The description and a rare drop's name show only in their panels.
            Assert.DoesNotContain("detailText", screen);
            // Tapping the rare drop opens its panel, and only then does the drop's name appear on
            // the screen.
            Tap("rareItemObj(Clone)");
            Assert.Contains("Mill Key", Game.Screen());
            // Opening the quest list asks for the main chapter's stages with [2]; the same 2 leads
            // the Quest.main_enter arguments in the next test.
            Assert.Contains(Server.Requests, r => r.Command == "Quest.main_stages" && r.Args.ToJsonString() == "[2]");
            // A stage with a helper shows it, and なし for the rule it doesn't have, behind the helper button.
            TapObject(UnityEngine.Object.FindObjectsOfType<Views.Quest.MainStage>().First(s => s.title.text == "Road to the Mill").button.gameObject);
            Tap("HelperButton");
            screen = Game.Screen();
            Assert.Contains("HelperText: Brave Greta", screen);
            Assert.Contains("WinConditionText: なし", screen);

            Tap("specialTabButton");
            // No labyrinth in the data: the chapter list hides its entry, button and all; the
            // chapter list has no stage to take.
            Assert.Equal(0, Game.Find("labyrinthButton"));
            Assert.Equal(0, Game.Find("questRecieveButton"));
            // Only the first special chapter is opened; it asks for its stages with chapter [7].
            TapPart<Views.Quest.SpecialChapter>(c => c.button);
            Assert.Contains(Server.Requests, r => r.Command == "Quest.special_stages" && r.Args.ToJsonString() == "[7]");
            screen = Game.Screen();
            Assert.Contains("title: Ruins Gate", screen);
            Assert.Contains("rewardText2: 300", screen);
            // The main stage's drop panel must not carry over into the special chapter's detail.
            Assert.DoesNotContain("Mill Key", screen);
            // A stage with a rule and no helper shows the rule and not the last stage's helper.
            Tap("HelperButton");
            Assert.Contains("WinConditionText: Defeat the ghost lord", Game.Screen());
            // HelperText must be absent, not just empty, so a helper left from Road to the Mill
            // would fail here.
            Assert.DoesNotContain("HelperText", Game.Screen());

            Tap("questRecieveButton");
            WaitFor<QuestDeckPopupAction>();
            screen = Game.Screen();
            Assert.Contains("titletext: Ruins Gate", screen);
            // costCount 40 is the special stage's cost, not the main stage's 30, which shows the
            // popup was built from the stage that is selected now.
            Assert.Contains("costCount: 40", screen);
            Assert.Contains("unitNameUI: Carla", screen);
            // A quest's popup: no large boss or deck-only start, no skip for a stage that can't skip.
            Assert.Equal(0, Game.Find("LargeBossEnterButton"));
            Assert.Equal(0, Game.Find("DeckSelectOnlyButton"));
            // Find never returns less than zero, so a sum of zero means neither skip toggle is
            // present.
            Assert.Equal(0, Game.Find("onSkipButton") + Game.Find("offSkipButton"));
            Tap("closeButton");
            Assert.DoesNotContain("QuestDeckPopupView", Game.Screen());
        }

        [Fact]
        public void AQuestBattlePlaysItsTalkChoiceAndRoundToTheResult()
        {
            OpenQuests();
            Tap("questRecieveButton");
            WaitFor<QuestDeckPopupAction>();
            Tap("questButton");
            WaitFor<BattleAction>();
            // The arguments hold the chapter 2 from the stage list, the stage's 12, and the food
            // cost of 30 shown earlier as recieveText.
            Assert.Contains(Server.Requests, r => r.Command == "Quest.main_enter" && r.Args.ToJsonString() == "[2,12,0,false,{\"food\":30},null]");

            // The talk reaches its first line only after some frames; asserting before it shows
            // would race the scenario.
            FrameLoop.RunUntil(() => Game.Screen().Contains("m_target: Bandits hold the mill"), 30);
            // Cancelling the skip keeps the talk going.
            Tap("scenarioSkipButton");
            WaitFor<BattleScenarioSkipPopupAction>();
            Tap("cancelButton");
            // Cancel must close the skip popup without skipping, so the same talk line is still on
            // the screen afterwards.
            Assert.DoesNotContain("BattleScenarioSkipPopupView", Game.Screen());
            Assert.Contains("m_target: Bandits hold the mill", Game.Screen());
            // The clickable area moves the talk to the point where the choices open.
            Tap("m_clickableArea");
            WaitFor<BattleChoicesAction>();
            // This battle offers plain choices only, so neither difficulty prefab appears; the sum
            // is zero only when both are absent.
            Assert.Equal(0, Game.Find("choiceEasyPrefab") + Game.Find("choiceHardPrefab"));
            Tap("Sneak round the back");
            FrameLoop.RunUntil(() => Game.Screen().Contains("m_target: Quietly, then."), 30);
            // No unit has escaped, so no status slot shows the escape mark.
            Assert.Null(GameObject.Find("m_EscapeImage"));
            Tap("m_clickableArea");

            // The battle plays out by itself, so up to 120 frames are allowed for it to reach the
            // first prize screen.
            WaitFor<BattleResultFirstPrizeAction>(120);
            // The Sneak branch sends Quest.battle with [6], against [2] for the Charge branch used
            // elsewhere.
            Assert.Contains(Server.Requests, r => r.Command == "Quest.battle" && r.Args.ToJsonString() == "[6]");
            Assert.True(Server.WasCalled("Quest.start_round"));
            Assert.True(Server.WasCalled("Quest.end_round"));
            Assert.True(Server.WasCalled("Quest.finish"));
        }

        [Fact]
        public void ChargingAfterASkippedTalkJumpsPastTheOtherBranchToTheBattle()
        {
            var logged = new System.Collections.Generic.List<string>();
            // Only LogType.Exception entries are collected, with their stack, so errors and
            // warnings logged by the game don't fail this test.
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) logged.Add(text + "\n" + stack); };
            Application.logMessageReceived += log;
            try
            {
                EnterTheMillBattle();
                WaitFor<BattleResultFirstPrizeAction>(120);
            }
            finally { Application.logMessageReceived -= log; }
            // This runs after the handler is removed, so a failing assert lists every exception
            // that was logged, with its stack.
            Assert.Empty(logged);
            Assert.Contains(Server.Requests, r => r.Command == "Quest.battle" && r.Args.ToJsonString() == "[2]");
        }

        [Fact]
        public void TheResultShowsFirstPrizePrizeDeckAndNewUnitThenMyPage()
        {
            EnterTheMillBattle();
            WaitFor<BattleResultFirstPrizeAction>(120);
            Assert.Contains("m_titleUI: Bandits at the Mill", Game.Screen());
            // One icon for each prize, none for the icons' template.
            Assert.Equal(2, Game.Controls().Count(c => c.name == "buttonUI"));
            Tap("nextButton");
            WaitFor<BattleResultPrizeAction>();
            // The prize screen shows one item icon; the two first-prize icons must be gone after
            // nextButton.
            Assert.Equal(1, Game.Controls().Count(c => c.name == "buttonUI"));
            var screen = Game.Screen();
            Assert.Contains("valueExpUI: 120", screen);
            // The money shows with a group separator, "1,200", while the quest list's rewardText1
            // showed the same 1200 without one.
            Assert.Contains("valueMoneyUI: 1,200", screen);
            Assert.Contains("valueIronUI: 10", screen);
            // The first tap ends the count-up if it still runs, the next goes on.
            Tap("nextButton");
            // Whether the count-up is still running depends on frame timing, so the second tap is
            // made only when the deck screen has not opened yet.
            if (!Game.OpenActions().OfType<BattleResultDeckAction>().Any()) Tap("nextButton");
            WaitFor<BattleResultDeckAction>();
            // Bianca is the deck unit shown after the battle; Dora on the next screen is the newly
            // gained unit, with her job and hp.
            Assert.Contains("unitName: Bianca", Game.Screen());
            Tap("nextButton");
            WaitFor<BattleResultGachaAction>();
            screen = Game.Screen();
            Assert.Contains("unitNameUI: Dora", screen);
            Assert.Contains("jobNameUI: Mage", screen);
            Assert.Contains("hpUI: 410", screen);
            Tap("nextButton");
            WaitFor<MypageAction>();
        }

        [Fact]
        public void ALostRoundOffersAContinueThatRetriesTheBattle()
        {
            // Every round now reports a loss, and 10 magic stones is enough to be offered a
            // continue on the lose popup.
            Server.Edit(d => { d["rpc"]["Quest.end_round"] = System.Text.Json.Nodes.JsonNode.Parse("{\"win\": false}"); d["new_user"]["resources"]["magic"] = 10; });
            EnterTheMillBattle();
            WaitFor<BattleLosePopupAction>(120);
            Tap("recoveryButton");
            WaitFor<BattleContinuePopupAction>();
            // The server is switched to a win before the retry is tapped, so the retried round
            // wins and reaches the result; this gives two Quest.start_round calls in total.
            Server.Edit(d => d["rpc"]["Quest.end_round"]["win"] = true);
            Tap("recoveryButton");
            WaitFor<BattleResultFirstPrizeAction>(120);
            Assert.True(Server.WasCalled("Quest.retry"));
            Assert.Equal(2, Server.Requests.Count(r => r.Command == "Quest.start_round"));
        }

        [Fact]
        public void GivingUpALostBattleReturnsToMyPage()
        {
            // The user's magic stays at its default here, which the next comment explains is below
            // the two needed for a continue.
            Server.Edit(d => d["rpc"]["Quest.end_round"] = System.Text.Json.Nodes.JsonNode.Parse("{\"win\": false}"));
            EnterTheMillBattle();
            WaitFor<BattleLosePopupAction>(120);
            // Without two magic stones the lose popup offers the shop instead of a continue.
            Assert.Equal(0, Game.Find("recoveryButton"));
            Assert.True(Game.Find("buyButton") > 0);
            // The same name is tapped twice: the first tap is on the lose popup and opens the
            // confirmation, the second confirms giving up.
            Tap("giveupButton");
            WaitFor<BattleGiveupPopupAction>();
            Tap("giveupButton");
            WaitFor<MypageAction>();
            Assert.True(Server.WasCalled("Quest.give_up"));
            // Giving up must not also finish the quest, so Quest.finish is never sent on this
            // path.
            Assert.False(Server.WasCalled("Quest.finish"));
        }

        [Fact]
        public void TheHundredthRoundAsksToGoOnAndGoesOnOrWithdrawingGivesUp()
        {
            Server.Edit(d =>
            {
                // Round 100 is the round that asks whether to go on, and a null win means the
                // round ends with neither a win nor a loss.
                d["rpc"]["Quest.start_round"]["round"] = 100;
                d["rpc"]["Quest.end_round"] = System.Text.Json.Nodes.JsonNode.Parse("{\"win\": null}");
            });
            EnterTheMillBattle();
            WaitFor<BattleRoundConfirmPopupAction>(120);
            // Going on plays the next round, which asks again.
            Tap("cancelButton");
            FrameLoop.RunUntil(() => Server.Requests.Count(r => r.Command == "Quest.start_round") == 2, 60);
            // The RunUntil stops quietly at the frame limit, so the count is asserted again to
            // fail clearly when the second round never started.
            Assert.Equal(2, Server.Requests.Count(r => r.Command == "Quest.start_round"));
            WaitFor<BattleRoundConfirmPopupAction>(120);
            Tap("withdrawalButton");
            WaitFor<MypageAction>();
            Assert.True(Server.WasCalled("Quest.give_up"));
        }

        [Fact]
        public void APlayerSkillCostingMoreThanTheVitalityOpensThePowerPopup()
        {
            EnterTheMillBattle();
            WaitForSkillButton();
            Tap("playerSkillButton");
            // The first tap on the second skill only selects it and shows its name; the second tap
            // on it tries to use it.
            TapNth("buttonUI", 1);
            Assert.Contains("infoSkillNameUI: Meteor", Game.Screen());
            TapNth("buttonUI", 1);
            // Meteor costs more than the vitality, so trying to use it opens the power popup
            // instead of sending the skill.
            WaitFor<BattlePlayerPowerPopupAction>();
            Tap("cancelButton");
            Assert.DoesNotContain("BattlePlayerPowerPopupView", Game.Screen());
            // Cancelling the power popup must send nothing, so Quest.player_skill is never called.
            Assert.False(Server.WasCalled("Quest.player_skill"));
            // Clearing the selection takes the skill's name, cost and text away with its popup.
            Tap("clickableArea");
            Assert.DoesNotContain("infoSkillNameUI", Game.Screen());
        }

        [Fact]
        public void AnUnfinishedQuestIsOfferedAtLoginAndResumesItsBattle()
        {
            // With has_quest true, registration offers the unfinished quest before my page opens.
            Server.Edit(d => d["rpc"]["Quest.has_quest"] = true);
            RegisterANewPlayer();
            WaitFor<QuestReopenPopupAction>();
            Tap("yesButton");
            WaitFor<BattleResultFirstPrizeAction>(120);
            Assert.True(Server.WasCalled("Quest.restore"));
            // Resuming comes from Quest.restore, not a new Quest.battle, yet the rounds are still
            // played with Quest.start_round.
            Assert.False(Server.WasCalled("Quest.battle"));
            Assert.True(Server.WasCalled("Quest.start_round"));
        }

        [Fact]
        public void DecliningAnUnfinishedBossChallengeAtLoginFinishesItToTheResult()
        {
            // is_challenger marks the unfinished quest as a boss challenge, and declining such a
            // challenge finishes it instead of giving it up.
            Server.Edit(d => { d["rpc"]["Quest.has_quest"] = true; d["rpc"]["Quest.is_challenger"] = true; });
            RegisterANewPlayer();
            WaitFor<QuestReopenPopupAction>();
            Tap("noButton");
            WaitFor<BattleResultFirstPrizeAction>(60);
            Assert.True(Server.WasCalled("Quest.finish"));
            Assert.False(Server.WasCalled("Quest.give_up"));
            // The result title is the same stage name shown in the quest list, which shows that
            // the finished quest was the mill stage.
            Assert.Contains("m_titleUI: Bandits at the Mill", Game.Screen());
        }

        [Fact]
        public void AnEndedSpecialQuestOrTooMuchFoodStopsTheEntry()
        {
            // The special entry now answers false, as it does once a timed quest has ended.
            Server.Edit(d => d["rpc"]["Quest.special_enter"] = false);
            OpenQuests();
            Tap("specialTabButton");
            TapPart<Views.Quest.SpecialChapter>(c => c.button);
            Tap("questRecieveButton");
            WaitFor<QuestDeckPopupAction>();
            Tap("questButton");
            // The game shows its message in place of the battle; Tap("button") below dismisses it
            // and leaves the quest list open again.
            Assert.Contains("時間限定クエストは終了しました", Game.Screen());
            Tap("button");
            WaitFor<QuestAction>();
            Assert.DoesNotContain(Server.Requests, r => r.Command == "Quest.battle");

            // A stage whose food cost is beyond the food cap cannot be taken.
            Server.Edit(d => d["rpc"]["Quest.special_stages"][0]["need_resource"]["food"] = 6000);
            Tap("backButton");      // the list came back on that chapter's stages
            TapPart<Views.Quest.SpecialChapter>(c => c.button);
            Tap("questRecieveButton");
            // The refusal appears straight after questRecieveButton, and the deck popup must never
            // open for a stage beyond the food cap.
            Assert.Contains("クエスト受注不可", Game.Screen());
            Assert.DoesNotContain("QuestDeckPopupView", Game.Screen());
        }
    
        [Fact]
        public void TheBattlefieldRunsFromTheTopThroughTheMapAndItsBattlesToTheResult()
        {
            LoginToMypage();
            OpenFromMenu("BattlefieldTop");
            WaitFor<BattlefieldTopAction>();
            Assert.True(Server.WasCalled("Battlefield.get_areas"));
            // The area button keeps its Button in a private _button field, so reflection reaches
            // it; index 0 is the first area FindObjectsOfType returns.
            TapPart<Views.BattlefieldTop.BattlefieldAreaButton>(b => Private<Button>(b, "_button"), 0);
            WaitFor<BattlefieldAreaDetailAction>();
            var screen = Game.Screen();
            Assert.Contains("roundCount: 5", screen);
            Assert.Contains("level: 25", screen);         // the highest open level is chosen
            Assert.Contains("maxBattleCount: 5", screen);
            TapPart<Views.BattlefieldTop.BattlefieldEnterButton>(b => Private<Button>(b, "_button"));
            WaitFor<BattlefieldEnterConfirmAction>();
            Tap("enterButton");
            WaitFor<BattlefieldMapAction>();
            // The enter arguments are [1,2,0]; the deck chosen below is sent later with
            // Battlefield.change_deck.
            Assert.Contains(Server.Requests, r => r.Command == "Battlefield.enter" && r.Args.ToJsonString() == "[1,2,0]");
            Assert.Contains("areaName: Wolf Plains", Game.Screen());
            // Find counts only the controls shown, so zero means the start cell's prefab is not
            // among them, unlike the placed clones.
            Assert.Equal(0, Game.Find("cellStartPrefab"));   // the cells' prefabs are not on the map

            // The second deck's leader becomes the unit on the map, and the battles take that deck.
            Tap("changeDeckButton");
            // The deck list is open here; index 1 is its second deck, whose leader Carla then
            // shows on the map.
            TapNth("buttonUI", 1);
            Assert.Contains("unitNameUI: Carla", Game.Screen());
            Tap("changeDeckButton");
            // The second changeDeckButton tap closes the list, and frames run until its buttonUI
            // entries are gone, which also lets the change request go out.
            FrameLoop.RunUntil(() => Game.Find("buttonUI") == 0, 10);
            // Deck index [1] matches the second entry tapped, and the same [1] is later used by
            // Deck.get for the battle.
            Assert.Contains(Server.Requests, r => r.Command == "Battlefield.change_deck" && r.Args.ToJsonString() == "[1]");
            Assert.Equal(0, Game.Find("buttonUI"));

            // Walking to the boss passes the box and meets the wolf on the way; after that battle
            // the walk goes on to the boss.
            Tap("cellBossPrefab(Clone)");
            WaitFor<BattlefieldBattleAction>(60);
            Assert.Contains(Server.Requests, r => r.Command == "Battlefield.move" && r.Args.ToJsonString() == "[2]");
            Assert.Contains(Server.Requests, r => r.Command == "Deck.get" && r.Args.ToJsonString() == "[1]");
            // Battlefield battles have no giveupButton, unlike quest battles.
            Assert.Equal(0, Game.Find("giveupButton"));      // the battlefield escapes instead
            // Up to 240 frames cover both battles, the wolf's and the boss's, and the walk between
            // them.
            WaitFor<BattlefieldResultPrizeAction>(240);
            Assert.Contains(Server.Requests, r => r.Command == "Battlefield.move" && r.Args.ToJsonString() == "[3]");
            // Two start_round calls: one for the wolf's battle and one for the boss's.
            Assert.Equal(2, Server.Requests.Count(r => r.Command == "Battlefield.start_round"));
            Assert.True(Server.WasCalled("Battlefield.finish"));
            screen = Game.Screen();
            Assert.Contains("m_titleUI: Normal", screen);
            Assert.Contains("valueExpUI: 340", screen);
            Assert.Equal(1, Game.Controls().Count(c => c.name == "buttonUI"));   // the box's icon only
            Tap("nextButton");
            // This is the same count-up rule as in the quest result: the first tap may only end
            // the count-up.
            if (!Game.OpenActions().OfType<BattlefieldResultDeckAction>().Any()) Tap("nextButton");
            WaitFor<BattlefieldResultDeckAction>();
            Tap("nextButton");
            WaitFor<MypageAction>();
        }

        [Fact]
        public void EscapingTheBattlefieldGivesUpAndAnUnfinishedOneIsOfferedAtLogin()
        {
            // With Battlefield.exists true, registration offers the unfinished battlefield instead
            // of my page.
            Server.Edit(d => d["rpc"]["Battlefield.exists"] = true);
            RegisterANewPlayer();
            WaitFor<BattlefieldRestorePopupAction>();
            Tap("restartButton");
            WaitFor<BattlefieldMapAction>();
            Assert.True(Server.WasCalled("Battlefield.restore"));
            // The restored map shows the prize count it was left with, here one bronze.
            Assert.Contains("m_prizeBronzeText: ×1", Game.Screen());

            Tap("escapeButton");
            WaitFor<BattlefieldEscapePopupAction>();
            Tap("giveupButton");
            WaitFor<BattlefieldResultPrizeAction>(60);
            Assert.True(Server.WasCalled("Battlefield.give_up"));
            // Escaping gives up the battlefield, but its result screens still run, with no
            // experience and no prize icon.
            Assert.Contains("valueExpUI: 0", Game.Screen());
            Assert.Equal(0, Game.Find("buttonUI"));   // no prize, no icon
        }

        [Fact]
        public void TheLargeBossGateLeadsToTheBossBattleAndItsResult()
        {
            Server.Edit(d => d["new_user"]["resources"]["magic"] = 100);   // enough to recover the power
            // The first visit of a season opens the how-to.
            OpenGate();
            var screen = Game.Screen();
            // These texts come from the gate's data after OpenGate has saved the growth and closed
            // the how-to.
            Assert.Contains("text_KeyCount: x3", screen);
            Assert.Contains("text_BossLV: 4", screen);
            Assert.Contains("text_minRound: 12", screen);
            Assert.Equal(0, Game.Find("MenuButton"));
            // The item buttons wait for a chosen item: a tap before one does nothing.
            Assert.Contains("ItemChange (disabled)", screen);
            Assert.Contains("ItemRemove (disabled)", screen);
            // Both item buttons are tapped while disabled, and the flow goes on unchanged to
            // ButtonEnter, which shows the taps had no effect.
            Tap("ItemRemove");
            Tap("ItemChange");
            Tap("ButtonEnter");
            WaitFor<QuestDeckPopupAction>();
            Assert.Contains("m_largeBoss_Operation_text: Attack", Game.Screen());
            // The edit lands before the enter tap, so the first round is lost; it is switched to a
            // win before the second round.
            Server.Edit(d => d["rpc"]["LargeBoss.end_round"]["win"] = false);   // the first round is lost
            Tap("LargeBossEnterButton");
            WaitFor<LargeBossBattleAction>();
            // The large boss enter sends [1,0,[]], where the empty list holds no items, because no
            // item was chosen.
            Assert.Contains(Server.Requests, r => r.Command == "LargeBoss.enter" && r.Args.ToJsonString() == "[1,0,[]]");
            // Meteor costs more than the power: its popup recovers the power, and then it is used.
            WaitForSkillButton();
            Tap("playerSkillButton");
            // A second wait is needed because the button only becomes tappable again once the
            // skill list has opened.
            WaitForSkillButton();   // the list is open
            TapNth("buttonUI", 1);
            Assert.Contains("infoCostUI: 60", Game.Screen());
            // Meteor costs 60, more than the power, so this second tap opens the power popup
            // instead of using the skill.
            TapNth("buttonUI", 1);
            WaitFor<BattlePlayerPowerPopupAction>();
            // Recovering calls LargeBoss.recover_vitality and spends the 100 magic stones given
            // above; the popup then closes, so the skill can be tapped again.
            Tap("recoveryButton");
            Assert.True(Server.WasCalled("LargeBoss.recover_vitality"));
            // This third tap on the same entry uses Meteor now that the power covers its cost.
            TapNth("buttonUI", 1);
            FrameLoop.RunUntil(() => Server.WasCalled("LargeBoss.player_skill"), 10);
            Assert.DoesNotContain("infoCostUI", Game.Screen());   // the list closed with its info
            // Only the first argument, 2, is pinned; the rest of the player_skill arguments are
            // left free.
            Assert.Contains(Server.Requests, r => r.Command == "LargeBoss.player_skill" && r.Args.ToJsonString().StartsWith("[2,"));
            // After the lost round another deck is chosen for the next.
            FrameLoop.RunUntil(() => Game.Find("decideDeckButton") > 0, 60);
            Server.Edit(d => d["rpc"]["LargeBoss.end_round"]["win"] = true);
            Tap("decideDeckButton");
            // The decide button goes away as soon as it is tapped, before the second round is
            // played.
            Assert.Equal(0, Game.Find("decideDeckButton"));
            WaitFor<LargeBossResultAction>(120);
            // Two start_round calls: the lost round and the one played with the newly decided
            // deck.
            Assert.Equal(2, Server.Requests.Count(r => r.Command == "LargeBoss.start_round"));
            // The first clear's prize comes before the records.
            Assert.DoesNotContain("text_level", Game.Screen());
            Tap("nextButton");
            screen = Game.Screen();
            Assert.Contains("text_level: 5", screen);
            Assert.Contains("text_round: 1", screen);
            // The one icon left is the box's; the first prize's icon must not carry over to the
            // records screen.
            Assert.Equal(1, Game.Controls().Count(c => c.name == "buttonUI"));   // the box's icon, not the first prize's
            Tap("nextButton");
            WaitFor<LargeBossGateAction>();
        }

        [Fact]
        public void AClosedLargeBossEventSendsThePlayerBackFromTheGate()
        {
            OpenGate();
            // Availability is turned off only after the gate has opened, so the gate shows first
            // and the check is made when entering.
            Server.Edit(d => d["user"]["status"]["is_large_boss_available"] = false);
            // Thirty frames pass so the gate can notice the change before ButtonEnter is tapped.
            FrameLoop.Run(30);
            Tap("ButtonEnter");
            WaitFor<LargeBossReturnPopupAction>();
            // The gate sends the player back without ever sending LargeBoss.enter.
            Assert.False(Server.WasCalled("LargeBoss.enter"));
            Tap("ConfirmButton");
            WaitFor<MypageAction>();
        }

        [Fact]
        public void AnEventsHowToButtonShowsItsHowToImageUntilClosed()
        {
            // The id passed to Running matches the Event16102801Action that the event button opens
            // below.
            Running("16102801");
            LoginToMypage();
            Tap("EventButtonPlayer(Clone)");
            WaitFor<Event16102801Action>();
            Tap("HowToButton");
            // The close button answers once the event's how-to image is taken from the cache.
            WaitFor<HowToPopupAction>();
            Tap("closeButton");
            // Closing removes the how-to from the open actions, not just its view from the screen.
            Assert.DoesNotContain(Game.OpenActions(), a => a is HowToPopupAction);
        }

        [Fact]
        public void TheQuestBookListsPartsChaptersAndStageStories()
        {
            LoginToMypage();
            Tap("collectionListButton");
            WaitFor<LibraryAction>();
            Tap("QuestBookButton");
            WaitFor<QuestBookAction>();
            Assert.True(Server.WasCalled("QuestBook.top"));
            // The first part is opened, which lists its chapters, among them chapter 2, The Old
            // Mill.
            TapPart<Components.QuestBookPartContent>(p => p.button);
            Assert.Contains("title: 第2章 The Old Mill", Game.Screen());
            // The chapter is found by its chapter_id; FindIndex returns -1 when no entry matches,
            // and ElementAt then throws, which fails the test.
            TapPart<Components.QuestBookContent>(c => c.button, UnityEngine.Object.FindObjectsOfType<Components.QuestBookContent>().ToList().FindIndex(c => (int)c.stageInfo["chapter_id"] == 2));
            // Opening chapter 2 asks for its stages with [2], the same chapter id the quest list
            // used.
            Assert.Contains(Server.Requests, r => r.Command == "QuestBook.get_main_stages" && r.Args.ToJsonString() == "[2]");
            var screen = Game.Screen();
            Assert.Contains("title: Road to the Mill", screen);
            Assert.Contains("questNumber: Quest 12", screen);
            // ContainsKey skips entries without a quest_id before the cast; the stage with
            // quest_id 1202 is the one whose story is opened.
            TapPart<Components.QuestBookContent>(c => c.button, UnityEngine.Object.FindObjectsOfType<Components.QuestBookContent>().ToList().FindIndex(c => c.stageInfo.ContainsKey("quest_id") && (int)c.stageInfo["quest_id"] == 1202));
            Assert.Contains("questDetail: Bandits have taken the old mill.", Game.Screen());
            Assert.True(Game.Find("readButton") > 0);
            // Back to the chapters: the stage's line and read button go with the stages.
            TapObject(UnityEngine.Object.FindObjectOfType<QuestBookView>().backButton.gameObject);
            Assert.DoesNotContain("readButton", Game.Screen());
            Assert.DoesNotContain("questDetail", Game.Screen());
            // The events tab lists years only: the main tab's chapters and stages go with their areas.
            Tap("tabButtons2");
            Assert.DoesNotContain("title: 第2章 The Old Mill", Game.Screen());
        }

        [Fact]
        public void TheQuestBooksEventsTabListsYearsChaptersAndStagesAndUnlocksALockedOne()
        {
            LoginToMypage();
            Tap("collectionListButton");
            // This test does not wait for LibraryAction; the next tap is expected to reach the
            // quest book button anyway.
            Tap("QuestBookButton");
            var book = WaitFor<QuestBookAction>();
            Tap("tabButtons2");
            Assert.True(Server.WasCalled("QuestBook.event_years"));
            // One tab is on; a tap on it leaves it on.
            Tap("tabButtons2");
            // Only the third tab is on, even after a second tap on it; a tap on a tab that is
            // already on does not switch it off.
            Assert.Equal(new[] { false, false, true }, book.view.tabButtons.Select(t => t.isOn));
            TapPart<Components.QuestBookPartContent>(p => p.button);
            // The first year entry is 2016, and opening it asks for that year's event chapters.
            Assert.Contains(Server.Requests, r => r.Command == "QuestBook.get_event_chapters" && r.Args.ToJsonString() == "[2016]");
            TapPart<Components.QuestBookContent>(c => c.button);
            Assert.Contains(Server.Requests, r => r.Command == "QuestBook.get_event_stages" && r.Args.ToJsonString() == "[1601]");
            Assert.Contains("title: 夜店の灯り", Game.Screen());
            // The stage is found by quest_id 160102 among the listed entries, in the same way as
            // in the main-tab test above.
            TapPart<Components.QuestBookContent>(c => c.button, UnityEngine.Object.FindObjectsOfType<Components.QuestBookContent>().ToList().FindIndex(c => c.stageInfo.ContainsKey("quest_id") && (int)c.stageInfo["quest_id"] == 160102));
            Assert.Contains("questDetail: 花火を見上げて", Game.Screen());
            Tap("openButton");
            WaitFor<UnlockPopupAction>();
            Assert.Contains("haveCount: 1", Game.Screen());
            Tap("unlockButton");
            // The unlock sends the chapter 1601 and a list holding 2.
            Assert.Contains(Server.Requests, r => r.Command == "QuestBook.unlock" && r.Args.ToJsonString() == "[1601,[2]]");
            Assert.True(Server.WasCalled("QuestBook.get_event_unlock_item"));
            // The event stages are read twice: once when the chapter opens and once after the
            // unlock, so the stage list is refreshed.
            Assert.Equal(2, Server.Requests.Count(r => r.Command == "QuestBook.get_event_stages"));
        }

        /// <summary>Runs frames until the battle's player skill button can be tapped.</summary>
        static void WaitForSkillButton()
        {
            // Find returns a 1-based position in Controls, with 0 when the button is absent; &&
            // keeps Controls from being read at index -1 when it is missing.
            FrameLoop.RunUntil(() => Game.Find("playerSkillButton") > 0 && Game.Controls()[Game.Find("playerSkillButton") - 1].GetComponent<Button>().interactable, 30);
        }

        /// <summary>A private serialized field of a part (the dungeon's and battlefield's widgets keep theirs private).</summary>
        static T Private<T>(object part, string field)
        {
            // GetField with NonPublic and Instance finds only fields declared on the part's own
            // runtime type; a private field of a base class is not found, and GetValue then
            // throws. The cast to a value type such as int needs the field to be exactly that
            // type.
            return (T)part.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(part);
        }

        [Fact]
        public void TheDungeonWalksToAMonsterFightsItAndClearsTheFloorAndAMission()
        {
            LoginToMypage();
            OpenFromMenu("Dungeon");
            WaitFor<DungeonAction>();
            Assert.True(Server.WasCalled("Dungeon.top"));
            // No fairy and no alert yet.
            Assert.Equal(0, Game.Find("UI_FAIRY_BUTTON"));
            Assert.Equal(0, Game.Find("AlertEnterButton"));
            Tap("AreaButton");
            // Opening the area asks for its first floor, with area 1101 and floor 1.
            Assert.Contains(Server.Requests, r => r.Command == "Dungeon.get_floor" && r.Args.ToJsonString() == "[1101,1]");
            Assert.Contains("testText: 第1層", Game.Screen());
            // The map must switch to quest mode before a cell can be chosen for the walk.
            Tap("UImodeChange_forQuest");
            // hit_4 chooses cell 4; the 4 appears in the Dungeon.enter arguments and again in the
            // first Dungeon.move.
            Tap("hit_4");
            // The dungeon enter button keeps its Button in a private field named EnterButton,
            // which is reached through Private.
            TapPart<DungeonEnterButton>(b => Private<Button>(b, "EnterButton"));
            Assert.Contains(Server.Requests, r => r.Command == "Dungeon.enter" && r.Args.ToJsonString() == "[1101,1,0,4,0,false]");
            WaitFor<DungeonBattleAction>(120);
            Assert.Contains(Server.Requests, r => r.Command == "Dungeon.move" && r.Args.ToJsonString() == "[4]");
            // A skill in a dungeon battle is the dungeon's, and the battle goes on from its turns.
            WaitForSkillButton();
            Tap("playerSkillButton");
            WaitForSkillButton();   // the list is open
            // The first tap selects the first skill and the second uses it, the same
            // select-then-use pattern as the quest battle.
            TapNth("buttonUI", 0);
            TapNth("buttonUI", 0);
            FrameLoop.RunUntil(() => Server.WasCalled("Dungeon.player_skill"), 30);
            Assert.True(Server.WasCalled("Dungeon.player_skill"));
            // Up to 240 frames cover the fight, the floor's end and the mission check.
            WaitFor<DungeonMissionCompleteAction>(240);
            Assert.True(Server.WasCalled("Dungeon.end_round"));
            Assert.True(Server.WasCalled("Dungeon.finish"));
            Assert.DoesNotContain(Game.OpenActions(), a => a is DungeonBattleAction);
            // The newly attained mission is confirmed and its prize shown before the floor is read again.
            Assert.Contains(Server.Requests, r => r.Command == "Dungeon.confirm_mission" && r.Args.ToJsonString() == "[1101,1]");
            // The mission's prize icon is tapped to show the item's name.
            Tap("buttonUI");
            Assert.Contains("itemNameUI: Moss Lantern", Game.Screen());
            // Only one get_floor call so far; the floor is read again only after NextButton.
            Assert.Equal(1, Server.Requests.Count(r => r.Command == "Dungeon.get_floor"));
            Tap("NextButton");
            Assert.Equal(2, Server.Requests.Count(r => r.Command == "Dungeon.get_floor"));
        }

        [Fact]
        public void ADebuffCellOnTheDungeonWalkPlaysItsEffectAndTheWalkMovesOn()
        {
            // The cell at index 2 of the enter answer gets a debuff event, and the first move then
            // sent is [2] rather than the [4] the walk sends without it.
            Server.Edit(d => d["rpc"]["Dungeon.enter"]["cells"][2]["event"] = new System.Text.Json.Nodes.JsonObject { ["event_type"] = "debuff", ["debuff_type"] = "patkdown" });
            LoginToMypage();
            OpenFromMenu("Dungeon");
            WaitFor<DungeonAction>();
            Tap("AreaButton");
            Tap("UImodeChange_forQuest");
            Tap("hit_4");
            TapPart<DungeonEnterButton>(b => Private<Button>(b, "EnterButton"));
            // The debuff's effect plays its sounds to its end, and only then is the move sent.
            FrameLoop.RunUntil(() => Server.WasCalled("Dungeon.move"), 60);
            Assert.Contains(Server.Requests, r => r.Command == "Dungeon.move" && r.Args.ToJsonString() == "[2]");
        }

        [Fact]
        public void TheDungeonHowToOpensAndAnUnfinishedDungeonOrAWalkIsGivenUp()
        {
            // With Dungeon.exists true, registration offers the unfinished dungeon first.
            Server.Edit(d => d["rpc"]["Dungeon.exists"] = true);
            RegisterANewPlayer();
            WaitFor<DungeonReopenPopupAction>();
            Tap("noButton");
            WaitFor<MypageAction>();
            // Declining at login gives up with [-1].
            Assert.Contains(Server.Requests, r => r.Command == "Dungeon.give_up" && r.Args.ToJsonString() == "[-1]");

            // Exists is turned off so that opening the dungeon again does not offer the reopen
            // popup a second time.
            Server.Edit(d => d["rpc"]["Dungeon.exists"] = false);
            OpenFromMenu("Dungeon");
            WaitFor<DungeonAction>();
            Tap("HowtoButton");
            WaitFor<DungeonHowToPopupAction>();
            Tap("closeButton");
            Assert.DoesNotContain("DungeonHowToPopupView", Game.Screen());

            // A walk given up halfway, before its monster, reads the floor again, whose list opens.
            Tap("AreaButton");
            Assert.Equal(0, Game.Find("giveupButton"));   // map-select mode shows no give-up; it lies in the quest panel
            Tap("UImodeChange_forQuest");
            Tap("hit_4");
            TapPart<DungeonEnterButton>(b => Private<Button>(b, "EnterButton"));
            var map = UnityEngine.Object.FindObjectOfType<Brirezo.Components.DungeonMapController>();
            // The walk's progress is read from the private m_EnterIndex each frame; giving up once
            // it reaches 2 happens halfway, before the monster.
            FrameLoop.RunUntil(() => Private<int>(map, "m_EnterIndex") >= 2, 60);
            Tap("giveupButton");
            // The give-up popup has no action type to wait for, so its CancelButton appearing
            // marks that it is open.
            FrameLoop.RunUntil(() => Game.Find("CancelButton") > 0, 60);   // the give-up popup is open
            // On the give-up popup EnterButton confirms giving up.
            Tap("EnterButton");
            // Two give_up calls: the one declined at login and this one.
            Assert.Equal(2, Server.Requests.Count(r => r.Command == "Dungeon.give_up"));
            Assert.False(Server.WasCalled("Dungeon.move"));
            Assert.Equal(0, Game.Find("CancelButton"));
            Tap("FloorSelectButton");
            Assert.Contains("testText: 第2層", Game.Screen());
            // Closed, the floor list takes its floors and buttons with it; the area list, never opened, shows none.
            var floors = UnityEngine.Object.FindObjectOfType<DungeonFloorListPopup>();
            Tap("CloseButton");
            Assert.DoesNotContain("testText: 第2層", Game.Screen());
            // The closed list's enter button must not remain among the shown controls.
            Assert.DoesNotContain(Private<Button>(floors, "EnterButton").gameObject, Game.Controls());
            Assert.Equal(0, Game.Find("ListNextButton"));
        }

        [Fact]
        public void AnUnfinishedDungeonWalkResumesAtLoginIntoItsBattle()
        {
            Server.Edit(d => d["rpc"]["Dungeon.exists"] = true);
            RegisterANewPlayer();
            WaitFor<DungeonReopenPopupAction>();
            Tap("yesButton");
            WaitFor<DungeonBattleAction>(120);
            Assert.True(Server.WasCalled("Dungeon.restore"));
            // The restored walk reads floor 1 of area 1101 and moves to cell 4, the same as a
            // fresh entry does.
            Assert.Contains(Server.Requests, r => r.Command == "Dungeon.get_floor" && r.Args.ToJsonString() == "[1101,1]");
            Assert.Contains(Server.Requests, r => r.Command == "Dungeon.move" && r.Args.ToJsonString() == "[4]");
            // Resuming never sends Dungeon.enter; the walk comes back from Dungeon.restore.
            Assert.False(Server.WasCalled("Dungeon.enter"));
        }

        [Fact]
        public void TheGateSavesTheGrownEquipmentAndSetsTheGrowthTypePicked()
        {
            // The growth is left unsaved so its popup is still open and can be checked here.
            OpenGate(false);
            var screen = Game.Screen();
            Assert.Contains("text_equipment_name: Night Blade", screen);
            // texts_val0 120 is the grown value; the reroll test below sees it become 150.
            Assert.Contains("texts_val0: 120", screen);
            Tap("confirmButton");
            Assert.True(Server.WasCalled("LargeBoss.delete_equipment_notice"));
            // Confirming first deletes the notice, then saves the grown equipment with [true].
            Assert.Contains(Server.Requests, r => r.Command == "LargeBoss.choice_equipment_save" && r.Args.ToJsonString() == "[true]");
            Assert.DoesNotContain("LargeBossGateGrowPopupView", Game.Screen());

            // With no equipment set, the boss equipment button offers the growth types to pick,
            // under the saved equipment's popup.
            FrameLoop.Run(30);
            Tap("InnerButton");
            WaitFor<LargeBossGateFixedPopupAction>();
            Tap("confirmButton");
            WaitFor<LargeBossGateEqChangePopupAction>();
            // The equipment change popup offers two growth types, as the two "Bt" controls.
            Assert.Equal(2, Game.Controls().Count(c => c.name == "Bt"));
            Assert.Equal(0, Game.Find("ResetConfirmButton"));   // it lies in the hidden reset confirmation
            TapNth("Bt", 0);
            Tap("confirmButton");
            // Picking the first type sends set_equipment with [80001,1,6]; 80001 is the equipment
            // id the season-close test also uses.
            Assert.Contains(Server.Requests, r => r.Command == "LargeBoss.set_equipment" && r.Args.ToJsonString() == "[80001,1,6]");
            Assert.DoesNotContain(Game.OpenActions(), a => a is LargeBossGateEqChangePopupAction);
        }

        [Fact]
        public void TheGateShowsItsSavedEquipmentAndAtLevelOneAsksAboutAnEmptySlot()
        {
            // next_level is given as the string "1", which is the case where the gate asks about
            // an empty slot before entering.
            Server.Edit(d => d["rpc"]["LargeBoss.get"]["next_level"] = "1");
            OpenGate();
            Tap("Fixed_On");
            WaitFor<LargeBossGateFixedPopupAction>();
            Assert.Contains("text_equipment_name: Night Blade", Game.Screen());
            Assert.Contains("text_LV: Lv3", Game.Screen());
            Tap("confirmButton");
            Assert.DoesNotContain("LargeBossGateFixedPopupView", Game.Screen());

            FrameLoop.Run(30);
            Tap("ButtonEnter");
            WaitFor<LargeBossGateNoSetCheckPopupAction>();
            // Confirming the empty-slot question goes on to the deck popup as usual.
            Tap("ConfirmButton");
            WaitFor<QuestDeckPopupAction>();
        }

        [Fact]
        public void TheGateOpensForAPlayerWithoutBossEquipment()
        {
            // An empty equipment list must still let the fixed popup open without the gate
            // failing.
            Server.Edit(d => d["rpc"]["LargeBoss.get"]["equipments"] = System.Text.Json.Nodes.JsonNode.Parse("[]"));
            OpenGate();
            Tap("Fixed_On");
            WaitFor<LargeBossGateFixedPopupAction>();
        }

        [Fact]
        public void AGrownEquipmentIsChosenAgainstTheSavedOneBeforeItIsSaved()
        {
            // The notice holds the equipment saved before it grew, at level 2.
            Server.Edit(d =>
            {
                var notice = d["rpc"]["LargeBoss.get_equipment_notice"];
                // DeepClone is needed because a JsonNode can have only one parent; attaching the
                // same node a second time would throw.
                notice["temporarily_equipment"] = notice["equipment"].DeepClone();
                notice["temporarily_equipment"]["equipment_level"] = "2";
                // The delete reply carries the same notice, so the choice popup still has both
                // equipments after the notice is deleted.
                d["rpc"]["LargeBoss.delete_equipment_notice"] = notice.DeepClone();
            });
            OpenGate(false);
            Tap("confirmButton");
            WaitFor<LargeBossChoiceEquipmentPopupAction>();
            Assert.True(Server.WasCalled("LargeBoss.delete_equipment_notice"));
            // Both levels are shown side by side: 3 for the grown equipment and 2 for the one
            // saved before it grew.
            Assert.Contains("Lv_NowVal: 3", Game.Screen());
            Assert.Contains("Lv_NowVal: 2", Game.Screen());
            Tap("growthEqButton");
            WaitFor<LargeBossChoicedPopupAction>();
            Tap("DecideButton");
            // DecideButton and ConfirmButton are both tapped before the save, and the grown
            // equipment is saved with [true].
            Tap("ConfirmButton");
            Assert.Contains(Server.Requests, r => r.Command == "LargeBoss.choice_equipment_save" && r.Args.ToJsonString() == "[true]");
            Assert.DoesNotContain(Game.OpenActions(), a => a is LargeBossGateGrowPopupAction);
        }

        [Fact]
        public void ARerollWithItsItemsRerollsTheEquipmentAndShowsTheNewGrowth()
        {
            OpenGate(false);
            Tap("rerollButton");
            WaitFor<LargeBossRerollConfirmPopupAction>();
            // The player already holds two reroll items, so the confirm rerolls directly.
            Assert.Contains("text_haveItemCount: 2", Game.Screen());
            Tap("RerollConfirmButton");
            FrameLoop.RunUntil(() => Server.WasCalled("LargeBoss.reroll_equipment"), 10);
            WaitFor<LargeBossGateGrowPopupAction>();
            // After the reroll, the grow popup opens again with the new value 150 in place of 120.
            Assert.Contains("texts_val0: 150", Game.Screen());
            // Having the items means the quick shop's lineup is never asked for.
            Assert.False(Server.WasCalled("ItemQuicklyShop.get_lineup"));
        }

        [Fact]
        public void ARerollWithoutItsItemOpensTheShopWhereMagicBuysThem()
        {
            Server.Edit(d =>
            {
                // Without the reroll item, confirming opens the shop, and 100 magic stones are
                // enough to buy there.
                d["rpc"]["LargeBoss.get_equipment_notice"]["reroll_data"]["has_item"] = false;
                d["new_user"]["resources"]["magic"] = 100;
            });
            OpenGate(false);
            Assert.Contains("text_CanRerollCount: 2", Game.Screen());
            Tap("rerollButton");
            WaitFor<LargeBossRerollConfirmPopupAction>();
            Assert.Contains("text_haveItemCount: 0", Game.Screen());
            Tap("RerollConfirmButton");
            WaitFor<LargeBossGateRerollShopAction>();
            // The shop asks for the lineup of item 70101, the item that is bought below.
            Assert.Contains(Server.Requests, r => r.Command == "ItemQuicklyShop.get_lineup" && r.Args.ToJsonString() == "[70101]");
            Assert.Contains("magicNeedCount: 20", Game.Screen());
            Tap("plusButton");
            // One plus tap takes the amount to the 5 items shown on the confirmation, priced at 90
            // magic stones.
            Tap("replaceButton");
            WaitFor<LargeBossGateRerollShopConfirmAction>();
            Assert.Contains("txt_itemCount:  x5", Game.Screen());
            Assert.Contains("needMagicCount: 90", Game.Screen());
            // With enough magic the buy button buys them; the shop closes and the grow popup reads its notice again.
            Tap("button");
            // The buy sends the same 70101 and the amount 5 shown on the confirmation.
            Assert.Contains(Server.Requests, r => r.Command == "ItemQuicklyShop.buy" && r.Args.ToJsonString() == "[70101,5]");
            Assert.DoesNotContain(Game.OpenActions(), a => a is LargeBossGateRerollShopAction);
            // The grow popup reads its notice again after the purchase, giving two
            // get_equipment_notice calls.
            Assert.Equal(2, Server.Requests.Count(r => r.Command == "LargeBoss.get_equipment_notice"));
        }

        [Fact]
        public void AClosedSeasonLetsThePlayerKeepTheSavedEquipmentAtMyPage()
        {
            // The first login reaches my page before the edit, so the season's close is only read
            // at the second login below.
            LoginToMypage();
            Server.Edit(d =>
            {
                var eq = d["rpc"]["LargeBoss.get"]["equipments"][0];
                // Each entry is cloned separately, since one JsonNode can't sit under two parents;
                // the temporary copy is then set to level 2.
                d["rpc"]["LargeBoss.close_season"] = new System.Text.Json.Nodes.JsonObject { ["80001"] = new System.Text.Json.Nodes.JsonObject { ["current_equipment"] = eq.DeepClone(), ["temporarily_equipment"] = eq.DeepClone() } };
                d["rpc"]["LargeBoss.close_season"]["80001"]["temporarily_equipment"]["equipment_level"] = "2";
            });
            LoginAgain();
            // The season's grown equipment and the saved one are offered side by side.
            WaitFor<LargeBossCloseSeasonChoicePopupAction>();
            Assert.Contains("text_LV: Lv3", Game.Screen());
            Assert.Contains("text_LV: Lv2", Game.Screen());
            Tap("savedEqButton");
            WaitFor<LargeBossChoicedPopupAction>();
            Tap("DecideButton");
            WaitFor<LargeBossCloseSeasonPopupAction>();
            // Keeping the saved equipment sends its id 80001 with true.
            Assert.Contains(Server.Requests, r => r.Command == "LargeBoss.choice_finish_equipment_save" && r.Args.ToJsonString() == "[80001,true]");
            Assert.Contains("text_ItemLv:  Lv4", Game.Screen());
            // close_season is set to false before confirming, so any later ask for it answers
            // false.
            Server.Edit(d => d["rpc"]["LargeBoss.close_season"] = false);
            Tap("ConfirmButton");
            WaitFor<MypageAction>();
            Assert.DoesNotContain("LargeBossCloseSeasonPopupView", Game.Screen());
        }

        [Fact]
        public void AnUnfinishedLargeBossBattleResumesAtLoginToItsResult()
        {
            // With LargeBoss.exists true, registration offers the unfinished boss battle.
            Server.Edit(d => d["rpc"]["LargeBoss.exists"] = true);
            RegisterANewPlayer();
            WaitFor<LargeBossReopenPopupAction>();
            Tap("yesButton");
            WaitFor<LargeBossResultAction>(120);
            Assert.True(Server.WasCalled("LargeBoss.restore"));
            Assert.False(Server.WasCalled("LargeBoss.enter"));
            // The resumed battle is finished without a new enter.
            Assert.True(Server.WasCalled("LargeBoss.finish"));
        }

        [Fact]
        public void AFirstPrizeOfOnlyAnItemStillComesBeforeTheRecords()
        {
            Server.Edit(d =>
            {
                d["rpc"]["LargeBoss.exists"] = true;
                // The first prize list is replaced by a copy of the first box alone, so the first
                // prize holds only an item.
                d["rpc"]["LargeBoss.finish"]["first_prize_list"] = new System.Text.Json.Nodes.JsonArray(d["rpc"]["LargeBoss.finish"]["boxes"][0].DeepClone());
            });
            RegisterANewPlayer();
            WaitFor<LargeBossReopenPopupAction>();
            Tap("yesButton");
            WaitFor<LargeBossResultAction>(120);
            // Even with only an item as the first prize, the records come after nextButton, as in
            // the full boss battle test.
            Assert.DoesNotContain("text_level", Game.Screen());
            Tap("nextButton");
            Assert.Contains("text_level: 5", Game.Screen());
            Assert.Equal(1, Game.Controls().Count(c => c.name == "buttonUI"));
        }

        [Fact]
        public void AnUnfinishedLargeBossBattleCanBeGivenUpAtLogin()
        {
            Server.Edit(d => d["rpc"]["LargeBoss.exists"] = true);
            RegisterANewPlayer();
            WaitFor<LargeBossReopenPopupAction>();
            Tap("noButton");
            // Declining at login gives up the battle and leaves the player at the boss gate, not
            // at my page.
            WaitFor<LargeBossGateAction>();
            Assert.True(Server.WasCalled("LargeBoss.give_up"));
            Assert.False(Server.WasCalled("LargeBoss.restore"));
        }

        [Fact]
        public void TheSpecialTabHidesTheMainStages()
        {
            OpenQuests();
            Tap("specialTabButton");
            // The main stages' titles must be gone while the special tab is shown, and they come
            // back with the main tab.
            Assert.DoesNotContain("title: Bandits at the Mill", Game.Screen());
            Tap("mainTabButton");
            Assert.Contains("title: Bandits at the Mill", Game.Screen());
        }

        [Fact]
        public void TheQuestsOpenAgainOnTheStageWhoseDeckPopupWasClosed()
        {
            OpenQuests();
            // Road to the Mill is picked by its title, so it is selected instead of the stage
            // shown on opening.
            TapObject(UnityEngine.Object.FindObjectsOfType<Views.Quest.MainStage>().First(s => s.title.text == "Road to the Mill").button.gameObject);
            Tap("questRecieveButton");
            WaitFor<QuestDeckPopupAction>();
            Tap("closeButton");
            Tap("backButton");      // to the chapters, the parts, then home
            Tap("backButton");
            // The screen is left entirely, so the stage remembered below can't come from the quest
            // screen staying open.
            Tap("homeButton");
            WaitFor<MypageAction>();
            OpenFromMenu("Quest");
            WaitFor<QuestAction>();
            // recieveText 20 is Road to the Mill's, not the 30 of the stage shown on the first
            // opening, so the last stage whose deck popup was closed is selected again.
            Assert.Contains("recieveText: 20", Game.Screen());
        }
    }
}
