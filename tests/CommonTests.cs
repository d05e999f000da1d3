using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Obvivia.ConnectorCommon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvivia.Tests
{
    public class SettingsContainerTests
    {
        [Fact]
        public void ValuesRoundTripThroughBase64()
        {
            SettingsContainer settings = new SettingsContainer();
            settings["UserName"] = "alice";
            settings["Password"] = "p=w\nx";
            SettingsContainer copy = new SettingsContainer();
            copy.Load(settings.ToBase64());
            Assert.Equal("alice", copy["UserName"]);
            Assert.Equal("p=w\nx", copy["Password"]);
            copy.Load("");
            Assert.Equal("", copy["UserName"]);
        }
    }
}
