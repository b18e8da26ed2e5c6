// Stand-in for Bitwave.Platform.IAchievementManager and AchievementKey: achievements by key for a local user.
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Bitwave.Platform
{
    public readonly record struct AchievementKey(string Name);

    public interface IAchievementManager : IAsyncInitializable
    {
        /// <summary>Null when no achievement has this key.</summary>
        IAchievementDefinition GetAchievement(AchievementKey key);

        bool IsCompleted(AchievementKey key, NativeLocalUserKey user);

        int GetProgress(AchievementKey key, NativeLocalUserKey user);

        UniTask Complete(AchievementKey key, NativeLocalUserKey user, CancellationToken cancellationToken = default);

        UniTask SetProgress(AchievementKey key, NativeLocalUserKey user, int progress, CancellationToken cancellationToken = default);
    }
}
