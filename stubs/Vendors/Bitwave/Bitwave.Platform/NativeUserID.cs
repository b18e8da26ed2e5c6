// Stand-in for Bitwave.Platform's user identity types: network user ids (value-equal records), their interning cache, and local user keys.
using System;
using System.Collections.Generic;

namespace Bitwave.Platform
{
    public abstract record NativeUserID
    {
        public abstract bool Valid { get; }

        public abstract string StringValue { get; }
    }

    /// <summary>Hands out one id object per key; a null key is allowed and cached like any other.</summary>
    public sealed class NativeIDCache<TId, TKey> where TId : NativeUserID
    {
        private readonly Func<TKey, TId> _create;
        private readonly Dictionary<TKey, TId> _ids = new Dictionary<TKey, TId>();
        private readonly object _lock = new object();
        private TId _nullKeyId;

        public NativeIDCache(Func<TKey, TId> create)
        {
            _create = create ?? throw new ArgumentNullException(nameof(create));
        }

        public TId Get(TKey key)
        {
            lock (_lock)
            {
                if (key == null)
                {
                    return _nullKeyId ??= _create(key);
                }
                if (!_ids.TryGetValue(key, out TId id))
                {
                    id = _create(key);
                    _ids.Add(key, id);
                }
                return id;
            }
        }
    }

    public interface INativeLocalUser
    {
        string Name { get; }

        NativeUserID NetworkID { get; }
    }

    public readonly record struct NativeLocalUserKey(int Index)
    {
        public static NativeLocalUserKey PrimaryUser => new NativeLocalUserKey(0);
    }

    public readonly record struct LocalUserKey(int Index)
    {
        public static LocalUserKey PrimaryUser => new LocalUserKey(0);
    }
}
