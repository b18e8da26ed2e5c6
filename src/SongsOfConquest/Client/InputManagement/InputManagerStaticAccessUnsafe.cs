using System;
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Static access to the current input manager and to handlers that are notified when controls change.
  /// Most code should get the input manager through dependency injection instead.
  /// </summary>
  public static class InputManagerStaticAccessUnsafe
  {
    /// <summary>
    /// Contains and Remove on this list are linear scans. The initial capacity of 256 only avoids
    /// early reallocation.
    /// </summary>
    private static readonly List<IControlChangeHandler> ControlChangeHandlers = new(256);

    /// <summary>
    /// This is null until the input manager assembly assigns it. Handlers can then receive null in
    /// InvokeControlsChanged.
    /// </summary>
    public static IInputManager Current { get; internal set; }

    /// <summary>
    /// Add a new event that fires when controls change without needing to register a new instance.
    /// The major benefit is it doesn't require a serialized UnityEvent
    /// </summary>
    /// <param name="handler">what object, often nothing, instance only or a singleton is what handles the event</param>
    /// <param name="invokeIfPossible">Invoke immediately the handler implementation if possible</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <remarks>May introduce memory leaks, should be reset during gamestate changes.</remarks>
    public static void RegisterControlChangeHandler(IControlChangeHandler handler, bool invokeIfPossible = false)
    {
      if (handler == null) throw new ArgumentNullException(nameof(handler));
      // This duplicate check compares with the handler's Equals. Registering the same handler
      // twice throws here, while TryRegister returns false instead.
      if (ControlChangeHandlers.Contains(handler))
        throw new ArgumentException($"{handler} was already registered.", nameof(handler));
      ControlChangeHandlers.Add(handler);
      // The handler is added before it is invoked, so it stays registered even if its invocation
      // throws.
      if(invokeIfPossible && Current != null)
        handler.OnControlsChanged(Current);
    }
    
    public static bool TryRegisterControlChangeHandler(IControlChangeHandler handler, bool invokeIfPossible = false)
    {
      if (handler == null) throw new ArgumentNullException(nameof(handler));
      if (ControlChangeHandlers.Contains(handler))
        return false;
      
      ControlChangeHandlers.Add(handler);
      if(invokeIfPossible && Current != null)
        handler.OnControlsChanged(Current);

      return true;
    }

    /// <summary>
    /// Safely remove a handler so that it is no longer invoked when controls change.
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    public static bool TryUnregisterControlChangeHandler(IControlChangeHandler handler)
    {
      if (handler == null) throw new ArgumentNullException(nameof(handler));
      // This returns false when the handler was not registered.
      return ControlChangeHandlers.Remove(handler);
    }

    internal static void InvokeControlsChanged()
    {
      // Iterating backwards by index tolerates handlers that
      // unregister themselves while being invoked.
      for (var i = ControlChangeHandlers.Count - 1; i >= 0; i--)
      {
        ControlChangeHandlers[i].OnControlsChanged(Current);
        
        // Clamp the index in case the list shrank; a handler that removed only itself leaves i - 1 next
        i = Mathf.Min(i, ControlChangeHandlers.Count);
      }
    }
  }
}
