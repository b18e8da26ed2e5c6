/*
 * Tracks achievements by name. It checks and marks completion, and it reads and sets integer
 * progress against a per-achievement maximum.
 */
namespace SongsOfConquest.SocialPlatforms
{
    public interface IAchievementManager
    {
        public bool IsCompleted(AchievementName achievementName);
        public void Complete(AchievementName achievementName);
        public int CurrentProgress(AchievementName achievementName);
        public int GetMaxProgress(AchievementName achievementName);
        public void SetProgress(AchievementName achievementName, int progress);
    }
}
