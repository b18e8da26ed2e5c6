/*
 * Keeps this object trailing toward the world point that its starting local offset maps to under
 * the parent, interpolating from where it last was. Whenever that point changes, the interpolation
 * restarts from the last position, so a parent that keeps moving is followed with a lag. With
 * following off, the object sits at the parent's origin.
 */
using UnityEngine;

//Moves smoothly to the parent's location but can stray off the path set in world space
public class SmoothFollowParent : MonoBehaviour
{
    [SerializeField]
    private float step = 0.005f;

    public bool DoFollow = true;

    private Vector3 _startLocalPos;
    private Vector3 _lastFrameWorldPos;
    private Vector3 _lastDesiredPos;
    private Vector3 _fromPos;

    private float _percent;
    private float _constZ_Pos;

    private Transform _thisTransform;
    private Transform _parentTransform;

    private void Start()
    {
        _thisTransform = transform;
        _parentTransform = transform.parent.transform;
        _startLocalPos = _thisTransform.localPosition;
        _lastFrameWorldPos = _thisTransform.position;
        _constZ_Pos = _startLocalPos.z;
    }

    public void Snap()
    {
        var desiredPosition = transform.parent.TransformPoint(_startLocalPos);
        _lastFrameWorldPos = desiredPosition;
        // Places the object at the parent's origin, not at the starting offset, as Update does
        // when following is off.
        transform.localPosition = Vector3.zero;
    }

    private void Update()
    {
        var desiredPosition = _parentTransform.TransformPoint(_startLocalPos);

        if (_lastDesiredPos != desiredPosition && DoFollow)
        {
            //Starting the smoothing again
            _percent = 0;
            _lastDesiredPos = desiredPosition;
            _fromPos = _lastFrameWorldPos;
        }

        //Keep smoothing until complete
        if (_percent <= 1f && DoFollow)
        {
            // Progress grows by step per second, so a stationary target is reached after 1 / step
            // seconds, which is 200 s for 0.005; Lerp clamps any overshoot past 1.
            _percent += step * Time.deltaTime;
            _lastFrameWorldPos = Vector3.Lerp(_fromPos, desiredPosition, _percent);

            //Get local position from _lastFrameWorldPos
            var localPosition = _parentTransform.InverseTransformPoint(_lastFrameWorldPos);
            //Constant Z offset
            localPosition.z = _constZ_Pos;

            _thisTransform.localPosition = localPosition;
        }
        else if (!DoFollow)
        {
            _lastFrameWorldPos = desiredPosition;
            _thisTransform.localPosition = Vector3.zero;
        }
    }
}
