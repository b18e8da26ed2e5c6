/*
 * Gives one text and color interface over either a legacy Text or a UITextMesh, each searched on
 * this object and then among its children. When both exist, Text wins for every read and write.
 * Reads fall back to an empty string or white when neither exists, and writes are then ignored.
 * Subclasses can set HideIfEmpty so that assigning null or empty text hides the text object, while
 * non-empty text shows it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public class UIText : UITransform, IUIText
    {
        private Text _text;
        private UITextMesh _textMeshPro;

        /// <summary>
        /// False here; subclasses override it to switch on hiding of empty text.
        /// </summary>
        protected virtual bool HideIfEmpty => false;

        private Text GetText()
        {
            if (_text == null)
            {
                _text = TryGet<Text>();
            }

            return _text;
        }

        /// <summary>
        /// Virtual, so a subclass can supply its own text mesh; the default uses the same
        /// self-then-children lookup as Text.
        /// </summary>
        public virtual UITextMesh GetTextMeshPro()
        {
            if (_textMeshPro == null)
            {
                _textMeshPro = TryGet<UITextMesh>();
            }

            return _textMeshPro;
        }

        /// <summary>
        /// The object's own component wins over a child's.
        /// </summary>
        private T TryGet<T>()
        {
            T t = GetComponent<T>();
            if (t == null) 
                t = GetComponentInChildren<T>();
            return t;
        }

        public string Text
        {
            get
            {
                Text text = GetText();
                if (text != null)
                    return text.text;
                
                UITextMesh textMesh = GetTextMeshPro();
                if (textMesh != null)
                    return textMesh.Text;

                return string.Empty;
            }

            set
            {
                Text text = GetText();
                if (text != null)
                {
                    text.text = value;
                    // Only the Text's own GameObject is toggled, which may be a child of this
                    // object.
                    if (HideIfEmpty)
                    {
                        text.gameObject.SetActive(!string.IsNullOrEmpty(value));
                    }
                    // Returning here keeps a UITextMesh from also being written when a Text
                    // exists.
                    return;
                }

                UITextMesh textMesh = GetTextMeshPro();
                if (textMesh != null)
                {
                    textMesh.Text = value;
                    if (HideIfEmpty)
                    {
                        // The UITextMesh path toggles visibility through its Active property
                        // rather than SetActive.
                        textMesh.Active = !string.IsNullOrEmpty(value);
                    }
                }
            }
        }

        public Color TextColor
        {
            get
            {
                Text text = GetText();
                if (text != null)
                {
                    return text.color;
                }

                UITextMesh textMesh = GetTextMeshPro();
                if (textMesh != null)
                {
                    return textMesh.color;
                }

                return Color.white;
            }
            set
            {
                Text text = GetText();
                if (text != null)
                {
                    text.color = value;
                    return;
                }

                UITextMesh textMesh = GetTextMeshPro();
                if (textMesh != null)
                {
                    textMesh.color = value;
                }
            }
        }
    }
}
