/*
 * Wwise-side wrapper linking a GameObject to an event controller, handed out by a manager.
 */
using UnityEngine;

namespace Fennelia.Sound
{
    public interface IWwiseGameObject
    {
        IEventController Controller { get; set; }

        GameObject GameObject { get; }
    }

    public interface IWwiseGameObjectManager
    {
        IWwiseGameObject GetGameObject();
    }
}
