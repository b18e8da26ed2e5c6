/*
 * One renderable layer of an animated sprite: sorting order, sprite, material, sorting layer and
 * offset, color, alpha and visibility. Material, sorting layer, sorting offset, color and alpha
 * each come as a Set and Reset pair, and TrySetMaterial returns a bool where the other setters
 * return nothing.
 */
#region

using UnityEngine;

#endregion

namespace SongsOfConquest.Client.View.Sprites
{
    public interface ISpriteLayer
    {
        int SortingOrder { get; set; }

        void SetSprite(
            Sprite sprite);

        bool TrySetMaterial(
            Material material);

        void ResetMaterial();

        void SetSortingLayer(
            string sortingLayerName);

        void ResetSortingLayer();

        void SetSortingOffset(
            int offset);

        void ResetSortingOffset();

        void SetColor(
            Color color);

        void ResetColor();

        Color GetColor();

        void SetAlpha(
            float alpha);

        void ResetAlpha();

        float GetAlpha();

        bool Visible{ get; set; }

        Transform GetTransform();

        void Destroy();
        float PixelsPerUnit { get; }
    }
}
