/*
 * Rotates in discrete jumps of _rotation times _step, _speed jumps per second, instead of turning
 * smoothly.
 */
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
    public class RotateObjectStep : MonoBehaviour
    {
        // ==================== SerializedFields ====================
        [SerializeField] private Vector3 _rotation = Vector3.zero;
        [SerializeField] private float _speed = 8f;
        [SerializeField] private float _step = 22.5f;

        // ==================== Private Fields ====================
        private float _time;

        // ==================== MonoBehaviours ====================

        private void Update()
        {
            // _time counts down one period; it starts at 0, so the first frame steps at once, and
            // at most one step happens per frame. The defaults give a 22.5 degree step every 0.125
            // s.
            _time -= (_speed * Time.deltaTime);

            if (_time <= 0)
            {
                transform.Rotate(_rotation * _step);
                _time += 1;
            }
        }
    }
}
