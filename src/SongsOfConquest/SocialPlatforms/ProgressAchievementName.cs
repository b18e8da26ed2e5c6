/*
 * Names progress-based achievements; its one member is a test entry.
 */
namespace SongsOfConquest.SocialPlatforms {
    public enum ProgressAchievementName {
        TestProgressAchievement,
    }
}
