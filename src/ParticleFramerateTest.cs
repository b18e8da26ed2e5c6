/*
 * Advances a particle system by hand at a fixed low rate, calling Simulate repeatedly with the
 * same interval it is scheduled at.
 */
using UnityEngine;
  
[RequireComponent(typeof(ParticleSystem))]
public class ParticleFramerateTest : MonoBehaviour
{
    [SerializeField]
    private int _framerate = 6;

    private float _timer;
    private ParticleSystem _particleSystem;

    private void Start()
    {
        // The interval scales with the fixed step; a 0.02 s step and _framerate 6 give 0.02 * 60 /
        // 6 = 0.2 s.
        _timer = Time.fixedUnscaledDeltaTime * 60f / _framerate;
        _particleSystem = GetComponent<ParticleSystem>();
        InvokeRepeating(nameof(Simulate), 0f, _timer);
    }

    private void Simulate()
    {
        _particleSystem.Simulate(_timer, true, false);
    }
}
