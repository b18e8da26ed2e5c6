/*
 * Mirrors another ISpriteAnimator onto this object's SpriteRenderer with its own sprites. Each
 * OnNewFrame index from the source picks the sprite at the same index here. Awake finds the source
 * and throws if none is found or the sprite counts differ. The handler is attached only while this
 * object is enabled.
 */
using System.Linq;
using UnityEngine;

namespace SongsOfConquest.Client.View.Animation
{
    public class SimpleSyncedSpriteAnimator : MonoBehaviour
    {
        [SerializeField] private Transform _lookForAnimationsHere;
        [SerializeField] private Sprite[] _sprites;

        private ISpriteAnimator _animatorToSyncWith;
        private SpriteRenderer _renderer;
        
        private void Awake()
        {
            if (_lookForAnimationsHere != null)
            {
                // Takes the first match in hierarchy order, and that includes
                // _lookForAnimationsHere itself.
                _animatorToSyncWith = _lookForAnimationsHere.GetComponentsInChildren<ISpriteAnimator>().FirstOrDefault();
            }
            else
            {
                // GetComponentInParent also checks this object. If nothing is found there, the
                // search moves to the parent's whole subtree.
                _animatorToSyncWith = GetComponentInParent<ISpriteAnimator>() ?? transform.parent.GetComponentsInChildren<ISpriteAnimator>().FirstOrDefault();
            }

            
            _renderer = GetComponent<SpriteRenderer>();
            
            if (_animatorToSyncWith == null)
            {
                throw new System.Exception("Could not find animation to sync with");
            }

            // Both arrays are indexed by the same frame number, so their lengths must match.
            if (_sprites == null || _sprites.Length != _animatorToSyncWith.FrameCount)
            {
                throw new System.Exception("This sync animator does not have the same number of frames as its parent");
            }

        }

        private void OnEnable()
        {
            if (_animatorToSyncWith == null)
            {
                return;
            }

            _animatorToSyncWith.OnNewFrame += HandleNewFrame;
            // Shows the source's current frame at once instead of waiting for its next frame
            // change.
            HandleNewFrame(_animatorToSyncWith.CurrentFrameIndex);
        }

        private void OnDisable()
        {
            if (_animatorToSyncWith == null)
            {
                return;
            }

            _animatorToSyncWith.OnNewFrame -= HandleNewFrame;
        }

        private void HandleNewFrame(int frame)
        {
            if (_renderer == null)
            {
                return;
            }

            _renderer.sprite = _sprites[frame];
        }
    }
}
