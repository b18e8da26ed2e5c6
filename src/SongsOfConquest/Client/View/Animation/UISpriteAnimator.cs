/*
 * A sprite animator for UI that wraps Image components as SpriteImageLayer, passing each one the
 * raycast flag and the material replacements. Instantiate creates the object, sets those fields
 * and then calls Generate(true), so the layers are built with them. It then parents and scales the
 * object and places it at the given offset, or at (0.5, 0, 0) when the offset is zero.
 */
using System;
using SongsOfConquest.Client.MapEntities;
using SongsOfConquest.Client.View.Sprites;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SongsOfConquest.Client.View.Animation
{
    public class UISpriteAnimator : SpriteAnimatorBase<Image>
    {
        [SerializeField]
        private bool _raycastTarget;

        [FormerlySerializedAs("_replacementMaterials")]
        public ReplacementMaterial[] replacementMaterials;

        protected override ISpriteLayer CreateLayer(Image image, SpriteAnimation.LayerDefinition definition)
        {
            SpriteImageLayer layer = new SpriteImageLayer(image, _raycastTarget, replacementMaterials);

            // Recolorable layers get a TeamColorUINode, added only if the object does not already
            // have one.
            if (definition.Recolorable && layer.GetTransform().GetComponent<TeamColorUINode>() == null)
            {
                layer.GetTransform().gameObject.AddComponent<TeamColorUINode>();
            }

            return layer;
        }

        public void SetParentAndScale(Transform parent)
        {
            gameObject.transform.SetParent(parent);
            // For example, 50 pixels per unit gives 0.5, which doubled is a scale of 1. This
            // relies on PixelsPerUnit, which needs at least one recorded layer.
            float scale = PixelsPerUnit / 100f;
            gameObject.transform.localScale = Vector3.one * (scale * 2f);
        }

        public static UISpriteAnimator Instantiate(SpriteAnimation animation, ReplacementMaterial[] replacementMaterials, Transform parent, Vector2Int offset, bool raycastTarget)
        {
            GameObject animatorObject = new GameObject(animation.name);
            UISpriteAnimator animator = animatorObject.AddComponent<UISpriteAnimator>();

            animator.replacementMaterials = replacementMaterials;
            animator.Animation = animation;
            animator._raycastTarget = raycastTarget;
            // The fields are set before Generate because CreateLayer reads _raycastTarget and
            // replacementMaterials.
            animator.Generate(true);
            animator.SetParentAndScale(parent);

            // A Vector2Int magnitude is either 0 or at least 1, so this test simply checks for a
            // non-zero offset.
            animatorObject.transform.localPosition = offset.magnitude > 0.001f
                ? new Vector3(offset.x, offset.y, 0f)
                : new Vector3(0.5f, 0f, 0f);

            return animator;
        }

        public void SetTintColor(Color color)
        {
            // Team-colour images stay active only for a white tint. Every image under the
            // animator, inactive ones included, receives the color.
            bool isWhite = color == Color.white;

            foreach (Image image in GetComponentsInChildren<Image>(true))
            {
                if (image.GetComponent<ITeamColorNode>() != null)
                {
                    image.gameObject.SetActive(isWhite);
                }

                image.color = color;
                Color = color;
            }
        }

        [Serializable]
        public struct ReplacementMaterial
        {
            public Material from;
            public Material to;
        }
    }
}
