/*
 * Resolves font settings for the currently selected language. Each property finds the first
 * override whose language list contains GlobalLocalizationVariables.SelectedLanguage and returns
 * that override's value; when no override matches, it falls back to the serialized base field. The
 * lookup runs on every access, so a language change shows up in the next read without any refresh
 * call. GetFontMaterial picks a material for a style. It tries the exact style, then the Clean
 * style, then the font asset's own material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using SongsOfConquest.Common.Localization;

namespace SongsOfConquest.Client.UI
{
	/// <summary>
	/// Pairs a font style with the material used to render it. GetFontMaterial searches a list of
	/// these by Style.
	/// </summary>
	[Serializable]
	public class StylePair
	{
		public FontStyle Style;
		public Material Material;
	}

	[Serializable]
	public class FontDefinition : IFontDefinition
	{
		[SerializeField] private UnityEngine.Object _font;
		[SerializeField] private int _size;
		[SerializeField] private int _monospacing;
		[SerializeField] private FontColor _defaultColor;
		[SerializeField] private bool _forceUpperCase;
		[SerializeField] private bool _forceItalic;
		[SerializeField] private float _characterSpacing;
		[SerializeField] private float _lineSpacing;

		/// <summary>
		/// The first entry with a given Style wins, so a duplicate style later in the list is never
		/// returned.
		/// </summary>
		[SerializeField] private List<StylePair> _styles = new List<StylePair>();
		/// <summary>
		/// Per-language replacements for the whole definition. One matching override replaces every
		/// property at once, not just selected fields.
		/// </summary>
		[SerializeField] private List<FontDefinitionOverride> _overrides = new List<FontDefinitionOverride>();

		public object Font => GetOverride(GlobalLocalizationVariables.SelectedLanguage) is FontDefinitionOverride fontOverride
					? fontOverride.Font
					: _font;

		public int Size => GetOverride(GlobalLocalizationVariables.SelectedLanguage)?.Size ?? _size;

		public int Monospacing => GetOverride(GlobalLocalizationVariables.SelectedLanguage)?.Monospacing ?? _monospacing;

		public FontColor DefaultColor => GetOverride(GlobalLocalizationVariables.SelectedLanguage)?.DefaultColor ?? _defaultColor;

		public bool ForceUpperCase
		{
			get => GetOverride(GlobalLocalizationVariables.SelectedLanguage)?.ForceUpperCase ?? _forceUpperCase;
			// The write goes to the override that matches the current language when there is one.
			// Setting this under one language therefore leaves the base value and other languages'
			// overrides unchanged.
			set
			{
				if (GetOverride(GlobalLocalizationVariables.SelectedLanguage) is var fontOverride && fontOverride != null)
					fontOverride.ForceUpperCase = value;
				else
					_forceUpperCase = value;
			}
		}

		public bool ForceItalic
		{
			get => GetOverride(GlobalLocalizationVariables.SelectedLanguage)?.ForceItalic ?? _forceItalic;
			set
			{
				if (GetOverride(GlobalLocalizationVariables.SelectedLanguage) is var fontOverride && fontOverride != null)
					fontOverride.ForceItalic = value;
				else
					_forceItalic = value;
			}
		}

		public float CharacterSpacing => GetOverride(GlobalLocalizationVariables.SelectedLanguage)?.CharacterSpacing ?? _characterSpacing;

		public float LineSpacing => GetOverride(GlobalLocalizationVariables.SelectedLanguage)?.LineSpacing ?? _lineSpacing;

		public List<StylePair> Styles => GetOverride(GlobalLocalizationVariables.SelectedLanguage) is FontDefinitionOverride fontOverride
					? fontOverride.Styles
					: _styles;

		public Material GetFontMaterial(FontStyle style)
		{
			// When an override applies, the whole material choice is handed to it, so the fallback
			// chain below runs only for the base definition.
			if (GetOverride(GlobalLocalizationVariables.SelectedLanguage) is FontDefinitionOverride fontOverride)
			{
				return fontOverride.GetFontMaterial(style);
			}

			// No override matched above, so Styles resolves to _styles here. For example, a
			// request for Bold when the list holds only a Clean entry returns the Clean material.
			var result = Styles.FirstOrDefault(x => x.Style == style);
			if (result == null)
			{
				result = Styles.FirstOrDefault(x => x.Style == FontStyle.Clean);
				if (result == null)
				{
					// Last resort: the material of _font if it is a TMP_FontAsset, otherwise null.
					return (Font as TMP_FontAsset)?.material;
				}
			}
			return result.Material;
		}

		/// <summary>
		/// The first match wins. If two overrides list the same language, the earlier one in
		/// _overrides is used.
		/// </summary>
		private FontDefinitionOverride GetOverride(SystemLanguage overrideLanguage)
		{
			return _overrides.FirstOrDefault(x => x.Languages.Contains(overrideLanguage));
		}
	}
}
