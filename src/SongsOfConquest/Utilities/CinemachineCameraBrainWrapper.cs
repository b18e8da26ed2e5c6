/*
 * Exposes the Unity Camera on the same GameObject through ICamera: coordinate conversions, the
 * ground rectangle in view, ray hits on a set of horizontal planes, a fade-to-black overlay and
 * control of Cinemachine blend timing. The Camera and the CinemachineBrain are looked up lazily
 * and cached. Most conversions return zero or default values when no camera is found. StartFade
 * sets the fade state, and Update advances it each frame with a cubic ease; the overlay canvas is
 * enabled for the fade and disabled once the view is fully clear again. During injection the
 * component hands itself to the camera lookup as the brain.
 */
using System.Collections;
using System.Reflection;
using Cinemachine;
using SongsOfConquest.Client.UI;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using Ray = UnityEngine.Ray;
using Zenject;
using Object = UnityEngine.Object;

namespace SongsOfConquest.Utilities
{
    [RequireComponent(typeof(CinemachineBrain))]
    [RequireComponent(typeof(Camera))]
    public class CinemachineCameraBrainWrapper : UnityTransform, ICamera
    {
        private CinemachineBrain _brain;
        private Camera _camera;

        [SerializeField] private Canvas _canvas;
        [SerializeField] private Image _fadeToBlackImage;
        
        private float _fadeDuration;
        private float _fadeTimer;
        private bool _isFading;
        private float _currentFade;
        private float _wantedFade;
        private float _startingFade;
        
        /// <summary>
        /// ScreenToWorldPoints refills and returns this same results array on every call, so a
        /// later call overwrites earlier results.
        /// </summary>
        private Plane[] _raycastPlanes = new Plane[8];
        private Vector3[] _raycastReturns = new Vector3[8];

        public CinemachineBrain GetBrainBehavior()
        {
            // The this != null test is Unity's destroyed-object check; a destroyed wrapper returns
            // whatever brain is cached, or null, without calling GetComponent.
            if (this != null && _brain == null)
            {
                _brain = GetComponent<CinemachineBrain>();
            }

            return _brain;
        }

        public Camera GetUnityCamera()
        {
            if (this != null && _camera == null)
            {
                _camera = GetComponent<Camera>();
            }

            return _camera;
        }

        private void Awake()
        {
            Fennelia.Grid.Translator translator = new Fennelia.Grid.Translator() {type = Fennelia.Grid.TranslatorType.Standard};
            for (int i = _raycastPlanes.Length - 1; i >= 0; i--)
            {
                // All eight planes are built the same way, facing up at the height of one
                // elevation step.
                _raycastPlanes[i] = new Plane(Vector3.up, Vector3.up * translator.elevationStep);
            }

            // The fade canvas stays disabled until StartFade enables it.
            _canvas.gameObject.SetActive(false);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Camera unityCamera = GetUnityCamera();
            // With no Camera component the result is Vector3.zero; the other conversions follow
            // the same pattern, returning zero or default.
            return unityCamera == null ? Vector3.zero : unityCamera.ScreenToWorldPoint(position);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Camera unityCamera = GetUnityCamera();
            return unityCamera == null ? Vector3.zero : unityCamera.WorldToScreenPoint(position);
        }
        
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Camera unityCamera = GetUnityCamera();
            return unityCamera == null ? Vector3.zero : unityCamera.ViewportToWorldPoint(position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Camera unityCamera = GetUnityCamera();
            return unityCamera == null ? default : unityCamera.ScreenPointToRay(position);
        }

        public Vector2 WorldToViewportPoint(Vector3 world)
        {
            Camera unityCamera = GetUnityCamera();
            if (unityCamera == null)
            {
                return Vector2.zero;
            }
            
            Vector3 viewport = unityCamera.WorldToViewportPoint(world);
            return new Vector2(viewport.x, viewport.y);
        }

        public Vector2 ScreenToViewPortPoint(Vector3 screenPosition)
        {
            Camera unityCamera = GetUnityCamera();
            if (unityCamera == null)
            {
                return Vector2.zero;
            }
            
            Vector3 viewport = unityCamera.ScreenToViewportPoint(screenPosition);
            return new Vector2(viewport.x, viewport.y);
        }

        public Ray ViewportPointToRay(Vector2 point)
        {
            Camera unityCamera = GetUnityCamera();
            return unityCamera == null ? default : unityCamera.ViewportPointToRay(new Vector3(point.x, point.y, 0));
        }

        public float OrthographicSize
        {
            // Unlike the conversions, these properties do not check whether the camera is null.
            get => GetUnityCamera().orthographicSize;
            set => GetUnityCamera().orthographicSize = value;
        }

        public float Aspect => GetUnityCamera().aspect;

        public Rect GetRect()
        {
            // Depth is the camera's distance from the world origin and serves as the viewport z
            // for all four corners.
            float depth = Vector3.Distance(Vector3.zero, this.Position);
            
            // Get 4 corners of camera view
            var bl = ViewportToWorldPoint(new Vector3(0, 0, depth));
            var br = ViewportToWorldPoint(new Vector3(1, 0, depth));
            var tl = ViewportToWorldPoint(new Vector3(0, 1, depth));
            var tr = ViewportToWorldPoint(new Vector3(1, 1, depth));
            
            // Find min and max values of all 4 corners of the camera view
            var pointMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var pointMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            pointMin = Vector3.Min(pointMin, bl);
            pointMin = Vector3.Min(pointMin, br);
            pointMin = Vector3.Min(pointMin, tl);
            pointMin = Vector3.Min(pointMin, tr);
            
            pointMax = Vector3.Max(pointMax, bl);
            pointMax = Vector3.Max(pointMax, br);
            pointMax = Vector3.Max(pointMax, tl);
            pointMax = Vector3.Max(pointMax, tr);

            // The rectangle is on the ground plane, using x and z, and spans the extremes of the
            // four corner points.
            return Rect.MinMaxRect(pointMin.x, pointMin.z, pointMax.x, pointMax.z);
        }

        public Vector3[] ScreenToWorldPoints(Vector3 position)
        {
            Ray ray = ScreenPointToRay(position);
            for (int i = 0; i < _raycastPlanes.Length; i++)
            {
                var point = Vector3.zero;
                // A ray that misses a plane, because it is parallel or points away from it, leaves
                // Vector3.zero in that slot.
                if (_raycastPlanes[i].Raycast(ray, out float distance))
                {
                    point = ray.origin + ray.direction * distance;
                }

                _raycastReturns[i] = point;
            }

            return _raycastReturns;
        }

        public float far
        {
            get
            {
                var component = GetUnityCamera();
                // Without a camera, far is 1 and near below is 0.1.
                return component == null ? 1 : component.farClipPlane;
            }
        }

        public float near
        {
            get
            {
                var component = GetUnityCamera();
                return component == null ? 0.1f : component.nearClipPlane;
            }
        }

        /// <summary>
        /// Starts the screen fade behavior.
        /// </summary>
        /// <param name="direction">The direction of the fade.</param>
        /// <param name="duration">Total time it will take to fade.</param>
        /// <returns>The duration it will take to fade.</returns>
        public float StartFade(FadeDirection direction, float duration)
        {
            // Retargeting mid-fade scales the new duration by the old progress: with a 2-second
            // fade at 0.5 seconds (25%), a new request for 2 seconds gets 0.5.
            if (_isFading)
            {
                // Calculate the new duration, factoring in the percentage already complete.
                float percentageCompleted = _fadeTimer / _fadeDuration;
                _fadeDuration = duration * percentageCompleted;
            }
            else
            {
                _fadeDuration = duration;
            }

            _isFading = true;
            _fadeTimer = 0f;
            // The new fade eases from the current alpha, so reversing mid-fade does not jump.
            _startingFade = _currentFade;
            // Out fades to black (alpha 1); any other direction fades to clear.
            _wantedFade = direction == FadeDirection.Out ? 1f : 0f;
            _canvas.gameObject.SetActive(true);

            return _fadeDuration;
        }

        /// <summary>
        /// Disables blend between camera transforms when "smart" cuts are taken.
        /// </summary>
        public void StopCinemachineBlending()
        {
            // Sets the active blend's duration and elapsed time to zero.
            UpdateTransitionDuration(0.0f);
        }

        /// <summary>
        /// Updates the blend transition curve.
        /// </summary>
        /// <param name="value">The time, in seconds, to it will take to
        /// blend to the new camera.</param>
        public void UpdateTransitionDuration(float value)
        {
            // Default cuts are "smart." They will check the currently active camera
            // against the new camera and see if the new one has a "transitions" object.
            // Instead, we want to override that and figure out when a cut is requested
            // and when a blend is requested. Only add transitions to cuts we want.
            
            // Cinemachine doesn't have a public interface for this.
            IList frameStack = typeof(CinemachineBrain)
                .GetField("mFrameStack", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(GetBrainBehavior()) as IList;
            // Reads the brain's private frame stack by reflection and edits the blend of the first
            // entry only.
            FieldInfo blendField = frameStack[0].GetType()
                .GetField("blend");
            CinemachineBlend blend = blendField.GetValue(frameStack[0]) as CinemachineBlend;
            // A finished blend is left unchanged.
            if (blend.IsComplete)
            {
                return;
            }

            // Progress is kept proportional: a blend 1 second into 4 (25%) retargeted to 2 seconds
            // resumes at 0.5 seconds.
            float percentage = blend.TimeInBlend / blend.Duration;
            blend.TimeInBlend = percentage * value;
            blend.Duration = value;
            blendField.SetValue(frameStack[0], blend);
        }

        private void Update()
        {
            UpdateFade();
        }

        private void UpdateFade()
        {
            // Cubic ease-in-out over t from 0 to 1. Example with start 0 and end 1: t 0.25 becomes
            // 0.5 and gives 0.0625; t 0.75 becomes 1.5, then -0.5, and gives 0.9375.
            float CubicEaseInOut(float start, float end, float t)
            {
                t /= 0.5f;
                end -= start;
                if (t < 1f)
                {
                    return end / 2 * t * t * t + start;
                }
                t -= 2f;
                return end / 2 *  (t * t * t + 2f) + start;
            }
            if (!_isFading)
            {
                return;
            }
            // Advances with scaled Time.deltaTime, so the fade stalls while the time scale is
            // zero.
            _fadeTimer += Time.deltaTime;

            if (_fadeTimer >= _fadeDuration)
            {
                _isFading = false;
                _fadeTimer = 0.0f;
                // On completion alpha snaps exactly to the target instead of using the eased
                // value.
                _currentFade = _wantedFade;
                if (_wantedFade == 0f)
                {
                    // Canvas is disabled so alpha mask doesnt blocks raycasts even with alpha mask is 0
                    _canvas.gameObject.SetActive(false);
                }
            }
            else
            {
                float completionPercentage = _fadeTimer / _fadeDuration;
                _currentFade = CubicEaseInOut(_startingFade, _wantedFade, completionPercentage);
            }

            // The overlay is always black; only its alpha changes.
            _fadeToBlackImage.color = new Color(0f, 0f, 0f, _currentFade);
        }

        /// <summary>
        /// This bridge method is necessary because the CinemachineBrain doesn't recognize
        /// when it is enabled.
        /// </summary>
        [Inject]
        private void RegisterBrain(ICameraLookup lookup)
        {
            lookup.SetBrain(this);
        }
    }
}
