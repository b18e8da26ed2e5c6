/*
 * IFontManifest maps a FontType to an IFontDefinition and a FontColor to a Color, optionally per
 * font type, and reports whether it is the normal or large size. Each definition carries size,
 * spacing and casing rules and hands out a material per FontStyle.
 */
#region

using SongsOfConquest.Client.UI;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IFontDefinition
    {
        /// <summary>
        /// Typed as object, so callers must cast it to the font asset type they expect.
        /// </summary>
        object Font { get; }
        int Size { get; }
        int Monospacing { get; }
        FontColor DefaultColor { get; }
        bool ForceUpperCase { get; }
        bool ForceItalic { get; }
        float CharacterSpacing { get; }
        float LineSpacing { get; }
        Material GetFontMaterial(FontStyle style);
    }

    public interface IFontManifest
    {
        bool DisableAutoSize { get; }

        IFontDefinition GetFont(FontType type);

        Color GetFontColor(FontColor color, FontType font);

        Color GetColor(FontColor color);
        
        FontManifestSize GetSize();
    }
}
