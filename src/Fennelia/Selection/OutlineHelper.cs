/*
 * Marks the renderer descendants of a transform for outlining by moving them onto the Selected
 * layer and giving each an OutlineColorHelper with a color. Clearing moves them back to Default
 * with a clear color. SetOutline and ClearOutline reject null and then walk the hierarchy through
 * SelectLayerRecursively, which hands each descendant to TrySetLayer. The root transform passed in
 * is never changed itself.
 */
using System;
using SongsOfConquest.Client.View.Misc;
using UnityEngine;

namespace Fennelia.Selection
{
    public static class Selectable
    {
        public static readonly int SelectedLayer =
            LayerMask.NameToLayer("Selected");
    }

    public static class OutlineHelper
    {
        public static bool EnableOutlines
        {
            // Stored as an int in PlayerPrefs; a missing key reads as 1, so outlines are on unless
            // turned off.
            get => PlayerPrefs.GetInt("EnableOutlines", 1) == 1;
            set => PlayerPrefs.SetInt("EnableOutlines", value ? 1 : 0);
        }
        
        private static int _defaultLayer = LayerMask.NameToLayer("Default");
        private static int _selectLayer = Selectable.SelectedLayer;
        
        public static void SetOutline(Transform transform, Color color)
        {
            if (transform == null)
            {
                throw new Exception("A null-transform was provided");
            }

            SelectLayerRecursively(transform, transform, _selectLayer, color);
        }

        public static void ClearOutline(Transform transform)
        {
            if (transform == null)
            {
                throw new Exception("A null-transform was provided");
            }

            SelectLayerRecursively(transform, transform, _defaultLayer, Color.clear);
        }

        private static void SelectLayerRecursively(Transform parent, Transform transformToSelect, int layer, Color color)
        {
            // Each child is set here and each grandchild in the inner loop; recursing on the
            // grandchild reaches deeper levels, so every descendant below the root is visited
            // once.
            foreach (Transform child in transformToSelect)
            {
                TrySetLayer(parent, child, layer, color);
                
                foreach (Transform subChild in child)
                {
                    TrySetLayer(parent, subChild, layer, color);
                    SelectLayerRecursively(parent, subChild, layer, color);
                }
            }
        }

        private static void TrySetLayer(Transform parent, Transform transformToSelect, int layer, Color color)
        {
            // With outlines disabled, Default-layer objects are not moved, so no new outline
            // appears, while objects already on Selected can still be cleared.
            if (!EnableOutlines && transformToSelect.gameObject.layer == _defaultLayer)
            {
                return;
            }

            // Objects on any layer other than Default or Selected are left alone.
            if (transformToSelect.gameObject.layer != _defaultLayer && transformToSelect.gameObject.layer != _selectLayer)
            {
                return;
            }

            if (!transformToSelect.GetComponent<Renderer>())
            {
                return;
            }
            
            // GetComponentsInParent includes the object itself, so a SelectableIgnoreBehavior on
            // it or on any ancestor excludes it.
            if (transformToSelect.gameObject.GetComponentsInParent<SelectableIgnoreBehavior>().Length > 0)
            {
                return;
            }
            
            transformToSelect.gameObject.layer = layer;
            var outlineColorHelper = transformToSelect.GetComponent<OutlineColorHelper>();
            if (outlineColorHelper == null)
                outlineColorHelper = transformToSelect.gameObject.AddComponent<OutlineColorHelper>();

            // The color is paired with the root's world position, not the child's.
            outlineColorHelper.SetOutlineColor(color, parent.transform.position);
        }
    }
}
