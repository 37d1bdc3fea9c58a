/*
 * Uses reflection on the private _semaphore field to check the driver's lock after a cancelled
 * call. A BrowseAsync call whose token is already cancelled must leave that SemaphoreSlim with a
 * count of exactly one.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using WIMCreator.Drivers;
using Xunit;

namespace WIMCreator.Tests
{
    public class LockTests
    {
        [Fact]
        public async Task CancelledCall_LeavesTheLockFreeExactlyOnce()
        {
            var driver = new Windows10Driver();

            // The token is already cancelled when the call begins.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => driver.BrowseAsync(Path.GetTempPath(), new CancellationToken(true)));

            var semaphore = (SemaphoreSlim)typeof(Windows10Driver).GetField("_semaphore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(driver);
            Assert.Equal(1, semaphore.CurrentCount);
        }
    }
}
