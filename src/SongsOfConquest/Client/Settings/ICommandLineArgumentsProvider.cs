/*
 * Supplies command-line arguments as a string array through one get-only property.
 */
#region

using Zenject;
using Bitwave.Platform;

#endregion

namespace SongsOfConquest.Client.Settings
{
    public interface ICommandLineArgumentsProvider
    {
        string[] CommandLineArguments { get; }
    }
}
