// Stand-in for TextMesh Pro's TMP_FontAsset: a named font asset with its default material (no glyph atlas).
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }
}
