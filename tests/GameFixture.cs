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

        protected GameTest(ServerFixture fixture)
        {
            Server = fixture.Server;
            Server.LoadData(Brirezo.ServerStandIn.Server.DefaultDataFile);
            Server.ClearRequests();
            m_data = Path.Combine(Path.GetTempPath(), "brirezo-test-" + Guid.NewGuid().ToString("N"));
            Player.DataPath = m_data;
            FrameLoop.Speed = 8f;
        }

        public void Dispose()
        {
            FrameLoop.Reset();
            try { Directory.Delete(m_data, true); } catch (IOException) { }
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

        /// <summary>Starts as a new player, registers a name and waits for my page.</summary>
        protected Views.MypageAction LoginToMypage()
        {
            BootTo<Views.TitleAction>();
            Tap("clickArea");
            Tap("WorldButtonObjs0(Clone)");
            Tap("decisionButton");
            WaitFor<Views.RegistrationNameAction>();
            Assert.True(Headless.Game.Type(Headless.Game.Find("nameField"), "たろう"));
            Tap("confirmButton");
            Tap("requestButton");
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
