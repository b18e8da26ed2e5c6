/*
 * Contract for a pooled UI text element. Text is set whole, set from a StringBuilder, or built up
 * with append calls for links, tooltips, stats, new lines and spacing. Properties control font,
 * alignment, wrapping, overflow and sizing.
 */
using Fennelia.ZenjectExtensions;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common.Localization;
using System;
using System.Text;
using UnityEngine;
using IPoolable = SongsOfConquest.Client.UI.IPoolable;

namespace SongsOfConquest.Client
{
    /// <summary>
    /// Overflow and VerticalAlignment use powers of two from 8, like HorizontalAlignment, and
    /// neither is marked Flags.
    /// </summary>
    public enum Overflow
    {
        Overflow = 8,
        Truncate = 16,
        Ellipsis = 32
    }

    public enum VerticalAlignment
    {
        Top = 8,
        Middle = 16,
        Bottom = 32
    }

    /// <summary>
    /// IPoolable here resolves through the alias to SongsOfConquest.Client.UI.IPoolable, not the
    /// Fennelia.ZenjectExtensions one that is also imported.
    /// </summary>
    public interface IUITextMesh : IPoolable, IUITransform
    {
        Action<string> OnLinkClicked { get; set; }
        string Text { get; set; }

        /// <summary>
        /// A object containing the text which is internally built using links.
        /// </summary>
        void SetText(StringBuilder stringBuilder);

        FontColor FontColor { get; set; }

        /// <summary>
        /// UI.FontStyle is qualified because the UnityEngine import also brings in a FontStyle
        /// type.
        /// </summary>
        UI.FontStyle FontStyle { get; set; }

        void ClearText();

        void AppendText(string text);

        void AppendTextWithLink(string text, string linkId);

        void AppendTextWithTooltip(string text, string linkId, TooltipDescription tooltip);
        
        void AppendNewLine();

        void AppendStats(string text, object stats);

        void AppendVerticalSpacing();

        FontType FontType { get; set; }

        HorizontalAlignment HorizontalAlignment { get; set; }

        VerticalAlignment VerticalAlignment { get; set; }

        bool WordWrapping { get; set; }

        Overflow Overflow { get; set; }

        bool Autosize { get; set; }

        bool RaycastTarget { get; set; }

        Bounds TextBounds { get; }

        void SetTooltip(string linkId, TooltipDescription tooltip);

        /// <summary>
        /// Both flags default to false, so a bare call requests the plain update.
        /// </summary>
        void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false);
    }
}
