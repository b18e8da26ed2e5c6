/*
 * File reads, writes, deletes and queries by path. Each call is answered through an Async that
 * completes with the contents, the metadata or a bool result.
 */
namespace Fennelia.Utilities
{
    public interface IFileUtility
    {
        Async<string> LoadContents(string path);
        Async<bool> Write(string path, string contents);
        Async<bool> Delete(string path);
        Async<byte[]> LoadBytes(string path);
        Async<bool> WriteBytes(string path, byte[] bytes);
        Async<bool> Exists(string path);
        Async<FileInfo> GetFileInfo(string path);
    }
}
