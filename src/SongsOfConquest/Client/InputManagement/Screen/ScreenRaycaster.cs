/*
 * Raycasts a screen position against the current EventSystem, and for instance lookups also
 * against 3D physics from the brain camera. Each query first calls Reset to clear the results and
 * to rebuild the pointer data when EventSystem.current changes; with no EventSystem, both queries
 * return empty results. The lists and hit array are reused between calls, so instances are copied
 * into a new array before returning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using SongsOfConquest.Utilities;

namespace SongsOfConquest.Client.InputManagement.Screen
{
    internal class ScreenRaycaster
    {
        public bool IsOverUI(Vector2 screenPosition)
        {
            // NameToLayer returns -1 when no layer is named "UI", and then no hit matches.
            var uiLayer = LayerMask.NameToLayer("UI");
            Reset();

            if (_eventSystem == null)
            {
                return false;
            }

            _pointerEventData!.position = screenPosition;
            _eventSystem.RaycastAll(_pointerEventData, _raycastResults);
            if (_raycastResults.Count > 0)
            {
                // The scan order does not change the result; any single hit on the UI layer makes
                // it true.
                for (var i = _raycastResults.Count - 1; i >= 0; i--)
                {
                    if (_raycastResults[i].gameObject.layer == uiLayer)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public T[] GetInstancesBelow<T>(Vector2 position, ICameraLookup cameraLookup)
        {
            Reset();

            if (_eventSystem == null)
            {
                return new T[0];
            }
            
            _gameObjects.Clear();
            
            _pointerEventData!.position = position;
            _raycastResults.Clear();
            _eventSystem.RaycastAll(_pointerEventData, _raycastResults);
            if (_raycastResults.Count > 0)
            {
                for (var i = 0; i < _raycastResults.Count; i++)
                {
                    // UI hits are kept in raycast order, and only objects carrying a T are added.
                    if (_raycastResults[i].gameObject.GetComponent<T>() != null)
                    {
                        _gameObjects.Add(_raycastResults[i].gameObject);
                    }
                }
            }

            // UI results whose object has a T come first, in event system order, followed by
            // world hits whose object has a T.
            if (cameraLookup.GetBrainCamera() != null)
            {
                var camera = cameraLookup.GetBrainCamera();
                var ray = camera.ScreenPointToRay(position);
                // ScreenPointToRay starts on the near plane, so moving the origin back by
                // camera.near lets colliders in front of that plane be hit as well.
                ray.origin -= ray.direction * camera.near;
                
                // At most 8 hits, the size of _hits, are kept, and the ones kept are not ordered
                // by distance.
                var hitCount = Physics.RaycastNonAlloc(ray, _hits, float.PositiveInfinity);
                for (var i = 0; i < hitCount; i++)
                {
                    var gameObject = _hits[i].transform.gameObject;
                    if (gameObject.GetComponent<T>() != null)
                    {
                        _gameObjects.Add(gameObject);
                    }
                }
            }

            var instances = new T[_gameObjects.Count];
            for (var i = 0; i < _gameObjects.Count; i++)
            {
                // GetComponent is called again per object and returns the first T on it.
                instances[i] = _gameObjects[i].GetComponent<T>();
            }

            return instances;
        }

        private void Reset()
        {
            _raycastResults.Clear();
            
            var eventSystem = EventSystem.current;
            // With an unchanged EventSystem, the pointer data is kept as it is.
            if (eventSystem == _eventSystem)
            {
                return;
            }

            _eventSystem = eventSystem;
            // This point is reached only when EventSystem.current differs from the cached one, so
            // the pointer data is first created for a non-null system. Later switches reuse it
            // after a reset.
            if (_pointerEventData == null)
            {
                _pointerEventData = new PointerEventData(_eventSystem);
            }
            else
            {
                _pointerEventData.Reset();
            }
        }
        
        private EventSystem _eventSystem;
        private PointerEventData _pointerEventData;
        private List<RaycastResult> _raycastResults = new List<RaycastResult>();
        private List<GameObject> _gameObjects = new List<GameObject>();
        private RaycastHit[] _hits = new RaycastHit[8];
    }
}
