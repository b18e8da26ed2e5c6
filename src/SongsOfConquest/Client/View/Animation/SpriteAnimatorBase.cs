/*
 * Plays frame-by-frame sprite animation from a SpriteAnimation asset onto renderer components of
 * type T, with subclasses supplying the layer wrapper through CreateLayer. Generate builds or
 * reuses a "Sprite" child container with one child per animation layer. In play mode it also
 * records the layer wrappers, gathers children named after clips and starts the first clip; Awake
 * runs it when an asset is assigned. Play picks a clip and renders its starting frame. Update then
 * advances frames by the clip's frame rate, the per-frame speed and FrameRateMultiplier, firing
 * trigger, event, frame and completion callbacks. Visibility, sorting order, color, alpha and flip
 * are applied across all recorded layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SongsOfConquest.Client.View.Sprites;
using UnityEngine;

namespace SongsOfConquest.Client.View.Animation
{
	public abstract class SpriteAnimatorBase<T> : MonoBehaviour, ISpriteAnimator where T : Component
    {
		private SpriteAnimation.ClipDefinition _currentClip;

        /// <summary>
        /// Elapsed part of the current frame, measured in frames; Update subtracts one each time
        /// this reaches 1.
        /// </summary>
        private float _currentTime;

        private int _currentFrame;

        /// <summary>
        /// Filled by Generate only in play mode. Render and the Visible, SortingOrder, Color and
        /// Alpha setters act on these entries, so in edit mode they reach no layer.
        /// </summary>
        private readonly List<(ISpriteLayer Layer, SpriteAnimation.LayerDefinition Definition)> _layerLookups = new ();
        
        /// <summary>
        /// Base sorting order that is added to each layer's OrderInLayer.
        /// </summary>
        private int _sortingOrder;

        private bool _flipX;

        /// <summary>
        /// The "Sprite" child that holds the layer objects; its x scale carries FlipX.
        /// </summary>
        private Transform _container;

        private bool _isPaused;

        [SerializeField]
        private SpriteAnimation _animation;

        /// <summary>
        /// Children named after clips; Play deactivates all of them and activates the one matching
        /// the new clip.
        /// </summary>
        private List<GameObject> _childTransforms = new();

        private Dictionary<string, GameObject> _namedChildTransforms = new();

        protected abstract ISpriteLayer CreateLayer(T renderer, SpriteAnimation.LayerDefinition definition);
        
        public Action OnChanged { get; set; }

        public Action OnComplete { get; set; }

        public Action OnTrigger { get; set; }

        public Action<int> OnNewFrame { get; set; }
        public Action<string> OnEventTrigger { get; set; }

        public Action<string> OnAnimationStarted { get; set; }
        
        public Action<string> OnAnimationCompleted { get; set; }


        public string Name => name;

        public SpriteAnimation AnimationData => _animation;

        private void Awake()
        {
            if (_animation != null)
            {
                // Generate(false) reuses an existing container and existing layer objects instead
                // of recreating them.
                Generate(false);
            }
        }

        public string CurrentClipName
        {
            get
            {
                if (_currentClip == null)
                {
                    // Returns an empty string rather than null when nothing is playing.
                    return "";
                }

                return _currentClip.Name;
            }
        }

        public float FrameRateMultiplier { get; set; } = 1f;

        private Color _color = Color.white;

        private float _alpha = 1.0f;
        private bool _isVisible = true;

        public void Unpause()
        {
            _isPaused = false;
        }
        
        /// <summary>
        /// A clip counts only if it exists and has at least one frame, so Play rejects empty clips.
        /// </summary>
        public bool Has(string clip)
        {
            if (!_animation.HasClip(clip))
            {
                return false;
            }

            return _animation.GetClip(clip).Length > 0;
        }

        public string[] GetAllClips()
        {
            return _animation.Clips.Select(x => x.Name).ToArray();
        }

        public bool IsPlaying => _currentClip != null;

        public bool Play(string clip)
        {
            if (!Has(clip))
            {
                Debug.Log("Clip named " + clip + " was not found on " + transform.name);
                return false;
            }
            
            Play(_animation.GetClip(clip));
            
            return true;
        }

        private void Play(SpriteAnimation.ClipDefinition clip)
        {
            // Clips are compared by name, so replaying the same clip restarts it without firing
            // OnChanged but still fires OnAnimationStarted.
            bool wasNewClip = _currentClip == null || clip.Name != _currentClip.Name;
            
            _currentClip = clip;
            // A random start picks a frame from 0 to Length-1, because the integer Random.Range
            // excludes its upper bound.
            _currentFrame = _currentClip.RandomStart ? UnityEngine.Random.Range(0, _currentClip.Length) : 0;
       
            _currentTime = 0f;
   
            SpriteAnimation.FrameDefinition frame = _currentClip.GetFrame(_currentFrame);
            if (frame != null)
            {
                Render(frame);
            }
            
            // Clip-named children are toggled only in play mode, matching Generate, which collects
            // them only then.
            if (Application.isPlaying)
            {
				for (int i = 0; i < _childTransforms.Count; i++)
				{
					_childTransforms[i].SetActive(false);
                }
                if (_namedChildTransforms.ContainsKey(clip.Name))
                {
                    _namedChildTransforms[clip.Name].SetActive(true);
                }
            }
            
            if (wasNewClip)
            {
                OnChanged?.Invoke();
            }

            OnAnimationStarted?.Invoke(_currentClip.Name);
        }

        /// <summary>
        /// Clearing the clip stops Update from advancing; the last rendered sprites stay on screen
        /// and no completion event fires.
        /// </summary>
        public void Stop()
        {
            _currentClip = null;
        }

        public void Pause()
        {
            _isPaused = true;
        }

        /// <summary>
        /// Returns to the first frame without resetting _currentTime; the only callback fired is
        /// OnNewFrame, from Render.
        /// </summary>
        public  void Rewind()
        {
            if (_currentClip == null)
            {
                return;
            }
            
            _currentFrame = 0;
            SpriteAnimation.FrameDefinition frame = _currentClip.GetFrame(0);
            if (frame != null)
            {
                Render(frame);
            }
        }

        /// <summary>
        /// Counts the trigger frames in the clip and skips null frames; returns 0 when GetClip
        /// yields null.
        /// </summary>
        public int GetNumberOfTriggers(string clipName)
        {
            int triggers = 0;
            SpriteAnimation.ClipDefinition clip = _animation.GetClip(clipName);

            if (clip != null)
            {
                for (int i = 0; i < clip.Length; i++)
                {
                    if (clip.GetFrame(i) != null)
                    {
                        if (clip.GetFrame(i).IsTrigger)
                        {
                            triggers++;
                        }
                    }
                }
            }
            
            return triggers;
        }


        public bool IsLooping(string clipName)
        {
            SpriteAnimation.ClipDefinition clip = _animation.GetClip(clipName);
            
            return clip != null && clip.Loop;
        }

        public Sprite CollisionSprite => _animation.ColliderSprite;

        public int CurrentFrameIndex => _currentFrame;

        public int FrameCount => _animation.FrameCount;

        public bool IsClipLooping(string clip)
        {
            return _animation.GetClip(clip).Loop;
        }

        /// <summary>
        /// Adds up each frame's duration, 1/(FrameRate*SpeedMod). For example, at 10 fps, three
        /// frames with SpeedMod 1 and one with SpeedMod 2 give 0.1+0.1+0.1+0.05 = 0.35 s.
        /// FrameRateMultiplier is not included.
        /// </summary>
        public float EstimatedClipLength(string clip)
        {
            SpriteAnimation.ClipDefinition clipData = _animation.GetClip(clip);
            float length = 0f;

            for (int i = 0; i < clipData.Length; i++)
            {
                SpriteAnimation.FrameDefinition frameDefinition = clipData.GetFrame(i);
                length += 1f / (clipData.FrameRate * frameDefinition.SpeedMod);
            }

            return length;
        }

        private void Update()
        {
            if (!Application.isPlaying || _currentClip == null || _isPaused)
            {
                return;
            }

            SpriteAnimation.FrameDefinition frame = _currentClip.GetFrame(_currentFrame);

            if (frame != null)
            {
                // Time is counted in frames. At 12 fps, SpeedMod 1, multiplier 1 and a delta of
                // 1/60 s, each update adds 0.2, so the frame advances every fifth update.
                _currentTime += Time.deltaTime * _currentClip.FrameRate * frame.SpeedMod * FrameRateMultiplier;

				if (_currentTime >= 1.0f)
				{
					// At most one frame advances per update, even if more than a frame's worth of
					// time has built up; the remainder carries over to later updates.
					_currentTime--;

					_currentFrame++;

					if (_currentFrame >= _currentClip.Length)
					{
                        // Completion events fire every time the end is passed; a non-looping clip
                        // holds its last frame and so re-fires them on each following frame step.
                        // The frame is set first and the name kept, as a handler may play another clip.
                        var completed = _currentClip.Name;
                        _currentFrame = _currentClip.Loop ? 0 : _currentClip.Length - 1;

                        // loop
						OnComplete?.Invoke();
                        OnAnimationCompleted?.Invoke(completed);
						
                    }

                    // The frame is read again after the callbacks from _currentClip, so if a
                    // completion handler called Play, the new clip's frame is the one triggered
                    // and rendered.
                    var stepFrame = _currentClip.GetFrame(_currentFrame);

					if (stepFrame != null)
					{
						CheckAndInvokeTrigger(stepFrame);

						Render(stepFrame);
					}
				}
            }
        }

        /// <summary>
        /// FrameIndex is 1-based into each layer's Sprites array; for example, FrameIndex 3 uses
        /// Sprites[2]. A missing or null sprite logs an error and returns, which leaves the later
        /// layers on their old sprite and skips OnNewFrame.
        /// </summary>
        private void Render(SpriteAnimation.FrameDefinition frame)
        {
            for (int i = 0; i < _layerLookups.Count; i++)
            {
                (ISpriteLayer Layer, SpriteAnimation.LayerDefinition Definition) lookup = _layerLookups[i];
                
                if (frame.FrameIndex - 1 >= lookup.Definition.Sprites.Length)
                {
                    Debug.LogError("Missing frames for " + name + " clip " + _currentClip.Name + " or sprite is null");
                    return;
                }
                
                if (lookup.Definition.Sprites[frame.FrameIndex - 1] == null)
                {
                    Debug.LogError($"No sprite at index {frame.FrameIndex - 1} for clip {_currentClip.Name} on {name}");
                    return;
                }
                    
                lookup.Layer.SetSprite(lookup.Definition.Sprites[frame.FrameIndex - 1]);
            }

            OnNewFrame?.Invoke(frame.FrameIndex);
        }


        public bool Visible
        {
            get { return _isVisible; } 
            set
            {
                _isVisible = value;
                foreach (var (Layer, Definition) in _layerLookups)
                {
                    Layer.Visible = _isVisible;
                }
            }
        }

        public SpriteAnimation Animation
        {
            get
            {
                return _animation;
            }
            set
            {
                _animation = value;
            }
        }

        public Transform DefaultSpriteTransform
        {
            get
            {
                // Unity's overloaded == is true for a destroyed component, so in that case the
                // getter returns null instead of touching the component.
                if (this == null)
                {
                    return null;
                }
                
                // Returns the transform of the first visible layer, and falls back to the
                // animator's own transform.
                for (int i = 0; i < _layerLookups.Count; i++)
                {
					(ISpriteLayer Layer, SpriteAnimation.LayerDefinition Definition) lookup = _layerLookups[i];
					if (lookup.Layer.Visible)
					{
						return lookup.Layer.GetTransform();
					}
                }

				if (transform != null)
				{
					return transform;
				}

                return null;
			}
        }

        public Vector3 Offset
        {
            get
            {
                return transform.localPosition;
            }
            set
            {
                transform.localPosition = value;
            }
        }

        public int SortingOrder
        {
            get
            {
                return _sortingOrder;
            }
            set
            {
                _sortingOrder = value;

                for (int i = 0; i < _layerLookups.Count; i++)
                {
                    (ISpriteLayer Layer, SpriteAnimation.LayerDefinition Definition) lookup = _layerLookups[i];
                    // For example, a base of 100 and an OrderInLayer of 2 give a sorting order of
                    // 102.
                    lookup.Layer.SortingOrder = lookup.Definition.OrderInLayer + _sortingOrder;
                }
            }
        }

        public bool FlipX
        {
            get
            {
                return _flipX;
            }
            set
            {
                _flipX = value;

                // Before a container exists, only the flag is stored; Generate applies it only to
                // a container it creates.
                if (_container != null)
                {
                    _container.localScale = new Vector3(_flipX ? -1 : 1, 1f, 1f);
                }
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;

                for (int i = 0; i < _layerLookups.Count; i++)
                {
                    (ISpriteLayer Layer, SpriteAnimation.LayerDefinition Definition) lookup = _layerLookups[i];

                    // Only recolorable layers take the color, whereas the alpha goes to every
                    // layer.
                    if (lookup.Definition.Recolorable)
                    {
                        lookup.Layer.SetColor(_color);
                    }
                }
            }
        }

        public float Alpha
        {
            get
            {
                return _alpha;
            }
            set
            {
                _alpha = value;

                for (int i = 0; i < _layerLookups.Count; i++)
                {
                    (ISpriteLayer Layer, SpriteAnimation.LayerDefinition Definition) lookup = _layerLookups[i];

                    lookup.Layer.SetAlpha(_alpha);
                }
            }
        }

        public ISpriteLayer GetLayer(string layerName)
        {
            // Matches on layer definition names. With no match, the default tuple gives null; more
            // than one match makes SingleOrDefault throw.
            return _layerLookups.SingleOrDefault(x => x.Definition.Name == layerName).Layer;
        }

        private void CheckAndInvokeTrigger(SpriteAnimation.FrameDefinition frame)
        {
            if (frame.IsTrigger)
            {
                OnTrigger.SafeInvoke();
            }
            if(!string.IsNullOrEmpty(frame.EventKey))
            {
                OnEventTrigger.SafeInvoke(frame.EventKey);
            }
        }
        
        /// <summary>
        /// Depth-first search: first the direct Find by name, which also accepts paths, then each
        /// child's subtree in order; returns null if nothing matches.
        /// </summary>
        private Transform FindChildWithName(Transform parent, string nameToFind)
        {
            Transform child = parent.Find(nameToFind);
            
            if (child == null) // search all chilren if we couldn't find it by the name directly
            {
                for (int i = 0; i < parent.childCount; i++)
                {
                    Transform tmpChild = parent.GetChild(i);
                    child = FindChildWithName(tmpChild, nameToFind);

                    if (child != null)
                    {
                        break;
                    }
                }
            }

            return child;
        }
        
        public void Generate(bool fromScratch)
        {
            if (_animation == null)
            {
                // The message lists the hierarchy path from the root down to this object, joined
                // with "/".
                throw new NullReferenceException($"Missing animation source for ({string.Join("/", gameObject.GetComponentsInParent<Transform>().Select(t => t.name).Reverse().ToArray())})");
            }
            
            // With fromScratch the existing container is destroyed and rebuilt. Unity's Destroy
            // takes effect at the end of the frame, so the old object remains until then alongside
            // the new one.
            _container = FindChildWithName(transform, "Sprite");

            if (fromScratch && _container != null)
            {
                Destroy(_container.gameObject);
                _container = null;
            }
            
            // create if not found yet
            if (_container == null)
            {
				_container = new GameObject("Sprite").transform;
                _container.SetParent(transform);
				_container.localScale = new Vector3(_flipX ? -1 : 1, 1f, 1f);
				_container.localPosition = Vector3.zero;
				_container.SetAsFirstSibling();
            }
			
            _layerLookups.Clear();
            
            for (int i = 0; i < _animation.Layers.Length; i++)
            {
                SpriteAnimation.LayerDefinition animationLayer = _animation.Layers[i];
                T spriteRenderer = null;

                // A found layer object is reused only if it already has a T component; otherwise a
                // new child named after the layer is created.
                var layerTransform = _container.FindChildWithName(animationLayer.Name);
                if (layerTransform != null)
                {
                    spriteRenderer = layerTransform.GetComponent<T>();
                }
                
                if (spriteRenderer == null)
                {
                    GameObject newSpriteContainer = new GameObject(animationLayer.Name);
                    
                    newSpriteContainer.transform.SetParent(_container);
                    newSpriteContainer.transform.localScale = Vector3.one;
                    newSpriteContainer.transform.localPosition = Vector3.zero;
                    
                    spriteRenderer = newSpriteContainer.AddComponent<T>();
                }
                
                ISpriteLayer layer = CreateLayer(spriteRenderer, animationLayer);
                // A layer whose material cannot be set is destroyed and skipped, so it gets no
                // sorting setup and is not recorded.
                bool materialSuccess = layer.TrySetMaterial(animationLayer.Material);
                
                if (materialSuccess)
                {
                    // Shows the layer's first sprite. In edit mode this is the sprite that stays
                    // shown, since Play runs only in play mode.
                    layer.SetSprite(animationLayer.Sprites[0]);
                } 
                else
                {
                    layer.Destroy();
                    continue;
                }
                
                layer.SetSortingLayer(string.IsNullOrEmpty(animationLayer.SortingLayer) ? "Default" : animationLayer.SortingLayer);
                
                if (Application.isPlaying)
                {
                    _layerLookups.Add((CreateLayer(spriteRenderer, animationLayer), animationLayer));
                }
                layer.SortingOrder = animationLayer.OrderInLayer;
            }

            if (Application.isPlaying)
            {
                _namedChildTransforms.Clear();

                // Direct children named after a clip become clip-specific objects. They start
                // inactive, since the argument is false inside this block, until Play activates
                // the one for the current clip.
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);

                    if (_animation.HasClip(child.name))
                    {
                        _childTransforms.Add(child.gameObject);
                        _namedChildTransforms.Add(child.name, child.gameObject);
                        child.gameObject.SetActive(!Application.isPlaying);
                    }
                }

                // Starting clip 0 makes the first clip the initial state.
                if (_animation.Clips.Length > 0)
                {
                    Play(_animation.Clips[0]);
                }
            }
        }


        /// <summary>
        /// Reads the first recorded layer; First throws when none were recorded, as in edit mode or
        /// when every material failed.
        /// </summary>
        public float PixelsPerUnit => _layerLookups.First().Layer.PixelsPerUnit;
    }
}
