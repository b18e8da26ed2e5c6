/*
 * Turns a stick vector into integer grid steps such as (1, 0) or (-1, 1). It fires on the first
 * tick the stick leaves neutral and repeats after the start delay. It fires (0, 0) once when the
 * stick returns to neutral. Changing direction while the stick stays out of neutral neither fires
 * nor resets the timer; the new direction is only reported at the next repeat.
 */
using System;
using Unity.Mathematics;
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement
{
  public class ClickStickCallback : IInputTickableCallback
  {
    private readonly ActionReference _action;
    private readonly Action<Vector2Int> _callbackAction;
    private readonly LinearRepeatSettings _linearRepeatSettings;
    private float2 _previous;
    private float _holdTimer;

    public object CallbackTarget => _callbackAction.Target;

    public ClickStickCallback(ActionReference action, Action<Vector2Int> callbackAction, LinearRepeatSettings linearRepeatSettings = new())
    {
      _action = action;
      _callbackAction = callbackAction ?? throw new ArgumentNullException(nameof(callbackAction));
      _linearRepeatSettings = linearRepeatSettings;
      _previous = float2.zero;
      _holdTimer = 0.0f;
    }

    /// <summary>
    /// Each component is rounded first and zeroed if it lies inside the deadzone. A component
    /// between the deadzone and about 0.5 therefore still rounds to 0. For example, with deadzone
    /// 0.2 the input (0.3, 0.8) gives (0, 1).
    /// </summary>
    private static int2 ToInt2RemoveDeadzone(float2 input, float deadzone)
    {
      var output = (int2)math.round(input);
      output.x = -deadzone <= input.x && input.x <= deadzone ? 0 : output.x;
      output.y = -deadzone <= input.y && input.y <= deadzone ? 0 : output.y;

      return output;
    }

    public void TickInput(IInputManager inputManager, object inputPoller)
    {
      float deadzone = _linearRepeatSettings.Deadzone;
      var value = (float2)inputManager.GetStick(inputPoller, _action);
      var current = ToInt2RemoveDeadzone(value, deadzone);
      var previous = ToInt2RemoveDeadzone(_previous, deadzone);

      if (math.any(current))
      {
        float oldHoldTimer = _holdTimer;
        _holdTimer += Time.deltaTime;

        // A timer that is still zero marks the first held tick after neutral, so the step is
        // reported right away, before any repeat.
        if (oldHoldTimer == 0.0f)
        {
          _callbackAction(VectorExtensions.ToVector2Int(current));
        }
        
        float repeatStartDelay = _linearRepeatSettings.RepeatStartDelay;
        float repeatTiming = _linearRepeatSettings.RepeatTiming;
        if (_holdTimer >= repeatStartDelay)
        {
          // This uses the same wrap test as ClickAxisCallback: a repeat fires when the elapsed
          // time past RepeatStartDelay crosses a multiple of RepeatTiming.
          float scaled = Mathf.Repeat(_holdTimer - repeatStartDelay, repeatTiming);
          float scaledOld = Mathf.Repeat(oldHoldTimer - repeatStartDelay, repeatTiming);

          if (scaled < scaledOld)
          {
            _callbackAction(VectorExtensions.ToVector2Int(current));
          }
        }
      }
      else
      {
        // Returning to neutral rearms the immediate first fire. The zero step is sent only when
        // the previous reading was outside neutral, so an idle stick sends nothing.
        _holdTimer = 0.0f;
        if (math.any(previous))
        {
          _callbackAction(Vector2Int.zero);
        }
      }

      _previous = value;
    }

    public override string ToString() => $"ClickStick {_action} => {_callbackAction.Method.Name}";
  }
}
