// Stand-in for Bitwave.Platform's connectivity monitor: whether this machine has a usable network interface, polled on the player loop (nothing is sent).
using System;
using System.Net.NetworkInformation;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Bitwave.Platform
{
    public enum NetworkConnectivityStatus
    {
        Unknown,
        NotReachable,
        Reachable
    }

    public interface IConnectivityManager : IAsyncInitializable
    {
        NetworkConnectivityStatus Status { get; }

        event Action<NetworkConnectivityStatus> OnConnectivityChanged;
    }

    public class UnityConnectivityManager : IConnectivityManager, IDisposable
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(2);
        private readonly CancellationTokenSource _ctsOnDispose = new CancellationTokenSource();

        public bool Initialized { get; private set; }

        public NetworkConnectivityStatus Status { get; private set; } = NetworkConnectivityStatus.Unknown;

        public event Action<NetworkConnectivityStatus> OnConnectivityChanged;

        public UniTask Initialize(CancellationToken cancellationToken = default)
        {
            if (!Initialized)
            {
                Initialized = true;
                Status = Read();
                Poll(_ctsOnDispose.Token).Forget();
            }
            return UniTask.CompletedTask;
        }

        public void Dispose()
        {
            _ctsOnDispose.Cancel();
            Initialized = false;
        }

        private static NetworkConnectivityStatus Read()
        {
            return NetworkInterface.GetIsNetworkAvailable() ? NetworkConnectivityStatus.Reachable : NetworkConnectivityStatus.NotReachable;
        }

        private async UniTaskVoid Poll(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                if (await UniTask.Delay(PollInterval, DelayType.Realtime, PlayerLoopTiming.Update, cancellationToken).SuppressCancellationThrow())
                {
                    return;
                }
                NetworkConnectivityStatus status = Read();
                if (status != Status)
                {
                    Status = status;
                    OnConnectivityChanged?.Invoke(status);
                }
            }
        }
    }
}
