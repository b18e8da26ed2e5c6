/*
 * Extends TextMeshPro UI text so that stored text passes through a custom tag expansion before it
 * is displayed. Raw text is kept in a per-instance builder. Each UpdateText copies it into a
 * shared static builder, expands colour, icon, input-glyph and font-name tags using the current
 * font definition and input manager, then hands the result to TextMeshPro. Font, size, spacing and
 * material come from a font manifest keyed by FontType. They are reapplied when a setter changes,
 * the selected language changes (polled in LateUpdate) or a manifest-change or control-change
 * handler fires. The ITransform and tooltip members delegate to a UITransform component that is
 * found or added lazily, and TMP link ids in the text map to click callbacks and per-link
 * tooltips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using JetBrains.Annotations;
using Fennelia.Utilities;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.InputManagement.Icons;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Common.Details;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.Common.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using Zenject;
using Object = UnityEngine.Object;

namespace SongsOfConquest.Client.UI
{
	/// <summary>
	/// Mesh text that handles all our custom tags and handles fonts.
	/// </summary>
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	[SelectionBase]
	public class UITextMesh :
		TextMeshProUGUI, 
		IUITextMesh,
		IControlChangeHandler,
		IFontManifestChangeHandler,
		IPointerClickHandler,
		ITooltipable
	{
		/// <summary>
		/// Precomputed replacement strings for the {monospace}, {outlined} and {shadowed}
		/// placeholders, rebuilt whenever the font definition is reloaded so ApplyTags does not
		/// format them on every update.
		/// </summary>
		private readonly struct FontStringData
		{
			public readonly string Monospacing;

			public readonly string FontNameOutlined;
			public readonly string FontNameShadowed;

			public FontStringData(IFontDefinition fontDefinition)
			{
				// Clears every field first, so the outlined and shadowed names stay null when the
				// definition's font is not a TMP_FontAsset; ApplyTags checks that null to leave
				// those placeholders untouched.
				this = default;
				Monospacing = fontDefinition.Monospacing.ToString();

				// The second test uses Unity's overloaded equality, so a destroyed font asset is
				// treated like a missing one.
				if (fontDefinition.Font is TMP_FontAsset tmpFont && tmpFont != null)
				{
					// A font asset named Body gives BodyOutlined and BodyShadowed.
					FontNameOutlined = tmpFont.name + "Outlined";
					FontNameShadowed = tmpFont.name + "Shadowed";
				}
			}
		}

		[FormerlySerializedAs("_fontSize")]
		[SerializeField]
		private FontType _fontType = FontType.LabelMedium;

		[SerializeField]
		private FontStyle _fontStyle;

		[SerializeField]
		private HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Left;

		[SerializeField]
		private VerticalAlignment _verticalAlignment = VerticalAlignment.Top;

		[SerializeField]
		private Overflow _overflow = Overflow.Overflow;

		[SerializeField]
		private bool _autoSize;

		[SerializeField]
		private bool _forceAutoSize;

		[Tooltip("Overrides the default font spacing in the Font Manifest.")]
		[SerializeField]
		private Optional<float> _overrideFontSpacing;

		[SerializeField]
		private FontColor _fontColor;
		
		[SerializeField]
		private InputIcon _inputIcon;

		[SerializeField]
		private bool _disableTags;

		/// <summary>
		/// Scratch builder shared by every instance; UpdateText clears and refills it each call, so
		/// its contents belong only to the most recent call.
		/// </summary>
		private static readonly StringBuilder FINALIZATION_BUILDER = new StringBuilder();

		/// <summary>
		/// Raw text as set by callers, before tag expansion; expansion only ever writes into the
		/// scratch builder, so each UpdateText starts again from this unexpanded text.
		/// </summary>
		private StringBuilder _stringBuilder = new StringBuilder();

		private FontStringData _cachedFontStringData;

		/// <summary>
		/// Reused for every link tooltip returned by GetDetails, so each call overwrites the values
		/// returned by the previous one.
		/// </summary>
		private PlainTextDetails _details;

		/// <summary>
		/// Language the current font settings were built for; LateUpdate compares against it to
		/// detect a language switch.
		/// </summary>
		private SystemLanguage _latestLanguage;

		/// <summary>
		/// Manifest the current font settings came from; OnEnable compares against it to catch a
		/// manifest swapped while no handler was registered.
		/// </summary>
		private IFontManifest _latestFontManifest;
		
		private UITransform _transformComponent;

		private Canvas _canvas;

		/// <summary>
		/// Tooltips keyed by TMP link id; ClearText and the Text setter leave these entries in
		/// place.
		/// </summary>
		private Dictionary<string, TooltipDescription> _tooltips = new ();
		
		/// <summary>
		/// Invoked by OnPointerClick with the id of the clicked link.
		/// </summary>
		public Action<string> OnLinkClicked { get; set; }
		
		/// <summary>
		/// Finds the UITransform on first use and adds one if absent, so the delegating members
		/// below work on objects set up without it; the first access can therefore add a component.
		/// </summary>
		private UITransform Transform
		{
			get
			{
				if (_transformComponent == null)
				{
					_transformComponent = GetComponent<UITransform>();
					if (_transformComponent == null)
					{
						_transformComponent = gameObject.AddComponent<UITransform>();
					}
				}

				return _transformComponent;
			}
		}

		public Vector2 SizeDelta
		{
			get => Transform.GetComponent<RectTransform>().sizeDelta;
			set => Transform.GetComponent<RectTransform>().sizeDelta = value;
		}
		
		public bool Active
		{
			get => gameObject.activeSelf;
			set => gameObject.SetActive(value);
		}

		public Bounds TextBounds => textBounds;

		/// <summary>
		/// Routes TextMeshPro's own text property through Text, so code that assigns text still
		/// gets the raw-text storage and tag expansion.
		/// </summary>
		[Obsolete("Use UITextMesh.Text instead.")]
		public override string text
		{
			get => Text;
			set => Text = value;
		}

		public string Text
		{
			get => base.text;
			set
			{
				// Stops any typewriter reveal first, otherwise the running coroutine would keep
				// limiting visible characters on the new text.
				AbortWriteText();

				_stringBuilder.Length = 0;
				_stringBuilder.Append(value);

				UpdateText();
			}
		}

		/// <summary>
		/// Alternative to using the Text property, which creates strings every call.
		/// </summary>
		/// <param name="stringBuilder"></param>
		public void SetText(StringBuilder stringBuilder)
		{
			AbortWriteText();

			CopyStringBuilder(stringBuilder, _stringBuilder);

			UpdateText();
		}

		/// <summary>
		/// Grows to the longest text copied so far and is never shrunk; shared by all instances.
		/// </summary>
		private static char[] COPY_BUFFER;

		public FontColor FontColor
		{
			get => _fontColor;
			set
			{
				_fontColor = value;
				UpdateFontColor();
			}
		}

		public bool DisableTags
		{
			get => _disableTags;
			set => _disableTags = value;
		}

		private static bool InPlayMode => true;

		/// <summary>
		/// The serialized m_text is copied into the raw builder before base.Awake so it becomes the
		/// source for tag expansion.
		/// </summary>
		protected override void Awake()
		{
			if (InPlayMode && !string.IsNullOrEmpty(m_text))
			{
				_stringBuilder.Length = 0;
				_stringBuilder.Append(m_text);
			}

			base.Awake();

			IFontDefinition font = GetFontDefinition(out IFontManifest manifest);

			this.font = font.Font as TMP_FontAsset;
			fontSize = font.Size;
			characterSpacing = font.CharacterSpacing;
			// A set override wins; otherwise the manifest's line spacing is used.
			lineSpacing = _overrideFontSpacing.AsNullable() ?? font.LineSpacing;
			fontSharedMaterial = font.GetFontMaterial(_fontStyle);

			_latestFontManifest = manifest;
			_cachedFontStringData = new FontStringData(font);
			_latestLanguage = GlobalLocalizationVariables.SelectedLanguage;

			// Must follow the fontSize assignment because UpdateAutoSize derives its size range
			// from fontSize; UpdateText comes last so tags use the freshly cached font strings.
			UpdateAutoSize();
			UpdateText();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			if (InPlayMode)
			{
				// Registers for input-device changes so gamepad and action tags can be
				// re-expanded.
				InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(this);

				FontManifest.RegisterManifestChangeHandler(this);

				//NOTE: This is because the manifest can be changed at the same time.
				if (FontManifest.Load() != _latestFontManifest)
				{
					UpdateFont();
				}
			}
		}

		protected override void OnDisable()
		{
			if (InPlayMode)
			{
				InputManagerStaticAccessUnsafe.TryUnregisterControlChangeHandler(this);
				// Unregistered while disabled; OnEnable compensates for manifest changes missed in
				// that time.
				FontManifest.TryUnregisterManifestChangeHandler(this);
			}

			base.OnDisable();
		}

		private void UpdateText()
		{
			if (!InPlayMode)
			{
				//NOTE: For some reason can't just assign the stringbuilder, it resets the size to 16.
				base.text = _stringBuilder.ToString();
				return;
			}

			FINALIZATION_BUILDER.Clear();

			// Empty raw text skips expansion, so the forced italic and uppercase wrappers are
			// never added around nothing and TextMeshPro receives an empty builder.
			if (_stringBuilder.Length > 0)
			{
				CopyStringBuilder(_stringBuilder, FINALIZATION_BUILDER);

				if (!_disableTags)
				{
					// Loads the manifest again to get the definition for the current FontType.
					ApplyTags(FINALIZATION_BUILDER, _cachedFontStringData, font, GetFontDefinition(out _));
				}
			}

			base.SetText(FINALIZATION_BUILDER);
		}

		public void ClearText()
		{
			_stringBuilder.Length = 0;
			UpdateText();
		}

		public void AppendText(string text)
		{
			_stringBuilder.Append(text);
			UpdateText();
		}

		/// <summary>
		/// Renders once, through the AppendText call inside AppendNewLine. For "Attack" and 5 it
		/// appends the label with colon passed through Bold(), then " 5", then a newline; a null
		/// stats value appends nothing after the space.
		/// </summary>
		public void AppendStats(string text, [CanBeNull] object stats)
		{
			_stringBuilder.Append((text + ": ").Bold() + " " + stats);
			AppendNewLine();
		}

		public void AppendTextWithLink(string text, string linkId)
		{
			// Wraps the text in a TMP link tag so TryGetLink can later report linkId for clicks
			// and tooltips.
			AppendText("<link=\"" + linkId + "\">" + text + "</link>");
		}

		/// <summary>
		/// Registers the tooltip that GetDetails returns while the pointer is over this link; a
		/// tooltip already stored for the same id is replaced.
		/// </summary>
		public void AppendTextWithTooltip(string text, string linkId, TooltipDescription tooltip)
		{
			AppendTextWithLink(text, linkId);
			SetTooltip(linkId, tooltip);
			UpdateText();
		}

		public void AppendNewLine()
		{
			AppendText("\n");
		}

		public void AppendVerticalSpacing()
		{
			AppendText("<line-height=65%>\n \n</line-height>");
		}

		public FontType FontType
		{
			get => _fontType;
			set
			{
				_fontType = value;
				UpdateFont();
			}
		}

		public FontStyle FontStyle
		{
			get => _fontStyle;
			set
			{
				_fontStyle = value;
				UpdateFont();
			}
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get => _horizontalAlignment;
			set
			{
				_horizontalAlignment = value;
				UpdateAlignment();
			}
		}

		public VerticalAlignment VerticalAlignment
		{
			get => _verticalAlignment;
			set
			{
				_verticalAlignment = value;
				UpdateAlignment();
			}
		}
		
		public bool WordWrapping
		{
			get => enableWordWrapping;
			set => enableWordWrapping = value;
		}

		public Overflow Overflow
		{
			get => _overflow;
			set
			{
				_overflow = value;
				UpdateOverflow();
			}
		}

		public bool Autosize
		{
			get => _autoSize;
			set
			{
				_autoSize = value;
				UpdateAutoSize();
			}
		}

		public bool ForceAutoSize
		{
			get => _forceAutoSize;
			set
			{
				_forceAutoSize = value;
				UpdateAutoSize();
			}
		}

		public bool RaycastTarget
		{
			get => raycastTarget;
			set => raycastTarget = value;
		}

		/// <summary>
		/// Always clears destination first, so an empty source leaves it empty. A 40-character
		/// source with a 32-slot buffer allocates a new 40-slot buffer; a later 20-character copy
		/// reuses it.
		/// </summary>
		private static void CopyStringBuilder(StringBuilder source, StringBuilder destination)
		{
			destination.Clear();

			if (source.Length == 0)
			{
				return;
			}

			if (COPY_BUFFER == null || COPY_BUFFER.Length < source.Length)
			{
				COPY_BUFFER = new char[source.Length];
			}

			source.CopyTo(0, COPY_BUFFER, 0, source.Length);
			destination.Append(COPY_BUFFER, 0, source.Length);
		}

		/// <summary>
		/// Expands tags in place in value. Opening wrappers are inserted at index 0, italic after
		/// uppercase, giving "&lt;i&gt;&lt;uppercase&gt;…". Closers are appended at the end,
		/// uppercase first, giving "…&lt;/uppercase&gt;&lt;/i&gt;", so the pair nests correctly.
		/// </summary>
		private static void ApplyTags(StringBuilder value, in FontStringData fontStringData, TMP_FontAsset font, IFontDefinition fontDef)
		{
			if (fontDef.ForceUpperCase)
			{
				value.Insert(0, "<uppercase>");
			}

			if (fontDef.ForceItalic)
			{
				value.Insert(0, "<i>");
			}

			// Placeholders are plain string replacements, so every occurrence is substituted,
			// including ones inside other tags.
			value = value.Replace("{monospace}", fontStringData.Monospacing);

			if (fontStringData.FontNameOutlined != null)
			{
				value.Replace("{outlined}", fontStringData.FontNameOutlined);
				value.Replace("{shadowed}", fontStringData.FontNameShadowed);
			}

			// Custom colour tags become TMP colour tags from the string cache, and each closer
			// becomes a plain colour closer.
			value.Replace("<positive>", UIStringCache.GetColorTag(ColorUtilities.GameColors.Positive));
			value.Replace("</positive>", "</color>");

			value.Replace("<negative>", UIStringCache.GetColorTag(ColorUtilities.GameColors.Negative));
			value.Replace("</negative>", "</color>");

			value.Replace("<hl>", UIStringCache.GetColorTag(FontColor.Highlight));
			value.Replace("</hl>", "</color>");

			value.Replace("<tut>", UIStringCache.GetColorTag(FontColor.Tutorial));
			value.Replace("</tut>", ")</color>");

			value.Replace("<low>", UIStringCache.GetColorTag(FontColor.Warmstone));
			value.Replace("</low>", "</color>");

			value.Replace("<sand>", UIStringCache.GetColorTag(FontColor.Sand));
			value.Replace("</sand>", "</color>");

			value.Replace("<error>", UIStringCache.GetColorTag(FontColor.SoftRed));
			value.Replace("</error>", "</color>");

			value.Replace("<statRed>", UIStringCache.GetColorTag(FontColor.StatsRed));
			value.Replace("</statRed>", "</color>");

			value.Replace("<statGreen>", UIStringCache.GetColorTag(FontColor.StatsGreen));
			value.Replace("</statGreen>", "</color>");

			value.Replace("<quote>", "\u00bb");
			value.Replace("</quote>", "\u00ab");

			value.Replace("<arcana>", UIStringCache.GetEssenceArcana());
			value.Replace("<chaos>", UIStringCache.GetEssenceChaos());
			value.Replace("<creation>", UIStringCache.GetEssenceCreation());
			value.Replace("<destruction>", UIStringCache.GetEssenceDestruction());
			value.Replace("<order>", UIStringCache.GetEssenceOrder());

			value.Replace("<amber>", UIStringCache.GetResourceIconAmber());
			value.Replace("<celestial>", UIStringCache.GetResourceIconCelestialOre());
			value.Replace("<glimmer>", UIStringCache.GetResourceIconGlimmer());
			value.Replace("<gold>", UIStringCache.GetResourceIconGold());
			value.Replace("<stone>", UIStringCache.GetResourceIconStone());
			value.Replace("<wood>", UIStringCache.GetResourceIconWood());
			value.Replace("<upgrade>", UIStringCache.GetUpgradeBuildingIcon());

			value.Replace("<note>", UIStringCache.GetMusicalNote());

			// Each tag includes its closing bracket, so <lmb> cannot match inside <lmb_confirm>
			// and the replacement order among these does not matter.
			value.Replace("<lmb_confirm>", InputType.LeftMouseClickOrConfirm.GetTagForCurrentInputMode());
			value.Replace("<lmb_select>", InputType.LeftMouseClickOrSelect.GetTagForCurrentInputMode());
			value.Replace("<lmb>", UIStringCache.GetMouseButtonLeft());
			value.Replace("<rmb_confirm>", InputType.RightMouseClickOrCursorConfirm.GetTagForCurrentInputMode());
			value.Replace("<rmb>", UIStringCache.GetMouseButtonRight());

			value.Replace("<checkbox>", UIStringCache.GetCheckboxEmptyIcon());
			value.Replace("<checkbox_complete>", UIStringCache.GetCheckboxCompleteIcon());
			value.Replace("<completed_tick>", UIStringCache.GetCompletedTickIcon());
			value.Replace("<objective_incomplete>", UIStringCache.GetObjectiveIncompleteIcon());
			value.Replace("<objective_complete>", UIStringCache.GetObjectiveCompleteIcon());

			value.Replace("<coop>", UIStringCache.GetCoopIcon());

			IInputManager currentInputManager = InputManagerStaticAccessUnsafe.Current;

			// Without a current input manager, gamepad and action tags remain in the text as
			// written.
			if (currentInputManager != null)
			{
				foreach (GamepadControl control in EnumUtility<GamepadControl>.Values)
				{
					string spriteName = currentInputManager.TryGetControlSpriteName(control);

					// Controls the current device has no sprite for are skipped, leaving their
					// tags unexpanded.
					if (spriteName == null)
					{
						continue;
					}

					string spriteTag = UIStringCache.GetGamepadControlTag(control);
					string spriteTagReplacement = UIStringCache.GetSpriteTag(spriteName);

					value.Replace(spriteTag, spriteTagReplacement);
				}

				foreach (ActionReference action in InputActions.Utils.AllInputActions)
				{
					// Actions with no mapped button keep their tag text.
					if (currentInputManager.TryGetMappedButtonName(action, out string buttonName) == false)
					{
						continue;
					}

					string buttonTag = UIStringCache.GetInputActionTag(action);

					value.Replace(buttonTag, buttonName);
				}
			}

			if (fontDef.ForceUpperCase)
			{
				value.Append("</uppercase>");
			}

			if (fontDef.ForceItalic)
			{
				value.Append("</i>");
			}
		}

		/// <summary>
		/// Refreshes the language snapshot first so LateUpdate stops re-triggering, then reapplies
		/// the same font settings as Awake.
		/// </summary>
		private void UpdateFont()
		{
			_latestLanguage = GlobalLocalizationVariables.SelectedLanguage;
			IFontDefinition font = GetFontDefinition(out IFontManifest manifest);
			_latestFontManifest = manifest;

			this.font = font.Font as TMP_FontAsset;
			fontSize = font.Size;
			characterSpacing = font.CharacterSpacing;
			lineSpacing = _overrideFontSpacing.AsNullable() ?? font.LineSpacing;
			fontSharedMaterial = font.GetFontMaterial(_fontStyle);

			_cachedFontStringData = new FontStringData(font);

			if (!InPlayMode)
			{
				return;
			}

			// Autosize range and text are recomputed after the new fontSize and cached strings are
			// in place.
			UpdateAutoSize();
			UpdateText();

		}

		/// <summary>
		/// Assigning Text aborts any earlier reveal and renders the full text first; the coroutine
		/// then hides it and reveals it progressively.
		/// </summary>
		public void WriteText(string localizedText, float lettersPerSecond = 100f)
		{
			Text = localizedText; // put text in textobject to forse update bounds of textbox in UpdateText()
			StartCoroutine(TypeText(localizedText, lettersPerSecond));
		}

		public void AbortWriteText() 
		{
			StopAllCoroutines();
			// Restores the high visible-character limit that TypeText lowers, so aborted text is
			// shown in full.
			maxVisibleCharacters = 99999;
		}

		/// <summary>
		/// Adds deltaTime × rate to a float counter each step and shows its floor. At 100 letters
		/// per second and 0.02 s steps, two characters appear per step, so 50 characters take 25
		/// steps.
		/// </summary>
		IEnumerator TypeText(string text, float lettersPerSecond)
		{
			maxVisibleCharacters = 0;

			float visibleLetters = 0f;

			while (visibleLetters < text.Length)
			{
				visibleLetters += Time.deltaTime * lettersPerSecond;

				maxVisibleCharacters = Mathf.FloorToInt(visibleLetters);

				yield return new WaitForFixedUpdate();
			}
			maxVisibleCharacters = 99999;
		}

		/// <summary>
		/// Polls the selected language every frame because no change callback is used for it.
		/// </summary>
		private void LateUpdate()
		{
			if (GlobalLocalizationVariables.SelectedLanguage != _latestLanguage)
			{
				UpdateFont();
			}
		}

		/// <summary>
		/// Loads the manifest on every call and returns it through the out parameter alongside the
		/// definition for _fontType.
		/// </summary>
		private IFontDefinition GetFontDefinition(out IFontManifest manifest)
		{
			manifest = FontManifest.Load();
			return manifest.GetFont(_fontType);
		}

		private void UpdateAlignment()
		{
			alignment = GetAlignment();
		}

		private void UpdateOverflow()
		{
			switch (_overflow)
			{
				case Overflow.Overflow:
					overflowMode = TextOverflowModes.Overflow;
					break;
				
				case Overflow.Truncate:
					overflowMode = TextOverflowModes.Truncate;
					break;
				
				case Overflow.Ellipsis:
					overflowMode = TextOverflowModes.Ellipsis;
					break;
			}
		}

		//NOTE: This is because some languages look bad when auto-sized - japanese for example)
		private void UpdateAutoSize()
		{
			GetFontDefinition(out IFontManifest manifest);

			// Autosizing is on only when requested and the manifest allows it or it is forced.
			// With fontSize 24 enabled the range is 6 to 24; disabled it is 24 to 24.
			m_enableAutoSizing = _autoSize && (!manifest.DisableAutoSize || _forceAutoSize);
			fontSizeMax = fontSize;
			fontSizeMin = m_enableAutoSizing ? fontSize / 4 : fontSize;
		}

		private void UpdateFontColor()
		{
			// Colour is applied only when FontColor is set; changing FontType or the manifest does
			// not reapply it.
			color = FontManifest.Load().GetFontColor(_fontColor, _fontType);
		}

		/// <summary>
		/// Combines the two enums into one TMP option. Middle with Right gives Right, and Bottom
		/// with Center gives Bottom. Left or any unlisted horizontal value takes the left variant,
		/// and an unlisted vertical value gives TopLeft.
		/// </summary>
		private TextAlignmentOptions GetAlignment()
		{
			switch (_verticalAlignment)
			{
				case VerticalAlignment.Top:
					switch (_horizontalAlignment)
					{
						case HorizontalAlignment.Center: return TextAlignmentOptions.Top;
						case HorizontalAlignment.Right: return TextAlignmentOptions.TopRight;
						case HorizontalAlignment.Justify: return TextAlignmentOptions.TopJustified;
						case HorizontalAlignment.Flush: return TextAlignmentOptions.TopFlush;
						default: return TextAlignmentOptions.TopLeft;
					}

				case VerticalAlignment.Middle:
					switch (_horizontalAlignment)
					{
						case HorizontalAlignment.Center: return TextAlignmentOptions.Center;
						case HorizontalAlignment.Right: return TextAlignmentOptions.Right;
						case HorizontalAlignment.Justify: return TextAlignmentOptions.Justified;
						case HorizontalAlignment.Flush: return TextAlignmentOptions.Flush;
						default: return TextAlignmentOptions.Left;
					}

				case VerticalAlignment.Bottom:
					switch (_horizontalAlignment)
					{
						case HorizontalAlignment.Center: return TextAlignmentOptions.Bottom;
						case HorizontalAlignment.Right: return TextAlignmentOptions.BottomRight;
						case HorizontalAlignment.Justify: return TextAlignmentOptions.BottomJustified;
						case HorizontalAlignment.Flush: return TextAlignmentOptions.BottomFlush;
						default: return TextAlignmentOptions.BottomLeft;
					}

				default: return TextAlignmentOptions.TopLeft;
			}
		}

        public void SetTooltip(string linkId, TooltipDescription tooltip)
        {
			// Overwrites an existing tooltip for the same id instead of throwing from Add.
			if (_tooltips.ContainsKey(linkId))
			{
				_tooltips[linkId] = tooltip;
				return;
			}

			_tooltips.Add(linkId, tooltip);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
			// An empty id means no link was under the pointer, so nothing is invoked.
			string linkId = TryGetLink(eventData.position);
			if (!string.IsNullOrEmpty(linkId))
			{
				OnLinkClicked.SafeInvoke(linkId);
			}
        }

        public Canvas GetCanvas()
        {
			// Caches the first Canvas found in the parents; it is looked up again while none has
			// been found.
			if (_canvas == null)
			{
				_canvas = transform.GetComponentInParent<Canvas>();
			}

			return _canvas;
        }

		public bool IsPointerInsideRect()
		{
			return Transform.IsPointerInsideRect();
		}

		private string TryGetLink(Vector2 mousePosition)
        {
			// Depends on GetCanvas finding a Canvas, since its world camera is needed to map the
			// screen position; -1 means no link was hit.
			int tmpIntersectLinkIndex = TMP_TextUtilities.FindIntersectingLink(this, mousePosition, GetCanvas().worldCamera);

			if (tmpIntersectLinkIndex != -1)
			{
				return textInfo.linkInfo[tmpIntersectLinkIndex].GetLinkID();
			}

			// Returns an empty string, never null, when nothing is hit; callers test with
			// IsNullOrEmpty.
			return string.Empty;
		}

        public void MakeLastSibling()
        {
			transform.SetAsLastSibling();
        }

        public void MakeFirstSibling()
        {
			transform.SetAsFirstSibling();
        }

		public Vector2 LocalPosition
		{
			get => (transform as RectTransform).anchoredPosition;
			set => (transform as RectTransform).anchoredPosition = value;
		}

		/// <summary>
		/// A link with a registered tooltip takes precedence; otherwise the details come from the
		/// UITransform for the whole element.
		/// </summary>
		public IDetails GetDetails(Vector2 mousePosition)
		{
			string linkId = TryGetLink(mousePosition);
			if (!string.IsNullOrEmpty(linkId))
			{
				if (_tooltips.ContainsKey(linkId))
				{
					TooltipDescription tooltip = _tooltips[linkId];

					_details.Title = tooltip.Header;
					_details.TitleKey = tooltip.HeaderKey;
					_details.Text = tooltip.Text;
					_details.TextKey = tooltip.TextKey;

					return _details;
				}
			}

			return Transform.GetDetails(mousePosition);
		}

		//Not used for anything right now
        public IDetails[] GetAllSecondaryDetails(Vector2 mousePosition)
        {
			return null;
        }

		public void OnToolTipShown()
		{
		}

		public void OnToolTipHidden()
		{
		}

		void IControlChangeHandler.OnControlsChanged(IInputManager inputManager)
		{
			// Re-expands the text so gamepad sprites and button names match the newly active
			// device.
			UpdateText();
		}

		void IFontManifestChangeHandler.OnFontManifestChanged(IFontManifest newManifest)
		{
			UpdateFont();
		}

		/// <summary>
		/// These members forward to the lazily obtained UITransform, so using any of them may add
		/// that component.
		/// </summary>
		public Action<IUITransform> OnTooltipShownEvent { get => Transform.OnTooltipShownEvent; set => Transform.OnTooltipShownEvent = value; }
		public Action<IUITransform> OnTooltipHiddenEvent { get => Transform.OnTooltipHiddenEvent; set => Transform.OnTooltipHiddenEvent = value; }
		public Action<IUITransform> OnDragged { get => Transform.OnDragged; set => Transform.OnDragged = value; }
		public Action<IUITransform> OnDropped { get => Transform.OnDropped; set => Transform.OnDropped = value; }
		public Action OnDraggedOutside { get => Transform.OnDraggedOutside; set => Transform.OnDraggedOutside = value; }
		public Action<Vector2> OnDraggedInside { get => Transform.OnDraggedInside; set => Transform.OnDraggedInside = value; }
		public Action<Vector2> OnClickedInside { get => Transform.OnClickedInside; set => Transform.OnClickedInside = value; }
		public Action OnClickedOutside { get => Transform.OnClickedOutside; set => Transform.OnClickedOutside = value; }
		public bool DraggingEnabled { get => Transform.DraggingEnabled; set => Transform.DraggingEnabled = value; }
		public float Alpha { get => Transform.Alpha; set => Transform.Alpha = value; }
		public IUITransform Parent { get => Transform.Parent; set => Transform.Parent = value; }
		public TooltipDescription Tooltip { get => Transform.Tooltip; set => Transform.Tooltip = value; }
		public Action OnWasDestroyed { get => Transform.OnWasDestroyed; set => Transform.OnWasDestroyed = value; }
		public Action<Vector2Int> OnTransformClicked { get => Transform.OnTransformClicked; set => Transform.OnTransformClicked = value; }
		public string Name { get => Transform.Name; set => Transform.Name = value; }
		/// <summary>
		/// The explicit interface version uses UITransform's Vector3 position, while the public
		/// Vector2 LocalPosition above reads the RectTransform's anchoredPosition.
		/// </summary>
		Vector3 ITransform.LocalPosition { get => Transform.LocalPosition; set => Transform.LocalPosition = value; }
		public Vector3 Position { get => Transform.Position; set => Transform.Position = value; }
		Vector3 ITransform.Size { get => Transform.Size; set => Transform.Size = value; }
		public Vector3 Scale { get => Transform.Scale; set => Transform.Scale = value; }
		public Quaternion Rotation { get => Transform.Rotation; set => Transform.Rotation = value; }
		public Quaternion LocalRotation { get => Transform.LocalRotation; set => Transform.LocalRotation = value; }
		public Vector3 Forward => Transform.Forward;
		public int ChildCount => Transform.ChildCount;
		ITransform ITransform.Parent { get => Transform.Parent; set => Transform.Parent = (IUITransform)value; }
		T ITransform.GetComponent<T>() => GetComponent<T>();
		T ITransform.GetComponentInChildren<T>() => GetComponentInChildren<T>();
		public Vector2 AnchorMin { get => Transform.AnchorMin; set => Transform.AnchorMin = value; }
		public Vector2 AnchorMax { get => Transform.AnchorMax; set => Transform.AnchorMax = value; }
		public Vector2 OffsetMin { get => Transform.OffsetMin; set => Transform.OffsetMin = value; }
		public Vector2 OffsetMax { get => Transform.OffsetMax; set => Transform.OffsetMax = value; }
		public Vector2 Pivot { get => Transform.Pivot; set => Transform.Pivot = value; }
		public Vector2 AnchoredPosition { get => Transform.AnchoredPosition; set => Transform.AnchoredPosition = value; }
		public Rect Rectangle => Transform.Rectangle;
		public void Destroy() => Transform.Destroy();
		public void DestroyAllChildren(bool onlyDestroyActive = false) => Transform.DestroyAllChildren(onlyDestroyActive);
		public void Recolor(ColorCollection collection, bool includeChildren = true) => Transform.Recolor(collection, includeChildren);
		public void Recolor(Color primary, Color secondary, Color tertiary, bool includeChildren = true) => Transform.Recolor(primary, secondary, tertiary, includeChildren);
		/// <summary>
		/// Through the ITransform interface the sibling calls go via UITransform, while the public
		/// methods above move the transform directly.
		/// </summary>
		void ITransform.MakeLastSibling() => Transform.MakeLastSibling();
		void ITransform.MakeFirstSibling() => Transform.MakeFirstSibling();
		public void SetSiblingIndex(int index) => Transform.SetSiblingIndex(index);
		public ITransform Instantiate(ITransform parent = null) => Transform.Instantiate(parent);
		public Transform MonoTransform => transform;
		public void RebuildLayout() => Transform.RebuildLayout();
		public void SetTooltip(string header, string text) => Transform.SetTooltip(header, text);
		public void SetTooltip(string text) => Transform.SetTooltip(text);
		public void SetDetails(IDetails details) => Transform.SetDetails(details);
		public void ClampToScreen() => Transform.ClampToScreen();
		public void SetInputIcon(ActionReference? inputActionId)
		{
			// Does nothing when no InputIcon is assigned in the inspector.
			if (_inputIcon != null)
			{
				//NOTE: There's no text at all, because we just have a reference to the action and will automatically update icon all the time.
				_inputIcon.SetInputAction(inputActionId);
			}
		}
	}


	/// <summary>
	/// Zenject placeholder factory used to create IUITextMesh instances through the container.
	/// </summary>
	public class UITextMeshFactory : PlaceholderFactory<IUITextMesh>
	{
	}
}
