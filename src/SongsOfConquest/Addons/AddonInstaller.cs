/*
 * Registers one shared AddonManager under each interface it implements, so Zenject also calls its
 * Initialize and Dispose.
 */
using Zenject;

namespace SongsOfConquest.Addons
{
    public static class AddonInstaller
    {
        public static void Install
        (
            DiContainer container
        )
        {
            container.BindInterfacesTo<AddonManager>().AsSingle();
        }
    }
}
