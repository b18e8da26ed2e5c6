using System.IO;
using System.IO.Compression;
using System.Text;

namespace Fennelia.Utilities
{
    /// <summary>
    /// UTF-8 text in the GZip format, packed as small as it gets. The format's header makes
    /// Decompress throw on bytes that were not compressed, and any level reads any other.
    /// </summary>
    public class GZipCompressionUtility : ICompressionUtility
    {
        private readonly CompressionLevel _level;

        public GZipCompressionUtility() : this(CompressionLevel.SmallestSize)
        {
        }

        protected GZipCompressionUtility(CompressionLevel level)
        {
            _level = level;
        }

        public byte[] Compress(string text)
        {
            using var output = new MemoryStream();
            using (var gzip = new GZipStream(output, _level))
            {
                gzip.Write(Encoding.UTF8.GetBytes(text));
            }

            return output.ToArray();
        }

        public string Decompress(byte[] bytes)
        {
            using var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
            using var reader = new StreamReader(gzip, Encoding.UTF8);
            return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// The same format packed at the fastest level, for saves (bound with the Id "Fast").
    /// </summary>
    public class FastGZipCompressionUtility : GZipCompressionUtility
    {
        public FastGZipCompressionUtility() : base(CompressionLevel.Fastest)
        {
        }
    }
}
