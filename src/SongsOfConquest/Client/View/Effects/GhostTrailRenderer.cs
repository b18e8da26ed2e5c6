/*
 * Leaves fading copies of a sprite behind a moving object while Active is true. Each Update first
 * advances a spawn timer and takes a copy from a pool whenever the timer reaches 1. It then ages
 * every live copy, fades it along a curve, and recycles it once its lifetime is over. Copies sit
 * under a shared scene object named GlobalGhostParent, which is created if absent, so they stay
 * where they were spawned instead of following this object. Start builds the curve, the pool and
 * the parent that Update relies on.
 */
using Fennelia.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
    public class GhostTrailRenderer : MonoBehaviour
    {
        public Color color = Color.white;
        public float lifetime = 0.33f; // Total lifetime of sprite
        /// <summary>
        /// Also sets the spawn rate, which is maxObjectCount / lifetime copies per second.
        /// </summary>
        public int maxObjectCount = 8; // Maximum amount of sprites to have alive at once
        public SpriteRenderer OriginalSpriteRenderer;
        public Sprite sprite;
        public bool Active = false;

        private List<GhostObject> _activeObjects = new List<GhostObject>();
        private SimplePool<GhostObject> _pool;
        private AnimationCurve _alphaCurve;
        private float _timer = 0f;
        private Transform _globalParent;

        void Start()
        {
            // Alpha rises from 0 to full within the first tenth of the lifetime, then falls back
            // to 0 at its end. UpdateGhosts scales the result by color.a.
            _alphaCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(1f, 0f));
            // The pool is given the four callbacks below for creating, activating, deactivating
            // and destroying copies.
            _pool = new SimplePool<GhostObject>(PoolCreator, maxObjectCount + 1, true, PoolActivator , PoolDeactivator, PoolDestructor);
            
            // GameObject.Find only sees active objects, so an inactive parent of that name leads
            // to a second one being created.
            var globalParent = GameObject.Find("GlobalGhostParent");
            
            _globalParent = globalParent != null ? globalParent.transform : null;

            if (_globalParent == null)
            {
                _globalParent = new GameObject("GlobalGhostParent").transform;    
            }

            if (OriginalSpriteRenderer == null)
            {
                // Requires this object to have a parent when no renderer is assigned; each spawn
                // copies the sprite currently shown by that renderer.
                OriginalSpriteRenderer = transform.parent.GetComponent<SpriteRenderer>();
            }
        }

        /// <summary>
        /// Each copy is a bare SpriteRenderer object under the shared parent, named after this
        /// object, and starts inactive.
        /// </summary>
        private GhostObject PoolCreator()
        {
            var obj = new GameObject("Ghost Sprite " + gameObject.name);
            obj.transform.SetParent(_globalParent);
            var renderer = obj.AddComponent<SpriteRenderer>();

            GhostObject newGhostObject = new GhostObject()
            {
                renderer = renderer,
                transform = obj.transform,
                lifetime = 0.0f,
                alpha = 0.0f
            };

            PoolDeactivator(newGhostObject);
            
            return newGhostObject;
        }

        private void PoolActivator(GhostObject obj)
        {
            obj.transform.gameObject.SetActive(true);
        }

        private void PoolDeactivator(GhostObject obj)
        {
            obj.transform.gameObject.SetActive(false);
        }

        private void PoolDestructor(GhostObject obj)
        {
            Destroy(obj.transform.gameObject);
        }
        
        void Update()
        {
            UpdateTimer();
            UpdateGhosts();
        }

        private void UpdateTimer()
        {
            // With the defaults this is 8 / 0.33 ≈ 24.2 per second, so the timer passes 1 roughly
            // every 0.041 s.
            float maxObjectsPerSecond = maxObjectCount / lifetime;

            _timer += Time.deltaTime * maxObjectsPerSecond;

            // The timer keeps growing while inactive, so switching Active on with the timer above
            // 1 spawns a copy on the first frame. Resetting to 0 instead of subtracting 1 drops
            // any remainder, so the real rate is at or below the target.
            if (!Active || _timer < 1.0f)
            {
                return;
            }
           
            SpawnGhost();
            _timer = 0f;
        }

        private void UpdateGhosts()
        {
            // i only advances when nothing was removed, because RemoveAt shifts the next entry
            // into slot i.
            for (int i = 0; i < _activeObjects.Count;)
            {
                GhostObject ghostEntry = _activeObjects[i];
                ghostEntry.lifetime += Time.deltaTime;
                // Example: with a lifetime of 0.33 and an age of 0.033, the curve is read at 0.1
                // and gives full alpha times color.a.
                ghostEntry.alpha = _alphaCurve.Evaluate(ghostEntry.lifetime / lifetime) * color.a;
                // Copies keep their spawn position but copy this object's rotation every frame.
                ghostEntry.transform.rotation = transform.rotation;

                if (ghostEntry.lifetime >= lifetime)
                {
                    _pool.Recycle(ghostEntry);
                    _activeObjects.RemoveAt(i);
                    continue;
                }

                i++;
            }
        }

        private void SpawnGhost()
        {
            // When the pool has nothing to give, the spawn is dropped, not queued.
            if (!_pool.CanTake)
            {
                return;
            }
                
            GhostObject entry = _pool.Take();
            entry.lifetime = 0;
            Vector3 position = transform.position;
            position.z += 0.05f;
            entry.transform.position = position;
            entry.transform.rotation = transform.rotation;
            // lossyScale is world scale. It matches world size while the shared parent has unit
            // scale, which is the case when Start creates that parent.
            entry.transform.localScale = transform.lossyScale;
            entry.renderer.sprite = OriginalSpriteRenderer.sprite;
            // Alpha starts at color.a and is overwritten by UpdateGhosts later in the same Update.
            entry.renderer.color = color;
                
            _activeObjects.Add(entry);
        }

        private void OnDestroy()
        {
           // Null-conditional because the pool only exists once Start has run.
           _pool?.Dispose();
        }

        /// <summary>
        /// alpha can only be set; it replaces the renderer color's alpha and keeps its RGB.
        /// </summary>
        private class GhostObject
        {
            public SpriteRenderer renderer;
            public Transform transform;
            public float lifetime;
            public float alpha
            {
                set
                {
                    var c = renderer.color;
                    c.a = value;
                    renderer.color = c;
                }
            }
        }
    }
}
