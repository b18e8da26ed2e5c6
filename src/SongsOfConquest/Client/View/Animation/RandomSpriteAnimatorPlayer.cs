/*
 * Keeps a sibling ISpriteAnimator playing random clips. Each OnComplete from the animator starts a
 * new randomly chosen clip, but only once a play-until time has passed. Looping clips hold for
 * their estimated length, and other clips for a randomised time. The handler is added in Start and
 * removed in OnDestroy.
 */
using UnityEngine;

namespace SongsOfConquest.Client.View.Animation
{
    public class RandomSpriteAnimatorPlayer : MonoBehaviour
    {
        /// <summary>
        /// Base play times indexed by clip position in GetAllClips. Positions past the end of this
        /// array use entry 0.
        /// </summary>
        [SerializeField] private float[] _randomClipLengths = {1};

        private ISpriteAnimator _animator;
        private string[] _allClips;
        private float _playUntil;

        private void Start()
        {
            _animator = GetComponent<ISpriteAnimator>();
            _animator.OnComplete += HandleAnimationComplete;
            _allClips = _animator.GetAllClips();
            PlayNextClip();
        }

        private float GetRandomPlayTime(int clipIndex)
        {
            if (clipIndex >= _randomClipLengths.Length)
            {
                clipIndex = 0;
            }
            
            var idealTime = _randomClipLengths[clipIndex];
            // The time varies by ±50%, so a base of 2 gives a uniform pick between 1 and 3
            // seconds.
            var range = idealTime * 0.5f;
            return Random.Range(idealTime - range, idealTime + range);
        }

        private void PlayNextClip()
        {
            int clipIndex = Random.Range(0, _allClips.Length);
            var clip = _allClips[clipIndex];
            _animator.Play(clip);
            
            if (_animator.IsClipLooping(clip))
            {
                // realtimeSinceStartup is used, so the deadline ignores Time.timeScale.
                _playUntil = Time.realtimeSinceStartup + _animator.EstimatedClipLength(clip);
            }
            else
            {
                _playUntil = Time.realtimeSinceStartup + GetRandomPlayTime(clipIndex);
            }
        }
        
        private void HandleAnimationComplete()
        {
            // Completions before the deadline are ignored, and the animator keeps running the
            // current clip until a completion arrives after it.
            if (Time.realtimeSinceStartup > _playUntil )
            {
                PlayNextClip();
            }
        }
        private void OnDestroy()
        {
            if (_animator != null)
            {
                _animator.OnComplete -= HandleAnimationComplete;
            }
        }
    }
}
