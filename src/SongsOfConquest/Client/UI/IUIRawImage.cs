/*
 * A UI transform that shows a Texture rather than a Sprite.
 */
#region

using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIRawImage : IUITransform
    {
        Texture Texture { get; set; }
    }
}
