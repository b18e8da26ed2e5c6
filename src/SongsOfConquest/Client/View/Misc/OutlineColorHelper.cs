/*
 * Writes an outline colour and a world Y value into this object's Renderer through a
 * MaterialPropertyBlock, so the values apply to this renderer without editing its material asset.
 * SetOutlineColor stores both values and reapplies them; Awake applies the stored values (white
 * and 0 by default).
 */
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
    [RequireComponent(typeof(Renderer))]
    public class OutlineColorHelper : MonoBehaviour
    {
        // ==================== Private non Serialized Fields ====================
        private Color _outlineColor = Color.white;
        /// <summary>
        /// Shader property ids are looked up once per type, not on every refresh.
        /// </summary>
        private static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");
        private static readonly int OutlineWorldY = Shader.PropertyToID("_OutlineWorldY");

        private MaterialPropertyBlock _propBlock;
        private float _outlineWorldY;
        private Renderer _renderer;

        // ==================== MonoBehaviours ====================
        private void Awake()
        {
            _renderer = GetComponent<Renderer>();
            _propBlock = new MaterialPropertyBlock();
            RefreshOutline();
        }

        public void SetOutlineColor(Color color, Vector3 worldPositionOrigin)
        {
            _outlineColor = color;
            _outlineWorldY = worldPositionOrigin.y;
            RefreshOutline();
        }

        private void RefreshOutline()
        {
            // Before Awake there is no renderer yet; the stored values are then applied when Awake
            // runs.
            if (_renderer == null)
            {
                return;
            }

            // The current block is read first so other per-renderer properties already set on it
            // are kept.
            _renderer.GetPropertyBlock(_propBlock);
            _propBlock.SetColor(OutlineColor, _outlineColor);
            _propBlock.SetFloat(OutlineWorldY, _outlineWorldY);
            _renderer.SetPropertyBlock(_propBlock);
        }
    }
}
