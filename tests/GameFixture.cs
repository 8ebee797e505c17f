// Test helpers: the server stand-in on its port, a fresh player data folder per test, and the
// game booted the way the start program boots it.
using System;
using System.IO;
using System.Linq;
using Brirezo.ServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brirezo.Tests
{
    public sealed class ServerFixture : IDisposable
    {
        public readonly Server Server = new Server();
        public ServerFixture() { Server.Start(); }
        public void Dispose() { Server.Stop(); }
    }

    [CollectionDefinition("game")]
    public sealed class GameCollection : ICollectionFixture<ServerFixture> { }

    [Collection("game")]
    public abstract class GameTest : IDisposable
    {
        protected readonly Server Server;
        readonly string m_data;
        // What the game and the server write to stderr while the test runs (up to the teardown).
        readonly TextWriter m_stderr = Console.Error;
        readonly StringWriter m_logged = new StringWriter();
        readonly System.Collections.Generic.List<string> m_expected = new System.Collections.Generic.List<string>();

        protected GameTest(ServerFixture fixture)
        {
            Server = fixture.Server;
            Server.LoadData(Brirezo.ServerStandIn.Server.DefaultDataFile);
            Server.ClearRequests();
            m_data = Path.Combine(Path.GetTempPath(), "brirezo-test-" + Guid.NewGuid().ToString("N"));
            Player.DataPath = m_data;
            FrameLoop.Speed = 8f;
            Console.SetError(TextWriter.Synchronized(m_logged));
            // The platform SDK is set up once per process (a static); a test's player is a new one.
            typeof(TORVATRA.Unity.OlgId.Client).GetField("initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>Lets an [Exception]/[Error]/[server] entry (line and stack) holding this text stand:
        /// for a test that provokes that error on purpose.</summary>
        protected void ExpectLogged(string text) { m_expected.Add(text); }

        public void Dispose()
        {
            Console.SetError(m_stderr);
            string logged = m_logged.ToString();
            m_stderr.Write(logged);
            FrameLoop.Reset();
            try { Directory.Delete(m_data, true); } catch (IOException) { }
            // Each entry: its [..] line with the stack lines under it.
            Assert.False(System.Text.RegularExpressions.Regex.Split(logged, "\n(?=\\[)").Any(l => (l.StartsWith("[Exception]") || l.StartsWith("[Error]")
                || l.StartsWith("[server]")) && !m_expected.Any(l.Contains)), "logged during the test:\n" + logged);
        }

        /// <summary>Boots the game as a fresh start of the player and runs it until the screen of
        /// this action is open.</summary>
        protected T BootTo<T>(float seconds = 60f) where T : Core.Action
        {
            // The one-time start-up setup is kept in a static for the life of the process.
            typeof(Views.BootstrapAction).GetField("s_initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            Headless.Game.Boot();
            return WaitFor<T>(seconds);
        }

        /// <summary>Taps the control with this name (or caption) on the screen and lets the game settle.</summary>
        protected static void Tap(string name)
        {
            int n = Headless.Game.Find(name);
            Assert.True(n > 0, name + " is not on the screen:\n" + Headless.Game.Screen());
            Assert.True(Headless.Game.Click(n));
            Headless.Game.Settle();
        }

        /// <summary>Taps this object of the screen and lets the game settle.</summary>
        protected static void TapObject(GameObject go)
        {
            int n = Headless.Game.Controls().IndexOf(go) + 1;
            Assert.True(n > 0, go.name + " is not on the screen:\n" + Headless.Game.Screen());
            Assert.True(Headless.Game.Click(n));
            Headless.Game.Settle();
        }

        /// <summary>Taps the control of this name that comes nth (from 0) on the screen.</summary>
        protected static void TapNth(string name, int nth)
        {
            var found = Headless.Game.Controls().Where(c => c.name == name).ToList();
            Assert.True(nth < found.Count, name + " #" + nth + " is not on the screen:\n" + Headless.Game.Screen());
            TapObject(found[nth]);
        }

        /// <summary>Taps the my page side menu button that opens this screen ("Deck", "AllUnit"...).</summary>
        protected static void OpenFromMenu(string name)
        {
            TapNth("StandardButtonPlayer(Clone)", Array.IndexOf(UnityEngine.Object.FindObjectOfType<Views.Mypage.LeftMenu>().getLeftButtonList(), name));
        }

        // Runs these events for the user (as the server's status says) before the login.
        protected void Running(params string[] ids)
        {
            Server.Edit(d =>
            {
                var status = d["user"]["status"];
                status["events"] = new System.Text.Json.Nodes.JsonArray(ids.Select(i => (System.Text.Json.Nodes.JsonNode)i).ToArray());
                var swf = new System.Text.Json.Nodes.JsonObject();
                foreach (var i in ids) swf[i] = i;
                status["event_swf"] = swf;
            });
        }

        /// <summary>Starts as a new player (logged in as a guest) up to the name entry.</summary>
        protected Views.RegistrationNameAction ReachNameEntry()
        {
            BootTo<Views.TitleAction>();
            Tap("clickArea");
            Tap("WorldButtonObjs0(Clone)");
            Tap("decisionButton");
            return WaitFor<Views.RegistrationNameAction>();
        }

        /// <summary>Starts as a new player, registers a name and taps through the new player's
        /// tutorial, which ends on my page.</summary>
        void RegisterAndTapThroughTheTutorial()
        {
            ReachNameEntry();
            Assert.True(Headless.Game.Type(Headless.Game.Find("nameField"), "たろう"));
            Tap("confirmButton");
            Tap("requestButton");
            // The tutorial's guard, under the fairy's talk, on the start screen and on my page; then
            // the mission button through the guard's hole, up to the tutorial's end on my page.
            Tap("button");
            Tap("button");
            Tap("missionButton");
        }

        /// <summary>Registers a new player (through the tutorial) and starts again as that player, up to
        /// where unfinished battles are offered.</summary>
        protected void RegisterANewPlayer()
        {
            RegisterAndTapThroughTheTutorial();
            LoginAgain();
        }

        /// <summary>Starts the game again as the player already registered, up to where unfinished
        /// battles are offered.</summary>
        protected void LoginAgain()
        {
            BootTo<Views.TitleAction>();
            Tap("clickArea");
            Tap("WorldButtonObjs0(Clone)");
            Tap("decisionButton");
        }

        /// <summary>Starts as a new player, registers a name, taps through the tutorial and waits for my page.</summary>
        protected Views.MypageAction LoginToMypage()
        {
            RegisterAndTapThroughTheTutorial();
            return WaitFor<Views.MypageAction>();
        }

        protected static T WaitFor<T>(float seconds = 60f) where T : Core.Action
        {
            T found = null;
            FrameLoop.RunUntil(() => (found = Headless.Game.OpenActions().OfType<T>().LastOrDefault()) != null, seconds);
            Assert.True(found != null, typeof(T).Name + " did not open; screen:\n" + Headless.Game.Screen());
            Headless.Game.Settle();
            return found;
        }
    }
}
