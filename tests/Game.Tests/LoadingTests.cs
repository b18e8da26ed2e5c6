/*
 * Checks three loading helpers. The scene loading waiter keeps a message for each pending Async
 * and runs its Wait callbacks once all of them have completed. The mod reloader raises its reload
 * on a later frame and completes when signalled. An ExecutableAsyncQueue starts each entry only
 * after the previous entry's Async has completed. All timing is driven by host.RunFrames.
 */
using System;
using System.Collections.Generic;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Client;
using SongsOfConquest.Common.Utilities;
using SongsOfConquest.Modding;
using Xunit;

namespace Game.Tests
{
    public class LoadingTests : BootTest
    {
        [Fact]
        public void SceneLoading_WaitsForEveryAsyncAndReportsTheirMessages()
        {
            using (var host = new GameHost())
            {
                var waiter = host.Resolve<ISceneLoadingWaiter>();
                var map = new Async();
                var sounds = new Async();
                var done = 0;
                waiter.WaitFor(map, "Loading map");
                waiter.WaitFor(sounds, "Loading sounds");
                waiter.Wait(() => done++);

                host.RunFrames(1);
                // Messages come in the order they were added, and each is dropped once its Async
                // completes.
                Assert.Equal(new[] { "Loading map", "Loading sounds" }, waiter.GetLoadingMessages());
                map.Complete();
                host.RunFrames(1);
                Assert.Equal(new[] { "Loading sounds" }, waiter.GetLoadingMessages());
                // The Wait callback holds back while any waited Async is still pending.
                Assert.Equal(0, done);
                sounds.Complete();
                host.RunFrames(1);
                Assert.Equal(1, done);
                // A null Async is refused with InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => waiter.WaitFor(null));

                // Work added after the loader finished holds back the next callbacks.
                var level = new Async();
                waiter.WaitFor(level);
                waiter.Wait(() => done++);
                host.RunFrames(1);
                // The new callback waits for the work added later. The first callback does not run
                // again, since done reaches 2 and not 3.
                Assert.Equal(1, done);
                level.Complete();
                host.RunFrames(1);
                Assert.Equal(2, done);
            }
        }

        [Fact]
        public void ModReload_RaisesNextFrameAndCompletesWhenSignalled()
        {
            using (var host = new GameHost())
            {
                var reloader = host.Resolve<IModReloader>();
                var signal = host.Resolve<IModReloaderSignal>();
                var reloads = 0;
                var statuses = new List<AllowedMods>();
                signal.OnReloadMod += () => reloads++;
                signal.OnModsStatusChanged += statuses.Add;

                var reload = reloader.Reload();
                // While a reload is pending, Reload returns the same Async.
                Assert.Same(reload, reloader.Reload());
                Assert.Equal(0, reloads);
                host.RunFrames(2);
                // The reload event is not raised during the Reload call but within the next two
                // frames.
                Assert.Equal(1, reloads);
                Assert.False(reload.IsCompleted);
                signal.SignalModReloaded();
                // The reload completes only when SignalModReloaded is called; a later Reload
                // starts a new Async.
                Assert.True(reload.IsCompleted);
                Assert.NotSame(reload, reloader.Reload());

                reloader.DisableMods();
                reloader.ChangeAllowedModsStatus(AllowedMods.OnlyLevels);
                reloader.EnableMods();
                // Each call raises OnModsStatusChanged with its status: disabling gives None, the
                // explicit change gives OnlyLevels, and enabling gives All.
                Assert.Equal(new[] { AllowedMods.None, AllowedMods.OnlyLevels, AllowedMods.All }, statuses);
            }
        }

        /// <summary>
        /// A queue entry that logs its start and logs its end when the Async from WaitForNextFrame
        /// completes. That Async is returned, so the queue waits on it.
        /// </summary>
        private class FrameEntry : IExecutableAsyncQueueEntry
        {
            private readonly IAsyncTaskProcessor _tasks;
            private readonly List<string> _log;
            private readonly string _name;

            public FrameEntry(IAsyncTaskProcessor tasks, List<string> log, string name)
            {
                _tasks = tasks;
                _log = log;
                _name = name;
            }

            public Async Execute()
            {
                _log.Add(_name + " start");
                var async = _tasks.WaitForNextFrame(2);
                async.Wait(() => _log.Add(_name + " end"));
                return async;
            }
        }

        [Fact]
        public void AsyncQueue_RunsEntriesOneAfterAnother()
        {
            using (var host = new GameHost())
            {
                var tasks = host.Resolve<IAsyncTaskProcessor>();
                var log = new List<string>();
                var queue = new ExecutableAsyncQueue<FrameEntry>();
                queue.Enqueue(new FrameEntry(tasks, log, "a"));
                queue.Enqueue(new FrameEntry(tasks, log, "b"));

                queue.Process();
                // A second Process while the queue is busy does not start "b"; only "a" has
                // started.
                queue.Process();
                Assert.True(queue.IsProcessing);
                Assert.Equal(new[] { "a start" }, log);
                host.RunFrames(6);
                // "b" starts only after "a" has ended, and six frames are enough for both.
                Assert.Equal(new[] { "a start", "a end", "b start", "b end" }, log);
                Assert.False(queue.IsProcessing);
                Assert.Equal(0, queue.Count);
            }
        }
    }
}
