/*
 * Plays named sprite clips on one SpriteRenderer as an ISpriteAnimator. Play(string) selects a
 * serialized clip and also switches direct children on or off by name. Update adds a fractional
 * time scaled by the clip frame rate, the current frame's speed and FrameRateMultiplier. On each
 * whole step it shows the next sprite and raises the frame, trigger, event and completion
 * callbacks. Frames point into _sprites by a 1-based index. Updating halts when paused, with no
 * clip, or while off-screen unless _forcePlayEvenIfNotVisible is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SongsOfConquest.Client.View.Sprites;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace SongsOfConquest.Client.View.Animation
{
    public class SimpleSpriteAnimator : MonoBehaviour, ISpriteAnimator
    {
        private bool _isPaused;
        
        [Serializable]
        public class Frame
        {
            public Sprite Sprite;
            public bool Trigger;
        }

        [SerializeField] private Sprite _collisionSprite;
        [SerializeField] private Sprite[] _sprites;
        [SerializeField] private SpriteAnimation.ClipDefinition[] _clips;
        /// <summary>
        /// When true, leaving the screen does not halt frame updates.
        /// </summary>
        [SerializeField] private bool _forcePlayEvenIfNotVisible; 
        [SerializeField] private bool _autoplayOnAwake;
        [SerializeField] private string _autoplayClipName;

        /// <summary>
        /// Scales the frame advance, so 2 doubles playback speed and 0 freezes it.
        /// </summary>
        public float FrameRateMultiplier { get; set; } = 1f;

        private SpriteRenderer _renderer;
        private SpriteRendererLayer _rendererLayer;
        private bool _isPlaying;
        private float _currentTime;
        private int _currentFrame;
        /// <summary>
        /// Each direct child renderer mapped to its starting sortingOrder, which is later used as
        /// an offset from SortingOrder.
        /// </summary>
        private Dictionary<Renderer, int> _rendererSorting = new Dictionary<Renderer, int>();
        
        /// <summary>
        /// Null means stopped, which both IsPlaying and Update rely on.
        /// </summary>
        private SpriteAnimation.ClipDefinition _currentClip;
        private bool _isVisibleOnScreen;
        
        public Action OnComplete { get; set; }
        public Action OnTrigger { get; set; }
        public Action<int> OnNewFrame { get; set; }
        public Action<string> OnEventTrigger { get; set; }
        public Action<string> OnAnimationStarted { get; set; }
        public Action<string> OnAnimationCompleted { get; set; }
        public SpriteAnimation Animation { get; set; }
        public Transform DefaultSpriteTransform
        {
            get
            {
                // Unity's overloaded equality makes this true once the component is destroyed, so
                // the getter returns null instead of throwing.
                if (this == null || gameObject == null)
                {
                    return null;
                }
                return transform;
            }
        }

        public Vector3 Offset
        {
            get => transform.localPosition;
            set => transform.localPosition = value;
        }

        public int SortingOrder
        {
            get => _rendererLayer.SortingOrder;
            set
            {
                _rendererLayer.SortingOrder = value;
                SetChildrenRelativeSorting(value);
            }
        }

        public string[] GetAllClips()
        {
            
            return _clips.Select(x => x.Name).ToArray();

        }

        public string Name => name;

        public bool FlipX
        {
            // Reads false when there is no SpriteRenderer.
            get => _renderer != null && _renderer.flipX;
            set
            {
                if (_renderer != null)
                {
                    _renderer.flipX = value;
                }
            }
        }

        public Color Color
        {
            get => _renderer.color;
            set => _rendererLayer.SetColor(value);
        }

        public float Alpha
        {
            get => _renderer.color.a;
            set => _rendererLayer.SetAlpha(value);
        }

        private void OnBecameVisible()
        {
            _isVisibleOnScreen = true;
        }
        
        private void OnBecameInvisible()
        {
            _isVisibleOnScreen = _forcePlayEvenIfNotVisible;
        }
        
        private void Awake()
        {
            _isVisibleOnScreen = _forcePlayEvenIfNotVisible;
            _renderer = GetComponent<SpriteRenderer>();
            _rendererLayer = new SpriteRendererLayer(_renderer);
            // The first clip is made current as a default. If autoplay is set, the string overload
            // below replaces it and also toggles children.
            if (_clips.Length > 0)
            {
                Play(_clips[0]);
            }

            // Only direct children are recorded, once here, using Add on the dictionary.
            StoreStartingSorting();
            if (_autoplayOnAwake)
            {
                Play(_autoplayClipName);
            }
        }

        private void StoreStartingSorting()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var childRenderer = transform.GetChild(i).GetComponent<Renderer>();
                if (childRenderer != null)
                {
                    _rendererSorting.Add(childRenderer, childRenderer.sortingOrder);
                }
            }
        }

        public bool IsPlaying => _currentClip != null;

        public bool Play(string clip)
        {
            var foundClip = false;
            // An unknown name leaves the current clip running and returns false, but children are
            // still toggled below.
            if (Has(clip))
            {
                Play(GetClip(clip));
                foundClip = true;
            }

            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                // This is a substring match, so clip "Idle" activates children named "Idle" or
                // "IdleFx". Every other direct child is deactivated.
                child.gameObject.SetActive(child.name.Contains(clip));
            }

            
            return foundClip;
        }

        private void SetChildrenRelativeSorting(int worldSorting)
        {
            foreach (var pair in _rendererSorting)
            {
                // Example: a child stored with 2 under a SortingOrder of 10 gets sortingOrder 12.
                pair.Key.sortingOrder = worldSorting + pair.Value;
            }
        }

        private void Play(SpriteAnimation.ClipDefinition clip)
        {
            _currentClip = clip;
            // RandomStart picks a start frame from 0 to Length - 1, since the integer Random.Range
            // excludes its upper bound.
            _currentFrame =  _currentClip.RandomStart ? Random.Range(0,_currentClip.Length) : 0;
            _currentTime = 0f;
            // The first frame shows at once, as Update shows the frames after it.
            var frame = _currentClip.GetFrame(_currentFrame);
            // FrameIndex is 1-based, hence the -1. Only the upper bound is checked here.
            if (frame != null && _sprites != null && frame.FrameIndex - 1 < _sprites.Length)
            {
                _rendererLayer.SetSprite(_sprites[frame.FrameIndex - 1]);
            }
            
            OnAnimationStarted?.Invoke(_currentClip.Name);
        }

        public void Stop()
        {
            _currentClip = null;
        }

        public void Pause()
        {
            _isPaused = true;
        }

        public void Unpause()
        {
            _isPaused = false;
        }

        public bool Has(string clip)
        {
            return _clips.Any(x => x.Name == clip);
        }

        /// <summary>
        /// First throws InvalidOperationException when no clip has the name, so Has is checked
        /// before the call in Play.
        /// </summary>
        private SpriteAnimation.ClipDefinition GetClip(string clip)
        {
            return _clips.First(x => x.Name == clip);
        }
        
        private void Update()
        {
            if (!_isVisibleOnScreen || _currentClip == null || _isPaused)
            {
                return;
            }

            var frameDefinition = _currentClip.GetFrame(_currentFrame);
            // A clip with no frames makes GetFrame return null, and the sprite is cleared.
            if (frameDefinition == null)
            {
                _rendererLayer.SetSprite(null);
                return;
            }

            // Example: FrameRate 6, SpeedMod 1, multiplier 1 and deltaTime 1/60 add 0.1 per frame,
            // so the frame advances every 10 frames. The current frame's SpeedMod sets how long
            // that frame is held. At most one step happens per Update.
            _currentTime += Time.deltaTime * _currentClip.FrameRate * frameDefinition.SpeedMod * FrameRateMultiplier;
            if (_currentTime >= 1f)
            {
                _currentTime -= 1f;
                _currentFrame++;
                if (_currentFrame >= _currentClip.Length)
                {
                    // Looping clips wrap to frame 0. Other clips stay on their last frame, which
                    // pushes the index past the end again on each later step, so both completion
                    // callbacks fire again every step.
                    _currentFrame = _currentClip.Loop ? 0 : _currentClip.Length - 1;
                    OnComplete?.Invoke();
                    OnAnimationCompleted?.Invoke(_currentClip.Name);
                }

                var frameIndex = Mathf.Clamp(_currentFrame, 0, _currentClip.Length-1);
                var frame = _currentClip.GetFrame(frameIndex);
                // OnNewFrame receives this 0-based sprite index, not the clip position, and
                // SimpleSyncedSpriteAnimator uses it to index its own sprites.
                var spriteIndex = frame.FrameIndex - 1;
                if (_sprites != null && spriteIndex < _sprites.Length)
                {
                    _rendererLayer?.SetSprite(_sprites[spriteIndex]);
                    OnNewFrame?.Invoke(spriteIndex);
                }
                else
                {
                    Debug.LogWarning($"There's an error in animation setup of {GetNamesInHierarchy()}. This needs a developer fix." );
                }
                
                // Trigger and event callbacks still fire when the sprite lookup above failed.
                if(frame.IsTrigger)
                {
                    OnTrigger?.Invoke();
                }

                if (!string.IsNullOrEmpty(frame.EventKey))
                {
                    OnEventTrigger?.Invoke(frame.EventKey);
                }
            }
            

            
        }

        /// <summary>
        /// Builds a "self-&gt;parent-&gt;grandparent" path for the warning message.
        /// </summary>
        private string GetNamesInHierarchy()
        {
            var names = name;
            var parent = transform.parent;
            while (parent != null)
            {
                names += "->" + parent.name;
                parent = parent.parent;
            }

            return names;
        }

        public string CurrentClipName => _currentClip?.Name;

        public bool Visible
        {
            get => _renderer.enabled;
            set => _renderer.enabled = value;
        }
    
        /// <summary>
        /// layerName is ignored because this animator has a single layer.
        /// </summary>
        public ISpriteLayer GetLayer(string layerName="")
        {
            return _rendererLayer;
        }

        public int GetNumberOfTriggers(string clipName)
        {
            var result = 0;
            // An unknown clip name makes GetClip throw before the null check is reached.
            var clip = GetClip(clipName);
            if (clip == null)
            {
                return result;
            }
            for (var i = 0; i < clip.Length; i++)
            {
                if (clip.GetFrame(i)!=null && clip.GetFrame(i).IsTrigger)
                {
                    result++;
                }
            }
            return result;
        }

        public bool IsLooping(string clipName)
        {
            var clip = GetClip(clipName);
            if (clip == null)
            {
                return false;
            }

            return clip.Loop;
        }

        /// <summary>
        /// The serialized collision sprite is used first, then the first sprite, and null when
        /// there are no sprites.
        /// </summary>
        public Sprite CollisionSprite
        {
            get
            {
                if (_collisionSprite != null)
                {
                    return _collisionSprite;
                }
                
                if (_sprites == null || _sprites.Length == 0)
                {
                    return null;
                }
                return _sprites[0];
            }
        }

        public int CurrentFrameIndex => _currentFrame;
        /// <summary>
        /// Counts sprites, not frames in the current clip.
        /// </summary>
        public int FrameCount => _sprites.Length;
        public bool IsClipLooping(string clip)
        {
            return GetClip(clip).Loop;
        }

        /// <summary>
        /// Sums each frame's hold time. With FrameRate 6 and frame speeds of 100 and 50, this is
        /// 1/6 + 1/3 = 0.5 seconds. FrameRateMultiplier and RandomStart are not included.
        /// </summary>
        public float EstimatedClipLength(string clip)
        {
            var spriteAnimationClip = GetClip(clip);
            var total = 0f;
            for (var i = 0; i < spriteAnimationClip.Length; i++)
            {
                var frame = spriteAnimationClip.GetFrame(i);
                total +=1f / (spriteAnimationClip.FrameRate * frame.SpeedMod);
            } 
            
            return total;
        }
    }
}
