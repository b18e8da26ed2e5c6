/*
 * An image on a UI transform whose sprite, material, tint, fill amount and aspect preservation can
 * be changed, plus a SetNativeSize call.
 */
#region

using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIImage : IUITransform
    {
        Sprite Sprite { get; set; }
        Material Material { get; set; }
        Color SpriteColor { get; set; }
        float FillAmount { get; set; }
        bool PreserveAspect { get; set; }
        void SetNativeSize();
    }
}
