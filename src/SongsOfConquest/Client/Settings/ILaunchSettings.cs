/*
 * Read-only launch options: the autoplayer type, the maps, random-map switch and seeds for
 * automatic hotseat adventures, a host string named ElastisearchHost and an AI data dump flag.
 * Every member is get-only, so consumers cannot change them.
 */
#region

using SongsOfConquest.Client.Autoplay;

#endregion

namespace SongsOfConquest.Client.Settings
{
    public interface ILaunchSettings
    {
        AutoplayerType AutoplayerType { get; }
        string[] AutoHotseatAdventureMaps { get; }
        bool AutoHotseatUseRandomMaps { get; }
        string[] AutoHotseatAdventureSeeds { get; }

        string ElastisearchHost { get; }
        
        bool EnableAiDataDump { get;}
    }
}
