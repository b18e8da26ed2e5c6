/*
 * Drives a skinned mesh's blend shapes as one 0-to-1 timeline. Animate stores a target time, curve
 * and speed. Each frame, Update moves the current time toward the target at that speed, eases it
 * through Curves.Evaluate, and hands it to SetTime. SetTime turns the eased value into weights on
 * at most two neighbouring shapes. Start reads the renderer and shape count, then shows time 0.
 */
using UnityEngine;
using Fennelia.Utilities;
using Unity.Mathematics;
using System;

using Mathf = UnityEngine.Mathf;

namespace SongsOfConquest.Client.View.Animation
{
    public class BlendShapeAnimator : MonoBehaviour
    {
        private SkinnedMeshRenderer _smr;
        private int _blendCount;
        private float _currentTime;
        private float _wantedTime;
        private float _speed;
        private Curves.Type _curveType;
        
        private void Start()
        {
            _smr = GetComponent<SkinnedMeshRenderer>();
            _blendCount = _smr.sharedMesh.blendShapeCount;
            SetTime(0f);
        }

        public void Animate(float time, Curves.Type curveType, float speed)
        {
            // Targets outside 0 to 1 are clamped, so the timeline never runs past the first or
            // last shape.
            _wantedTime = Mathf.Clamp(time, 0f, 1f);
            _curveType = curveType;
            _speed = speed;
        }
        
        private void Update()
        {
            // Once within tolerance of the target, Update stops rewriting the weights, which stay
            // as last set.
            if (Math.Abs( _currentTime - _wantedTime) < 0.0001f)
            {
                return;
            }

            if (_wantedTime < _currentTime)
            {
                // Each step is capped at the target, so a large speed or frame time cannot
                // overshoot it.
                _currentTime -= _speed * Time.deltaTime;
                if (_currentTime < _wantedTime)
                {
                    _currentTime = _wantedTime;
                }
            }
            else if (_wantedTime > _currentTime)
            {
                _currentTime += _speed * Time.deltaTime;
                if (_currentTime > _wantedTime)
                {
                    _currentTime = _wantedTime;
                }
            }
            
            SetTime(Curves.Evaluate(_currentTime, _curveType));
        }

        private void ResetWeights()
        {
            for (var i = 0; i < _blendCount; i++)
            {
                _smr.SetBlendShapeWeight(i, 0f);
            }
        }

        private void SetTime(float time)
        {
            time = Mathf.Clamp(time, 0f, 1f);
            // All weights are zeroed first, so only the one or two shapes chosen below carry
            // weight.
            ResetWeights();
            
            // With 5 shapes and time 0.6, pos is 2.4. That gives shapes 2 and 3 with weights 60
            // and 40, on the 0-to-100 weight scale.
            var pos = time * (_blendCount - 1);
            var blendIndex1 = (int)math.floor(pos);
            var blendIndex2 = (int)math.ceil(pos);
            var weight2 = math.clamp(pos - blendIndex1, 0f, 1f);
            var weight1 = 1f - weight2;

            _smr.SetBlendShapeWeight(blendIndex1, weight1 * 100);
            // When pos is whole, both indices match, and skipping this keeps the weight of 100
            // from being overwritten with 0.
            if (blendIndex2 != blendIndex1)
            {
                _smr.SetBlendShapeWeight(blendIndex2, weight2 * 100);
            }
        }
    }
}
