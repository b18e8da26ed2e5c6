namespace SongsOfConquest.Client.View.Sprites
{
    using UnityEngine;

    /// <summary>
    /// There is a shader setup to render an outline around this sprite, simply set the size, spritecolor and outlinecolor to create an highlight on the sprite
    /// </summary>
    public static class SpriteHighlight
    {
        public static void SetHighlightMaterial(Renderer renderer, int size, Color spriteColor, Color outlineColor)
        {
            // A null renderer is ignored without an error.
            if (renderer != null)
            {
                MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
                renderer.GetPropertyBlock(propBlock);
                propBlock.SetColor("_SpriteColor", spriteColor);
                propBlock.SetColor("_OutlineColor", outlineColor);
                // The size is passed to the shader as a float outline offset.
                propBlock.SetFloat("_OutlineOffSet", size);
                renderer.SetPropertyBlock(propBlock);
            }
        }
    }
}
