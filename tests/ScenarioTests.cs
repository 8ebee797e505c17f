// Scenario, character story and talk (jobs 26) and the test screens of the debug menu (job 51),
// played from the start against the server stand-in's data (stubs/Server/data/40-scenario.json).
using System.Linq;
using Brirezo.Components.Scenario;
using Brirezo.Components.UI;
using Brirezo.Views;
using Headless;
using UnityEngine;
using Xunit;

namespace Brirezo.Tests
{
    /// <summary>
    /// Each test walks the game's own screens from boot or login and checks two things: the fields
    /// Game.Screen() prints and the commands recorded in Server.Requests. Tests that need unusual
    /// server answers call Server.Edit before the step that reads them.
    /// </summary>
    public class ScenarioTests : GameTest
    {
        /// <summary>
        /// The fixture goes straight to GameTest, which supplies the Tap, WaitFor, LoginToMypage
        /// and BootTo helpers used throughout.
        /// </summary>
        public ScenarioTests(ServerFixture f) : base(f) { }

        // Taps this object (a blank list entry has no caption to find it by).
        static void TapGui(string label)
        {
            // ClickGui returns false when no drawn control carries the label, and the failure
            // message then carries the whole screen so the missing caption can be seen.
            Assert.True(Game.ClickGui(label), label + " is not drawn:\n" + Game.Screen());
            // Two frames run after the click, then Settle, so the next assertion sees the screen
            // after the click has been handled.
            FrameLoop.Run(2);
            Game.Settle();
        }

        // My page -> library -> quest book -> part 1 -> chapter 1 -> stage 1 -> read.
        ScenarioAction OpenScenario()
        {
            LoginToMypage();
            Tap("collectionListButton");
            Tap("QuestBookButton");
            WaitFor<QuestBookAction>();
            // The chapter and the stage are found by the quest_name in each QuestBookContent's
            // stageInfo. The ContainsKey check skips entries that have no name before the cast.
            Tap("button");
            // First throws when no entry has that quest name, so a missing chapter fails the test
            // here rather than later.
            TapObject(Object.FindObjectsOfType<Components.QuestBookContent>().First(c => c.stageInfo.ContainsKey("quest_name") && (string)c.stageInfo["quest_name"] == "第1章 旅立ち").button.gameObject);
            // The stage entry is searched only after the chapter tap, by its own quest name.
            TapObject(Object.FindObjectsOfType<Components.QuestBookContent>().First(c => c.stageInfo.ContainsKey("quest_name") && (string)c.stageInfo["quest_name"] == "新しい仲間").button.gameObject);
            Tap("readButton");
            // The returned action is what WaitFor found, though the tests here mostly ignore it.
            return WaitFor<ScenarioAction>();
        }

        [Fact]
        public void AScenarioPlaysItsScriptThroughItsChoiceToItsEnd()
        {
            OpenScenario();
            // The first argument of QuestBook.enter is the stage id, and 1010101 must be the stage
            // picked in OpenScenario.
            Assert.Contains(Server.Requests, r => r.Command == "QuestBook.enter" && r.Args[0].ToString() == "1010101");
            // The screen prints fields as "name: value", so the speaker and the line are checked
            // as separate entries.
            Assert.Contains("m_characterName: 社長", Game.Screen());
            Assert.Contains("今日から君もこの会社の一員だ。", Game.Screen());

            Tap("m_clickableArea");
            Assert.Contains("m_characterName: アリス", Game.Screen());
            Assert.Contains("よろしくお願いします、社長！", Game.Screen());

            // The "next" command asks the server for scene 2 and plays it.
            Tap("m_clickableArea");
            // Comparing the whole JSON array pins both the stage id 1010101 and the scene number
            // 2, in that order.
            Assert.Contains(Server.Requests, r => r.Command == "QuestBook.next" && r.Args.ToJsonString() == "[1010101,2]");
            Assert.Contains("最初の仕事は何にしますか？", Game.Screen());

            Tap("m_clickableArea");
            WaitFor<ScenarioChoicesAction>();
            // This choice screen must draw neither choiceEasyPrefab nor choiceHardPrefab, while
            // its captions still show.
            Assert.Equal(0, Game.Find("choiceEasyPrefab") + Game.Find("choiceHardPrefab"));
            Assert.Contains("町で休む", Game.Screen());
            // The choice is tapped by its caption. The other caption must leave the screen
            // afterwards.
            Tap("森を調べる");
            Assert.DoesNotContain("町で休む", Game.Screen());
            Assert.Contains("森へ出発です！", Game.Screen());

            // "finish" clears the quest and goes back to the quest book where the stage was chosen.
            Tap("m_clickableArea");
            WaitFor<QuestBookAction>();
            // The scenario action must be closed, not just hidden under the quest book.
            Assert.DoesNotContain(Game.OpenActions(), a => a is ScenarioAction);
            Assert.Contains("questDetail: 社長とアリスの出会い", Game.Screen());
        }

        [Fact]
        public void ATapWhileALineIsTypedShowsItWholeTheLogListsItAndAutoPlaysOn()
        {
            OpenScenario();
            // The chat group's TextAnimator is held so the full line (text) and the part shown so
            // far (target.text) can be compared mid-typing.
            var chat = Object.FindObjectOfType<ScenarioChatUIGroup>();
            var typing = chat.GetComponentInChildren<TextAnimator>();
            // Game.Click is used instead of Tap, and frames then run only until typing of the
            // second line has begun, so the line is caught before it is complete.
            Game.Click(Game.Find("m_clickableArea"));
            FrameLoop.RunUntil(() => typing.isPlay && typing.text == "よろしくお願いします、社長！", 10);
            // The shown text still differs from the full line here, which proves the next tap
            // lands while the line is being typed.
            Assert.NotEqual(typing.text, typing.target.text);

            // This tap completes the line: target.text now equals the full line, and no
            // QuestBook.next is sent, so the script did not advance.
            Game.Click(Game.Find("m_clickableArea"));
            Assert.Equal("よろしくお願いします、社長！", typing.target.text);
            Game.Settle();
            Assert.Contains("よろしくお願いします、社長！", Game.Screen());
            Assert.False(Server.WasCalled("QuestBook.next"));

            Tap("logButton");
            WaitFor<LogPopupAction>();
            // The log lists the earlier line, with its speaker and text as separate fields.
            Assert.Contains("chara: 社長", Game.Screen());
            Assert.Contains("text: 今日から君もこの会社の一員だ。", Game.Screen());
            Tap("closeButton");

            // The auto button (its m_button) plays on without taps, into the next scene.
            TapObject(Object.FindObjectOfType<ScenarioView>().autoButton.GetComponentsInChildren<UnityEngine.UI.Button>().Last().gameObject);
            // No taps happen from here on. RunUntil, with a limit of 30, waits for auto play to
            // reach the "next" command by itself.
            FrameLoop.RunUntil(() => Server.WasCalled("QuestBook.next"), 30);
            Game.Settle();
            Assert.Contains("最初の仕事は何にしますか？", Game.Screen());
        }

        [Fact]
        public void TheEndButtonAsksFirstCancelPlaysOnAndCloseLeavesForTheQuestBook()
        {
            OpenScenario();
            // The end button is kept so the same object can be tapped again after cancelling.
            var endButton = Object.FindObjectOfType<ScenarioView>().endButton.GetComponentsInChildren<UnityEngine.UI.Button>().Last().gameObject;
            TapObject(endButton);
            WaitFor<ScenarioClosePopupAction>();
            Tap("cancelButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is ScenarioClosePopupAction);
            // After cancel, a tap still advances to the second line, so the scenario went on as
            // before.
            Tap("m_clickableArea");
            Assert.Contains("よろしくお願いします、社長！", Game.Screen());

            TapObject(endButton);
            WaitFor<ScenarioClosePopupAction>();
            // Close leaves the scenario for the quest book. QuestBook.next is never sent, so
            // leaving does not play the next scene.
            TapObject(Object.FindObjectOfType<ScenarioClosePopupView>().closeButton.gameObject);
            WaitFor<QuestBookAction>();
            Assert.DoesNotContain(Game.OpenActions(), a => a is ScenarioAction);
            Assert.False(Server.WasCalled("QuestBook.next"));
        }

        [Fact]
        public void AScenarioTheServerRefusesShowsTheGamesAlert()
        {
            // QuestBook.enter is set to answer status 500 before login. These are the steps of
            // OpenScenario, without waiting for a ScenarioAction, since none opens.
            Server.Edit(d => d["rpc_status"]["QuestBook.enter"] = 500);
            LoginToMypage();
            Tap("collectionListButton");
            Tap("QuestBookButton");
            Tap("button");
            TapObject(Object.FindObjectsOfType<Components.QuestBookContent>().First(c => c.stageInfo.ContainsKey("quest_name") && (string)c.stageInfo["quest_name"] == "第1章 旅立ち").button.gameObject);
            TapObject(Object.FindObjectsOfType<Components.QuestBookContent>().First(c => c.stageInfo.ContainsKey("quest_name") && (string)c.stageInfo["quest_name"] == "新しい仲間").button.gameObject);
            Tap("readButton");
            Assert.Contains("ModalAlert", Game.Screen());
            // No scenario screen is built behind the alert.
            Assert.DoesNotContain("m_clickableArea", Game.Screen());
        }

        // My page -> quest -> back to the chapters, where the character story button shows.
        CharaStoryAction OpenCharaStory()
        {
            LoginToMypage();
            // This button opens the quest screen. Backing out of it reaches the chapter list,
            // where characterStoryButton is.
            Tap("StandardButtonPlayer(Clone)");
            WaitFor<QuestAction>();
            Tap("backButton");
            Tap("characterStoryButton");
            return WaitFor<CharaStoryAction>();
        }

        [Fact]
        public void TheCharacterStoryListsTheStaffTheirEpisodesAndTakesTheQuest()
        {
            OpenCharaStory();
            Assert.Contains("charaNumber: 社員番号001", Game.Screen());
            Assert.Equal(0, Game.Find("recieveButton"));
            // A staff member not yet unlocked is listed with a question-mark caption and a
            // disabled button.
            Assert.Contains("button charaNoButtonPrefab(Clone) \"？？？\" (disabled)", Game.Screen());

            Tap("アリス");
            // Tapping a name requests that character's stages, with character id 10100101 as the
            // first argument.
            Assert.Contains(Server.Requests, r => r.Command == "Quest.character_stages" && r.Args[0].ToString() == "10100101");
            Assert.Contains("titleText: 剣士アリス 社員番号1", Game.Screen());
            Assert.Contains("stageName: アリスの約束", Game.Screen());
            // The first stage needs 5 food and rewards 50. The second stage, tapped below, needs
            // 8.
            Assert.Contains("recieveText: 5", Game.Screen());
            Assert.Contains("rewardText1: 50", Game.Screen());
            Assert.Equal(0, Game.Find("charaButtonPrefab(Clone)"));
            Assert.Equal(0, Game.Find("stageButton"));                  // each stage is one button
            Tap("アリスの約束");                                           // the second stage
            Assert.Contains("recieveText: 8", Game.Screen());

            // Back to the list: the book's name and the stages go with the stage view.
            Tap("backButton");
            // After back, the stage view's fields are gone and the staff list shows again.
            Assert.DoesNotContain("charaText:", Game.Screen());
            Assert.Equal(0, Game.Find("stageButtonPrefab(Clone)"));
            Assert.Contains("charaNumber: 社員番号001", Game.Screen());
            Tap("アリス");

            Tap("recieveButton");
            WaitFor<QuestDeckPopupAction>();
            Assert.Contains("titletext: アリスの決意", Game.Screen());
            // Closing the deck popup must close its action too, before the second attempt.
            Tap("closeButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is QuestDeckPopupAction);

            Tap("recieveButton");
            WaitFor<QuestDeckPopupAction>();
            Tap("charaStoryButton");
            WaitFor<BattleAction>();
            // The arguments are character 10100101, stage 1, 0, false, the food cost {"food":5}
            // (the 5 shown in recieveText), then null.
            Assert.Contains(Server.Requests, r => r.Command == "Quest.character_enter" && r.Args.ToJsonString() == "[10100101,1,0,false,{\"food\":5},null]");
            // WaitFor is given a limit of 120 so the battle can run through to its first-prize
            // screen.
            WaitFor<BattleResultFirstPrizeAction>(120);
            Assert.Contains("m_titleUI: アリスの決意", Game.Screen());
        }

        [Fact]
        public void AnEpisodeEatingMoreFoodThanTheStoreHoldsIsRefused()
        {
            // The first stage's food need is raised to 99999 before the screen loads. The food
            // check then refuses it, and the deck popup never opens.
            Server.Edit(d => d["rpc"]["Quest.character_stages"][0]["need_resource"]["food"] = 99999);
            OpenCharaStory();
            Tap("アリス");
            Tap("recieveButton");
            Assert.Contains("クエスト受注不可", Game.Screen());
            Assert.DoesNotContain(Game.OpenActions(), a => a is QuestDeckPopupAction);
        }

        [Fact]
        public void TheDungeonPrologueTalkPlaysBothScenesAndReturns()
        {
            LoginToMypage();
            OpenFromMenu("Dungeon");
            WaitFor<DungeonAction>();
            Tap("prologueButton");
            WaitFor<TalkAction>();
            // Opening the prologue asks the server for its scenes before the first line shows.
            Assert.True(Server.WasCalled("Dungeon.get_scenario"));
            Assert.Contains("m_characterName: ルカ", Game.Screen());
            Assert.Contains("ここが地下迷宮の入り口です、社長。", Game.Screen());

            Tap("m_clickableArea");
            Assert.Contains("m_characterName: 社長", Game.Screen());
            Assert.Contains("よし、進もう。", Game.Screen());

            Tap("m_clickableArea");
            // After the last line, frames run (limit 10) until finish_scenario is sent.
            FrameLoop.RunUntil(() => Server.WasCalled("Dungeon.finish_scenario"), 10);
            Game.Settle();
            Assert.DoesNotContain(Game.OpenActions(), a => a is TalkAction);
            Assert.True(Server.WasCalled("Dungeon.finish_scenario"));

            // A prologue without scenes leaves the screen usable.
            Server.Edit(d => d["rpc"]["Dungeon.get_scenario"] = System.Text.Json.Nodes.JsonNode.Parse("{}"));
            Tap("prologueButton");
            Tap("AreaButton");
        }

        // Title -> the platform id (debug builds) -> debug menu.
        void OpenDebugMenu()
        {
            // BootTo stops at the title without logging in, so this menu has no session.
            BootTo<TitleAction>();
            Tap("platformId");
            WaitFor<DebugMenuAction>();
        }

        // The title logs out and the test battle screens ask the server at once: the session they
        // need is the one the title keeps when a new player closes the name popup after logging in.
        void OpenDebugMenuLoggedIn()
        {
            // ReachNameEntry logs a new player in. Cancelling the name popup keeps that session on
            // the title.
            ReachNameEntry();
            Tap("cancelButton");
            Tap("platformId");
            WaitFor<DebugMenuAction>();
        }

        [Fact]
        public void TheBattleTestScreenListsTheChaptersAndStartsThePickedStage()
        {
            OpenDebugMenuLoggedIn();
            Tap("testBattleButton");
            WaitFor<TestBattleAction>();
            // Opening the screen asks has_quest first, and the chapter captions show because the
            // edited answer is absent here.
            Assert.True(Server.WasCalled("Quest.has_quest"));
            Assert.Contains("[gui] The Snow Pass", Game.Screen());
            // LargeBoss opens no popup, so the screen's buttons stay.
            TapGui("LargeBoss");
            Assert.Contains("[gui] The Snow Pass", Game.Screen());
            // Tapping a chapter requests its stages, with chapter 2 as the first argument.
            TapGui("The Old Mill");
            Assert.Contains(Server.Requests, r => r.Command == "Quest.main_stages" && r.Args[0].ToString() == "2");
            TapGui("Bandits at the Mill");
            WaitFor<BattleAction>();
            // Only the prefix is checked: chapter 2, stage 12, 0, false. The rest of the arguments
            // are not compared.
            Assert.Contains(Server.Requests, r => r.Command == "Quest.main_enter" && r.Args.ToJsonString().StartsWith("[2,12,0,false"));
        }

        [Fact]
        public void TheScenarioTestScreenResumesTheRunningQuestAndOpensTheBattlePopups()
        {
            // With has_quest answering true, the screen offers the running quest instead of the
            // chapter list.
            Server.Edit(d => d["rpc"]["Quest.has_quest"] = true);
            OpenDebugMenuLoggedIn();
            Tap("testScenarioButton");
            WaitFor<TestScenarioAction>();
            Assert.DoesNotContain("[gui] The Snow Pass", Game.Screen());

            // A popup hides the screen's buttons until it is closed.
            TapGui("Continue");
            WaitFor<BattleContinuePopupAction>();
            // GUI.drawn is empty while the popup is open, so no screen button can be clicked
            // through it.
            Assert.Empty(GUI.drawn);
            Tap("cancelButton");
            Assert.DoesNotContain(Game.OpenActions(), a => a is BattleContinuePopupAction);
            Assert.Contains("[gui] comeBack", Game.Screen());

            TapGui("comeBack");
            WaitFor<BattleAction>();
            Assert.True(Server.WasCalled("Quest.get_quest"));
            // comeBack resumes through get_quest and restore and never calls main_enter.
            Assert.True(Server.WasCalled("Quest.restore"));
            Assert.False(Server.WasCalled("Quest.main_enter"));
        }

        [Fact]
        public void TheLwfTestScreenListsItsFilesAndPlaysThePickedOne()
        {
            OpenDebugMenu();
            Tap("testLwfButton");
            // The action is kept so its children can be searched for the player.
            var action = WaitFor<TestLWFAction>();
            Assert.Contains("[gui] sp_scenario", Game.Screen());
            Assert.Contains("[gui] sp_fairy", Game.Screen());

            // The picked file plays in the one player the screen keeps.
            var cache = LWF.UnityRenderer.ResourceCache.SharedInstance();
            TapGui("sp_emotion");
            TapGui("sp_fairy");
            // After two picks, Single requires exactly one LWFPlayer. Its data must be the very
            // object the shared cache returns for sp_fairy, so the second pick replaced the first.
            var player = action.GetComponentsInChildren<Or.UI.LWFPlayer>().Single();
            Assert.Same(cache.LoadLWFData("lwf/sp_fairy.lwfdata/sp_fairy", null), player.lwf.data);

            // Hiding the UI leaves only the two toggles.
            TapGui("UI表示");
            // Only the two toggles stay drawn, in this order.
            Assert.Equal(new[] { "UI表示", "左上を基点にする" }, GUI.drawn);
        }

        [Fact]
        public void ThePaymentTestScreenShowsThePressedItemAndBuysNothing()
        {
            OpenDebugMenu();
            Tap("testPaymentButton");
            // The action is kept so product lists can be sent to it with SendMessage.
            var payment = WaitFor<TestPaymentAction>();
            // The items show once the store's plug-in sends the product list.
            Assert.Equal(0, Game.Find("itemButtons1"));
            // ReciveProductItems gets a JSON-like list whose keys are unquoted. Settle then lets
            // the names fill in.
            payment.SendMessage("ReciveProductItems", "[{title:Stones,price:120}]");
            Game.Settle();
            Assert.Contains("itemNames0: Stones", Game.Screen());
            Tap("itemButtons1");
            // The message shows the pressed button's number, then title and price, each on its own
            // line.
            Assert.Equal("1\ntitle-Stones\nprice-120", payment.view.message.text);
            // No request path mentions payment or appstore, so pressing an item buys nothing.
            Assert.DoesNotContain(Server.Requests, r => r.Path.Contains("payment") || r.Path.Contains("appstore"));
            // Two products fill the two name slots in order.
            payment.SendMessage("ReciveProductItems", "[{title:Stones,price:120},{title:Gems,price:50}]");
            Game.Settle();
            Assert.Contains("itemNames1: Gems", Game.Screen());
        }

        [Fact]
        public void TheSkeletonTestScreenOpensFromTheDebugMenu()
        {
            OpenDebugMenu();
            Tap("testSkeletonButton");
            WaitFor<TestSkeletonAction>();
            // The skeleton screen replaces both the debug menu and the title, rather than opening
            // over them.
            Assert.DoesNotContain(Game.OpenActions(), a => a is DebugMenuAction || a is TitleAction);
        }
    }
}
