/*
 * Inspector-set table of font definitions and named colours, loaded from Resources as a normal and
 * a large asset, with a static large-mode switch that chooses between them. Load loads both assets
 * on first use and returns the large one only while large mode is on and the application is
 * playing. Switching large mode calls every registered change handler with the manifest Load now
 * returns. GetFont and GetColor map enum values to the serialized fields, falling back to the
 * medium label font and to white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace SongsOfConquest.Client.UI
{
    [CreateAssetMenu(fileName = "FontManifest", menuName = "Commanders/Font Manifest")]
    public class FontManifest : ScriptableObject, IFontManifest
    {
        /// <summary>
        /// FormerlySerializedAs lets values saved under the listed names load into these fields;
        /// removing it would drop those values from existing assets.
        /// </summary>
        [Header("Title")]
        [FormerlySerializedAs("_mainTitle")]
        [SerializeField]
        private FontDefinition _titelLarge;

        [SerializeField]
        private FontDefinition _titleHuge;

        [SerializeField]
        private FontDefinition _titelMedium;

        [SerializeField]
        private FontDefinition _titelSmall;

        [Header("Label")]
        [FormerlySerializedAs("_dataLabelLarge")]
        [SerializeField]
        private FontDefinition _labelLarge;

        [FormerlySerializedAs("_dataLabelMedium")]
        [SerializeField]
        private FontDefinition _labelMedium;

        [FormerlySerializedAs("_dataLabelSmallPrimary")]
        [SerializeField]
        private FontDefinition _labelSmall;

        [SerializeField]
        private FontDefinition _labelTiny;

        [Header("Lore")]
        [SerializeField]
        private FontDefinition _loreLarge;

        [SerializeField]
        private FontDefinition _loreMedium;

        [SerializeField]
        private FontDefinition _loreSmall;

        [Header("Universal")]
        [SerializeField]
        private FontDefinition _universalLarge;

        [SerializeField]
        private FontDefinition _universalMedium;

        [SerializeField]
        private FontDefinition _universalSmall;

        [SerializeField]
        private bool _disableAutoSize;

        [Header("Colors")]
        [SerializeField]
        private UnityEngine.Color _white = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _boneWhite = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _sand = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _limestone = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _warmstone = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _granite = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _gold = UnityEngine.Color.white;

        [FormerlySerializedAs("_Forest")]
        [SerializeField]
        private UnityEngine.Color _forest = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _essence = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _energy = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _red = UnityEngine.Color.red;

        [SerializeField]
        private UnityEngine.Color _darkness = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _highlight = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _tutorial = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _softRed = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _clay = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _statsRed = UnityEngine.Color.white;

        [SerializeField]
        private UnityEngine.Color _statsGreen = UnityEngine.Color.white;

        [SerializeField]
        private FontManifestSize _size;

        /// <summary>
        /// Both fields are static and shared by all FontManifest objects; a null _instance is what
        /// triggers loading the pair.
        /// </summary>
        private static FontManifest _instance;
        private static FontManifest _largeInstance;
        /// <summary>
        /// Static, so registration is global and survives switching between the normal and large
        /// manifests.
        /// </summary>
        private static readonly List<IFontManifestChangeHandler> _changeHandlers =
            new List<IFontManifestChangeHandler>(256); // Set to high initial capacity, so that all handlers can fit into it without further allocations.

        /// <summary>
        /// Indicates whether resizing is disabled.
        /// </summary>
        public bool DisableAutoSize => _disableAutoSize;

        /// <summary>
        /// Any FontType value not listed falls back to the medium label definition.
        /// </summary>
        public IFontDefinition GetFont(FontType type) =>
            type switch
            {
                FontType.TitleHuge => _titleHuge,
                FontType.TitleLarge => _titelLarge,
                FontType.TitleMedium => _titelMedium,
                FontType.TitleSmall => _titelSmall,
                FontType.LabelLarge => _labelLarge,
                FontType.LabelMedium => _labelMedium,
                FontType.LabelSmall => _labelSmall,
                FontType.LabelTiny => _labelTiny,
                FontType.LoreLarge => _loreLarge,
                FontType.LoreMedium => _loreMedium,
                FontType.LoreSmall => _loreSmall,
                FontType.UniversalLarge => _universalLarge,
                FontType.UniversalMedium => _universalMedium,
                FontType.UniversalSmall => _universalSmall,
                _ => _labelMedium
            };

        public UnityEngine.Color GetFontColor(FontColor color, FontType font)
        {
            // Default is replaced by the font's own DefaultColor before lookup. Example: (Default,
            // TitleLarge) uses _titelLarge's DefaultColor; if that is also Default, GetColor has
            // no case for it and returns _white.
            IFontDefinition fontDefinition = GetFont(font);

            color = color == FontColor.Default ? fontDefinition.DefaultColor : color;

            return GetColor(color);
        }

        public UnityEngine.Color GetColor(FontColor color) =>
            color switch
            {
                FontColor.White => _white,
                FontColor.BoneWhite => _boneWhite,
                FontColor.Sand => _sand,
                FontColor.Limestone => _limestone,
                FontColor.Warmstone => _warmstone,
                FontColor.Granite => _granite,
                FontColor.Gold => _gold,
                FontColor.Forest => _forest,
                FontColor.Essence => _essence,
                FontColor.Energy => _energy,
                FontColor.Red => _red,
                FontColor.Darkness => _darkness,
                FontColor.Highlight => _highlight,
                FontColor.Tutorial => _tutorial,
                FontColor.SoftRed => _softRed,
                FontColor.Clay => _clay,
                FontColor.StatsRed => _statsRed,
                FontColor.StatsGreen => _statsGreen,
                _ => _white
            };

        public FontManifestSize GetSize() => _size;

        internal static bool LargeMode
        {
            get => _largeMode;

            set
            {
                // Setting the same value does nothing, so handlers run only on an actual change.
                if (_largeMode != value)
                {
                    _largeMode = value;

                    // Runs after the field is updated, so Load inside InvokeManifestChanged
                    // already returns the manifest for the new mode.
                    InvokeManifestChanged();
                }
            }
        }
        private static bool _largeMode;

        public static IFontManifest Load()
        {
            // Both assets load together on the first call, from Resources entries named
            // FontManifest and FontManifestBig, and later calls reuse them.
            if (_instance == null)
            {
                _instance = Resources.Load<FontManifest>(nameof(FontManifest));
                _largeInstance = Resources.Load<FontManifest>(nameof(FontManifest) + "Big");
            }

            // Outside play mode, such as in the editor, the normal manifest is returned even when
            // large mode is set.
            return _largeMode && Application.isPlaying ? _largeInstance : _instance;
        }

        /// <summary>
        ///     Registers the specified handler with the change handler list.
        /// </summary>
        /// <param name="handler"> The handler to register. </param>
        /// <param name="invokeDirectly">
        ///     If set to <c>true</c> the <paramref name="handler" /> will
        ///     directly be invoked once.
        /// </param>
        /// <exception cref="ArgumentNullException"> Specified handler is null. </exception>
        /// <exception cref="ArgumentException"> Specified handler has been already registered. </exception>
        public static void RegisterManifestChangeHandler(IFontManifestChangeHandler handler, bool invokeDirectly = false)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            if (_changeHandlers.Contains(handler))
            {
                throw new ArgumentException(string.Format("{0} was already registered.", handler), "handler");
            }
            // Contains has already rejected this handler if it was present, so each handler is in
            // the list at most once and is notified once per change.
            _changeHandlers.Add(handler);

            // Lets a new handler apply the current manifest at once instead of waiting for the
            // next change.
            if (invokeDirectly)
            {
                handler.OnFontManifestChanged(Load());
            }
        }

        /// <summary>
        ///     Attempts to unregister the specified handler.
        /// </summary>
        /// <param name="handler"> The handler to unregister. </param>
        /// <returns> <c>true</c> if handler was unregistered, <c>false</c> otherwise. </returns>
        /// <exception cref="ArgumentNullException"> Specified handler is null. </exception>
        public static bool TryUnregisterManifestChangeHandler(IFontManifestChangeHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            // Returns false, without throwing, when the handler was never registered.
            return _changeHandlers.Remove(handler);
        }

        private static void InvokeManifestChanged()
        {
            // Fetched once so that every handler in this pass gets the same manifest.
            IFontManifest fontManifest = Load();

            // Iterates backwards and finds the handler again so handlers may unregister themselves,
            // or others, during the callback without skipping or repeating entries.
            for (int i = _changeHandlers.Count - 1; i >= 0; i--)
            {
                IFontManifestChangeHandler handler = _changeHandlers[i];
                handler.OnFontManifestChanged(fontManifest);
                // Example with [A, B, C]: C runs at i = 2; if C unregisters itself, IndexOf gives
                // -1 and i becomes min(2, 2) = 2, so the decrement moves to B at 1; if A was
                // removed instead, C is found at 1 and the next step visits B at 0.
                int index = _changeHandlers.IndexOf(handler);
                i = index >= 0 ? index : Mathf.Min(i, _changeHandlers.Count);
            }
        }
    }
}
