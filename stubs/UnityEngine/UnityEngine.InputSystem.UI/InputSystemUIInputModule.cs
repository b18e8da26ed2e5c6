// Stand-in for UnityEngine.InputSystem.UI.InputSystemUIInputModule: mouse pointer events and submit/cancel/move navigation for the UI, read from the devices.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        private const float MoveRepeatDelay = 0.5f;
        private const float MoveRepeatRate = 0.1f;
        /// <summary>
        /// The threshold is fixed at 10 pixels. Unity's module takes it from
        /// EventSystem.pixelDragThreshold, which is 10 by default.
        /// </summary>
        private const float DragThreshold = 10f;

        private readonly List<RaycastResult> m_Results = new List<RaycastResult>();
        private PointerEventData m_Pointer;
        private Vector2 m_PressPosition;
        private bool m_Dragging;
        private bool m_IgnoreNextProcess;
        private MoveDirection m_LastMove = MoveDirection.None;
        private float m_NextMoveTime;

        // The game's own addition: the next Process sends no input events (the pointer position is still tracked).
        public void IgnoreInputEventsNextProcess() => m_IgnoreNextProcess = true;

        /// <summary>
        /// The pointerId argument is ignored, and the answer concerns the mouse pointer alone.
        /// Unity's module looks up the pointer or touch with that id.
        /// </summary>
        public override bool IsPointerOverGameObject(int pointerId) => m_Pointer != null && m_Pointer.pointerEnter != null;

        // One pass, as the event system runs it each frame: the mouse first, then navigation.
        public override void Process()
        {
            bool ignore = m_IgnoreNextProcess;
            m_IgnoreNextProcess = false;
            EventSystem system = eventSystem;
            // Only Mouse.current drives pointer events. Touches and pens move no pointer here,
            // unlike Unity's module, which tracks a pointer for each of them.
            Mouse mouse = Mouse.current;
            if (system == null)
            {
                return;
            }
            if (mouse != null)
            {
                m_Pointer ??= new PointerEventData(system) { pointerId = mouse.deviceId, position = mouse.position.ReadValue() };
                Vector2 position = mouse.position.ReadValue();
                m_Pointer.delta = position - m_Pointer.position;
                m_Pointer.position = position;
                m_Pointer.scrollDelta = mouse.scroll.ReadValue();
                if (!ignore)
                {
                    // Only the left button is handled, so right and middle presses send no pointer
                    // events. Unity's module sends them with the event data's button set.
                    ProcessPointer(system, mouse.leftButton);
                }
            }
            if (!ignore)
            {
                ProcessNavigation(system);
            }
        }

        private void ProcessPointer(EventSystem system, ButtonControl button)
        {
            system.RaycastAll(m_Pointer, m_Results);
            RaycastResult hit = m_Results.Count > 0 ? m_Results[0] : default;
            GameObject target = hit.gameObject;
            m_Pointer.pointerCurrentRaycast = hit;
            EnterAndExit(target);
            if (button.wasPressedThisFrame)
            {
                m_PressPosition = m_Pointer.position;
                m_Pointer.pointerPressRaycast = hit;
                // A press on something that cannot take the selection clears it.
                if (HandlerOf<ISelectHandler>(target) != system.currentSelectedGameObject)
                {
                    system.SetSelectedGameObject(null, m_Pointer);
                }
                m_Pointer.pointerPress = SendUp(target, m_Pointer, ExecuteEvents.pointerDownHandler)
                    ?? HandlerOf<IPointerClickHandler>(target);
                // No initializePotentialDrag event is sent to the drag handler on press, as
                // Unity's module does before any drag begins.
                m_Pointer.pointerDrag = HandlerOf<IDragHandler>(target);
                m_Dragging = false;
            }
            if (button.isPressed && m_Pointer.pointerDrag != null)
            {
                if (!m_Dragging && (m_Pointer.position - m_PressPosition).sqrMagnitude >= DragThreshold * DragThreshold)
                {
                    ExecuteEvents.Execute(m_Pointer.pointerDrag, m_Pointer, ExecuteEvents.beginDragHandler);
                    m_Dragging = true;
                }
                if (m_Dragging && m_Pointer.delta != Vector2.zero)
                {
                    ExecuteEvents.Execute(m_Pointer.pointerDrag, m_Pointer, ExecuteEvents.dragHandler);
                }
            }
            if (button.wasReleasedThisFrame)
            {
                ExecuteEvents.Execute(m_Pointer.pointerPress, m_Pointer, ExecuteEvents.pointerUpHandler);
                // A click needs the release over the object that took the press, and no drag in between.
                if (m_Pointer.pointerPress != null && !m_Dragging && m_Pointer.pointerPress == HandlerOf<IPointerClickHandler>(target))
                {
                    ExecuteEvents.Execute(m_Pointer.pointerPress, m_Pointer, ExecuteEvents.pointerClickHandler);
                }
                if (m_Dragging)
                {
                    SendUp(target, m_Pointer, ExecuteEvents.dropHandler);
                    ExecuteEvents.Execute(m_Pointer.pointerDrag, m_Pointer, ExecuteEvents.endDragHandler);
                }
                m_Pointer.pointerPress = null;
                m_Pointer.pointerDrag = null;
                m_Dragging = false;
            }
            if (m_Pointer.scrollDelta != Vector2.zero)
            {
                SendUp(target, m_Pointer, ExecuteEvents.scrollHandler);
            }
        }

        // Exit for the objects left (up to the parent shared with the new target), enter for those reached.
        private void EnterAndExit(GameObject target)
        {
            GameObject old = m_Pointer.pointerEnter;
            if (old == target)
            {
                return;
            }
            Transform common = null;
            for (Transform t = old != null ? old.transform : null; t != null && common == null; t = t.parent)
            {
                if (target != null && target.transform.IsChildOf(t))
                {
                    common = t;
                }
            }
            for (Transform t = old != null ? old.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, m_Pointer, ExecuteEvents.pointerExitHandler);
            }
            m_Pointer.pointerEnter = target;
            for (Transform t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, m_Pointer, ExecuteEvents.pointerEnterHandler);
            }
        }

        // Submit (Enter, Space, pad south), Cancel (Escape, pad east) and Move (arrows, WASD, d-pad, left stick; repeats while held).
        private void ProcessNavigation(EventSystem system)
        {
            Keyboard keyboard = Keyboard.current;
            Gamepad gamepad = Gamepad.current;
            GameObject selected = system.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }
            if (PressedNow(keyboard?[Key.Enter]) || PressedNow(keyboard?[Key.NumpadEnter]) || PressedNow(keyboard?[Key.Space]) || PressedNow(gamepad?.buttonSouth))
            {
                ExecuteEvents.Execute(selected, new BaseEventData(system), ExecuteEvents.submitHandler);
            }
            if (PressedNow(keyboard?[Key.Escape]) || PressedNow(gamepad?.buttonEast))
            {
                ExecuteEvents.Execute(selected, new BaseEventData(system), ExecuteEvents.cancelHandler);
            }
            Vector2 move = Vector2.zero;
            if (keyboard != null)
            {
                move.x = Held(keyboard[Key.RightArrow], keyboard[Key.D]) - Held(keyboard[Key.LeftArrow], keyboard[Key.A]);
                move.y = Held(keyboard[Key.UpArrow], keyboard[Key.W]) - Held(keyboard[Key.DownArrow], keyboard[Key.S]);
            }
            if (gamepad != null && move == Vector2.zero)
            {
                move = gamepad.dpad.ReadValue() != Vector2.zero ? gamepad.dpad.ReadValue() : gamepad.leftStick.ReadValue();
            }
            MoveDirection direction = move.sqrMagnitude < 0.25f ? MoveDirection.None
                : Mathf.Abs(move.x) > Mathf.Abs(move.y) ? (move.x > 0f ? MoveDirection.Right : MoveDirection.Left)
                : (move.y > 0f ? MoveDirection.Up : MoveDirection.Down);
            float now = Time.unscaledTime;
            if (direction == MoveDirection.None || (direction == m_LastMove && now < m_NextMoveTime))
            {
                m_LastMove = direction == MoveDirection.None ? MoveDirection.None : m_LastMove;
                return;
            }
            m_NextMoveTime = now + (direction == m_LastMove ? MoveRepeatRate : MoveRepeatDelay);
            m_LastMove = direction;
            ExecuteEvents.Execute(selected, new AxisEventData(system) { moveVector = move, moveDir = direction }, ExecuteEvents.moveHandler);
        }

        // The target or its nearest parent with an active handler of T.
        private static GameObject HandlerOf<T>(GameObject target) where T : IEventSystemHandler
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject SendUp<T>(GameObject target, BaseEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
        {
            GameObject handler = HandlerOf<T>(target);
            if (handler != null)
            {
                ExecuteEvents.Execute(handler, data, function);
            }
            return handler;
        }

        private static bool PressedNow(ButtonControl button) => button != null && button.wasPressedThisFrame;

        private static float Held(ButtonControl a, ButtonControl b) => a.isPressed || b.isPressed ? 1f : 0f;
    }
}
