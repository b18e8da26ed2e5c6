/*
 * Pooled emitter that holds the controller posted on it. Reinitialize reactivates it under the
 * name "2D_Sound" at the origin; OnDespawned disposes its controller before hiding it. Setting
 * Controller renames the object with the event key and a random five-character suffix.
 */
using UnityEngine;
using Zenject;

namespace Fennelia.Sound
{
  public class WwiseGameObject : MonoBehaviour, IWwiseGameObject
  {
    public class Pool : MonoMemoryPool<WwiseGameObject>
    {
      protected override void Reinitialize(WwiseGameObject wwiseGameObject)
      {
        wwiseGameObject.gameObject.SetActive(true);
        wwiseGameObject.name = "2D_Sound";
        // A reused emitter starts at no position, not where its last sound played.
        wwiseGameObject.transform.position = Vector3.zero;
        wwiseGameObject.transform.SetAsFirstSibling();
      }

      protected override void OnDespawned(WwiseGameObject wwiseGameObject)
      {
        // The controller is disposed first, so an active event is stopped and its EndOfEvent
        // completed before the object can be reused.
        wwiseGameObject.MarkControllerAsDisposed();
        wwiseGameObject.gameObject.SetActive(false);
        wwiseGameObject.name = "Event Controller - Pooled";
        wwiseGameObject.transform.SetAsLastSibling();
      }
    }

    private IEventController _controller;

    public IEventController Controller
    {
      get => _controller;
      set
      {
        _controller = value;
        if (_controller != null)
        {
          // The random suffix from GetUniqueId(5) separates emitters that play the same key.
          name = "Event Controller_" + _controller.Key + "_[" + SoundUtilities.GetUniqueId(5);
        }
      }
    }

    public GameObject GameObject => gameObject;

    public void MarkControllerAsDisposed()
    {
      _controller?.MarkAsDisposed();
      _controller = null;
    }
  }
}
