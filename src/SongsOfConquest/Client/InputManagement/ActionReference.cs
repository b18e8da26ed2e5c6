using System;
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Acts as an identifier to discern between different inputs/commands available.
  /// Equality is based off of the identifier's value, but users are discouraged
  /// from comparing the identifiers themselves.
  /// </summary>
  [Serializable]
  public struct ActionReference : IEquatable<ActionReference>
  {
    /// <summary>
    /// The identifier is stored as a serialized field so that Unity can edit it in the inspector.
    /// </summary>
    [SerializeField]
    private string _identifier;

    public string Identifier => _identifier;

    public ActionReference(string identifier)
    {
      _identifier = identifier;
    }

    /// <summary>
    /// Two references with a null identifier are equal, and a default-constructed value has a null
    /// identifier.
    /// </summary>
    public bool Equals(ActionReference other) => _identifier == other._identifier;

    public override bool Equals(object obj)
    {
      if (obj is not ActionReference other)
        return false;
      return Equals(other);
    }

    /// <summary>
    /// A null identifier hashes to 0, which is consistent with null identifiers comparing equal.
    /// </summary>
    public override int GetHashCode() => _identifier?.GetHashCode() ?? 0;

    public override string ToString() => _identifier;

    public static bool operator ==(ActionReference lhs, ActionReference rhs) => lhs.Equals(rhs);

    public static bool operator !=(ActionReference lhs, ActionReference rhs) => !lhs.Equals(rhs);
  }
}
