using System.IO;
using LorveRel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorveRel.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DefConfigReadsTheShippedConfigRsc()
        {
            Assert.Equal("127.0.0.1", AppConfig.DefConfig.ReadString("currentIPs"));
            Assert.Equal("LorveRel.log", AppConfig.DefConfig.ReadString("LogFile"));
        }
    }
}
