// Stand-in for UnityEngine.TextAsset: a data file's contents as bytes and as text.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes => (byte[])_bytes.Clone();

        // Decoded as UTF-8; a byte order mark at the start is dropped.
        public string text => new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');

        public override string ToString() => text;
    }
}
