/*
 * Wraps a string as a NativeUserID for users off the platform network, with shared caches that
 * build valid or invalid instances for each value.
 */
using Bitwave.Platform;

namespace SongsOfConquest.SocialPlatforms
{
    public record OffNetworkUserID(string Value, bool Valid) : NativeUserID
    {
        public static readonly NativeIDCache<OffNetworkUserID, string> ValidCache = new(value => new OffNetworkUserID(value, true));
        public static readonly NativeIDCache<OffNetworkUserID, string> InvalidCache = new(value => new OffNetworkUserID(value, false));
        

        #region NativeID - Implementation
        /// <summary>
        /// A null Value always reads as invalid, even for an instance built through ValidCache.
        /// </summary>
        public override bool Valid { get; } = Value != null && Valid;
        public override string StringValue => Value;
        #endregion
    }
}
