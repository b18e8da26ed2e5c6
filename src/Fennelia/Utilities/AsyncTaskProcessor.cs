/*
 * Turns frame delays into Async completions. Each public method creates an incomplete Async,
 * starts a fire-and-forget UniTask loop that completes it later, and returns it at once.
 */
using Cysharp.Threading.Tasks;

namespace Fennelia.Utilities
{
    /// <summary>
    /// Runs the waits on UniTask's player loop, in its Update step.
    /// </summary>
    public class AsyncTaskProcessor : IAsyncTaskProcessor
    {
        public Async Delay(float seconds, ITime time)
        {
            var async = new Async();
            RunDelay(seconds, time, async).Forget();
            return async;
        }

        public Async WaitForNextFrame(int frames)
        {
            var async = new Async();
            RunFrames(frames, async).Forget();
            return async;
        }

        /// <summary>
        /// The loop awaits a frame before adding that frame's DeltaTime, so counting starts with
        /// the next frame. With seconds of 0 or less the loop never runs, and the Async is already
        /// complete when Delay returns it.
        /// </summary>
        private static async UniTaskVoid RunDelay(float seconds, ITime time, Async async)
        {
            var elapsed = 0f;
            while (elapsed < seconds)
            {
                await UniTask.NextFrame();
                elapsed += time.DeltaTime;
            }

            async.Complete();
        }

        private static async UniTaskVoid RunFrames(int frames, Async async)
        {
            await UniTask.DelayFrame(frames);
            async.Complete();
        }
    }
}
