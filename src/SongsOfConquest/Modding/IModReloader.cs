/*
 * Reloads mods asynchronously, turns them off or on, and changes which mods are allowed.
 */
using Fennelia.Utilities;

namespace SongsOfConquest.Modding
{
    public interface IModReloader
    {
        Async Reload();
        void DisableMods();
        void EnableMods();
        void ChangeAllowedModsStatus(AllowedMods allowedMods);
    }
}
