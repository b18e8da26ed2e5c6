/*
 * Tints every SpriteRenderer on this object and its children with ChangedColor once, at Start, and
 * logs a warning with the object's scene path when at least one sprite was recoloured.
 */
using UnityEngine;

namespace SongsOfConquest.Utilities
{
    public class SpriteColorChanger : MonoBehaviour
    {
        public Color ChangedColor = Color.red;

        private void Start()
        {
            SpriteRenderer[] objects = GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sprite in objects)
            {
                sprite.color = ChangedColor;
            }

            if (objects.Length > 0)
            {
                Debug.LogWarning("[SpriteColorChanger.cs] Change all the colors on prefab to temporary differentiate graphics. Path:" + gameObject.GetScenePath());
            }
        }
    }
}
