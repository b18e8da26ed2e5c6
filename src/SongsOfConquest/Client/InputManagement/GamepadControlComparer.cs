using System.Collections.Generic;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Usually use the shared static Instance with this class
  /// </summary>
  public class GamepadControlComparer : IEqualityComparer<GamepadControl>
  {
    public static GamepadControlComparer Instance = new();

    /// <summary>
    /// This uses GamepadControl's own == operator and hash.
    /// </summary>
    public bool Equals(GamepadControl x, GamepadControl y) => x == y;

    public int GetHashCode(GamepadControl obj) => obj.GetHashCode();
  }
}
