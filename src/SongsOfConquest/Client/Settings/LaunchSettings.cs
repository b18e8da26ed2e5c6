/*
 * Reads the process command line once, in the constructor, and exposes the results as read-only
 * values: autoplayer type, hotseat map list, random-map flag, exception detector flag and a host
 * string. Bare flags are matched exactly, while the map list and host arrive as name=value
 * arguments matched by prefix and split on a single '='. Nothing is re-read after construction.
 */
namespace SongsOfConquest.Client.Settings
{
    using System;
    using Autoplay;
    using Fennelia.Utilities;

    public class LaunchSettings : ILaunchSettings
    {
        public const string EditorAutoplayKey = "editorAutoPlayType";
        public const string EditorElastisearchHost = "ElastisearchHost";
        public const string EditorMapRotationKey = "adventureAutoplayMapName";
        public const string EditorSeedRotationKey = "adventureAutoplaySeedsName";
        public const string EditorDefaultMapRotation = "DefeatThyNeighbour";
        public const string EditorAutoPlayUseRandomMaps = "adventureAutoPlayUseRandomMaps";
        public const string AiOptionDebuggerStartEnabled = "AiOptionDebuggerStartEnabled";
        
        public AutoplayerType AutoplayerType
        {
            get { return _autoplayerType; }
        }

        public string[] AutoHotseatAdventureMaps
        {
            get { return _autoplayerAdventureMaps; }
        }

        public string[] AutoHotseatAdventureSeeds
        {
            get { return _autoplayerAdventureSeeds; }
        }

        public bool AutoHotseatUseRandomMaps
        {
            get { return _autoHotseatUseRandomMaps; }
        }

        public string ElastisearchHost
        {
            get { return _elastisearchHost; }
        }

        public bool EnableAiDataDump
        {
            // True only for a non-empty host that parses as an absolute URI with scheme http or
            // https; recomputed on each read.
            get => !string.IsNullOrEmpty(ElastisearchHost) && 
                   Uri.TryCreate(ElastisearchHost, UriKind.Absolute, out var uri) &&
                   IsHttp(uri);
        }

        /// <summary>
        /// Starts empty, and the parser only ever assigns a non-null array, so the getter never
        /// returns null.
        /// </summary>
        private string[] _autoplayerAdventureMaps = new string[] {};
        private string[] _autoplayerAdventureSeeds = new string[] {};

        private const string _disableExceptionDetectorArg = "--disableExceptionDetector";
        private const string _autoHotseatBattleArg = "--autoHotseatBattle";
        private const string _autoHotseatAdventureArg = "--autoHotseatAdventure";
        private const string _autoHotseatRandomMaps = "--autoHotseatRandomMaps";
        private const string _autoHotseatAdventureMapsArg = "--autoHotseatAdventureMaps";
        private const string _elastisearchHostKvpArg = "--elastisearchHost";

        /// <summary>
        /// Starts on; only the disable flag turns it off.
        /// </summary>
        public bool EnableExceptionDetector { get; private set; } = true;

        /// <summary>
        /// Left at the enum's default (zero) when neither hotseat flag is passed.
        /// </summary>
        private AutoplayerType _autoplayerType;
        private ICommandLineArgumentsProvider _commandLineProvider;
        private string _elastisearchHost;
        private bool _autoHotseatUseRandomMaps;

        public LaunchSettings(ICommandLineArgumentsProvider commandLineProvider)
        {
            _commandLineProvider = commandLineProvider;
            ParseCommandlineArguments();
        }

        private void ParseCommandlineArguments()
        {
            // Arguments are handled in order, so a later one wins: passing both hotseat flags
            // keeps the last.
            foreach (var arg in _commandLineProvider.CommandLineArguments)
            {
                switch (arg)
                {
                    // The switch compares whole strings exactly and case-sensitively, so a flag
                    // with any extra text falls to the default branch.
                    case _disableExceptionDetectorArg:
                        EnableExceptionDetector = false;
                        break;
                    case _autoHotseatBattleArg:
                        _autoplayerType = AutoplayerType.HotseatBattle;
                        break;
                    case _autoHotseatAdventureArg:
                        _autoplayerType = AutoplayerType.HotseatAdventure;
                        break;
                    case _autoHotseatRandomMaps:
                        _autoHotseatUseRandomMaps = true;
                        break;
                    default:
                        {
                            // Guards the StartsWith calls below, which would throw on a null
                            // argument.
                            if (arg == null)
                            {
                                break;
                            }

                            // Prefix match, for example --autoHotseatAdventureMaps=MapA, MapB
                            // gives the maps MapA and MapB. It never collides with
                            // --autoHotseatAdventure, which the switch matches only exactly.
                            if (arg.StartsWith(_autoHotseatAdventureMapsArg))
                            {
                                // If the argument lacks exactly one '=', the pair is null and
                                // no maps are set.
                                _autoplayerAdventureMaps = CreateArrayFromComma(GetKeyValuePair(arg)?.Value);
                            }
                            else if (arg.StartsWith(_elastisearchHostKvpArg))
                            {
                                // Overwrites any earlier host; a malformed pair sets it back to
                                // null rather than keeping the previous value.
                                _elastisearchHost = GetKeyValuePair(arg)?.Value;
                            }

                            break;
                        }
                }
            }
        }

        private string[] CreateArrayFromComma(string value)
        {
            // Spaces are dropped before splitting, and an empty value yields one empty-string
            // entry, not an empty array.
            return value == null ? new string[] {} : value.Replace(" ", string.Empty).Split(',');
        }

        private (string Key, string Value)? GetKeyValuePair(string kvp)
        {
            // Any count other than two parts fails; for example, a=b=c gives three parts and a
            // bare flag gives one.
            var canSplit = kvp.Split('=');
            if (canSplit.Length != 2)
            {
                return null;
            }
            return (Key: canSplit[0], Value: canSplit[1]);
        }

        private bool IsHttp(Uri uri)
        {
            // Uri.Scheme is lowercase, so an upper-case scheme in the argument still matches.
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }
    }
}
