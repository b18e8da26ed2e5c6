using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Utilities;
using System;
using Zenject;

namespace SongsOfConquest.Client.Audio
{
    /// <summary>
    /// Controller class responsible for the audio position manager for all sounds. 
    /// Makes sure that a listener is used as a position to either follow or the currently 
    /// active camera.
    /// </summary>
    public class AudioListenerController : IAudioListenerController, IInitializable, ITickable, IDisposable
    {
        /// <summary>
        /// Depth along the camera's view used for the listener point and the ground ray start, so
        /// the listener sits a little in front of the camera.
        /// </summary>
        private const float _nearClipDistance = 5f;

        public class Settings
        {
            public ITransform ListenerTransform;
            public UnityEngine.SpriteRenderer DebugSpritePrefab;
        }

        //Needed for Debugging
        public UnityEngine.SpriteRenderer DebugSpriteRenderer
        {
            get
            {
                // Created lazily on first access and only when a prefab is set; with no prefab
                // this stays null and the debug toggle does nothing.
                if (_debugSpriteRenderer == null && _settings.DebugSpritePrefab != null)
                {
                    _debugSpriteRenderer = UnityEngine.Object.Instantiate(_settings.DebugSpritePrefab);
                    // Parented at the origin of the listener so the marker shows exactly where
                    // sounds are heard from.
                    _debugSpriteRenderer.transform.parent = _settings.ListenerTransform.MonoTransform;
                    _debugSpriteRenderer.transform.localPosition = UnityEngine.Vector3.zero;
                    _debugSpriteRenderer.transform.localScale = new(.25f, .25f, .25f);
                    _debugSpriteRenderer.transform.localRotation = UnityEngine.Quaternion.identity;
                }

                return _debugSpriteRenderer;
            }
        }

        private Settings _settings;
        private ICameraLookup _cameraLookup;
        private readonly IClientSettings _clientSettings;
        private ITransform _followTransform;
        private UnityEngine.SpriteRenderer _debugSpriteRenderer;

        public Action OnFollowTransformChanged { get; set; }

        /// <summary>
        /// Client settings are not null-checked, yet the constructor reads its debug settings at
        /// once, so it must be supplied.
        /// </summary>
        public AudioListenerController(Settings settings, ICameraLookup cameraLookup, IClientSettings clientSettings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }
            if (cameraLookup == null)
            {
                throw new ArgumentNullException(nameof(cameraLookup));
            }

            _settings = settings;
            _cameraLookup = cameraLookup;
            _clientSettings = clientSettings;

            // Applies the current debug flag once before any change event, so the marker starts in
            // the right state.
            HandleDebugSettingsChanged();
        }

        public void Initialize()
        {
            _clientSettings.Debug.OnSettingsChanged += HandleDebugSettingsChanged;
        }

        public void Dispose()
        {
            _clientSettings.Debug.OnSettingsChanged -= HandleDebugSettingsChanged;
        }

        /// <summary>
        /// The Object which is used as an listener anchor and can be manipulated by changing its transform.
        /// </summary>
        public ITransform ListenerTransform => _settings.ListenerTransform;

        /// <summary>
        /// When not null the _followTransform is used for the listener's position.
        /// </summary>
        public ITransform FollowTransform => _followTransform;

        /// <summary>
        /// Called when a follow transform should be set.
        /// </summary>
        /// <param name="transform"></param>
        public void SetFollowTransform(ITransform transform)
        {
            // Only a real change of reference raises the event; setting the same transform again,
            // or null twice, is silent.
            var hasChanged = transform != _followTransform;
            _followTransform = transform;

            if (hasChanged)
            {
                OnFollowTransformChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Distance from the listener point to the ground plane at height zero, measured along the
        /// camera's forward direction. Returns 0 when there is no camera.
        /// </summary>
        public float GetDistanceToGround()
        {
            var camera = _cameraLookup.GetBrainCamera();

            if (camera != null)
            {
                var cameraPos = camera.ViewportToWorldPoint
                (
                    new UnityEngine.Vector3(0.5f, 0.5f, _nearClipDistance)
                );

                var forward = camera.Forward;

                var rayHit = false;
                var point = cameraPos;

                // Steps one forward length at a time until below zero height, so the result is
                // rounded up to a whole step. Example: start at height 10 with forward (0, -0.5,
                // 0.866) stops after 20 steps, a distance of about 20. If forward never points
                // down no step is taken and the distance is 0.
                while (!rayHit && forward.y < 0)
                {
                    point += forward;

                    if (point.y <= 0)
                    {
                        rayHit = true;
                    }
                }

                return (point - cameraPos).magnitude;
            }

            return 0;
        }


        /// <summary>
        /// The follow target wins each frame; the camera point is used only while no target is set.
        /// With neither, the listener keeps its last position.
        /// </summary>
        public void Tick()
        {
            //handles the position of the listener
            if (_followTransform != null)
            {
                _settings.ListenerTransform.Position = _followTransform.Position;
            }
            else
            {
                //clears follow and sets it back to default follow if possible
                var camera = _cameraLookup.GetBrainCamera();
                if(camera != null)
                {
                    var cameraPos = camera.ViewportToWorldPoint
                    (
                        new UnityEngine.Vector3(0.5f, 0.5f, _nearClipDistance)
                    );

                    _settings.ListenerTransform.Position = cameraPos;
                }
            }
        }

        private void HandleDebugSettingsChanged()
        {
            if (DebugSpriteRenderer != null)
            {
                DebugSpriteRenderer.gameObject.SetActive(_clientSettings.Debug.ShowAudioListener);
            }
        }
    }
}
