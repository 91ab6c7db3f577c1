using System.IO;
using Alnotor;
using Alnotor.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WHClient.Tests
{
    public class BaseTests
    {
        [Fact]
        public void SecondMutexHolderIsRefusedUntilFirstCloses()
        {
            bool first, second, third;
            MutexEx holder = new MutexEx(false, "WHClientTest", out first);
            new MutexEx(false, "WHClientTest", out second);
            holder.Close();
            new MutexEx(false, "WHClientTest", out third).Close();
            Assert.True(first);
            Assert.False(second);
            Assert.True(third);
        }
    }
}
