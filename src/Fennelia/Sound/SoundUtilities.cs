using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Random = System.Random;

namespace Fennelia.Sound
{
  /// <summary>
  /// Special static utilities to ensure unified game object types
  /// </summary>
  public static class SoundUtilities
  {
    private static char[] _base62chars =
      "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();

    private static Random _random = new Random();

    /// <summary>
    /// Builds an id of the given length from the first 36 characters of the table only, so only
    /// digits and uppercase letters appear. A length of zero yields an empty string.
    /// </summary>
    public static string GetUniqueId(int length)
    {
      StringBuilder builder = new StringBuilder(length);
      for (int i = 0; i < length; i++)
      {
        builder.Append(_base62chars[_random.Next(36)]);
      }

      return builder.ToString();
    }

    /// <summary>
    /// The names of game objects in Wwise can't include some symbols.
    /// </summary>
    public static void CheckAndAlterName(GameObject gameObject)
    {
      string name = string.Empty;
      string oldName = gameObject.name;
      // Spaces become underscores, brackets and letters or digits are kept, and any other
      // character becomes "x", so the result holds only characters the sound engine accepts.
      for (var i = 0; i < oldName.Length; i++)
      {
        char c = oldName[i];
        if (c == ' ')
        {
          name += "_";
        }
        else if (c == '(' || c == ')' || c == '[' || c == ']' || _base62chars.Contains(c))
        {
          name += c;
        }
        else
        {
          name += "x";
        }
      }

      name = name.Replace(" ", "_").Trim();
      // Keeps at most 26 characters; for example a 40-character name is cut to its first 26.
      name = name.Substring(0, Mathf.Min(26, name.Length));
      gameObject.name = name;
    }

    /// <summary>
    /// To make the sound calling code a bit cleaner, we could easily use null or empty string sound key, 
    /// instead of checking just to find a wwise sound key.
    /// </summary>
    public static string GetBestSoundKey(string soundKey, string backupKey)
    {
      // The backup key replaces the sound key only when the sound key is null or empty and the
      // backup has no whitespace. A null backup key throws here when the sound key is empty.
      if (string.IsNullOrEmpty(soundKey) && !backupKey.Any(char.IsWhiteSpace))
      {
        soundKey = backupKey;
      }

      return soundKey;
    }
  }
}
