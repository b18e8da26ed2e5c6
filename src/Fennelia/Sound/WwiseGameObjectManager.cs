/*
 * Hands out pooled emitters parented under one root object that is kept across scene loads. It
 * tracks each emitter from GetGameObject onward, and every three seconds returns to the pool those
 * whose controller is neither active nor paused.
 */
using System.Collections.Generic;
using Fennelia.Utilities;
using UnityEngine;
using Zenject;

namespace Fennelia.Sound
{
  public class WwiseGameObjectManager : ILateTickable, IWwiseGameObjectManager
  {
    private const float _timeInterval = 3f;

    private readonly WwiseGameObject.Pool _pool;
    private readonly ITime _time;
    private readonly GameObject _parent;
    private List<WwiseGameObject> _activeGameObjects = new List<WwiseGameObject>();
    /// <summary>
    /// The timer starts at the full interval, so the first sweep runs after three seconds.
    /// </summary>
    private float _timer = _timeInterval;

    public WwiseGameObjectManager(WwiseGameObject.Pool pool, ITime time)
    {
      _pool = pool;
      _time = time;
      _parent = new GameObject("WWise Event Controllers");
      if (Application.isPlaying)
      {
        Object.DontDestroyOnLoad(_parent);
      }
    }

    public IWwiseGameObject GetGameObject()
    {
      WwiseGameObject wwiseGameObject = _pool.Spawn();
      wwiseGameObject.transform.SetParent(_parent.transform);
      _activeGameObjects.Add(wwiseGameObject);
      return wwiseGameObject;
    }

    public void LateTick()
    {
      _timer -= _time.DeltaTime;
      if (_timer <= 0)
      {
        _timer = _timeInterval;
        // Iterating backwards keeps RemoveAt from skipping the element after each one removed.
        for (int i = _activeGameObjects.Count - 1; i >= 0; i--)
        {
          WwiseGameObject gameObject = _activeGameObjects[i];
          // Relies on Controller having been assigned, which SoundManager.PostEvent does right
          // after GetGameObject; paused events are kept.
          if (!gameObject.Controller.IsActive && !gameObject.Controller.IsPaused)
          {
            _activeGameObjects.RemoveAt(i);
            _pool.Despawn(gameObject);
          }
        }
      }
    }
  }
}
