/*
 * An immutable pairing of a control path with an icon sprite and that sprite's name, which
 * ToString prints as the path followed by the name in parentheses.
 */
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement
{
  public readonly struct BindingMetadata
  {
    public readonly string ControlPath;
    public readonly Sprite IconSprite;
    public readonly string IconSpriteName;

    public override string ToString()
    {
      return ControlPath + " (" + IconSpriteName + ")";
    }
    
    internal BindingMetadata(string controlPath, Sprite iconSprite, string iconSpriteName)
    {
      ControlPath = controlPath;
      IconSprite = iconSprite;
      IconSpriteName = iconSpriteName;
    }
  }
}
