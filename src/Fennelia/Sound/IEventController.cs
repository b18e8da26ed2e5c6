/*
 * Handle for one posted sound event. Post, Stop, Pause and Resume drive it, and flags report its
 * state. EndOfEvent is an Async tied to the event's end, and IsDisposed pairs with MarkAsDisposed.
 */
using Fennelia.Utilities;
using UnityEngine;

namespace Fennelia.Sound
{
    public interface IEventController
    {
        Async EndOfEvent { get; }

        bool IsActive { get; }

        bool IsPaused { get; }

        bool IsDisposed { get; }

        string Key { get; }

        void Post();

        void Stop();

        void Pause();

        void Resume();

        GameObject GameObject { get; }

        void MarkAsDisposed();
    }
}
