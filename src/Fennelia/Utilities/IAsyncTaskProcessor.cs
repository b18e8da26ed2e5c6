namespace Fennelia.Utilities
{
    public interface IAsyncTaskProcessor
    {
        /// <summary>
        /// Completes once the frame times of the given ITime add up to the given seconds.
        /// </summary>
        Async Delay(float seconds, ITime time);

        /// <summary>
        /// Completes after the given number of frames.
        /// </summary>
        Async WaitForNextFrame(int frames);
    }
}
