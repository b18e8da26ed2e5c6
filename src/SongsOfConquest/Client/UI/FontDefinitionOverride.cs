/*
 * Serializable set of font settings tied to a list of languages, which defaults to Russian, along
 * with per-style materials. GetFontMaterial chooses the material for a given style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SystemLanguage = UnityEngine.SystemLanguage;

namespace SongsOfConquest.Client.UI
{
    [Serializable]
    public class FontDefinitionOverride
    {
        public List<SystemLanguage> Languages = new List<SystemLanguage> { SystemLanguage.Russian };

        public UnityEngine.Object Font;
        public int Size;
        public int Monospacing;
        public FontColor DefaultColor;
        public bool ForceUpperCase;
        public bool ForceItalic;
        public float CharacterSpacing;
        public float LineSpacing;
        public List<StylePair> Styles = new List<StylePair>();

        public Material GetFontMaterial(FontStyle style)
        {
            // Lookup order is the first pair whose Style matches, then the first Clean pair, then
            // the Font's own material when Font is a TMP_FontAsset, and null otherwise. A matching
            // pair with no material still returns null.
            StylePair stylePair = Styles.FirstOrDefault(x => x.Style == style);
            if (stylePair == null)
            {
                // Try fallback to FontStyle.Clean.
                stylePair = Styles.FirstOrDefault(x => x.Style == FontStyle.Clean);
                if (stylePair == null)
                {
                    return (Font as TMPro.TMP_FontAsset)?.material;
                }
            }

            return stylePair.Material;
        }
    }
}
