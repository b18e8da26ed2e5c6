using System;
using System.Collections.Generic;
using System.Threading;
using Bitwave;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace SongsOfConquest.SocialPlatforms
{
    /// <summary>
    /// <para>An implementation of <see cref="ILocalRelationshipDatabase"/> that writes to the local file system.</para>
    /// <para>This can be bound outside of any mod container.</para>
    /// </summary>
    public class LocalRelationshipDatabase : ILocalRelationshipDatabase
    {
        /// <summary>
        /// The file lives under the primary user's storage, so each signed-in user keeps a separate
        /// mute and block list.
        /// </summary>
        private static readonly FileSystemPath DB_PATH = FileSystemPath.ForPrimaryUser("relationships.db");

        private readonly IFileSystemManager _fileSystemManager;
        private readonly IPlatformUtility _platformUtility;

        private readonly List<UserRelationship> _relationships;
        private readonly CancellationTokenSource _ctsOnDispose;

        /// <summary>
        /// Guards Save so that only one write runs at a time; a second save waits on the player
        /// loop until the first one finishes.
        /// </summary>
        private bool _saving;

        /// <summary>
        /// The action to be fired when the mute and block-list has been changed.
        /// </summary>
        public Action OnUpdatedDatabase { get; set; }

        /// <summary>
        /// Stays false until Initialize finishes loading. A corrupt file is reported and the
        /// database starts empty, so callers such as UserRelationshipManager that wait on this
        /// flag go on; the next save rewrites the file.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// The list of relationships between the primary user and other users.
        /// </summary>
        public IReadOnlyList<UserRelationship> Relationships => _relationships;

        /// <summary>
        /// The maximum count of relationships.
        /// </summary>
        public int MaxCount => 100;

        /// <summary>
        /// <para>Creates a new instance of <see cref="LocalRelationshipDatabase"/>.</para>
        /// </summary>
        public LocalRelationshipDatabase(IFileSystemManager fileSystemManager, IPlatformUtility platformUtility)
        {
            _fileSystemManager = fileSystemManager;
            _platformUtility = platformUtility;

            _relationships = new List<UserRelationship>();
            _ctsOnDispose = new CancellationTokenSource();
            // Loading starts from the constructor and is not awaited. Anything that reads the list
            // before Initialized is true sees an empty database.
            Initialize(_ctsOnDispose.Token).Forget();
        }

        public async UniTask Initialize(CancellationToken cancellationToken = default)
        {
            // If no file exists, the database starts empty and is marked initialized.
            if (await _fileSystemManager.Exists(DB_PATH, cancellationToken))
            {
                string json = await _fileSystemManager.LoadText(DB_PATH, cancellationToken: cancellationToken);
                SaveFile save = JsonUtility.FromJson<SaveFile>(json);
                // JsonUtility returns a struct with a null Entries list when the text has no
                // "Entries" field, so a null list is treated as corruption rather than as an empty
                // database.
                if (save.Entries == null)
                {
                    Debug.LogError("Relationship database was corrupt.");
                    Initialized = true;
                    return;
                }

                // Sets the capacity only. Entries that fail to parse are skipped below, so the
                // final Count can be lower than this.
                _relationships.Capacity = save.Entries.Count;

                foreach (SerializableUserRelationship entry in save.Entries)
                {
                    // Parse the user ID. We store this as a string, to work around serialization weirdness.
                    NativeUserID userID = _platformUtility.TryParseFromString(entry.UserID);
                    // An ID that does not parse is logged and dropped. The next Save rewrites the
                    // file without that entry.
                    if (userID == null)
                    {
                        Debug.LogError($"Relationship database contained invalid user id: {entry.UserID}");
                        continue;
                    }

                    _relationships.Add(new UserRelationship
                    {
                        UserID = userID,
                        LastKnownName = entry.LastKnownName,
                        Muted = entry.Muted,
                        Blocked = entry.Blocked
                    });
                }
            }

            Initialized = true;
        }

        public void Dispose()
        {
            // Cancels a load still in progress before the token source is disposed.
            _ctsOnDispose?.Cancel();
            _ctsOnDispose?.Dispose();
            Initialized = false;
        }

        /// <summary>
        /// Gets the local cached relationship between the primary user and an arbitrary other user.
        /// </summary>
        /// <param name="user">The other user.</param>
        /// <returns>
        /// <para>The cached local relationship.</para>
        /// <para>Will be null if no relationship is cached.</para>
        /// </returns>
        public UserRelationship? GetRelationship(NativeUserID user)
        {
            int index = IndexOfUser(user);
            // UserRelationship is a struct, so the caller gets a copy. Editing the copy does not
            // change the stored entry.
            return index != -1 ? _relationships[index] : null;
        }

        /// <summary>
        /// Gets the last seen name for an arbitrary user.
        /// </summary>
        /// <param name="user">The user ID to check.</param>
        /// <returns>The last seen name, or null if there is no relationship.</returns>
        public string GetLastKnownName(NativeUserID user)
        {
            UserRelationship? relationship = GetRelationship(user);
            return relationship?.LastKnownName;
        }

        /// <summary>
        /// Returns true if an arbitrary user has been explicitly muted by the primary user.
        /// </summary>
        /// <param name="user">The user to query.</param>
        public bool IsMuted(NativeUserID user)
        {
            UserRelationship? relationship = GetRelationship(user);
            return relationship.HasValue && relationship.Value.Muted;
        }

        /// <summary>
        /// Returns true if an arbitrary user has been explicitly blocked by the primary user.
        /// </summary>
        /// <param name="user">The user to query.</param>
        public bool IsBlocked(NativeUserID user)
        {
            UserRelationship? relationship = GetRelationship(user);
            return relationship.HasValue && relationship.Value.Blocked;
        }

        /// <summary>
        /// Set the last known name for an arbitrary user.
        /// </summary>
        /// <param name="user">The user to modify.</param>
        /// <param name="name">
        /// <para>The new name.</para>
        /// <para>This cannot be null.</para>
        /// <para>This must not be an empty string.</para>
        /// </param>
        /// <param name="cancellationToken">
        /// <para>A token used to cancel any asynchronous portion of this operation.</para>
        /// <para>In general, this operation has no asynchronous portion, but this will exist anyway for API consistency.</para>
        /// </param>
        public async UniTask SetLastKnownName(NativeUserID user, string name, CancellationToken cancellationToken = default)
        {
            // This may add an empty entry for an unknown user and throws DatabaseFullException
            // once MaxCount entries exist. Because it passes false for removal, an entry with
            // neither flag set is still kept.
            UserRelationship data = GetOrAddRelationship(user);
            // The struct is init-only, so a new value is built that copies every field and
            // replaces only the name.
            data = new UserRelationship
            {
                UserID = data.UserID,
                Blocked = data.Blocked,
                Muted = data.Muted,
                LastKnownName = name
            };

            await UpdateRelationship(data, false, cancellationToken);
        }

        /// <summary>
        /// Sets the <see cref="UserRelationship.Muted"/> flag for a user.
        /// </summary>
        /// <param name="user">The user to modify.</param>
        /// <param name="muted">True if the user should be muted, false otherwise.</param>
        /// <param name="removeIfNotNeeded">True if the resulting relationship entry should be removed if neither the muted flag nor block flag are true.</param>
        /// <param name="cancellationToken">
        /// <para>A token used to cancel any asynchronous portion of this operation.</para>
        /// <para>In general, this operation has no asynchronous portion, but this will exist anyway for API consistency.</para>
        /// </param>
        public async UniTask SetMuted(NativeUserID user, bool muted, bool removeIfNotNeeded, CancellationToken cancellationToken = default)
        {
            UserRelationship data = GetOrAddRelationship(user);
            data = new UserRelationship
            {
                UserID = data.UserID,
                Blocked = data.Blocked,
                LastKnownName = data.LastKnownName,
                Muted = muted
            };

            await UpdateRelationship(data, removeIfNotNeeded, cancellationToken);
        }

        /// <summary>
        /// Sets the <see cref="UserRelationship.Blocked"/> flag for a user.
        /// </summary>
        /// <param name="user">The user to modify.</param>
        /// <param name="blocked">True if the user should be blocked, false otherwise.</param>
        /// <param name="removeIfNotNeeded">True if the resulting relationship entry should be removed if neither the muted flag nor block flag are true.</param>
        /// <param name="cancellationToken">
        /// <para>A token used to cancel any asynchronous portion of this operation.</para>
        /// <para>In general, this operation has no asynchronous portion, but this will exist anyway for API consistency.</para>
        /// </param>
        public async UniTask SetBlocked(NativeUserID user, bool blocked, bool removeIfNotNeeded, CancellationToken cancellationToken = default)
        {
            UserRelationship data = GetOrAddRelationship(user);
            data = new UserRelationship
            {
                UserID = data.UserID,
                Muted = data.Muted,
                LastKnownName = data.LastKnownName,
                Blocked = blocked
            };

            await UpdateRelationship(data, removeIfNotNeeded, cancellationToken);
        }

        private UserRelationship GetOrAddRelationship(NativeUserID user)
        {
            int index = IndexOfUser(user);
            if (index != -1)
                return _relationships[index];

            // The cap applies only to new users; existing entries can always be updated. For
            // example, with 100 entries, adding a 101st user throws, but changing one of the 100
            // does not.
            if (_relationships.Count >= MaxCount)
                throw new DatabaseFullException("Local relationship database is full.");

            var data = new UserRelationship
            {
                UserID = user
            };
            _relationships.Add(data);
            return data;
        }

        private async UniTask UpdateRelationship(UserRelationship relationship, bool removeIfNotNeeded, CancellationToken cancellationToken)
        {
            int index = IndexOfUser(relationship.UserID);

            // An entry is removed only when the caller asks for it and both flags are false. A
            // stored name alone does not keep the entry.
            if (removeIfNotNeeded && !relationship.Muted && !relationship.Blocked)
            {
                // Index is valid here because every caller passes a relationship obtained from
                // GetOrAddRelationship with no await in between.
                _relationships.RemoveAt(index);
            }
            else
            {
                _relationships[index] = relationship;
            }

            await Save(cancellationToken);
        }

        private async UniTask Save(CancellationToken cancellationToken)
        {
            // Saves queue behind each other. The list is serialized only after waiting, so each
            // write captures the latest in-memory state.
            await UniTask.WaitWhile(() => _saving, PlayerLoopTiming.Update, cancellationToken);
            _saving = true;

            var save = new SaveFile { Entries = new List<SerializableUserRelationship>(_relationships.Count) };
            foreach (UserRelationship relationship in _relationships)
            {
                save.Entries.Add(new SerializableUserRelationship
                {
                    UserID = _platformUtility.UserIDToPhotonString(relationship.UserID),
                    Muted = relationship.Muted,
                    Blocked = relationship.Blocked,
                    LastKnownName = relationship.LastKnownName
                });
            }
            string json = JsonUtility.ToJson(save);
            try
            {
                await _fileSystemManager.WriteText(DB_PATH, json, cancellationToken: cancellationToken);
            }
            finally
            {
                // Cleared even when the write throws or is cancelled, so later saves still run.
                _saving = false;
            }

            // Listeners are notified only after the file write completes. If the write throws or
            // is cancelled, no notification is sent.
            OnUpdatedDatabase.SafeInvoke();
        }

        /// <summary>
        /// A linear scan by ID equality, which is acceptable because the list is capped at MaxCount
        /// entries.
        /// </summary>
        private int IndexOfUser(NativeUserID user)
        {
            for (int i = 0; i < _relationships.Count; i++)
            {
                if (_relationships[i].UserID == user)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// A save file which contains information about muted and blocked users.
        /// </summary>
        [Serializable]
        private struct SaveFile
        {
            /// <summary>
            /// The list of muted and blocked users.
            /// </summary>
            public List<SerializableUserRelationship> Entries;
        }
    }
}
