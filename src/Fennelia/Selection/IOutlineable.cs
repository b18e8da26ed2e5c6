/*
 * Contract for objects that can be outlined in a colour or cleared, with settable callbacks for
 * each change.
 */
using System;
using UnityEngine;

namespace Fennelia.Selection
{
    public interface IOutlineable
    {
        Action<Color> OnSetOutline { get; set; }

        Action OnClearedOutline { get; set; }

        void SetOutline(Color color);

        void ClearOutline();
    }
}
