/*
 * Tests three small utilities against a booted game host. Async<int> is checked for callbacks run
 * in the order they were registered, a single completion whose first value sticks, Then chaining,
 * WaitMultiple, and waits added late. The task processor is advanced with GameHost.RunFrames.
 * EnumUtility is checked for wrap-around and names.
 */
using System.Collections.Generic;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Client.Settings;
using Xunit;

namespace Game.Tests
{
    public class UtilitiesTests : BootTest
    {
        [Fact]
        public void Async_CompletesOnceInOrderAndRunsLateWaitsAtOnce()
        {
            var order = new List<string>();
            var async = new Async<int>();
            async.Wait(result => order.Add("first " + result));
            var then = async.Then(result => order.Add("then " + result));
            var all = false;
            Async.WaitMultiple(new List<Async> { async, then }, () => all = true);
            async.Complete(1);
            // The second Complete has no effect. The later asserts still see 1, and no callback
            // runs a second time.
            async.Complete(2);
            async.Wait(result => order.Add("late " + result));

            Assert.Equal(new[] { "first 1", "then 1", "late 1" }, order);
            Assert.Equal(1, then.Result);
            Assert.True(all);
            var never = false;
            // A single Async in the list that never completes is enough to hold this callback
            // back.
            Async.WaitMultiple(new List<Async> { async, new Async() }, () => never = true);
            Assert.False(never);
        }

        [Fact]
        public void TaskProcessor_CompletesAsFramesRun()
        {
            using (var host = new GameHost())
            {
                var tasks = host.Resolve<IAsyncTaskProcessor>();
                var delay = tasks.Delay(0.1f, host.Resolve<ITime>());
                var frames = tasks.WaitForNextFrame(2);
                host.RunFrames(1);
                Assert.False(frames.IsCompleted);
                // Three frames in all finish the two-frame wait, but the 0.1 s delay is only done
                // after the four frames that follow.
                host.RunFrames(2);
                Assert.True(frames.IsCompleted);
                Assert.False(delay.IsCompleted);
                host.RunFrames(4);
                Assert.True(delay.IsCompleted);
            }
        }

        [Fact]
        public void EnumUtility_CyclesPastTheLastValue()
        {
            Assert.Equal(UISize.LargeHUD, EnumUtility<UISize>.Cycle(UISize.Normal));
            Assert.Equal(UISize.Normal, EnumUtility<UISize>.Cycle(UISize.LargeHUDAndFont));
            Assert.Equal("LargeHUD", EnumUtility<UISize>.GetName(UISize.LargeHUD));
        }
    }
}
