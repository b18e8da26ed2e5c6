// Stand-in base for the named social services (Steam, Discord, Epic): a service that is not running, so it signs nobody in and every call fails with its error code.
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Bitwave.Platform
{
    public abstract class OfflineSocialManager : ISocialManager, IAsyncInitializable
    {
        private readonly string _serviceName;
        private readonly Enum _unavailableError;

        protected OfflineSocialManager(string serviceName, Enum unavailableError)
        {
            _serviceName = serviceName;
            _unavailableError = unavailableError;
        }

        public bool Initialized => false;

        public INativeLocalUser SignedInUser => null;

        public bool SupportsFeature(SocialManagerFeature feature) => false;

        public UniTask Initialize(CancellationToken cancellationToken = default) => Fail();

        public UniTask SignInPrimary(bool allowUI, CancellationToken cancellationToken = default) => Fail();

        public UniTask SignOut(CancellationToken cancellationToken = default) => UniTask.CompletedTask;

        public UniTask<string> GetName(NativeUserID user, CancellationToken cancellationToken = default) => Fail<string>();

        public UniTask GetPermissions(NativeUserID user, List<UserPermissionResult> results, CancellationToken cancellationToken = default) => Fail();

        public UniTask GetBlockList(List<NativeUserID> results, CancellationToken cancellationToken = default) => Fail();

        public UniTask ViewProfile(NativeUserID user, CancellationToken cancellationToken = default) => Fail();

        public UniTask SetActivity(IActivityDefinition activity, DynamicActivityData data, CancellationToken cancellationToken = default) => Fail();

        public UniTask StopCurrentActivity(ActivityResult result, CancellationToken cancellationToken = default) => Fail();

        protected PlatformErrorException NotRunning() => new PlatformErrorException(_unavailableError, _serviceName + " is not running.");

        protected UniTask Fail() => UniTask.FromException(NotRunning());

        protected UniTask<T> Fail<T>() => UniTask.FromException<T>(NotRunning());
    }
}
