/*
 * Turns one axis into discrete steps of -1, 0 or 1, calling back once whenever the step changes
 * and repeating the current step while it is held. Each tick reads the axis: the public
 * constructor uses GetAxis, and the Horizontal and Vertical factories use the x or y of GetStick.
 * The raw reading and the hold time carry over between ticks in _previous and _holdTimer. Repeats
 * begin after RepeatStartDelay and then fire every RepeatTiming.
 */
using System;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Use this to turn a single axis, such as an analog stick direction or a key up/down,
  /// into discrete steps of -1, 0 or 1, repeating while the axis is held.
  /// For example enter into and exit multiple inventory boxes.
  /// </summary>
  public class ClickAxisCallback : IInputTickableCallback
  {
    private readonly ActionReference _action;
    private readonly Action<int> _callbackAction;
    private readonly CallbackDirection _callbackDirection;
    private readonly LinearRepeatSettings _linearRepeatSettings;
    private float _previous;
    private float _holdTimer;

    public object CallbackTarget => _callbackAction.Target;

    public ClickAxisCallback(ActionReference action, Action<int> callback,
      LinearRepeatSettings linearRepeatSettings = new()) :
      this(action, callback, CallbackDirection.InputAxis, linearRepeatSettings)
    {
    }

    public static ClickAxisCallback Horizontal(ActionReference action, Action<int> callback,
      LinearRepeatSettings linearRepeatSettings = new()) => new(action, callback, CallbackDirection.Horizontal,
      linearRepeatSettings);
    public static ClickAxisCallback Vertical(ActionReference action, Action<int> callback,
      LinearRepeatSettings linearRepeatSettings = new()) => new(action, callback, CallbackDirection.Vertical,
      linearRepeatSettings);

    private ClickAxisCallback(ActionReference action, Action<int> callback, CallbackDirection callbackDirection,
      LinearRepeatSettings linearRepeatSettings)
    {
      _action = action;
      _callbackAction = callback ?? throw new ArgumentNullException(nameof(callback));
      _callbackDirection = callbackDirection;
      _linearRepeatSettings = linearRepeatSettings;
      _previous = 0.0f;
      _holdTimer = 0.0f;
    }

    private enum CallbackDirection
    {
      InputAxis,
      Horizontal,
      Vertical,
    }

    public void TickInput(IInputManager inputManager, object inputPoller)
    {
      // Only the three enum members can occur, because the private constructor receives them from
      // the public constructor and the factories; the throwing arm covers any other value.
      float axisValue = _callbackDirection switch
      {
        CallbackDirection.InputAxis => inputManager.GetAxis(inputPoller, _action),
        CallbackDirection.Horizontal => inputManager.GetStick(inputPoller, _action).x,
        CallbackDirection.Vertical => inputManager.GetStick(inputPoller, _action).y,
        _ => throw new ArgumentException($"{nameof(_callbackDirection)}")
      };

      // Readings at or beyond the deadzone in either direction become a step, and readings inside
      // it become 0. With Deadzone 0.5, -0.7 gives -1, 0.3 gives 0 and 0.5 gives 1.
      int currDir = axisValue <= -_linearRepeatSettings.Deadzone ? -1 :
        axisValue >= _linearRepeatSettings.Deadzone ? 1 : 0;
      // The previous raw reading is bucketed again with the same deadzone, so only the raw float
      // needs to be stored.
      int prevDir = _previous <= -_linearRepeatSettings.Deadzone ? -1 :
        _previous >= _linearRepeatSettings.Deadzone ? 1 : 0;

      // Every change of step, including a release back to 0, fires exactly once and restarts the
      // hold timer, so listeners see a 0 when the axis is released.
      if (currDir != prevDir)
      {
        _holdTimer = 0;
        _callbackAction(currDir);
      }
      else if (currDir != 0)
      {
        float oldHoldTimer = _holdTimer;
        _holdTimer += UnityEngine.Time.deltaTime;

        float repeatStartDelay = _linearRepeatSettings.RepeatStartDelay;
        float repeatTiming = _linearRepeatSettings.RepeatTiming;
        if (_holdTimer >= repeatStartDelay)
        {
          // A repeat fires when the time past the delay wraps around a multiple of RepeatTiming
          // between the old and new timer. With delay 0.5 and timing 0.1, going from 0.48 to 0.52
          // gives 0.08 then 0.02, so it fires as the delay is crossed; going from 0.58 to 0.62
          // fires again. A frame long enough to span several intervals still fires only once.
          float scaled = UnityEngine.Mathf.Repeat(_holdTimer - repeatStartDelay, repeatTiming);
          float scaledOld = UnityEngine.Mathf.Repeat(oldHoldTimer - repeatStartDelay, repeatTiming);

          if (scaled < scaledOld)
          {
            _callbackAction(currDir);
          }
        }
      }

      _previous = axisValue;
    }

    public override string ToString() => $"ClickAxis {_action} => {_callbackAction.Method.Name}";
  }
}
