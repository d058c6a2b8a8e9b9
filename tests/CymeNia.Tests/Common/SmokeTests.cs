using Xunit;

namespace CymeNia.Tests.Common
{
    public class SmokeTests
    {
        [Fact]
        public void Runs()
        {
            Assert.True(true);
        }
    }
}
