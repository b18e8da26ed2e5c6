/*
 * Asset describing a layered sprite animation. Layers carry sprite arrays and rendering settings.
 * Clips carry a frame rate, looping, a random-start flag and ordered frame definitions. Each frame
 * definition refers to a sprite by index and adds speed, trigger and event data. Clip lookup is by
 * name, and HasClip is the check to use before GetClip.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SongsOfConquest.Client.View.Animation
{
    [CreateAssetMenu(fileName = "Sprite Animation", menuName = "Commanders/Animations/Sprite Animation", order = 1)]
    public class SpriteAnimation : ScriptableObject
    {
        [Serializable]
        public class LayerDefinition
        {
            [SerializeField] private string _name = "Unnamed";
            [SerializeField] private Sprite[] _sprites;
            [SerializeField] private bool _recolorable = true;
            [SerializeField] private string _sortingLayer;
            [SerializeField] private int _orderInLayer;
            [SerializeField] private Material _material;
            
            public string Name => _name;
            public Sprite[] Sprites => _sprites;
            public string SortingLayer => _sortingLayer;
            public int OrderInLayer => _orderInLayer;
            public Material Material => _material;
            public bool Recolorable => _recolorable;
        }

        [Serializable]
        public class ClipDefinition
        {
            [SerializeField] private string _name = "Unnamed";
            [SerializeField] private float _frameRate = 6f;
            [SerializeField] private bool _loop;
            [SerializeField] private bool _randomStart;
            [SerializeField] private WindEffect _windEffect;
            [SerializeField] private FrameDefinition[] _frameDefinitions;
            
            public string Name => _name;
            public bool Loop => _loop;
            public bool RandomStart => _randomStart;
            /// <summary>
            /// The base rate, 6 by default, is passed through the clip's WindEffect, which returns
            /// the rate actually used.
            /// </summary>
            public float FrameRate => _windEffect.GetFrameRate(_frameRate);
            public int Length => _frameDefinitions.Length; 

            /// <summary>
            /// Returns null only for an empty clip. An index outside the array throws.
            /// </summary>
            public FrameDefinition GetFrame(int index)
            {
                if (_frameDefinitions.Length == 0)
                {
                    return null;
                }
                return _frameDefinitions[index];
            }
        }

        [Serializable]
        public class FrameDefinition
        {
            /// <summary>
            /// SimpleSpriteAnimator reads this as 1-based and subtracts 1 before indexing its
            /// sprites.
            /// </summary>
            [SerializeField] private int _frameIndex;
            /// <summary>
            /// Percent of normal speed. 200 gives a SpeedMod of 2 and holds the frame half as long,
            /// while 50 holds it twice as long.
            /// </summary>
            [SerializeField] private int _speed = 100;
            [SerializeField] private string _eventKey = "";
            [SerializeField] private bool _isTrigger;
            public int FrameIndex => _frameIndex;
            public bool IsTrigger => _isTrigger;
            public float SpeedMod => _speed / 100f;
            public string EventKey => _eventKey;
        }
        

        [SerializeField] private Sprite _colliderSprite;
        [SerializeField] private LayerDefinition[] _layerDefinitions;
        [SerializeField] private ClipDefinition[] _clipDefinitions;

        /// <summary>
        /// Falls back to the first sprite of the first layer.
        /// </summary>
        public Sprite ColliderSprite => _colliderSprite != null ? _colliderSprite : _layerDefinitions[0].Sprites[0];

        public LayerDefinition[] Layers => _layerDefinitions;
        public ClipDefinition[] Clips => _clipDefinitions;
        /// <summary>
        /// Counts only the first layer's sprites.
        /// </summary>
        public int FrameCount => _layerDefinitions[0].Sprites.Length;

        public bool HasClip(string clip)
        {
            return _clipDefinitions.Any(x => x.Name == clip);
        }

        public ClipDefinition GetClip(string clip)
        {
            // Throws InvalidOperationException when no clip has the name.
            return _clipDefinitions.First(x => x.Name == clip);
        }
    }
}
