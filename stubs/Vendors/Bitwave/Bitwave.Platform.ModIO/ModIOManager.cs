// Stand-in for Bitwave.Platform.ModIO: mod.io is not running here; Initialize completes and leaves the manager uninitialized, so no mods come from it.
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Bitwave.Platform.ModIO
{
    public class ModIOSettings : ScriptableObject
    {
    }

    public interface IModManager : IAsyncInitializable
    {
    }

    public class ModIOManager : IModManager
    {
        public ModIOManager(ModIOSettings settings, global::ModIOBrowser.Browser browser, IPlatformManager platformManager, IFileSystemManager fileSystemManager, FileSystemSettings fileSystemSettings, ILocalizationManager localizationManager)
        {
        }

        public bool Initialized => false;

        public UniTask Initialize(CancellationToken cancellationToken = default)
        {
            Logger.Warn(Domain.ModIO, "mod.io is not running; mods from mod.io are unavailable.");
            return UniTask.CompletedTask;
        }
    }
}
