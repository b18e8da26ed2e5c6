/*
 * Fades a SpriteRenderer's alpha from 1 to 0 over _duration seconds, leaving red, green and blue
 * unchanged, and can destroy the object once the time has run out.
 */
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
    public class SpriteFader : MonoBehaviour
    {
        // ==================== SerializedFields ====================
        [SerializeField] private SpriteRenderer _sprite;
        [SerializeField] private float _duration = 1f;
        [SerializeField] private bool _destroyWhenComplete;

        // ==================== Private Fields ====================
        private float _timeLeft = 1f;

        // ==================== MonoBehaviours ====================

        private void Awake()
        {
            // Uses this object's own renderer when none was assigned.
            if (_sprite == null)
            {
                _sprite = GetComponent<SpriteRenderer>();
            }

            _timeLeft = _duration;
        }

        private void Update()
        {
            if (_timeLeft > 0f)
            {
                _timeLeft -= Time.deltaTime;
                // Alpha is the remaining fraction of the duration; with a duration of 2, alpha is
                // 0.75 after 0.5 s.
                var factor = _timeLeft / _duration;
                var spriteColor = _sprite.color;
                spriteColor.a = factor;
                _sprite.color = spriteColor;
            }
            else
            {
                // The object is destroyed on the frame after the time runs out; otherwise it stays
                // fully transparent.
                if (_destroyWhenComplete)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
