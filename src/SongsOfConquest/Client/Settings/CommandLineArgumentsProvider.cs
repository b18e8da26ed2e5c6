/*
 * Reads the process's command-line arguments from Environment afresh on each access.
 */
using System;

namespace SongsOfConquest.Client.Settings
{
    public class CommandLineArgumentsProvider : ICommandLineArgumentsProvider
    {
        public string[] CommandLineArguments => Environment.GetCommandLineArgs();
    }
}
