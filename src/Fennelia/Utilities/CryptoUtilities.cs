using System;

namespace Fennelia.Utilities
{
    public static class CryptoUtilities
    {
        /// <summary>
        /// The encrypted store credentials stay encrypted: this build has no decoder. The platform
        /// start is given its settings without store credentials instead.
        /// </summary>
        public static string DecryptFromBytes(byte[] key, byte[] iv, byte[] payload)
        {
            throw new NotSupportedException(
                "CryptoUtilities.DecryptFromBytes: this build cannot decrypt the store credentials; " +
                "give PlatformManifest its platform settings without them.");
        }
    }
}
