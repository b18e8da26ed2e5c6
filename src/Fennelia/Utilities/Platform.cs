using System;

namespace Fennelia.Utilities
{
    /// <summary>
    /// The kind of device that the game runs on.
    /// </summary>
    public static class Platform
    {
        public enum Type
        {
            Other,
            Android,
            iOS
        }

        public static Type Current =>
            OperatingSystem.IsAndroid() ? Type.Android :
            OperatingSystem.IsIOS() ? Type.iOS :
            Type.Other;
    }
}
