namespace Fennelia.Utilities
{
    public interface ICompressionUtility
    {
        byte[] Compress(string text);

        /// <summary>
        /// Throws when the bytes are not in this utility's format.
        /// </summary>
        string Decompress(byte[] bytes);
    }
}
