using System.Linq;
using Brirezo.Views;
using Headless;
using UnityEngine;
using Xunit;

namespace Brirezo.Tests
{
    public class StartTests : GameTest
    {
        public StartTests(ServerFixture f) : base(f) { }

        [Fact]
        public void BootReachesTheTitle()
        {
            BootTo<TitleAction>();
            Assert.True(Server.WasCalled("/world/get_version_sp"));
            Assert.True(Server.WasCalled("/world/maintenance_sp"));
        }

        [Fact]
        public void NewPlayerRegistersANameAndTheTutorialLeadsToMyPage()
        {
            BootTo<TitleAction>();
            Tap("clickArea");
            WaitFor<RegistrationWorldSelectAction>();
            Tap("WorldButtonObjs0(Clone)");
            Tap("decisionButton");
            WaitFor<RegistrationNameAction>();
            Assert.True(Server.WasCalled("/guestaccount/create"));
            Assert.True(Server.WasCalled("/guestaccount/login"));
            Assert.True(Game.Type(Game.Find("nameField"), "たろう"));
            Tap("confirmButton");
            Tap("requestButton");
            // A new account starts at the tutorial's first stage: the fairy talks until the guard is tapped.
            Assert.Contains("_message: Welcome, president!", Game.Screen());
            Assert.False(Server.WasCalled("Tutorial.complete"));
            Handheld.playedMovies.Clear();
            Tap("button");
            // On my page, once the secretary is in, the fairy goes on; then an image and an arrow
            // point at the mission button, which is tapped through the guard's hole.
            WaitFor<MypageAction>();
            Assert.Contains("_message: This is your office.", Game.Screen());
            // No poster during the tutorial: neither its close button nor the poster's own.
            Assert.False(Game.Screen().Contains("closeButton") || Game.Screen().Contains("PosterButton"), Game.Screen());
            Tap("button");
            var tutorial = Object.FindObjectOfType<Tutorial.ModalTutorial>();
            Assert.True(tutorial.image.gameObject.activeSelf);
            Assert.True(tutorial.arrow.activeSelf);
            Assert.Equal("tutorial_01", tutorial.imageSelector.selectedKey);
            Assert.False(tutorial.rayguard.interactable);
            Tap("missionButton");
            // Stage 1 reports its third tap; the mission list opens and closes, the movie plays after
            // the wait, the stage completes and my page opens again.
            WaitFor<MypageAction>();
            Assert.Contains(Server.Requests, r => r.Command == "User.set_guest_name" && r.Args[0].ToString() == "たろう");
            Assert.Equal("[1,3]", Assert.Single(Server.Requests, r => r.Command == "Tutorial.click").Args.ToJsonString());
            Assert.True(Server.WasCalled("GrowthMission.get_sheets_all"));
            Assert.Contains(Handheld.playedMovies, m => m.EndsWith("sp/movie/op.mp4"));
            Assert.Contains(Server.Requests, r => r.Command == "Tutorial.complete" && r.Args.ToJsonString() == "[1]");
            Assert.Null(Object.FindObjectOfType<Tutorial.ModalTutorial>());
            Assert.DoesNotContain("MissionView", Game.Screen());
            // The tutorial over, my page is the ordinary one, with the event buttons.
            Assert.Contains("EventButtonPlayer(Clone)", Game.Screen());
        }

        [Fact]
        public void ReturningPlayerGoesStraightToMyPage()
        {
            // The account the device keeps from an earlier start is the data file's user.
            BootTo<TitleAction>();
            Tap("clickArea");
            WaitFor<RegistrationWorldSelectAction>();
            Tap("WorldButtonObjs0(Clone)");
            Tap("decisionButton");
            WaitFor<RegistrationNameAction>();
            Server.LoadData(Brirezo.ServerStandIn.Server.DefaultDataFile);
            Server.ClearRequests();

            BootTo<TitleAction>();
            Tap("clickArea");
            Tap("WorldButtonObjs0(Clone)");
            Tap("decisionButton");
            WaitFor<MypageAction>();
            Assert.False(Server.WasCalled("/guestaccount/create"));
            Assert.False(Server.WasCalled("User.set_guest_name"));
        }

        [Fact]
        public void AWrongAnswerShowsTheGamesAlertAndGoesBackToTheTitle()
        {
            Server.Edit(d => d["rpc_status"]["General.app_init"] = 1001);
            // Going back to the title destroys the title screen before the login popup, whose
            // closing then calls into the destroyed title (so on a device too).
            ExpectLogged("at Brirezo.Views.TitleAction.");
            BootTo<TitleAction>();
            Tap("clickArea");
            WaitFor<RegistrationWorldSelectAction>();
            Tap("WorldButtonObjs0(Clone)");
            Tap("decisionButton");
            Assert.Contains("ModalAlert", Game.Screen());
            Server.ClearRequests();
            Tap("button");
            WaitFor<TitleAction>();
            Assert.DoesNotContain("ModalAlert", Game.Screen());
            Assert.True(Server.WasCalled("/world/maintenance_sp"));
        }

        [Fact]
        public void TheFairyVoicesCallBackOnceLoaded()
        {
            BootTo<TitleAction>();
            bool loaded = false;
            Or.DI.Container.Get<Services.SoundService>().Voice.LoadFairyVoiceAll(() => loaded = true);
            FrameLoop.RunUntil(() => loaded, 30f);
            Assert.True(loaded);
        }
    }
}
