// Home and account jobs: registration, debug menus, my page, menu and options, mail, missions and
// achievements, the BGM player, library and collection, movie/photo/sign scaling, the tutorial.
using System.Linq;
using Brirezo.Views;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Brirezo.Tests
{
    public class HomeTests : GameTest
    {
        public HomeTests(ServerFixture f) : base(f) { }

        [Fact]
        public void MyPageShowsTheNoticesHeaderAndSecretaryAndOpensTheMenu()
        {
            var mypage = LoginToMypage();
            var balloons = mypage.view.mypage_Alert.alert.GetComponentsInChildren<Text>(true).Select(t => t.text).ToList();
            Assert.Contains("Welcome back, Tester!", balloons);
            Assert.Contains("Achievement unlocked: First Steps", balloons);
            Assert.Contains("Maintenance on Friday.", balloons);
            Assert.Contains("companyName: たろうさんの会社", Game.Screen());
            Assert.True(Server.WasCalled("Deck.get_secretary"));
            Assert.True(Server.WasCalled("General.get_maintenance_notification"));
            FrameLoop.Run(200);
            Tap("subMenuButton");
            WaitFor<MenuAction>();
        }
    }
}
