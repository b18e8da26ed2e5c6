/*
 * An operation that begins with Start and reports progress through a settable callback.
 */
using System;

namespace SongsOfConquest.Common.Utilities
{
    public interface IAsyncOperation
    {
        void Start();
        Action<OnProgressPayload> OnProgress { get; set; }

    }
    
}
