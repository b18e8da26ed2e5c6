/*
 * Holds input value types and helpers for reading game input. InputEvent bundles an action, its
 * source and phase, and a value. ClickAxis2Poller turns an analog 2D stick into discrete -1/0/1
 * steps, with an immediate step on press and timed repeats while held. LinearRepeatSettings holds
 * optional repeat parameters. UIInputDetector is ticked every frame and reports whether a focused
 * TMP input field is taking text input. The types share no state with each other.
 */
using System;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using float2 = Unity.Mathematics.float2;

namespace SongsOfConquest.Client.InputManagement
{
    public struct InputEvent
    {
        public readonly ActionReference Reference;
        public readonly InputSource Source;
        public readonly float Value;
        public readonly Vector2 StickValue;
        public readonly InputPhase Phase;

        /// <summary>
        /// The scalar overload stores the number as the x of a vector with y set to 0, so Value and
        /// StickValue.x always match.
        /// </summary>
        internal InputEvent(ActionReference reference, InputSource source, InputPhase phase, float value)
            : this(reference, source, phase, new Vector2(value, 0))
        {
        }
        
        internal InputEvent(ActionReference reference, InputSource source, InputPhase phase, Vector2 value)
        {
            Reference = reference;
            Source = source;
            Phase = phase;
            Value = value.x;
            StickValue = value;
        }
    }
    
    /// <summary>
    /// Because this is a mutable struct, callers must keep one stored instance and call Tick on it
    /// once per frame, since a copy would lose _previous and _holdTimer.
    /// </summary>
    public struct ClickAxis2Poller
    {
        private const float defaultDeadzone = 0.5f;
        private const float defaultRepeatStartDelay = 0.5f;
        private const float defaultRepeatTiming = 0.2f;

        public float RepeatStartDelay;
        public float RepeatTiming;
        public float Deadzone;
        
        private float2 _previous;
        private float _holdTimer;

        public static ClickAxis2Poller Create(
            float repeatStartDelay = defaultRepeatStartDelay,
            float repeatTiming = defaultRepeatTiming, 
            float deadzone = defaultDeadzone)
        {
            // Use Create rather than default so the delays and deadzone get their default values
            // instead of zero.
            return new ClickAxis2Poller()
            {
                RepeatStartDelay = repeatStartDelay,
                RepeatTiming = repeatTiming,
                Deadzone = deadzone,
                _previous = float2.zero,
                _holdTimer = 0
            };
        }

        /// <summary>
        /// Each axis becomes -1, 0 or 1, with inclusive bounds: with Deadzone 0.5, an input of 0.5
        /// gives 1 and 0.49 gives 0.
        /// </summary>
        private int2 HandleDeadzone(float2 input)
        {
            return new int2(
                input.x <= -Deadzone ? -1 : input.x >= Deadzone ? 1 : 0,
                input.y <= -Deadzone ? -1 : input.y >= Deadzone ? 1 : 0);
        }

        public int2 Tick(float2 input)
        {
            int2 result = int2.zero;
            
            // The raw previous input is quantized again here, so a Deadzone change between ticks
            // applies to both samples.
            int2 previous = HandleDeadzone(_previous);
            int2 current = HandleDeadzone(input);

            bool isOutOfDeadzone = math.any(current);
            bool wasOutOfDeadzone = math.any(previous);
            
            bool wasReset =  isOutOfDeadzone & !wasOutOfDeadzone;
            
            // Reversing an axis counts as a fresh press, for example previous x of 1 and current x
            // of -1.
            wasReset |= current.x != 0 && current.x == -previous.x;
            wasReset |= current.y != 0 && current.y == -previous.y;

            // A fresh press emits at once and restarts the hold timer.
            if (wasReset)
            {
                _holdTimer = 0;
                result = current;
            }
            else if (isOutOfDeadzone)
            {
                var before = _holdTimer;
                
                _holdTimer += Time.deltaTime;

                // Mathf.Repeat(t - RepeatTiming, RepeatTiming) is a sawtooth that wraps at every
                // multiple of RepeatTiming, so a drop between frames means a multiple was crossed.
                // With a delay of 0.5 and timing of 0.2, timer values 0.59 to 0.61 give 0.19 then
                // 0.01, so the step emits. Going from 0.49 to 0.51 gives 0.09 then 0.11, so
                // nothing emits and the first repeat lands at 0.6. At most one step emits per
                // frame.
                if (_holdTimer >= RepeatStartDelay)
                {
                    var repeatResult = Mathf.Repeat(_holdTimer - RepeatTiming, RepeatTiming);
                    var beforeRepeatResult = Mathf.Repeat(before - RepeatTiming, RepeatTiming);
                    
                    if (repeatResult < beforeRepeatResult)
                    {
                        result = current;
                    }
                }
            }
            
            // Releasing the stick leaves _holdTimer unchanged, but the next press out of the
            // deadzone resets it.
            _previous = input;

            return result;
        }
    }

    public struct LinearRepeatSettings
    {
        public const float DefaultRepeatStartDelay = 0.5f;
        public const float DefaultRepeatTiming = 0.2f;
        public const float DefaultDeadzone = 0.5f;
        
        /// <summary>
        /// These are nullable so a default-constructed struct still reports the Default values.
        /// </summary>
        private float? _repeatStartDelay;
        private float? _repeatTiming;
        private float? _deadzone;
        
        public float RepeatStartDelay => _repeatStartDelay ?? DefaultRepeatStartDelay;
        public float RepeatTiming => _repeatTiming ?? DefaultRepeatTiming;
        public float Deadzone => _deadzone ?? DefaultDeadzone;

        public LinearRepeatSettings(float repeatStartDelay, float repeatTiming, float deadzone)
        {
            _repeatStartDelay = repeatStartDelay;
            _repeatTiming = repeatTiming;
            _deadzone = deadzone;
        }
    }
    
    public class RebindingResponse
    {
        public readonly ActionReference action;
        public readonly RebindingResult result;
        public readonly string message;

        public RebindingResponse(ActionReference action, RebindingResult result, string message = "")
        {
            this.action = action;
            this.result = result;
            this.message = message;
        }
    }
    
    public class UIInputDetector : ITickable
    {
        private GameObject _lastSelectedGameObject;
        private TMP_InputField _lastSelectedInputField;
        private float _inputFieldCheckInterval;
        
        public bool IsUIReceivingInput { get; private set; }
        
        public void Tick()
        {
            if (!Application.isPlaying) return;
            
            //Check for focus changes for InputFields
            _inputFieldCheckInterval -= Time.deltaTime;
            // The periodic recheck catches a field losing or gaining focus while it stays
            // selected.
            if (_inputFieldCheckInterval < 0)
            {
                CheckInputFieldFocus();

                //Ensure that not all UI scripts check at the same time
                _inputFieldCheckInterval = UnityEngine.Random.Range(0.15f, 0.25f);
            }
            
            //Check for changes in selected GO
            if (EventSystem.current.currentSelectedGameObject == _lastSelectedGameObject) return;
            // GetComponent runs only when the selection changes, and its result is cached for the
            // periodic checks.
            _lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            _lastSelectedInputField = _lastSelectedGameObject == null
                ? null
                : _lastSelectedGameObject.GetComponent<TMP_InputField>();
            
            CheckInputFieldFocus();
        }

        private void CheckInputFieldFocus()
        {
            //IsUIReceivingInput is true if an InputField is focused 
            if (_lastSelectedInputField == null)
            {
                IsUIReceivingInput = false;
                return;
            }

            IsUIReceivingInput = _lastSelectedInputField.isFocused;
        }
    }
}
