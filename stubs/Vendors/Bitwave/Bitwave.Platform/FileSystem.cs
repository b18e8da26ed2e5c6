// Stand-in for Bitwave.Platform's file system interface: user/slot-relative paths, file facts and the default text encoding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Bitwave.Platform
{
    public static class PlatformConstants
    {
        public static readonly Encoding DEFAULT_ENCODING = new UTF8Encoding(false);
    }

    /// <summary>A path relative to a user's save area, in one save slot.</summary>
    public readonly record struct FileSystemPath(string Path, NativeLocalUserKey User, int Slot)
    {
        public static FileSystemPath ForPrimaryUser(string path) => new FileSystemPath(path, NativeLocalUserKey.PrimaryUser, 0);

        public override string ToString() => Path;
    }

    public class FileInfo
    {
        public FileInfo(DateTime lastWriteTime, long length)
        {
            LastWriteTime = lastWriteTime;
            Length = length;
        }

        public DateTime LastWriteTime { get; }

        public long Length { get; }
    }

    public interface IFileSystemManager : IAsyncInitializable
    {
        /// <summary>True for an existing file or directory.</summary>
        UniTask<bool> Exists(FileSystemPath path, CancellationToken cancellationToken = default);

        UniTask<byte[]> LoadBytes(FileSystemPath path, CancellationToken cancellationToken = default);

        UniTask<string> LoadText(FileSystemPath path, Encoding encoding = null, CancellationToken cancellationToken = default);

        UniTask WriteBytes(FileSystemPath path, byte[] bytes, CancellationToken cancellationToken = default);

        UniTask WriteText(FileSystemPath path, string text, Encoding encoding = null, CancellationToken cancellationToken = default);

        /// <summary>True when a file was there to delete.</summary>
        UniTask<bool> Delete(FileSystemPath path, CancellationToken cancellationToken = default);

        UniTask CreateDirectory(FileSystemPath path, CancellationToken cancellationToken = default);

        UniTask GetFiles(FileSystemPath directory, List<FileSystemPath> results, string searchPattern, SearchOption searchOption, CancellationToken cancellationToken = default);

        /// <summary>The full local path that the path stands for.</summary>
        UniTask<string> ResolvePath(FileSystemPath path, CancellationToken cancellationToken = default);

        UniTask<FileInfo> GetFileInfo(FileSystemPath path, CancellationToken cancellationToken = default);

        /// <summary>Turns a full local path inside the save area back into a path; false for anything outside it.</summary>
        bool TryGetFileSystemPath(string fullPath, out FileSystemPath path);
    }
}
