/*
 * No-op base for pooled items and disposal, so subclasses override only the hooks they need.
 */
using System;
using Zenject;

namespace Fennelia.ZenjectExtensions
{
    public class AbstractPoolable : IPoolable, IDisposable
    {
        public virtual void Dispose()
        {
        }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }
    }
}
