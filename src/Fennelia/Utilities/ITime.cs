/*
 * Gives the duration of the last frame; AsyncTaskProcessor.Delay adds these values up frame by
 * frame.
 */
namespace Fennelia.Utilities
{
    public interface ITime
    {
        float DeltaTime { get; }
    }
}
