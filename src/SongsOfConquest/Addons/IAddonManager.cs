/*
 * Reports owned addons as flags and as an int, with a change callback.
 */
using System;

namespace SongsOfConquest.Addons
{
    public interface IAddonManager
    {
        public Action OnAddonChanged { get; set; }
        public Addon AllAddons { get; }
        public int AllAsInt { get; }

        public bool OwnsAddons(Addon addon);
    }
}
