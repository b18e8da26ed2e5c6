/*
 * Defines the tooltip payload contract and two plain-text payloads, plus InputType, a value
 * pairing an optional mouse button with an optional input action. A payload's Draw receives a
 * drawer and a localization handler and appends its lines in a fixed order. The two text structs
 * differ only in that the hotkey variant adds a hotkey to the end of its body lines. InputType
 * picks the tag shown for an input: the mouse tag in keyboard-and-mouse mode when a button is set,
 * else the action's tag, else null.
 */
using System;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common.Details;
using SongsOfConquest.Common.Localization;
using UnityEngine;
using HorizontalAlignment = SongsOfConquest.Client.HorizontalAlignment;
using VerticalAlignment = SongsOfConquest.Client.VerticalAlignment;
using InputManagement = SongsOfConquest.Client.InputManagement;

namespace SongsOfConquest.Common.Details
{
    public interface IDetails
    {
        DetailsFrame Frame { get; }
        bool IsSecondary { get; set; }
        void Draw(IDetailsDrawer drawer, ILocalizationHandler loc);
        /// <summary>
        /// Default members let implementers skip expanded content and side panels:
        /// HasExpandedContent reports false and SetUseSidePanels does nothing unless an implementer
        /// supplies its own.
        /// </summary>
        bool HasExpandedContent => false;
        void SetUseSidePanels(bool useSidePanels) {}
    }
    
    public struct PlainTextDetails : IDetails
    {
        public string TitleKey;
        public string TextKey;
        public string Title;
        public string Text;


        public DetailsFrame Frame => DetailsFrame.Small;
        private bool _isSecondary;
        public bool IsSecondary 
        {
            get => _isSecondary;
            set => _isSecondary = value;
        }
        
        /// <summary>
        /// Appends up to four lines in fixed order, skipping null or empty fields: localized title
        /// key, localized text key, Title, then Text. Titles use Limestone and bodies White; Title
        /// is still passed through GetText while Text is added as given.
        /// </summary>
        public void Draw(IDetailsDrawer drawer, ILocalizationHandler loc)
        {
            if (!string.IsNullOrEmpty(TitleKey))
            {
                drawer.AddText(loc.GetText(TitleKey), FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.Limestone);
            }
            if (!string.IsNullOrEmpty(TextKey))
            {
                drawer.AddText(loc.GetText(TextKey), FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.White);
            }
            
            if (!string.IsNullOrEmpty(Title))
            {
                drawer.AddText(loc.GetText(Title), FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.Limestone);
            }
            if (!string.IsNullOrEmpty(Text))
            {
                drawer.AddText(Text, FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.White);
            }
        }
    }

    public struct PlayTextWithHotkeyDetails : IDetails
    {
        public string TitleKey;
        public string TextKey;
        public string Title;
        public string Text;
        public string Hotkey;


        public DetailsFrame Frame => DetailsFrame.Small;
        private bool _isSecondary;
        public bool IsSecondary
        {
            get => _isSecondary;
            set => _isSecondary = value;
        }

        public void Draw(IDetailsDrawer drawer, ILocalizationHandler loc)
        {
            // The space is added only when a hotkey exists, so Text "Open" with Hotkey "M" draws
            // "Open M", and with no hotkey just "Open"; title lines never get the suffix.
            string hotkey;
            if (String.IsNullOrEmpty(Hotkey))
            {
                hotkey = "";
            }
            else
            {
                hotkey = " " + Hotkey;
            }
            
            if (!string.IsNullOrEmpty(TitleKey))
            {
                drawer.AddText(loc.GetText(TitleKey), FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.Limestone);
            }
            if (!string.IsNullOrEmpty(TextKey))
            {
                drawer.AddText(loc.GetText(TextKey) + hotkey, FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.White);
            }
            
            if (!string.IsNullOrEmpty(Title))
            {
                drawer.AddText(loc.GetText(Title), FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.Limestone);
            }
            if (!string.IsNullOrEmpty(Text))
            {
                drawer.AddText(Text + hotkey, FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.White);
            }
        }
    }
    
    public readonly struct InputType : IEquatable<InputType>
    {
        /// <summary>
        /// NoInput is the default value with neither a button nor an action, so every tag lookup on
        /// it returns null.
        /// </summary>
        public static readonly InputType NoInput = new InputType();
        public static readonly InputType LeftMouseClick = new InputType(InputManagement.MouseButton.Left, null);
        public static readonly InputType LeftMouseClickOrConfirm = new InputType(InputManagement.MouseButton.Left, InputActions.UI.Confirm);
        public static readonly InputType LeftMouseClickOrSelect = new InputType(InputManagement.MouseButton.Left, InputActions.Gamepad.CursorSelect);
        public static readonly InputType RightMouseClick = new InputType(InputManagement.MouseButton.Right, null);
        public static readonly InputType RightMouseClickOrCursorConfirm = new InputType(InputManagement.MouseButton.Right, InputActions.Gamepad.CursorConfirm);

        private readonly InputManagement.MouseButton? _mouseButton;
        public InputManagement.MouseButton? MouseButton => _mouseButton;

        private readonly InputManagement.ActionReference? _action;
        public InputManagement.ActionReference? Action => _action;

        /// <summary>
        /// Action-only inputs leave the mouse button null, so GetTagForInputMode always falls
        /// through to the action tag.
        /// </summary>
        public InputType(InputManagement.ActionReference action) : this(null, action) {}
        public InputType(InputManagement.MouseButton mouseButton, InputManagement.ActionReference action) : this((InputManagement.MouseButton?)mouseButton, action) {}
        private InputType(InputManagement.MouseButton? mouseButton, InputManagement.ActionReference? action)
        {
            _mouseButton = mouseButton;
            _action = action;
        }

        public string GetTagForCurrentInputMode()
        {
            // Returns null when no input manager is current, the same result as an input with
            // nothing bound.
            var inputManager = InputManagement.InputManagerStaticAccessUnsafe.Current;
            if (inputManager == null)
            {
                return null;
            }
            
            return GetTagForInputMode(inputManager.CurrentInputMode);
        }

        /// <summary>
        /// Example: LeftMouseClickOrConfirm yields "&lt;lmb&gt;" in KeyboardMouse mode and the
        /// Confirm action's tag in any other mode; RightMouseClick yields null outside
        /// KeyboardMouse since it has no action.
        /// </summary>
        public string GetTagForInputMode(InputManagement.InputMode inputMode)
        {
            if (inputMode == InputManagement.InputMode.KeyboardMouse && _mouseButton != null)
            {
                // Any button value besides Left, Right and Middle throws rather than returning a
                // tag.
                return _mouseButton.Value switch
                {
                    InputManagement.MouseButton.Left => "<lmb>",
                    InputManagement.MouseButton.Right => "<rmb>",
                    InputManagement.MouseButton.Middle => "<mmb>",
                    _ => throw new ArgumentOutOfRangeException()
                };
            }

            if (_action != null)
            {
                return UIStringCache.GetInputActionTag(_action.Value);
            }

            return null;
        }

        
        /// <summary>
        /// Parameters are passed by readonly reference, avoiding a copy of the struct per
        /// comparison.
        /// </summary>
        public static bool operator ==(in InputType lhs, in InputType rhs) { return lhs.Equals(rhs); }
        public static bool operator !=(in InputType lhs, in InputType rhs) { return !lhs.Equals(rhs); }
        public override int GetHashCode() {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing in a checked
            // context.
            unchecked {
                return (_mouseButton.GetHashCode() * 397) ^ _action.GetHashCode();
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is InputType other)
            {
                return Equals(other);
            }

            return false;
        }

        public bool Equals(InputType inputType)
        {
            // Two inputs are equal only when both the button and the action match, including both
            // being null.
            return _mouseButton == inputType._mouseButton &&
                   Equals(_action, inputType._action);
        }
    }
}
