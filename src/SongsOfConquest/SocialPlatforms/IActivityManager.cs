/*
 * Starts an activity, passing optional data by in-reference, and stops the current activity with a
 * result.
 */
using Bitwave.Platform;

namespace SongsOfConquest.SocialPlatforms
{
    public interface IActivityManager
    {
        void SetActivity(ActivityName name, in DynamicActivityData activityData = default);
        void StopCurrentActivity(ActivityResult result);
    }
}
