/*
 * Builds an HSV colour picker from a hue slider, a saturation/value square and a preview swatch,
 * keeping the colour as three floats. Every change, whether from the slider, the square's drag
 * handler or a property setter, goes through Refresh. Refresh redraws the square for the current
 * hue, repaints the swatch, syncs the slider and handles and, unless told otherwise, raises
 * onChanged with the RGB colour. Awake creates the textures and wires the listeners, and Dispose
 * destroys the textures and removes the listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public class UIColorPicker : UITransform, IUIColorPicker
    {
        public Action<Color> onChanged { get; set; }

        public Color color
        {
            get { return Color.HSVToRGB(_hue, _saturation, _value); }
            set
            {
                Color.RGBToHSV(value, out _hue, out _saturation, out _value);
                Refresh();
            }
        }

        public float hue
        {
            get { return _hue; }
            set
            {
                _hue = value;
                Refresh();
            }
        }
        public float saturation
        {
            get { return _saturation; }
            set
            {
                _saturation = value;
                Refresh();
            }
        }

        public float value
        {
            get { return _value; }
            set
            {
                _value = value;
                Refresh();
            }
        }

        [SerializeField]
        private RawImage _hueImage;

        [SerializeField]
        private ColorPickerSaturationValueHandler _saturationValueHandler;

        [SerializeField]
        private RawImage _colorImage;

        [SerializeField]
        private Slider _hueSlider;

        [SerializeField]
        private Image _hueHandle;

        private Texture2D _hueTexture;
        private Texture2D _saturationValueTexture;
        private Texture2D _colorTexture;

        /// <summary>
        /// Hue 0 at full saturation and value, so the first colour is pure red.
        /// </summary>
        private float _hue = 0;
        private float _saturation = 1;
        private float _value = 1;
        
        void Awake()
        {
            _hueTexture = GenerateHueTexture(128, 8);
            _hueImage.texture = _hueTexture;
            // Refresh runs before the textures are handed out because it creates the
            // saturation/value and swatch textures, which are still null here. Passing false keeps
            // onChanged quiet, and the slider listener is not added yet, so setting the slider
            // raises no hue change.
            Refresh(false);

            _saturationValueHandler.SetTexture(_saturationValueTexture);
            _colorImage.texture = _colorTexture;

            // The slider goes through the hue setter, so each slider move runs Refresh and raises
            // onChanged.
            _hueSlider.onValueChanged.AddListener (x => { hue = x; });
            _saturationValueHandler.onChanged += HandleSaturationValueChanged;

            _saturationValueHandler.SetColor(_hue, _saturation, _value);
        }

        public override void Dispose()
        {
            base.Dispose();
 
            Destroy(_hueTexture);
            Destroy(_saturationValueTexture);
            Destroy(_colorTexture);
            
            // RemoveAllListeners clears every runtime listener on the slider, not just the one
            // added in Awake.
            _hueSlider.onValueChanged.RemoveAllListeners();
            _saturationValueHandler.onChanged -= HandleSaturationValueChanged;
        }

        /// <summary>
        /// Copies the fractions the square's drag just wrote. Refresh then calls its SetColor,
        /// which does not fire onChanged again.
        /// </summary>
        void HandleSaturationValueChanged()
        {
            _saturation = _saturationValueHandler.saturation;
            _value = _saturationValueHandler.value;
            Refresh();
        }

        void Refresh(bool signalChange = true)
        {
            // After the first call the existing textures are passed back in and redrawn rather
            // than recreated, so the references handed out in Awake stay valid. Each call repaints
            // 64 × 64 = 4096 pixels.
            _saturationValueTexture = GenerateSaturationValueTexture(64, 64, _hue, _saturationValueTexture);
            _colorTexture = GenerateColorTexture(8, 8, _hue, _saturation, _value, _colorTexture);
            _hueSlider.value = _hue;
            _hueHandle.color = Color.HSVToRGB(_hue, 1, 1, false);
            _saturationValueHandler.SetColor(_hue, _saturation, _value);

            if (signalChange) onChanged?.Invoke(color);
        }

        static Texture2D CreateTexture(int width, int height)
        {
            // RGB24 without mipmaps. Bilinear filtering smooths the stretched gradients, and
            // clamped wrapping keeps edge texels from blending with the opposite edge.
            return new Texture2D(width, height, TextureFormat.RGB24, false)
            {
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp
            };
        }

        static Texture2D GenerateHueTexture(int width, int height)
        {
            var texture = CreateTexture(width, height);
            // Hue steps by 1/width per column. With 128 columns, column 64 gets hue 0.5 and the
            // last gets 127/128, so the strip stops just short of wrapping back to red.
            float interval = 1.0F / width;

            for (int x = 0; x < width; ++x)
            {
                var color = Color.HSVToRGB(interval * x, 1, 1, false);

                for (int y = 0; y < height; ++y)
                    texture.SetPixel(x, y, color);
            }

            texture.Apply();
            return texture;
        }

        static Texture2D GenerateSaturationValueTexture(int width, int height, float hue, Texture2D texture = null)
        {
            if (texture == null) texture = CreateTexture(width, height);

            float widthInterval = 1.0F / width;
            float heightInterval = 1.0F / height;

            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    // Saturation grows along x and value along y, each as index divided by size.
                    // On 64 × 64, pixel (32, 16) has saturation 0.5 and value 0.25.
                    var color = Color.HSVToRGB(hue, widthInterval * x, heightInterval * y, false);
                    texture.SetPixel(x, y, color);
                }
            }

            texture.Apply();
            return texture;
        }

        static Texture2D GenerateColorTexture(int width, int height, float hue, float saturation, float value, Texture2D texture = null)
        {
            if (texture == null) texture = CreateTexture(width, height);

            var color = Color.HSVToRGB(hue, saturation, value, false);

            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    texture.SetPixel(x, y, color);
                }
            }

            texture.Apply();
            return texture;
        }
    }
}
