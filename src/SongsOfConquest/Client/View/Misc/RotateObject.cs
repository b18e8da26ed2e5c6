/*
 * While DoRotate is true, spins the object each frame by _rotation times _speed degrees per second
 * about its local axes; for example, (0,90,0) with speed 2 turns 180 degrees per second around
 * local Y.
 */
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
    public class RotateObject : MonoBehaviour
    {
        // ==================== SerializedFields ====================
        [SerializeField] private Vector3 _rotation = Vector3.zero;
        [SerializeField] private float _speed = 1f;

        // ==================== Public Fields ====================
        public bool DoRotate = true;

        // ==================== MonoBehaviours ====================

        private void Update()
        {
            if (!DoRotate)
            {
                return;
            }

            transform.Rotate(_rotation * _speed * Time.deltaTime);
        }
    }
}
