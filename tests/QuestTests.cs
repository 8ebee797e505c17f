// Quests and battles (jobs 20-25): reached from my page as the game joins them, run against the
// server stand-in's data (stubs/Server/data/30-quest.json).
using System;
using System.Linq;
using Brirezo.Views;
using Headless;
using UnityEngine;
using Xunit;

namespace Brirezo.Tests
{
    public class QuestTests : GameTest
    {
        public QuestTests(ServerFixture f) : base(f) { }

        // The my page side menu's buttons, in the order Views/Mypage/LeftMenu lists them.
        static readonly string[] s_menu = { "Quest", "Deck", "Territory", "AllUnit", "Dungeon", "BattlefieldTop", "Compose" };

        static void TapMenu(string name)
        {
            var buttons = Game.Controls().Where(c => c.name == "StandardButtonPlayer(Clone)").ToList();
            Assert.True(Game.Click(Game.Controls().IndexOf(buttons[Array.IndexOf(s_menu, name)]) + 1));
            Game.Settle();
        }

        QuestAction OpenQuests()
        {
            LoginToMypage();
            TapMenu("Quest");
            return WaitFor<QuestAction>();
        }

        [Fact]
        public void AQuestBattleRunsItsRoundToTheResultAndBackToMyPage()
        {
            OpenQuests();
            // The newest open chapter's stages, the first one's detail.
            var screen = Game.Screen();
            Assert.Contains("title: Bandits at the Mill", screen);
            Assert.Contains("recieveText: 30", screen);
            Assert.Contains("rewardText1: 1200", screen);
            Assert.True(Server.WasCalled("Quest.main_stages"));

            Tap("questRecieveButton");
            WaitFor<QuestDeckPopupAction>();
            Assert.Contains("unitNameUI: Alice", Game.Screen());
            Tap("questButton");

            WaitFor<BattleResultPrizeAction>(120);
            Assert.Contains(Server.Requests, r => r.Command == "Quest.main_enter" && r.Args.ToJsonString() == "[2,12,0,false,{\"food\":30},null]");
            Assert.True(Server.WasCalled("Quest.start_round"));
            Assert.True(Server.WasCalled("Quest.end_round"));
            Assert.True(Server.WasCalled("Quest.finish"));
            screen = Game.Screen();
            Assert.Contains("valueExpUI: 120", screen);
            Assert.Contains("valueMoneyUI: 1,200", screen);

            Tap("nextButton");
            WaitFor<BattleResultDeckAction>();
            Assert.Contains("unitName: Berta", Game.Screen());
            Tap("nextButton");
            WaitFor<MypageAction>();
        }
    }
}
