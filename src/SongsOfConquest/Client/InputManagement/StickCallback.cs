using System;
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Use this to get gamepad input values as a vector2.
  /// This is useful for things that need constant updates, but don't
  /// need to know about discrete change or hold timers like most keyboard inputs/
  /// </summary>
  public class StickCallback : IInputTickableCallback
  {
    private readonly ActionReference _reference;
    private readonly Action<Vector2> _callbackAction;
    
    public object CallbackTarget => _callbackAction.Target;

    public StickCallback(ActionReference reference, Action<Vector2> callbackAction)
    {
      _reference = reference;
      _callbackAction = callbackAction ?? throw new ArgumentNullException(nameof(callbackAction));
    }

    public void TickInput(IInputManager inputManager, object inputPoller)
    {
      // This fires every tick with the raw stick value, including zero when the stick is idle.
      var value = inputManager.GetStick(inputPoller, _reference);
      _callbackAction.Invoke(value);
    }

    public override string ToString() => $"Axis {_reference} => {_callbackAction.Method.Name}";
  }
}
