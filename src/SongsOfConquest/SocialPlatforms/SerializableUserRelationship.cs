/*
 * The serializable form of a relationship: a string user id, a name, and muted and blocked flags.
 */
using System;

namespace SongsOfConquest.SocialPlatforms
{
    [Serializable]
    internal struct SerializableUserRelationship
    {
        public string UserID;
        public string LastKnownName;
        public bool Muted;
        public bool Blocked;
    }
}
