/*
 * MMFeedbacks step that drives the alpha of every SpriteRenderer under SpriteParent along
 * AlphaCurve. Initialization gathers the renderers once, defaulting SpriteParent to the owner's
 * transform, so renderers added later are not affected. Playing runs a coroutine for
 * AnimateScaleDuration seconds that sets each alpha to the curve at the elapsed fraction, then
 * snaps all of them to the curve's end value. The same snap runs on destroy, so an interrupted
 * fade does not leave sprites partway.
 */
using System.Collections;
using MoreMountains.Feedbacks;
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    [AddComponentMenu("")]
    [FeedbackPath("LavaJuice/SpriteFader")]
    [FeedbackHelp("LavaAddition: This feedback will fade the child sprite renderers")]
    public class MMFeedbackLavaFadeSprites : MMFeedback
    {
        /// <summary>
        /// Length of the alpha animation in seconds. Zero or less skips straight to the end value.
        /// </summary>
        public float AnimateScaleDuration = 0.2f;
        /// <summary>
        /// Curve values are used directly as alpha. The default rises to 1.05 partway, above the
        /// usual 0 to 1 range, and ends at 1.
        /// </summary>
        public AnimationCurve AlphaCurve = new AnimationCurve(
            new Keyframe(0f, 1f),
            new Keyframe(0.3f, 1.05f),
            new Keyframe(1f, 1f)
        );
        [Header("Scale")]
        public Transform SpriteParent;

        private SpriteRenderer[] _spriteRenderers;
        
        protected override void CustomInitialization(GameObject owner)
        {
            base.CustomInitialization(owner);
        
            // Renderers are gathered only while Active. An inactive feedback keeps a null array,
            // which AnimateAlpha and CompleteAllSprites treat as nothing to do.
            if (Active && SpriteParent == null)
            {
                SpriteParent = owner.transform;
                _spriteRenderers = SpriteParent.GetComponentsInChildren<SpriteRenderer>();
            }
            else if (Active)
            {
                _spriteRenderers = SpriteParent.GetComponentsInChildren<SpriteRenderer>();
            }
        }

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f)
        {
            if (Active && SpriteParent != null && isActiveAndEnabled)
            {
                StartCoroutine(AnimateAlpha());
            }
        }

        protected virtual IEnumerator AnimateAlpha()
        {
            if (_spriteRenderers == null || _spriteRenderers.Length < 1)
            {
                yield break;
            }
            
            float journey = 0f;

            while (journey < AnimateScaleDuration)
            {
                // Example: a duration of 0.2 at 0.05 s frames reads the curve at 0, 0.25, 0.5 and
                // 0.75, then CompleteAllSprites applies its value at 1.
                var percent = Mathf.Clamp01(journey / AnimateScaleDuration);

                var alphaPercent = AlphaCurve.Evaluate(percent);
                
                foreach (var spriteRenderer in _spriteRenderers)
                {
                    // Renderers destroyed since initialization are skipped.
                    if (spriteRenderer != null)
                    {
                        var color = spriteRenderer.color;
                        // Only alpha is replaced; each renderer keeps its own RGB.
                        color = new Color(color.r, color.g, color.b, alphaPercent);
                        spriteRenderer.color = color;
                    }
                }
                   
                journey += Time.deltaTime;

                yield return null;
            }
            
            CompleteAllSprites();
           
            yield return null;
        }

        private void CompleteAllSprites()
        {
            if (_spriteRenderers == null)
            {
                return;
            }
            
            var alphaPercent = AlphaCurve.Evaluate(1f);
                
            foreach (var spriteRenderer in _spriteRenderers)
            {
                if (spriteRenderer != null)
                {
                    var color = spriteRenderer.color;
                    color = new Color(color.r, color.g, color.b, alphaPercent);
                    spriteRenderer.color = color;
                }
            }
        }

        /// <summary>
        /// Applies the final alpha even if no fade ran, so destroying this feedback sets the
        /// sprites to the curve's end value.
        /// </summary>
        private void OnDestroy()
        {
            CompleteAllSprites();
        }
    }
}
