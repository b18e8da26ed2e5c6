using Bitwave.Platform;

namespace SongsOfConquest.SocialPlatforms
{
    /// <summary>
    /// <para>Represents the local relationship between the primary user and another user.</para>
    /// <para>This is only owned by the primary user, and is not replicated anywhere else.</para>
    /// <para>This is a struct so that we can query the local database for a value type and not tie it to object lifetimes. It also ensures immutability when used as values of a Dictionary.</para>
    /// </summary>
    public readonly struct UserRelationship
    {
        /// <summary>
        /// The user ID of the other user.
        /// This is the value used as a key in the in-memory database.
        /// </summary>
        public NativeUserID UserID { get; init; }

        /// <summary>
        /// <para>The last known name of the other user.</para>
        /// <para>This is only updated when:</para>
        /// <list type="bullet">
        /// <item>
        /// It is explicitly modified by a user in the UI.
        /// </item>
        /// <item>
        /// The name is updated when the relationship is registered.
        /// </item>
        /// </list>
        /// </summary>
        public string LastKnownName { get; init; }

        /// <summary>
        /// True if the primary user has explicitly muted the other user.
        /// </summary>
        public bool Muted { get; init; }

        /// <summary>
        /// True if the primary user has explicitly blocked the other user.
        /// </summary>
        public bool Blocked { get; init; }
    }
}
