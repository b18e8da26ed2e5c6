// Stand-in for UnityEngine.UI.Selectable and Navigation: interactable UI elements, selection through the EventSystem and navigation between them.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private bool m_WrapAround;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public bool wrapAround { get => m_WrapAround; set => m_WrapAround = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }

        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        // Every selectable made (engine messages do not reach stand-in types, so there is no OnEnable registration).
        private static readonly List<Selectable> s_Made = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;

        // The project's UI package can hide the selected-state visuals (they show in gamepad mode only).
        public static bool selectedVisualsEnabled { get; private set; } = true;

        public static void SetSelectedVisualsEnabled(bool enabled) => selectedVisualsEnabled = enabled;
        [SerializeField] private bool m_Interactable = true;

        public Selectable()
        {
            s_Made.Add(this);
        }

        // The live ones that are active and enabled.
        internal static List<Selectable> Active
        {
            get
            {
                s_Made.RemoveAll(s => s.m_Destroyed);
                return s_Made.FindAll(s => s.isActiveAndEnabled);
            }
        }

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        // Turning it off drops the selection if this object holds it.
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                EventSystem system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        protected bool hasSelection { get; private set; }

        // Interactable, and no enabled CanvasGroup above it (up to one that ignores its parents) turns interaction off.
        public virtual bool IsInteractable()
        {
            for (Transform t = transform; m_Interactable && t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return m_Interactable;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system != null && !system.alreadySelecting)
            {
                system.SetSelectedGameObject(gameObject);
            }
        }

        public virtual Selectable FindSelectableOnLeft() => Find(Navigation.Mode.Horizontal, m_Navigation.selectOnLeft, Vector3.left);
        public virtual Selectable FindSelectableOnRight() => Find(Navigation.Mode.Horizontal, m_Navigation.selectOnRight, Vector3.right);
        public virtual Selectable FindSelectableOnUp() => Find(Navigation.Mode.Vertical, m_Navigation.selectOnUp, Vector3.up);
        public virtual Selectable FindSelectableOnDown() => Find(Navigation.Mode.Vertical, m_Navigation.selectOnDown, Vector3.down);

        private Selectable Find(Navigation.Mode axis, Selectable explicitTarget, Vector3 direction)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return explicitTarget;
            }
            return (m_Navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * direction) : null;
        }

        // The nearest interactable selectable ahead of this one's edge, favouring those straight ahead.
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 pos = transform.TransformPoint(PointOnRectEdge(transform as RectTransform, Quaternion.Inverse(transform.rotation) * dir));
            // wrapAround is not read here. In Unity, when it is set and nothing lies ahead, the
            // search wraps to the farthest selectable on the other side.
            float bestScore = 0f;
            Selectable best = null;
            foreach (Selectable sel in Active)
            {
                if (sel == this || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 center = sel.transform is RectTransform r ? (Vector3)r.rect.center : Vector3.zero;
                Vector3 toSel = sel.transform.TransformPoint(center) - pos;
                float dot = Vector3.Dot(dir, toSel);
                if (dot > 0f && dot / toSel.sqrMagnitude > bestScore)
                {
                    bestScore = dot / toSel.sqrMagnitude;
                    best = sel;
                }
            }
            return best;
        }

        private static Vector3 PointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null)
            {
                return Vector3.zero;
            }
            if (dir != Vector2.zero)
            {
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            }
            Rect r = rect.rect;
            return r.center + r.size * dir * 0.5f;
        }

        // Moves the selection to the neighbour in the pressed direction, if there is one.
        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = eventData.moveDir switch
            {
                MoveDirection.Right => FindSelectableOnRight(),
                MoveDirection.Up => FindSelectableOnUp(),
                MoveDirection.Left => FindSelectableOnLeft(),
                MoveDirection.Down => FindSelectableOnDown(),
                _ => null
            };
            if (next != null && next.IsActive())
            {
                eventData.selectedObject = next.gameObject;
            }
        }

        // A left press selects it, as a click does in Unity.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()
                && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        /// <summary>
        /// Only the flag changes here; Unity also runs the selectable's transition (colour tint,
        /// sprite swap or animation) to show the new state.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;

        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;
    }
}
