/*
 * Wraps one Wwise event posted on one game object and tracks whether it is active, paused or
 * disposed, with an Async that completes when the event ends. Post registers the object with the
 * sound engine if needed, posts the event with an end-of-event callback and may spawn a debug
 * marker. The engine callback, Stop and a failed post all lead into CompleteEndOfEvent, which
 * clears the flags, despawns the marker and completes EndOfEvent. After MarkAsDisposed, Post,
 * Pause and Resume only log a warning.
 */
using UnityEngine;
using Fennelia.Utilities;
using Zenject;

namespace Fennelia.Sound
{
  public class EventController : IEventController
  {
    /// <summary>
    /// Created once per controller and never replaced; CompleteEndOfEvent completes it only while
    /// it is not yet completed, so it completes at most once.
    /// </summary>
    public Async EndOfEvent => _endOfEvent;

    private Async _endOfEvent = new Async();

    private string _key;
    private GameObject _gameObject;
    private WwiseEventControllerDebugBehaviour.Pool _debugPool;
    private readonly bool _showDebug;
    private WwiseEventControllerDebugBehaviour _instantiatedDebugBehaviour;

    public string Key => _key;

    /// <summary>
    /// Id of this playback instance; Stop uses it so that only this instance is cancelled and
    /// stopped.
    /// </summary>
    private uint _playingId;

    public bool IsActive => _isActive;
    private bool _isActive;

    public bool IsPaused => _isPaused;
    private bool _isPaused;

    public bool IsDisposed => _isDisposed;
    private bool _isDisposed;

    public EventController(string key, GameObject gameObject, WwiseEventControllerDebugBehaviour.Pool debugPool,
      bool showDebug)
    {
      _key = key;
      _gameObject = gameObject;
      _debugPool = debugPool;
      _showDebug = showDebug;
    }

    /// <summary>
    /// Despawning first means a repeated Post keeps at most one marker per controller; a new marker
    /// is spawned only when a pool was supplied and showDebug is set.
    /// </summary>
    private void CreateDebugBehaviour()
    {
      DestroyDebugBehaviour();
      if (_debugPool != null && _showDebug)
      {
        _instantiatedDebugBehaviour = _debugPool.Spawn(this);
      }
    }

    /// <summary>
    /// A marker can only come from _debugPool, so the pool is non-null whenever there is one to
    /// despawn.
    /// </summary>
    private void DestroyDebugBehaviour()
    {
      if (_instantiatedDebugBehaviour != null)
      {
        _debugPool.Despawn(_instantiatedDebugBehaviour);
        _instantiatedDebugBehaviour = null;
      }
    }

    public void Post()
    {
      if (_isDisposed)
      {
        Debug.LogWarning($"{_key} has been disposed! Cannot post the event!");
        return;
      }

      RegisterGameObject();
      // Passing HandleEvent with the AK_EndOfEvent flag is what later lets the engine report the
      // end of this event.
      _playingId = AkSoundEngine.PostEvent(_key, _gameObject, (uint) AkCallbackType.AK_EndOfEvent, HandleEvent, this);
      // AK_INVALID_PLAYING_ID is returned when the post fails, which leaves the controller
      // inactive.
      _isActive = _playingId != AkSoundEngine.AK_INVALID_PLAYING_ID;
      CreateDebugBehaviour();

      // A failed post is treated as ended at once, so waiters on EndOfEvent resume and the marker
      // just spawned is despawned again.
      if (!_isActive)
      {
        CompleteEndOfEvent();
      }
    }

    public void Pause()
    {
      if (_isDisposed)
      {
        Debug.LogWarning($"{_key} has been disposed! Cannot pause the event!");
        return;
      }

      // The pause is addressed by event key on this game object rather than by _playingId;
      // _isPaused changes only when the engine returns AK_Success.
      if (_isActive && AkSoundEngine.ExecuteActionOnEvent(_key, AkActionOnEventType.AkActionOnEventType_Pause,
        _gameObject) == AKRESULT.AK_Success)
      {
        if (SoundManager.IsWwiseLoggingEnabled)
        {
          Debug.Log($"Pausing WWise Event:{_key}. GameObject:{_gameObject.name}");
        }

        _isPaused = true;
      }
    }

    public void Resume()
    {
      if (_isDisposed)
      {
        Debug.LogWarning($"{_key} has been disposed! Cannot resume the event!");
        return;
      }

      if (_isActive && AkSoundEngine.ExecuteActionOnEvent(_key, AkActionOnEventType.AkActionOnEventType_Resume,
        _gameObject) == AKRESULT.AK_Success)
      {
        if (SoundManager.IsWwiseLoggingEnabled)
        {
          Debug.Log($"Resuming WWise Event:{_key}. GameObject:{_gameObject.name}");
        }

        _isPaused = false;
      }
    }

    public GameObject GameObject => _gameObject;

    /// <summary>
    /// An active event is stopped first so EndOfEvent completes for any waiters; after that the
    /// disposed flag makes later Post, Pause and Resume calls return with a warning.
    /// </summary>
    public void MarkAsDisposed()
    {
      if (_isActive)
      {
        Stop();
      }

      _isDisposed = true;
      DestroyDebugBehaviour();
    }

    public void Stop()
    {
      if (!_isActive)
      {
        return;
      }

      if (SoundManager.IsWwiseLoggingEnabled)
      {
        Debug.Log($"Stopping WWise Event:{_key}. GameObject:{_gameObject.name}");
      }

      // The callback is cancelled before stopping, so the end of the stopped event does not also
      // arrive through HandleEvent; the end is completed directly instead.
      AkSoundEngine.CancelEventCallback(_playingId);
      AkSoundEngine.StopPlayingID(_playingId);
      CompleteEndOfEvent();
    }

    /// <summary>
    /// Only AK_EndOfEvent is requested in Post; the cookie and info are not read.
    /// </summary>
    private void HandleEvent(object in_cookie, AkCallbackType in_type, AkCallbackInfo in_info)
    {
      if (in_type == AkCallbackType.AK_EndOfEvent)
      {
        CompleteEndOfEvent();
      }
    }

    /// <summary>
    /// Shared end path for the callback, Stop and a failed post; the IsCompleted check means
    /// reaching it twice completes EndOfEvent only once.
    /// </summary>
    private void CompleteEndOfEvent()
    {
      DestroyDebugBehaviour();
      _isPaused = false;
      _isActive = false;
      if (!_endOfEvent.IsCompleted)
      {
        _endOfEvent.Complete();
      }
    }

    /// <summary>
    /// An AkGameObj component marks an object as already registered; before the first registration
    /// CheckAndAlterName rewrites its name.
    /// </summary>
    private void RegisterGameObject()
    {
      if (_gameObject != null && _gameObject.GetComponent<AkGameObj>() == null)
      {
        SoundUtilities.CheckAndAlterName(_gameObject);
        AkSoundEngine.RegisterGameObj(_gameObject);
        _gameObject.AddComponent<AkGameObj>();
      }
    }
  }
}
