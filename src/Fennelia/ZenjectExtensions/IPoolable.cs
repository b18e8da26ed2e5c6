/*
 * Disposable item that a pool activates and deactivates.
 */
using System;

namespace Fennelia.ZenjectExtensions
{
    public interface IPoolable : IDisposable
    {
        void Activate();

        void Deactivate();
    }
}
