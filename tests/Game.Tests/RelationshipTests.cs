/*
 * Tests the local mute and block store, the user relationship manager that reads permissions and
 * display names from it, and the crossplay realms offered by the platform utility. Store and
 * registration calls return UniTasks that finish only as host frames run, so Run pumps frames
 * until the task is done and rethrows any failure. Several tests start two GameHost instances one
 * after the other: the first writes relationships.db under DataPath, and the second boots fresh
 * and checks that the same entries load back. That file is the only state carried between the two
 * hosts. Ids are parsed from strings whose letter before the dash selects the platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Host;
using SongsOfConquest.SocialPlatforms;
using UnityEngine;
using Xunit;
using DenyReason = SongsOfConquest.SocialPlatforms.UserPermissionDenyReason;

namespace Game.Tests
{
    public class RelationshipTests : BootTest
    {
        /// <summary>
        /// The awaiter is polled instead of awaited because the test thread itself must run the
        /// frames that move the task forward; a task that never completes keeps this loop running
        /// forever. GetResult rethrows the task's exception, which is what lets Assert.Throws see
        /// it.
        /// </summary>
        private static T Run<T>(GameHost host, UniTask<T> task)
        {
            var awaiter = task.GetAwaiter();
            while (!awaiter.IsCompleted)
            {
                host.RunFrames(1);
            }
            return awaiter.GetResult();
        }

        /// <summary>
        /// A task without a result is wrapped as one yielding AsyncUnit, so the same frame pump
        /// serves both kinds.
        /// </summary>
        private static void Run(GameHost host, UniTask task) => Run(host, task.AsAsyncUnitUniTask());

        /// <summary>A remote user as another player's game reports it: "x-" Xbox, "p-" PlayStation, "u-" a DRM-free game.</summary>
        private static NativeUserID Id(GameHost host, string photonString) =>
            host.Resolve<IPlatformUtility>().TryParseFromString(photonString);

        [Fact]
        public void MuteAndBlockList_IsSavedAndFoundAgainAfterRestart()
        {
            using (var host = new GameHost())
            {
                var store = host.Resolve<ILocalRelationshipDatabase>();
                NativeUserID xbox = Id(host, "x-1001"), playstation = Id(host, "p-2002"), peer = Id(host, "u-3003");
                var updates = 0;
                // Counts every raise of OnUpdatedDatabase, so the test can check how many changes
                // were reported.
                store.OnUpdatedDatabase += () => updates++;
                Assert.True(store.Initialized);

                Run(host, store.SetLastKnownName(xbox, "Xena"));
                Run(host, store.SetMuted(xbox, true, true));
                Run(host, store.SetBlocked(playstation, true, true));
                Run(host, store.SetMuted(peer, true, true));
                // Neither muted nor blocked any more: the entry goes.
                Run(host, store.SetMuted(peer, false, true));

                // Five changes give five events: the name, the two mutes, the block and the unmute
                // that removed the peer entry each raise one, so a removal is reported too.
                Assert.Equal(5, updates);
                // Entries stay in the order they were created: xbox, which got its name first, is
                // ahead of playstation, and the removed peer leaves no gap.
                Assert.Equal(new[] { xbox, playstation }, new[] { store.Relationships[0].UserID, store.Relationships[1].UserID });
                Assert.Null(store.GetRelationship(peer));
                // By this point the completed changes have been written to relationships.db under
                // DataPath.
                Assert.True(File.Exists(Path.Combine(DataPath, "relationships.db")));

                // Full: a new user is refused, a stored one still changes.
                for (var i = store.Relationships.Count; i < store.MaxCount; i++)
                {
                    Run(host, store.SetMuted(Id(host, $"g-{i}"), true, true));
                }
                // The peer entry was removed earlier, so the peer counts as a new user and is
                // refused with DatabaseFullException.
                Assert.Throws<DatabaseFullException>(() => Run(host, store.SetMuted(peer, true, true)));
                // xbox already has an entry, so blocking it still succeeds while the store is
                // full.
                Run(host, store.SetBlocked(xbox, true, true));

                // A write that fails does not hold back the next one.
                var file = Path.Combine(DataPath, "relationships.db");
                File.Delete(file);
                // A directory with the file's name stops the next save from writing, and the
                // failure reaches the test through Run as an IOException or a subclass.
                Directory.CreateDirectory(file);
                Assert.ThrowsAny<IOException>(() => Run(host, store.SetMuted(xbox, true, true)));
                Directory.Delete(file);
                // Once the directory is gone, this change is started without waiting, and three
                // frames are enough for it to succeed despite the failed save before it.
                var retry = store.SetBlocked(xbox, true, true);
                host.RunFrames(3);
                Assert.Equal(UniTaskStatus.Succeeded, retry.Status);
            }

            using (var host = new GameHost())
            {
                var store = host.Resolve<ILocalRelationshipDatabase>();
                var xbox = Id(host, "x-1001");
                var playstation = Id(host, "p-2002");

                // The reloaded list holds the full 100 entries written by the first host, and the
                // refused peer is not among them.
                Assert.Equal(100, store.Relationships.Count);
                Assert.True(store.IsMuted(xbox));
                Assert.True(store.IsBlocked(xbox));
                // The name set before the mute and block changes is still stored after the
                // restart.
                Assert.Equal("Xena", store.GetLastKnownName(xbox));
                Assert.True(store.IsBlocked(playstation));
                Assert.False(store.IsMuted(playstation));
                Assert.Null(store.GetRelationship(Id(host, "u-3003")));
            }
        }

        [Fact]
        public void CorruptFile_IsReportedAndStartsEmptyUntilAChangeRewritesIt()
        {
            Directory.CreateDirectory(DataPath);
            // An empty relationships.db is written before boot, and the store treats it as corrupt
            // while loading.
            File.WriteAllText(Path.Combine(DataPath, "relationships.db"), "");
            var errors = new List<string>();
            LogCallback collect = (message, _, type) => errors.Add(message);
            // The handler is attached before the GameHost is created because the store reads the
            // file during boot. It is detached right after, so later logs are not collected.
            Application.logMessageReceived += collect;
            using (var host = new GameHost())
            {
                Application.logMessageReceived -= collect;
                var store = host.Resolve<ILocalRelationshipDatabase>();
                var xbox = Id(host, "x-1001");

                // A corrupt file is only logged: the store still reports Initialized and starts
                // with no entries.
                Assert.Contains("Relationship database was corrupt.", errors);
                Assert.True(store.Initialized);
                Assert.Empty(store.Relationships);
                Run(host, host.Resolve<IUserRelationshipManager>().RegisterUser(xbox, "Xena"));
                // Registering and blocking a user is a change, so the file is rewritten and the
                // second host loads it without a corruption error.
                Run(host, store.SetBlocked(xbox, true, true));
            }

            using (var host = new GameHost())
            {
                var store = host.Resolve<ILocalRelationshipDatabase>();
                Assert.True(store.Initialized);
                Assert.True(store.IsBlocked(Id(host, "x-1001")));
            }
        }

        [Fact]
        public void RemoteUsers_GetPermissionsNamesAndALocalMuteAndBlockKeptForTheNextStart()
        {
            using (var host = new GameHost())
            {
                var users = host.Resolve<IUserRelationshipManager>();
                NativeUserID xbox = Id(host, "x-1001"), peer = Id(host, "u-3003"), stranger = Id(host, "p-2002");
                // Users must be registered before permissions are asked; the unregistered stranger
                // below makes HasPermission throw InvalidOperationException.
                Run(host, users.RegisterUser(xbox, "Xena"));
                Run(host, users.RegisterUser(peer, "Ulf"));

                Assert.True(users.HasPermission(xbox, UserPermission.PlayMultiplayer, out var reason));
                Assert.Equal(DenyReason.None, reason);
                Assert.True(users.CanPerformAction(UserRelationshipManagerAction.MuteLocally, xbox));
                // No social service runs here: no profile to view, and a name from another
                // platform is not masked, so only the original name shows.
                Assert.False(users.CanPerformAction(UserRelationshipManagerAction.ViewProfile, xbox));
                // The display string puts a platform-agnostic icon sprite tag in front of the
                // registered name.
                Assert.Equal("<sprite name=Icons-Font-PlatformIconAgnostic> Xena", users.GetDisplayUserName(xbox).ToString());
                Assert.Null(users.GetDisplayUserName(xbox).FilteredName);

                users.SetMutedLocally(xbox, true);
                users.SetBlockedLocally(peer, true);
                // The store takes the change once its queued saves run.
                Assert.False(users.IsMutedLocally(xbox));
                host.RunFrames(3);
                Assert.True(users.IsMutedLocally(xbox));
                // A mute leaves the block flag untouched.
                Assert.False(users.IsBlockedLocally(xbox));
                Assert.False(users.HasPermission(xbox, UserPermission.Speaking, out reason));
                // A mute denies Speaking with MuteListRestrictsTarget, and a block denies
                // PlayOnline with BlockListRestrictsTarget.
                Assert.Equal(DenyReason.MuteListRestrictsTarget, reason);
                Assert.False(users.HasPermission(peer, UserPermission.PlayOnline, out reason));
                Assert.Equal(DenyReason.BlockListRestrictsTarget, reason);

                // An empty name is rejected with ArgumentException, so the stranger stays
                // unregistered for the check that follows.
                Assert.Throws<ArgumentException>(() => Run(host, users.RegisterUser(stranger, "")));
                Assert.Throws<InvalidOperationException>(() => users.HasPermission(stranger, UserPermission.Speaking, out _));

                // Muted while its registration still runs: the name it was registered with is kept.
                var late = Id(host, "x-5005");
                var registering = users.RegisterUser(late, "Lena");
                users.SetMutedLocally(late, true);
                Run(host, registering);
                host.RunFrames(3);
                Assert.Equal("Lena", host.Resolve<ILocalRelationshipDatabase>().GetLastKnownName(late));
            }

            // A new host reads the file: re-registering xbox brings back the mute from the first
            // run, while the name stays the registered one.
            using (var host = new GameHost())
            {
                var users = host.Resolve<IUserRelationshipManager>();
                var xbox = Id(host, "x-1001");
                Run(host, users.RegisterUser(xbox, "Xena"));

                Assert.True(users.IsMutedLocally(xbox));
                Assert.False(users.HasPermission(xbox, UserPermission.Speaking, out _));
                Assert.Equal("Xena", host.Resolve<ILocalRelationshipDatabase>().GetLastKnownName(xbox));
            }
        }

        [Fact]
        public void UnblockAndUnmute_GiveThePermissionsBackAndDropTheStoredEntry()
        {
            using (var host = new GameHost())
            {
                var users = host.Resolve<IUserRelationshipManager>();
                var xbox = Id(host, "x-1001");
                Run(host, users.RegisterUser(xbox, "Xena"));
                users.SetMutedLocally(xbox, true);
                host.RunFrames(3);
                users.SetBlockedLocally(xbox, true);
                host.RunFrames(3);
                users.HasPermission(xbox, UserPermission.Speaking, out var reason);
                // With both flags set, Speaking reports BlockListRestrictsTarget, so the block is
                // checked before the mute.
                Assert.Equal(DenyReason.BlockListRestrictsTarget, reason);

                users.SetBlockedLocally(xbox, false);
                host.RunFrames(3);
                Assert.True(users.HasPermission(xbox, UserPermission.PlayOnline, out _));
                users.HasPermission(xbox, UserPermission.Speaking, out reason);
                // Removing the block gives PlayOnline back, but Speaking is still denied by the
                // remaining mute.
                Assert.Equal(DenyReason.MuteListRestrictsTarget, reason);

                users.SetMutedLocally(xbox, false);
                host.RunFrames(3);
                Assert.True(users.HasPermission(xbox, UserPermission.Speaking, out _));
                // Once neither flag is set, the stored entry is dropped, leaving the store empty.
                Assert.Empty(host.Resolve<ILocalRelationshipDatabase>().Relationships);
            }
        }

        [Fact]
        public void PrimaryAndUnknownUsers_AreNeverRegistered()
        {
            using (var host = new GameHost())
            {
                var users = host.Resolve<IUserRelationshipManager>();
                var me = host.Resolve<IPlatformUtility>().PrimaryUserNetworkID;
                // Not of the form "<platform letter>-<id>": an invalid off-network id.
                var unknown = Id(host, "1234");

                // The primary user cannot be registered. Its display name is the operating system
                // user name without the icon prefix, and no profile can be viewed.
                Assert.Throws<ArgumentException>(() => Run(host, users.RegisterUser(me, "Me")));
                Assert.Equal(Environment.UserName, users.GetDisplayUserName(me).ToString());
                Assert.False(users.CanPerformAction(UserRelationshipManagerAction.ViewProfile, me));

                // Registering an id that did not parse finishes without error but registers
                // nothing, and muting it is not offered.
                Run(host, users.RegisterUser(unknown, "Nobody"));
                Assert.False(users.IsRegistered(unknown));
                Assert.False(users.CanPerformAction(UserRelationshipManagerAction.MuteLocally, unknown));
                Assert.True(users.HasPermission(unknown, UserPermission.PlayMultiplayer, out _));
                Assert.False(users.HasPermission(unknown, UserPermission.ViewProfile, out var reason));
                // The unparsed id may still play multiplayer, but ViewProfile is refused with
                // TargetIsDRMFree.
                Assert.Equal(DenyReason.TargetIsDRMFree, reason);
            }
        }

        [Fact]
        public void CrossplayRealms_OfferEveryoneAndTheDrmRuleFollowsTheIdsPlatform()
        {
            using (var host = new GameHost())
            {
                var utility = host.Resolve<IPlatformUtility>();

                var realms = Run(host, utility.GetAvailableCrossplayRealms(false, CancellationToken.None));
                // The bound utility offers all three realms in this order.
                Assert.Equal(new[] { CrossplayRealm.Everyone, CrossplayRealm.EveryoneExceptDRMFree, CrossplayRealm.SameEcoSystem }, realms);
                Assert.True(realms.ContainsCrossplayRealm());
                Assert.False(utility.CanPlayWithDRMFreeVersions(Id(host, "x-1001")));
                // The DRM-free rule follows the id's letter: "x-" ids are refused and "e-" ids are
                // allowed.
                Assert.True(utility.CanPlayWithDRMFreeVersions(Id(host, "e-4004")));

                // A Windows Store build cannot play with DRM-free games: everyone is not offered.
                var store = host.Container.Instantiate<PlatformUtility>(new object[] { new PlatformInformation(Platform.Windows, StandaloneVendor.WindowsStore, "", false) });
                Assert.Equal(new[] { CrossplayRealm.EveryoneExceptDRMFree, CrossplayRealm.SameEcoSystem },
                    Run(host, store.GetAvailableCrossplayRealms(false, CancellationToken.None)));
            }
        }
    }
}
