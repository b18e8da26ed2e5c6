using System;
using SongsOfConquest.Client.InputManagement;
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Use this in components and service state as a field that can be serialized and
  /// edited to bind a particular action into an implicit <see cref="ActionReference"/> value.
  /// It can also be added to a custom inspector to provide support for dynamic binding validation.
  /// </summary>
  [Serializable]
  public class InputActionField
  {
    /// <summary>
    /// Used by the internal or custom editor to set the value of the field
    /// </summary>
    public ActionReference Value
    {
      // The backing field is set directly, with no validation that the action exists.
      get => _action;
      set => _action = value;
    }

    [SerializeField]
    private ActionReference _action = InputActions.UI.Confirm;

    /// <summary>
    /// Use the field directly where an <see cref="ActionReference"/> is expected
    /// </summary>
    public static implicit operator ActionReference(InputActionField field) => field._action;
  }
}
