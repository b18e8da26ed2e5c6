// Stand-in for Bitwave.Platform's settings: the platform settings interface, the settings asset and the Steam/GOG native settings.
using System.Collections.Generic;
using UnityEngine;

namespace Bitwave.Platform
{
    public interface INativePlatformSettings
    {
    }

    public interface IPlatformSettings
    {
        bool ThrowOnNonNativeUserInCalls { get; }

        /// <summary>Null when no settings of that kind are configured.</summary>
        T GetNativeSettings<T>() where T : class, INativePlatformSettings;
    }

    public interface ISteamPlatformSettings : INativePlatformSettings
    {
        uint AppID { get; }
    }

    public interface IGOGPlatformSettings : INativePlatformSettings
    {
        string ClientID { get; }

        string ClientSecret { get; }
    }

    public class PlatformSettings : ScriptableObject
    {
        [SerializeField] private List<ScriptableObject> _nativeSettings = new List<ScriptableObject>();

        public T GetNativeSettings<T>() where T : class, INativePlatformSettings
        {
            foreach (ScriptableObject settings in _nativeSettings)
            {
                if (settings is T native)
                {
                    return native;
                }
            }
            return null;
        }
    }

    public class FileSystemSettings : ScriptableObject
    {
    }
}
