/*
 * Central entry point for sound volumes, RTPCs, switches, states and event posting, also reachable
 * through the static Instance set by its constructor. Initialize restores saved category volumes
 * from player prefs and subscribes to settings changes, which drive the static logging and
 * background-sound flags; Dispose unsubscribes. Each PostEvent overload first asks the custom
 * sound provider for a loader for the key; if one exists it creates a Unity AudioSource without a
 * clip and wraps it in a SoundLoaderEventController. Otherwise it posts a Wwise event through an
 * EventController, taking a pooled emitter from the game object manager when no game object is
 * given. TryPlayUnityClipOrPostEvent plays a supplied clip through a one-shot AudioSource and
 * posts the event only when the clip is null.
 */
using System;
using Fennelia.Utilities;
using SongsOfConquest.Client.Audio;
using SongsOfConquest.Client.Settings;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Async = Fennelia.Utilities.Async;

namespace Fennelia.Sound
{
  public class SoundManager : ISoundManager, IInitializable, IDisposable
  {
    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed SoundManager.
    /// </summary>
    public static ISoundManager Instance { get; private set; }

    public SoundManager(
      IWwiseGameObjectManager gameObjectManager, 
      IPlayerPrefs playerPrefs,
      IClientSettings clientSettings,
      WwiseEventControllerDebugBehaviour.Pool debugBehaviourPrefabPool,
      ICustomSoundProvider customSoundProvider)
    {
      Instance = this;
      _gameObjectManager = gameObjectManager;
      _playerPrefs = playerPrefs;
      _clientSettings = clientSettings;
      _debugBehaviourPrefabPool = debugBehaviourPrefabPool;
      _customSoundProvider = customSoundProvider;
    }

    public void Initialize()
    {
      // Only categories with a stored pref are applied; the others keep the engine's current RTPC
      // value. SetCategoryVolume writes the same value back to the prefs.
      foreach (WWiseSoundCategory category in (WWiseSoundCategory[]) Enum.GetValues(typeof(WWiseSoundCategory)))
      {
        string key = GetCategoryKey(category);
        if (_playerPrefs.HasKey(key))
        {
          SetCategoryVolume(category, _playerPrefs.GetFloat(key));
        }
      }

      _clientSettings.OnSettingsChanged += HandleSettingsChanged;
      // Called once directly so the flags match the current settings before any change is raised.
      HandleSettingsChanged();
    }

    public void Dispose()
    {
      _clientSettings.OnSettingsChanged -= HandleSettingsChanged;
    }

    private void HandleSettingsChanged()
    {
      // This flag is static and lives on AkCallbackManager, so every EventController that reads
      // SoundManager.IsWwiseLoggingEnabled sees the change at once.
      IsWwiseLoggingEnabled = _clientSettings.Debug.ShowExtensiveWWiseLogs;
      EnableSoundInBackground = _clientSettings.EnableSoundInBackground;
    }

    public float GetMasterVolume()
    {
      return GetCategoryVolume(WWiseSoundCategory.MasterVolume);
    }

    public void SetMasterVolume(float volume)
    {
      SetCategoryVolume(WWiseSoundCategory.MasterVolume, volume);
    }

    public float GetCategoryVolume(WWiseSoundCategory category)
    {
      int valueType = 1;
      // The RTPC name is the enum member's name, for example MasterVolume reads the RTPC
      // "MasterVolume"; the game object passed is null.
      AkSoundEngine.GetRTPCValue(category.ToString(), null, 0, out float rtpcValue, ref valueType);
      return rtpcValue;
    }

    public void SetCategoryVolume(WWiseSoundCategory category, float volume)
    {
      // No range check is made; for SFXVolume the value goes to the RTPC "SFXVolume" and to the
      // pref "StoredCategoryVolume_SFXVolume".
      SetRTPCValue(category.ToString(), volume);
      _playerPrefs.SetFloat(GetCategoryKey(category), volume);
    }

    public void SetRTPCValue(string key, float rtpcValue)
    {
      AkSoundEngine.SetRTPCValue(key, rtpcValue);
    }

    public void SetRTPCValue(string key, float rtpcValue, GameObject gameObject)
    {
      // The object is registered first because this RTPC is set on that game object rather than
      // globally.
      CheckAndRegisterGameObject(gameObject);
      AkSoundEngine.SetRTPCValue(key, rtpcValue, gameObject);
    }

    public IEventController PostEvent(string key, GameObject gameObject)
    {
      // A custom loader takes precedence over Wwise for every overload; the AudioSource is created
      // without a clip, so nothing plays and no destruction is scheduled here.
      if (_customSoundProvider.TryGetSoundLoader(key, out ICustomSoundLoader soundLoader))
      {
        // The one-shot object is parented under the given game object at its local origin, so it
        // moves with it.
        var audioSource = PlayUnityClipOnTransform(key, null, gameObject.transform);
        return new SoundLoaderEventController(soundLoader, audioSource);
      }
      
      // ShowAudioEmitters decides whether the controller spawns a debug marker when it posts.
      EventController controller = new EventController(key, gameObject, _debugBehaviourPrefabPool, _clientSettings.Debug.ShowAudioEmitters);
      if (IsWwiseLoggingEnabled)
      {
        Debug.Log($"Posting WWise Event:{key}. GameObject:{gameObject.name}");
      }

      controller.Post();
      return controller;
    }

    public IEventController PostEvent(string key)
    {
      if (_customSoundProvider.TryGetSoundLoader(key, out ICustomSoundLoader soundLoader))
      {
        var audioSource = PlayUnityClip(key, null);
        return new SoundLoaderEventController(soundLoader, audioSource);
      }
      
      // The pooled emitter is tracked by the manager; assigning Controller lets the manager's
      // sweep despawn it once the controller is neither active nor paused.
      IWwiseGameObject gameObject = _gameObjectManager.GetGameObject();
      IEventController controller = PostEvent(key, gameObject.GameObject);
      gameObject.Controller = controller;
      return controller;
    }

    public IEventController PostEvent(string key, Vector3 position)
    {
      if (_customSoundProvider.TryGetSoundLoader(key, out ICustomSoundLoader soundLoader))
      {
        var audioSource = PlayUnityClipAtPoint(key, null, position);
        return new SoundLoaderEventController(soundLoader, audioSource);
      }
      
      IWwiseGameObject gameObject = _gameObjectManager.GetGameObject();
      // The position is set before posting so the event starts at that point.
      gameObject.GameObject.transform.position = position;
      IEventController controller = PostEvent(key, gameObject.GameObject);
      gameObject.Controller = controller;
      return controller;
    }

    public void SetSwitch(string groupKey, string switchValue, GameObject gameObject)
    {
      
      if (IsWwiseLoggingEnabled)
      {
        Debug.Log($"Setting WWise Switch:{groupKey}. Value:{switchValue} GameObject:{gameObject.name}");
      }

      // Switches are set per game object, so the object is registered with the engine first.
      CheckAndRegisterGameObject(gameObject);
      AkSoundEngine.SetSwitch(groupKey, switchValue, gameObject);
    }
    
    public void SetState(string key, string value)
    {
      if (IsWwiseLoggingEnabled)
      {
        Debug.Log($"Setting WWise State:{key}. Value:{value}");
      }

      AkSoundEngine.SetState(key, value);
    }

    public void StopAll()
    {
      AkSoundEngine.StopAll();
    }

    private void CheckAndRegisterGameObject(GameObject gameObject)
    {
      if (gameObject != null && gameObject.GetComponent<AkGameObj>() == null)
      {
        SoundUtilities.CheckAndAlterName(gameObject);
        AkSoundEngine.RegisterGameObj(gameObject);
        gameObject.AddComponent<AkGameObj>();
      }
    }
    
    /// <summary>
    /// Builds a fully 3D source (spatialBlend 1) with linear rolloff from 4 to 128 units and no
    /// doppler. Volume is read once as SFX times master, for example 0.5 and 0.8 give 0.4, and
    /// later volume changes do not reach it.
    /// </summary>
    private Transform PlayUnityClip3D(string key, AudioClip clip, out AudioSource audioSource)
    {
      var audioSourceObject = new GameObject("One shot audio: " + key);
      audioSource = audioSourceObject.AddComponent<AudioSource>();
      audioSource.spatialBlend = 1f;
      audioSource.volume = GetCategoryVolume(WWiseSoundCategory.SFXVolume) * GetMasterVolume();
      audioSource.rolloffMode = AudioRolloffMode.Linear;
      audioSource.minDistance = 4f;
      audioSource.maxDistance = 128f;
      audioSource.dopplerLevel = 0f;
      if (clip != null)
      {
        audioSource.clip = clip;
        audioSource.Play();
        // With a clip the object destroys itself after GetClipLength; without one it stays until
        // something else removes it.
        UnityEngine.Object.Destroy(audioSourceObject, GetClipLength(clip));
      }
      return audioSourceObject.transform;
    }

    private AudioSource PlayUnityClipAtPoint(string key, AudioClip clip, Vector3 position)
    {
      Transform transform = PlayUnityClip3D(key, clip, out AudioSource audioSource);
      // The position is applied after PlayUnityClip3D returns, so a clip has already started when
      // it moves there.
      transform.position = position;
      return audioSource;
    }

    private AudioSource PlayUnityClipOnTransform(string key, AudioClip clip, Transform parent)
    {
      Transform transform = PlayUnityClip3D(key, clip, out AudioSource audioSource);
      // After parenting, setting localPosition to zero places the source exactly at the parent's
      // origin.
      transform.SetParent(parent);
      transform.localPosition = Vector3.zero;
      return audioSource;
    }
    
    private AudioSource PlayUnityClip(string key, AudioClip clip)
    {
      var audioSourceObject = new GameObject("One shot audio: " + key);
      AudioSource audioSource = audioSourceObject.AddComponent<AudioSource>();
      // spatialBlend 0 makes the source 2D, so its position does not affect what is heard.
      audioSource.spatialBlend = 0f;
      audioSource.volume = GetCategoryVolume(WWiseSoundCategory.SFXVolume) * GetMasterVolume();
      if (clip != null)
      {
        audioSource.clip = clip;
        audioSource.Play();
        UnityEngine.Object.Destroy(audioSourceObject, GetClipLength(clip));
      }
      return audioSource;
    }

    public static float GetClipLength(AudioClip clip)
    {
      // Scales clip length by timeScale, floored at 0.01: a 2 s clip gives 1 s at timeScale 0.5,
      // and at timeScale 0 it gives 0.02 s.
      return clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale);
    }

    public void TryPlayUnityClipOrPostEvent(Async<AudioClip> loader, string eventKey)
    {
      // The clip is picked up when the loader completes; a null result falls back to posting the
      // event.
      loader.Wait(clip => TryPlayUnityClipOrPostEvent(clip, eventKey));
    }

    public void TryPlayUnityClipOrPostEvent(AudioClip clip, string eventKey)
    {
      if (clip != null)
      {
        // The Unity path returns nothing to the caller; the one-shot object removes itself after
        // the clip length.
        PlayUnityClip(eventKey, clip);
      }
      else
      {
        PostEvent(eventKey);
      }
    }

    public void TryPlayUnityClipOrPostEvent(Async<AudioClip> loader, string eventKey, Vector3 position)
    {
      loader.Wait(clip => TryPlayUnityClipOrPostEvent(clip, eventKey, position));
    }

    public void TryPlayUnityClipOrPostEvent(AudioClip clip, string eventKey, Vector3 position)
    {
      if (clip != null)
      {
        PlayUnityClipAtPoint(eventKey, clip, position);
      }
      else
      {
        PostEvent(eventKey, position);
      }
    }

    public static string GetCategoryKey(WWiseSoundCategory category)
    {
      // Example: SFXVolume gives the key "StoredCategoryVolume_SFXVolume", read in Initialize and
      // written in SetCategoryVolume.
      return $"StoredCategoryVolume_{category}";
    }

    public static bool IsWwiseLoggingEnabled
    {
      get => AkCallbackManager.IsLoggingEnabled;
      set => AkCallbackManager.IsLoggingEnabled = value;
    }
    
    private static bool EnableSoundInBackground
    {
      // True only when audio is not suspended and is still rendered during focus loss; the setter
      // always sets both flags together.
      get => !AkWwiseInitializationSettings.Instance.SuspendAudioDuringFocusLoss &&
             AkWwiseInitializationSettings.Instance.RenderDuringFocusLoss;
      set
      {
        AkWwiseInitializationSettings.Instance.SuspendAudioDuringFocusLoss = !value;
        AkWwiseInitializationSettings.Instance.RenderDuringFocusLoss = value;
      }
    }

    private IWwiseGameObjectManager _gameObjectManager;
    private IPlayerPrefs _playerPrefs;
    private IClientSettings _clientSettings;
    private WwiseEventControllerDebugBehaviour.Pool _debugBehaviourPrefabPool;
    private readonly ICustomSoundProvider _customSoundProvider;
  }
}
