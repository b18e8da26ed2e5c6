// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system, the selected object and raycasts over all raycasters.
using System.Collections.Generic;
using UnityEngine.LowLevel;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        // Every event system made; the current one is the first that is active and enabled.
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        private static bool s_InPlayerLoop;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        public EventSystem()
        {
            s_Systems.Add(this);
            AddToPlayerLoop();
        }

        // Each frame, before the scripts' Update, the current system's input module processes input. The engine
        // stand-in sends Update only to script types, so this step joins the player loop when the first system is made.
        private static void AddToPlayerLoop()
        {
            if (s_InPlayerLoop)
            {
                return;
            }
            s_InPlayerLoop = true;
            PlayerLoopSystem loop = LowLevel.PlayerLoop.GetCurrentPlayerLoop();
            for (int i = 0; i < loop.subSystemList.Length; i++)
            {
                if (loop.subSystemList[i].type == typeof(UnityEngine.PlayerLoop.Update))
                {
                    var steps = new List<PlayerLoopSystem>(loop.subSystemList[i].subSystemList);
                    steps.Insert(0, new PlayerLoopSystem { type = typeof(EventSystem), updateDelegate = () => current?.currentInputModule?.Process() });
                    loop.subSystemList[i].subSystemList = steps.ToArray();
                }
            }
            LowLevel.PlayerLoop.SetPlayerLoop(loop);
        }

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s.m_Destroyed);
                return s_Systems.Find(s => s.isActiveAndEnabled);
            }
            set
            {
                if (value != null && s_Systems.Remove(value))
                {
                    s_Systems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting => m_SelectionGuard;

        /// <summary>
        /// Picked again on each read as the first active and enabled module, with no
        /// ShouldActivateModule or ActivateModule step, whereas EventSystem keeps a current module
        /// and changes it only in its update.
        /// </summary>
        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (BaseInputModule module in GetComponents<BaseInputModule>())
                {
                    if (module.isActiveAndEnabled)
                    {
                        return module;
                    }
                }
                return null;
            }
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        // Sends OnDeselect to the old selection's handlers and OnSelect to the new one's.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected == m_CurrentSelected)
            {
                m_SelectionGuard = false;
                return;
            }
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        public bool IsPointerOverGameObject(int pointerId)
        {
            BaseInputModule module = currentInputModule;
            return module != null && module.IsPointerOverGameObject(pointerId);
        }

        // Results from every active raycaster, front-most first: higher sort priority, then greater depth, then nearer.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in BaseRaycaster.Active())
            {
                raycaster.Raycast(eventData, raycastResults);
            }
            var ordered = new List<RaycastResult>(raycastResults);
            ordered.Sort(Compare);
            raycastResults.Clear();
            raycastResults.AddRange(ordered);
        }

        /// <summary>
        /// Simpler than EventSystem's own ordering, which for different raycasters also weighs
        /// their cameras' depth and the render order priority, and sorting layer and order before
        /// depth; here only sortOrderPriority, depth, distance and index count.
        /// </summary>
        private static int Compare(RaycastResult a, RaycastResult b)
        {
            if (a.module != b.module)
            {
                int byPriority = b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
                if (byPriority != 0)
                {
                    return byPriority;
                }
            }
            if (a.depth != b.depth)
            {
                return b.depth.CompareTo(a.depth);
            }
            return a.distance != b.distance ? a.distance.CompareTo(b.distance) : a.index.CompareTo(b.index);
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public abstract void Process();

        // A module that tracks pointers answers this; the base one tracks none.
        public virtual bool IsPointerOverGameObject(int pointerId) => false;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public Vector3 worldPosition;
        public Vector2 screenPosition;

        public bool isValid => module != null && gameObject != null;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        private static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        protected BaseRaycaster()
        {
            s_Raycasters.Add(this);
        }

        internal static List<BaseRaycaster> Active()
        {
            s_Raycasters.RemoveAll(r => r.m_Destroyed);
            return s_Raycasters.FindAll(r => r.IsActive());
        }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority => int.MinValue;
    }
}
