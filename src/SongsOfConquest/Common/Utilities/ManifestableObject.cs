/*
 * A base asset carrying a serialized ushort id that only its own assembly can set, and a read-only
 * obsolete flag.
 */
using System;
using UnityEngine;

namespace SongsOfConquest.Common.Utilities
{
    [Serializable]
    public abstract class ManifestableObject : ScriptableObject, IManifestableObject
    {
        [SerializeField]
        private ushort _id;

        public ushort Id
        {
            get => _id;
            internal set => _id = value;
        }

        [SerializeField]
        private bool _makeGeneratedEnumValueObsolete = false;
        public bool IsObsolete => _makeGeneratedEnumValueObsolete;
    }
}
