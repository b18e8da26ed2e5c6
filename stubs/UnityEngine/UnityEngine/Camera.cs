// Stand-in for UnityEngine.Camera, Ray and Plane: perspective and orthographic projection between world, viewport and screen points, and the render step that sends the render messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }

    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }

        // True when the ray meets the plane ahead of its origin; enter is the distance along the ray (0 if parallel).
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, m_Normal);
            float toPlane = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }

    // Looks along its transform's forward; screen points are pixels of its viewport rect on the screen.
    public sealed class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        // The camera now rendering (in the frame's render step); null outside it.
        public static Camera current { get; private set; }

        // The renderers that a camera saw in the last render step.
        private static HashSet<Renderer> s_Visible = new HashSet<Renderer>();

        // The frame's render step, after LateUpdate: each enabled camera of the active objects renders in turn (nothing is
        // drawn). The scripts on each renderer that it sees get OnWillRenderObject before, and every script OnRenderObject after.
        // Then a renderer that a camera now sees, and none did before, gets OnBecameVisible; one that none sees any more
        // (disabled, inactive, out of view, or no camera) gets OnBecameInvisible.
        internal static void RenderAll()
        {
            var seen = new HashSet<Renderer>();
            var cameras = new List<Camera>();
            var renderers = new List<Renderer>();
            foreach (Transform root in Engine.Roots.ToArray())
            {
                cameras.AddRange(root.GetComponentsInChildren<Camera>());
            }
            cameras.RemoveAll(c => !c.enabled);
            foreach (Transform root in cameras.Count > 0 ? Engine.Roots.ToArray() : Array.Empty<Transform>())
            {
                renderers.AddRange(root.GetComponentsInChildren<Renderer>());
            }
            foreach (Camera camera in cameras)
            {
                if (!camera || !camera.enabled || !camera.gameObject.activeInHierarchy)
                {
                    continue;
                }
                current = camera;
                foreach (Renderer r in renderers)
                {
                    if (r && r.enabled && r.gameObject.activeInHierarchy && camera.Sees(r.bounds))
                    {
                        seen.Add(r);
                        Send(r.GetComponents<MonoBehaviour>(), "OnWillRenderObject");
                    }
                }
                Send(Engine.Behaviours.ToArray(), "OnRenderObject");
                current = null;
            }
            foreach (Renderer r in seen.Where(r => !s_Visible.Contains(r)))
            {
                SendVisibility(r, "OnBecameVisible");
            }
            foreach (Renderer r in s_Visible.Where(r => r && !seen.Contains(r)))
            {
                SendVisibility(r, "OnBecameInvisible");
            }
            s_Visible = seen;
        }

        // The scripts on the renderer's object that have woken get it, also when the object was just made inactive.
        private static void SendVisibility(Renderer renderer, string message)
        {
            foreach (MonoBehaviour b in renderer.GetComponents<MonoBehaviour>())
            {
                if (b.m_Awoken && b.IsAlive)
                {
                    Engine.Send(b, message);
                }
            }
        }

        private static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_EnableCalled && b.IsAlive)
                {
                    Engine.Send(b, message);
                }
            }
        }

        // Whether a world box reaches into the view between the clip planes.
        private bool Sees(Bounds bounds)
        {
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 v = WorldToViewportPoint(new Vector3((i & 1) == 0 ? bounds.min.x : bounds.max.x,
                    (i & 2) == 0 ? bounds.min.y : bounds.max.y, (i & 4) == 0 ? bounds.min.z : bounds.max.z));
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            return max.x >= 0f && min.x <= 1f && max.y >= 0f && min.y <= 1f && max.z >= m_NearClipPlane && min.z <= m_FarClipPlane;
        }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }

        public Rect pixelRect =>
            new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);

        public int pixelWidth => Mathf.RoundToInt(pixelRect.width);
        public int pixelHeight => Mathf.RoundToInt(pixelRect.height);
        public float aspect => pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f;

        // Half the view's height at a depth along forward.
        private float HalfHeight(float depth) =>
            m_Orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * depth;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        // Starts on the near plane: straight ahead when orthographic, away from the camera otherwise.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}
