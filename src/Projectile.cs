/*
 * Moves this object toward a destination at constant speed, adding a vertical arc, then notifies
 * listeners and destroys the referenced projectile object. StartProjectile records the start point
 * and target. Update advances the flight each frame while it is active. Arrived then ends the
 * flight.
 */
using MoreMountains.Feedbacks;
using System;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    #region REFERENCES
    [SerializeField]
    private GameObject _projectile;
    #endregion

    #region PARAMETERS
    [SerializeField]
    private float _speed = 10;

    [SerializeField]
    private float _arcHeight = 1;

    [SerializeField]
    private bool _rotateTowardsDirection = true;
    #endregion

    #region VARIABLES
    private Vector3 _startPos;
    private bool _playProjectile = false;
    private Vector3 _currentDestination;
    #endregion

    #region ACTIONS
    /// <summary>
    /// Raised on arrival, before the projectile object is destroyed.
    /// </summary>
    public System.Action OnReachedDestination { get; set; }
    #endregion

    #region METHODS

    public void StartProjectile(Vector3 destination)
    {
        _startPos = this.transform.position;
        _playProjectile = true;
        _currentDestination = destination;
    }

    private void Update()
    {
        if (_playProjectile)
        {
            float x0 = _startPos.x;
            float x1 = _currentDestination.x;
            // dist is used as a divisor below; a shot with no horizontal trip (straight up or down) flies straight.
            float dist = x1 - x0;
            Vector3 nextPos = Vector3.MoveTowards(this.transform.position, _currentDestination, _speed * Time.deltaTime);

            float baseY = Mathf.Lerp(_startPos.y, _currentDestination.y, (nextPos.x - x0) / dist);
            // This parabola in x is zero at both ends and equals _arcHeight halfway: at x = x0 +
            // dist / 2 the product is -dist²/4, and dividing by -0.25 dist² gives 1.
            float arc = _arcHeight * (nextPos.x - x0) * (nextPos.x - x1) / (-0.25f * dist * dist);
            Vector3 nextPositionWithArc = dist == 0 ? nextPos : new Vector3(nextPos.x, baseY + arc, nextPos.z);

            if (_rotateTowardsDirection)
            {
                this.transform.rotation = Quaternion.LookRotation(nextPositionWithArc - this.transform.position);
            }

            this.transform.position = nextPositionWithArc;

            // On the final step nextPos.x equals x1, so arc is 0 and baseY is the destination's y,
            // which lets this comparison match.
            if (nextPositionWithArc == _currentDestination)
            {
                Arrived();
            }
        } 
    }

    private void Arrived()
    { 
        OnReachedDestination.SafeInvoke();
        _playProjectile = false;
        Destroy(_projectile);
    }
    #endregion
}
