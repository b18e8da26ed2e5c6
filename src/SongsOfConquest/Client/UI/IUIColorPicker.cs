/*
 * A color picker holding a Color plus hue, saturation and value, reporting changes through
 * onChanged; owners release it through IDisposable.
 */
#region

using System;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIColorPicker : IDisposable
    {
        Action<Color> onChanged { get; set; }
        Color color { get; set; }
        float hue { get; set; }
        float saturation { get; set; }
        float value { get; set; }
    }
}
