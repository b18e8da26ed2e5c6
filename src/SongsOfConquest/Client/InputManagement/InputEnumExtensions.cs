using System.Runtime.CompilerServices;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// Extensions that just make keyboard and gamepad input manipulation easier, mainly mapping from enumeration types
  /// to bit masks
  /// </summary>
  public static class InputEnumExtensions
  {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool Contains(this InputModeMask mask, InputMode inputMode) =>
      (mask & inputMode.AsMask()) != 0;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static InputModeMask AsMask(this InputMode inputMode) => (InputModeMask)(1 << (int)inputMode);
  }
}
