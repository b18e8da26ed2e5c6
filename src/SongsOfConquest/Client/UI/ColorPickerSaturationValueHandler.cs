/*
 * Turns pointer drags over a rectangular area into saturation and value fractions between 0 and 1,
 * and places a handle at the matching point. A drag writes both fractions, fires onChanged, then
 * moves the handle. SetColor writes them from outside, tints the handle and moves it without
 * firing onChanged, so an owner can call it from its own change handler without looping.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public class ColorPickerSaturationValueHandler : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        [SerializeField]
        private RawImage _image;

        [SerializeField]
        private RectTransform _handle;

        [SerializeField]
        private Image _handleColor;

        public float saturation { get; private set; }
        public float value { get; private set; }
        
        public System.Action onChanged;

        private RectTransform _rectTransform => transform as RectTransform;

        public void SetTexture(Texture tex)
        {
            _image.texture = tex;
        }

        public void SetColor(float hue, float sat, float val)
        {
            _handleColor.color = Color.HSVToRGB(hue, sat, val);
            saturation = sat;
            value = val;
            Refresh();
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        void UpdateDrag(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, eventData.position, eventData.pressEventCamera, out var localPoint);
            // The local point is clamped to the rect size and divided by it: on a 200-wide rect x
            // = 50 gives 0.25 and x = -10 gives 0. Refresh multiplies the fraction back by the
            // size to place the handle.
            saturation = Mathf.Clamp (localPoint.x, 0.0F, _rectTransform.sizeDelta.x) / _rectTransform.sizeDelta.x;
            value = Mathf.Clamp (localPoint.y, 0.0F, _rectTransform.sizeDelta.y) / _rectTransform.sizeDelta.y;
            onChanged?.Invoke();
            Refresh();
        }

        void Refresh()
        {
            _handle.anchoredPosition = 
                new Vector2(_rectTransform.sizeDelta.x * saturation, 
                    _rectTransform.sizeDelta.y * value);
        }
    }
}
