/*
 * Adapts an IFileSystemManager to the game's IFileUtility and IDirectoryUtility interfaces,
 * turning string paths into FileSystemPath values and UniTask results into Async values. Each
 * operation resolves its path through ResolvePathOrThrow and passes the one shared cancellation
 * token, so Dispose cancels every pending call at once. Text is read and written as UTF-8. Writes
 * and directory creation log any exception and report false; the other operations do not catch
 * exceptions.
 */
using System;
using Cysharp.Threading.Tasks;
using System.IO;
using System.Text;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks.CompilerServices;
using Fennelia.Utilities;
using UnityEngine;
using UnityEngine.Pool;
using FileInfo = Fennelia.Utilities.FileInfo;

namespace SongsOfConquest.SocialPlatforms {
    /// <summary>
    /// Provides an implementation of <see cref="IFileUtility" /> and <see cref="IDirectoryUtility" /> on top of an
    /// <see cref="IFileSystemManager"/>.
    /// </summary>
    public class FileSystemManager : IFileUtility, IDirectoryUtility, IDisposable {
        private readonly IFileSystemManager _fileSystemManager;
        private readonly Encoding _fileEncoding;

        public FileSystemManager(IFileSystemManager fileSystemManager) {
            _fileSystemManager = fileSystemManager ?? throw new ArgumentNullException(nameof(fileSystemManager));
            // No byte order mark is written, and invalid bytes decode to replacement characters
            // instead of throwing.
            _fileEncoding = new UTF8Encoding(false, false);
            _ctsOnDispose = new CancellationTokenSource();
        }

        public void Dispose() {
            // Cancelling reaches every operation still awaiting, since each was given this
            // source's token.
            _ctsOnDispose?.Cancel();
            _ctsOnDispose = null;
        }

        #region IFileUtility Members

        /// <summary>
        /// Loads the raw bytes, then decodes them with the encoding set in the constructor.
        /// </summary>
        Async<string> IFileUtility.LoadContents(string path) => Async.FromUniTask<string>(async () => {
            var bytes = await _fileSystemManager.LoadBytes(ResolvePathOrThrow(path), _ctsOnDispose.Token);
            return _fileEncoding.GetString(bytes);
        });

        /// <summary>
        /// Encodes with the same encoding and reuses WriteBytes, so text writes share its logging
        /// and false result.
        /// </summary>
        Async<bool> IFileUtility.Write(string path, string contents) =>
            ((IFileUtility) this).WriteBytes(path, _fileEncoding.GetBytes(contents));

        Async<bool> IFileUtility.Delete(string path) => Async.FromUniTask<bool>(async () => {
            await _fileSystemManager.Delete(ResolvePathOrThrow(path), _ctsOnDispose.Token);
            // Completes with true once the delete finishes; failures are not caught here.
            return true;
        });

        /// <summary>
        /// The path is resolved and the load started before Async.FromUniTask is called, so a null
        /// or unresolvable path throws straight to the caller.
        /// </summary>
        Async<byte[]> IFileUtility.LoadBytes(string path) =>
            Async.FromUniTask<byte[]>(_fileSystemManager.LoadBytes(ResolvePathOrThrow(path), _ctsOnDispose.Token));

        /// <summary>
        /// Any exception, including a path that fails to resolve, is logged by message only and
        /// turned into false.
        /// </summary>
        Async<bool> IFileUtility.WriteBytes(string path, byte[] bytes) => Async.FromUniTask<bool>(async () => {
            try {
                await _fileSystemManager.WriteBytes(ResolvePathOrThrow(path), bytes, _ctsOnDispose.Token);
            } catch (Exception e) {
                Debug.LogError(e.Message);
                return false;
            }

            return true;
        });

        Async<bool> IFileUtility.Exists(string path) =>
            Async.FromUniTask<bool>(_fileSystemManager.Exists(ResolvePathOrThrow(path), _ctsOnDispose.Token));

        #endregion

        #region IDirectoryUtility Members

        Async<bool> IDirectoryUtility.Create(string path) => Async.FromUniTask<bool>(async () => {
            try {
                await _fileSystemManager.CreateDirectory(ResolvePathOrThrow(path), _ctsOnDispose.Token);
            } catch (Exception e) {
                Debug.LogError(e.Message);
                return false;
            }

            return true;
        });

        Async<string[]> IDirectoryUtility.GetFiles(string path, string searchPattern, SearchOption options) =>
            Async.FromUniTask<string[]>(async () => {
                // The pooled list goes back to ListPool when the using scope ends, after the array
                // has been built.
                using var pooledList = ListPool<FileSystemPath>.Get(out var list);
                await _fileSystemManager.GetFiles(ResolvePathOrThrow(path), list, searchPattern, options,
                    _ctsOnDispose.Token);
                var arr = new string[list.Count];
                for (int i = 0; i < list.Count; i++) {
                    // Each found path is turned back into a string one at a time, in the order
                    // GetFiles filled the list.
                    arr[i] = await _fileSystemManager.ResolvePath(list[i], _ctsOnDispose.Token);
                }

                return arr;
            });

        Async<FileInfo> IFileUtility.GetFileInfo(string path) => Async.FromUniTask<FileInfo>(async () => {
            var fileInfo = await _fileSystemManager.GetFileInfo(ResolvePathOrThrow(path), _ctsOnDispose.Token);
            // Only the last write time and the length are carried into the game's FileInfo.
            return new FileInfo(fileInfo.LastWriteTime, fileInfo.Length);
        });

        /// <summary>
        /// Uses the same underlying Exists call as the file check.
        /// </summary>
        Async<bool> IDirectoryUtility.Exists(string path) =>
            Async.FromUniTask<bool>(_fileSystemManager.Exists(ResolvePathOrThrow(path), _ctsOnDispose.Token));

        #endregion

        #region Instance Fields

        /// <summary>
        /// Created in the constructor and set to null by Dispose.
        /// </summary>
        private CancellationTokenSource _ctsOnDispose;

        #endregion

        #region Helper Methods

        private FileSystemPath ResolvePathOrThrow(string path) {
            if (path is null) {
                throw new ArgumentNullException(nameof(path));
            }
            
            // Rooted paths such as "/saves/a.sav" need a lookup by the manager.
            var originIsLocal = Path.IsPathRooted(path);
            // A prefix such as "cloud:/x" also counts as non-relative; "C:\x" matches both checks.
            var originIsCloud = path.Contains(":/") || path.Contains(":\\");
            if (!originIsLocal && !originIsCloud) {
                // Relative paths such as "saves/slot1.sav" are used as given, for the primary
                // local user, with 0 as the third argument.
                return new FileSystemPath(path, NativeLocalUserKey.PrimaryUser, 0);
            }

            // Paths the manager cannot map raise ArgumentException, which WriteBytes and Create
            // log and turn into false.
            if (!_fileSystemManager.TryGetFileSystemPath(path, out var realPath)) {
                throw new ArgumentException("Failed to resolve non-relative path \"" + path + "\"");
            }

            return realPath;
        }

        #endregion
    }
}
