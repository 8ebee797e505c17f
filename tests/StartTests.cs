using Brirezo.Views;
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
    }
}
