/*
 * A serializable pair that links a GUID string to a ushort id.
 */
using System;

namespace SongsOfConquest.Common.Utilities
{
    [Serializable]
    public struct GUID2Id
    {
        public string GUID;
        public ushort Id;
    }
}
