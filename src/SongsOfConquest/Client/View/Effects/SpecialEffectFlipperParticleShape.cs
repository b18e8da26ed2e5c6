/*
 * Mirrors a circle-shaped emitter by negating its shape's z rotation and x scale, and Reset
 * restores both as read in Awake. Both methods leave other shape types untouched.
 */
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public class SpecialEffectFlipperParticleShape : AbstractSpecialEffectFlipper
    {
        [SerializeField] private ParticleSystem _particle;
        private Vector3 _rotationAtAwake = Vector3.one;
        private Vector3 _scaleAtAwake = Vector3.one;

        private void Awake()
        {
            _rotationAtAwake = _particle.shape.rotation;
            _scaleAtAwake = _particle.shape.scale;
        }

        public override void Flip()
        {
            // ShapeModule is a struct view onto the particle system, so setting its properties
            // writes through without reassigning it.
            ParticleSystem.ShapeModule shape = _particle.shape;
            
            if (shape.shapeType != ParticleSystemShapeType.Circle)
            {
                return;
            }

            // Negates the current values, so two flips cancel. The type check runs on every call,
            // so a shape changed away from Circle is neither flipped nor reset.
            shape.rotation = new Vector3(shape.rotation.x, shape.rotation.y, -shape.rotation.z);
            shape.scale = new Vector3(-shape.scale.x, shape.scale.y, shape.scale.z);
        }

        public override void Reset()
        {
            ParticleSystem.ShapeModule shape = _particle.shape;

            if (shape.shapeType != ParticleSystemShapeType.Circle)
            {
                return;
            }
            
            shape.rotation = _rotationAtAwake;
            shape.scale = _scaleAtAwake;
        }
    }
}
