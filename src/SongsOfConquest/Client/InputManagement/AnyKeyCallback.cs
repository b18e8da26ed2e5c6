using System;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Register this with inputs that need an "any" mode, which return a category of inputs as a boolean for the entire game:
  /// Any keyboard key or any active gamepad button performing the down state.
  /// </summary>
  public class AnyKeyCallback : IInputTickableCallback
  {
    private readonly Action _callbackAction;

    /// <summary>
    /// The callback target doubles as the unregistration key: unregistering this object removes the
    /// callback.
    /// </summary>
    public object CallbackTarget => _callbackAction.Target;

    /// <summary>
    /// Check keyboard and gamepad input this tick and invoke the callback action
    /// if anything was pressed this frame.
    /// </summary>
    public void TickInput(IInputManager inputManager, object inputPoller)
    {
      // Passing true means only presses that started this frame count, so holding a key fires once
      // instead of every tick.
      if (inputManager.PollAnyInput(inputPoller, true, InputSourceMask.Keyboard | InputSourceMask.Gamepad))
      {
        _callbackAction.Invoke();
      }
    }

    public AnyKeyCallback(Action callbackAction)
    {
      // A null action throws here so that CallbackTarget and TickInput never dereference null.
      _callbackAction = callbackAction ?? throw new ArgumentNullException(nameof(callbackAction));
    }

    public override string ToString() => $"Any key/gamepad button => {_callbackAction.Method.Name}";
  }
  
  /// <summary>
  /// Register this with inputs that need an "any" mode, which return a category of inputs as a boolean for the entire game:
  /// Any mouse button detected or touch screen press.
  /// This can be used on some of the same APIs as <see cref="AnyKeyCallback"/>
  /// </summary>
  public class AnyMouseClickCallback : IInputTickableCallback
  {
    private readonly Action _callbackAction;

    public object CallbackTarget => _callbackAction.Target;

    /// <summary>
    /// Check mouse and touch input this tick and invoke the callback action
    /// if anything was pressed this frame.
    /// </summary>
    public void TickInput(IInputManager inputManager, object inputPoller)
    {
      // Passing true fires only on the frame the press starts. Only mouse and touch sources are
      // checked.
      if (inputManager.PollAnyInput(inputPoller, true, InputSourceMask.Mouse | InputSourceMask.Touchscreen))
      {
        _callbackAction.Invoke();
      }
    }

    public AnyMouseClickCallback(Action callbackAction)
    {
      _callbackAction = callbackAction ?? throw new ArgumentNullException(nameof(callbackAction));
    }

    public override string ToString() => $"Any mouse button/touch => {_callbackAction.Method.Name}";
  }
}
