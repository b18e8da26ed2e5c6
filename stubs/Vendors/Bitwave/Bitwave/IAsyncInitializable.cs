// Stand-in for Bitwave.IAsyncInitializable: a service that is started by an awaited Initialize.
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Bitwave
{
    public interface IAsyncInitializable
    {
        bool Initialized { get; }

        UniTask Initialize(CancellationToken cancellationToken = default);
    }
}
