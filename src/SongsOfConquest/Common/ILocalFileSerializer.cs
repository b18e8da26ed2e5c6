/*
 * Local file store addressed by directory, file name and file ending, where every async member
 * returns a UniTask and takes an optional CancellationToken. It checks existence, lists files,
 * loads typed or raw content, deletes, saves through Save or SaveUncompressed with optional
 * metadata, and reads file info; SerializeAsByteArray is the one synchronous member.
 */
#region

using System.Collections.Generic;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;

#endregion

namespace SongsOfConquest.Common
{
    public interface ILocalFileSerializer
    {
        UniTask<bool> Exists(
            string directoryName,
            string fileName,
            string fileEnding,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a plain UniTask and writes into the caller's results list, so results arrive
        /// only through that list; fileEnding defaults to "*", the only ending with a default.
        /// </summary>
        UniTask List(
            string directoryName,
            List<FileSystemPath> results,
            string fileEnding = "*",
            CancellationToken cancellationToken = default);

        UniTask<T> Load<T>(
            string directoryName,
            string fileName,
            string fileEnding,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Raw loads accept either a FileSystemPath, such as one gathered by List, or the
        /// three-part name the other members use.
        /// </summary>
        UniTask<LocalFileSerializer.FileContainer> LoadRaw(
            FileSystemPath path,
            CancellationToken cancellationToken = default);

        UniTask<LocalFileSerializer.FileContainer> LoadRaw(
            string directoryName,
            string fileName,
            string fileEnding,
            CancellationToken cancellationToken = default);

        UniTask<bool> Delete(
            string directoryName,
            string fileName,
            string fileEnding,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the content string first, before the location, and metadata defaults to null.
        /// </summary>
        UniTask Save(
            string file,
            string directoryName,
            string fileName,
            string fileEnding,
            string metadata = null,
            CancellationToken cancellationToken = default);

        UniTask SaveUncompressed(
            string file,
            string directoryName,
            string fileName,
            string fileEnding,
            string metadata = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Synchronous, taking the same file and metadata arguments as Save.
        /// </summary>
        byte[] SerializeAsByteArray(string file, string metadata = null);

        UniTask<FileInfo> GetFileInfo(
            FileSystemPath fileSystemPath,
            CancellationToken cancellationToken = default);
    }
}
