using System;
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Use this to coordinate rotation between two axis, such as with an analog stick: XY in one callback
  /// For example: Camera movement, camera rotation rate.
  /// </summary>
  public class Axis2Callback : IInputEventCallback
  {
    private readonly (ActionReference, ActionReference) _actions;
    private readonly Action<Vector2> _callbackAction;
    /// <summary>
    /// The last value of each axis is kept, so an event for one axis reports the other axis's
    /// previous value. Both values start at zero.
    /// </summary>
    private Vector2 _values;

    public object CallbackTarget => _callbackAction.Target;

    public Axis2Callback(ActionReference xAction, ActionReference yAction,
      Action<Vector2> callbackAction)
    {
      _actions = (xAction, yAction);
      _callbackAction = callbackAction ?? throw new ArgumentNullException(nameof(callbackAction));
    }

    public void CheckInput(InputEvent @event)
    {
      var hasChanged = false;
      // These are two separate checks, not an if/else. If both axes share one action, a single
      // event sets x and y together.
      if (@event.Reference == _actions.Item1)
      {
        _values.x = @event.Value;
        hasChanged = true;
      }

      if (@event.Reference == _actions.Item2)
      {
        _values.y = @event.Value;
        hasChanged = true;
      }

      // Events for other actions are ignored, and no callback fires for them.
      if (!hasChanged) return;
      _callbackAction.Invoke(_values);
    }

    public override string ToString() => $"Axis2 {_actions.Item1}, {_actions.Item2} => {_callbackAction.Method.Name}";
  }

  /// <summary>
  /// Use this to coordinate rotation on one axis: such as with an analog stick on the Horizontal or Vertical axis
  /// For example: Fly-To-Point speed, Tilt speed
  /// </summary>
  public class AxisCallback : IInputEventCallback
  {
    private readonly ActionReference _reference;
    private readonly Action<float> _callbackAction;

    public object CallbackTarget => _callbackAction.Target;

    public AxisCallback(ActionReference reference, Action<float> callbackAction)
    {
      _reference = reference;
      _callbackAction = callbackAction ?? throw new ArgumentNullException(nameof(callbackAction));
    }

    public void CheckInput(InputEvent @event)
    {
      // This callback is not filtered by phase. Every event for this action is forwarded with its
      // value.
      if (@event.Reference != _reference)
        return;
      _callbackAction.Invoke(@event.Value);
    }

    public override string ToString() => $"Axis {_reference} => {_callbackAction.Method.Name}";
  }
}
