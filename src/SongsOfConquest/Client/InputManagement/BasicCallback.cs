using System;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// This is the easy way to register an action for keyboard and gamepad. Simply register
  /// a binding and an action to listen to. By default the phase is on key press down.
  /// This one is recommended for most use cases.
  /// </summary>
  public class BasicCallback : IInputEventCallback
  {
    private readonly ActionReference _reference;
    private readonly Action _callbackAction;
    private readonly InputPhase _phase;

    /// <summary>
    /// The object the callback action belongs to. It is used as the key
    /// when unregistering callbacks.
    /// </summary>
    public object CallbackTarget => _callbackAction.Target;

    public BasicCallback(ActionReference reference, Action callbackAction, InputPhase phase = InputPhase.Down)
    {
      _reference = reference;
      _callbackAction = callbackAction ?? throw new ArgumentNullException(nameof(callbackAction));
      _phase = phase;
    }

    public void CheckInput(InputEvent @event)
    {
      // Both the phase and the action must match. By default, only key-down events fire the
      // callback.
      if (@event.Phase != _phase || @event.Reference != _reference)
        return;

      _callbackAction.Invoke();
    }

    public override string ToString() => $"Key {_phase} {_reference} => {_callbackAction.Method.Name}";
  }
}
