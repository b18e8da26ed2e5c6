/*
 * Specialises SpriteAnimatorBase for SpriteRenderer. Each layer wraps its renderer in a
 * SpriteRendererLayer. Recolorable layer definitions also get a TeamColorNode on that layer's
 * object, unless one is already present.
 */
using SongsOfConquest.Client.MapEntities;
using SongsOfConquest.Client.View.Sprites;
using UnityEngine;

namespace SongsOfConquest.Client.View.Animation
{
    public class SpriteAnimator : SpriteAnimatorBase<SpriteRenderer>
    {
        protected override ISpriteLayer CreateLayer(SpriteRenderer spriteRenderer, SpriteAnimation.LayerDefinition definition)
        {
            var layer = new SpriteRendererLayer(spriteRenderer);
            if (definition.Recolorable && layer.GetTransform().GetComponent<TeamColorNode>() == null)
            {
                layer.GetTransform().gameObject.AddComponent<TeamColorNode>();
            }
            return layer;
        }
    }
}
