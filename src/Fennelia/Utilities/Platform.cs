using System;

namespace Fennelia.Utilities
{
    /// <summary>
    /// The operating system that the game runs on.
    /// </summary>
    public static class Platform
    {
        public enum Type
        {
            Other,
            Windows,
            Mac,
            Linux,
            Android,
            iOS
        }

        public static Type Current =>
            OperatingSystem.IsAndroid() ? Type.Android :
            OperatingSystem.IsIOS() ? Type.iOS :
            OperatingSystem.IsWindows() ? Type.Windows :
            OperatingSystem.IsMacOS() ? Type.Mac :
            OperatingSystem.IsLinux() ? Type.Linux :
            Type.Other;
    }
}
