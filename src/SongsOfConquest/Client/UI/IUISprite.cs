/*
 * A sprite that extends ITransform rather than IUITransform, with a settable sprite and tint.
 */
#region

using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUISprite : ITransform
    {
        Sprite Sprite { get; set; }
        Color SpriteColor { get; set; }
    }
}
