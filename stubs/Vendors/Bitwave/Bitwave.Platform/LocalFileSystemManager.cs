// Stand-in for Bitwave.Platform.LocalFileSystemManager: the primary user's files on local disk under Application.persistentDataPath (slot n > 0 in "Slot<n>").
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Bitwave.Platform
{
    public class LocalFileSystemManager : IFileSystemManager
    {
        public enum SaveSlotConfiguration
        {
            ManualOnly
        }

        public class Settings
        {
            public Settings(SaveSlotConfiguration slotConfiguration) => SlotConfiguration = slotConfiguration;

            public SaveSlotConfiguration SlotConfiguration { get; }
        }

        private readonly Settings _settings;
        private readonly IPlatformManager _platformManager;

        public LocalFileSystemManager(Settings settings, IPlatformManager platformManager)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _platformManager = platformManager ?? throw new ArgumentNullException(nameof(platformManager));
        }

        public bool Initialized { get; private set; }

        public UniTask Initialize(CancellationToken cancellationToken = default) => Run(() =>
        {
            Directory.CreateDirectory(Root);
            Initialized = true;
        }, cancellationToken);

        public UniTask<bool> Exists(FileSystemPath path, CancellationToken cancellationToken = default) => Run(() =>
        {
            string full = Resolve(path);
            return File.Exists(full) || Directory.Exists(full);
        }, cancellationToken);

        public UniTask<byte[]> LoadBytes(FileSystemPath path, CancellationToken cancellationToken = default) =>
            Run(() => File.ReadAllBytes(Resolve(path)), cancellationToken);

        public UniTask<string> LoadText(FileSystemPath path, Encoding encoding = null, CancellationToken cancellationToken = default) =>
            Run(() => File.ReadAllText(Resolve(path), encoding ?? PlatformConstants.DEFAULT_ENCODING), cancellationToken);

        public UniTask WriteBytes(FileSystemPath path, byte[] bytes, CancellationToken cancellationToken = default) =>
            Run(() => Write(Resolve(path), bytes), cancellationToken);

        public UniTask WriteText(FileSystemPath path, string text, Encoding encoding = null, CancellationToken cancellationToken = default) =>
            Run(() => Write(Resolve(path), (encoding ?? PlatformConstants.DEFAULT_ENCODING).GetBytes(text ?? string.Empty)), cancellationToken);

        public UniTask<bool> Delete(FileSystemPath path, CancellationToken cancellationToken = default) => Run(() =>
        {
            string full = Resolve(path);
            if (!File.Exists(full))
            {
                return false;
            }
            File.Delete(full);
            return true;
        }, cancellationToken);

        public UniTask CreateDirectory(FileSystemPath path, CancellationToken cancellationToken = default) =>
            Run(() => { Directory.CreateDirectory(Resolve(path)); }, cancellationToken);

        public UniTask GetFiles(FileSystemPath directory, List<FileSystemPath> results, string searchPattern, SearchOption searchOption, CancellationToken cancellationToken = default) => Run(() =>
        {
            string slotRoot = SlotRoot(directory);
            foreach (string file in Directory.GetFiles(Resolve(directory), searchPattern ?? "*", searchOption))
            {
                results.Add(new FileSystemPath(Path.GetRelativePath(slotRoot, file), directory.User, directory.Slot));
            }
        }, cancellationToken);

        public UniTask<string> ResolvePath(FileSystemPath path, CancellationToken cancellationToken = default) =>
            Run(() => Resolve(path), cancellationToken);

        public UniTask<FileInfo> GetFileInfo(FileSystemPath path, CancellationToken cancellationToken = default) => Run(() =>
        {
            var info = new System.IO.FileInfo(Resolve(path));
            return new FileInfo(info.LastWriteTime, info.Length);
        }, cancellationToken);

        public bool TryGetFileSystemPath(string fullPath, out FileSystemPath path)
        {
            path = default;
            if (string.IsNullOrEmpty(fullPath))
            {
                return false;
            }
            string root = Root;
            string full = Path.GetFullPath(fullPath);
            if (!IsInside(root, full))
            {
                return false;
            }
            path = FileSystemPath.ForPrimaryUser(Path.GetRelativePath(root, full));
            return true;
        }

        private static string Root => Path.GetFullPath(Application.persistentDataPath);

        private static string SlotRoot(FileSystemPath path)
        {
            if (path.User != NativeLocalUserKey.PrimaryUser)
            {
                throw new ArgumentException($"Local files belong to the primary user only, not user {path.User.Index}.", nameof(path));
            }
            if (path.Slot < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(path), path.Slot, "A save slot is never negative.");
            }
            return path.Slot == 0 ? Root : Path.Combine(Root, "Slot" + path.Slot);
        }

        // The full path of a file system path; a path that would leave its save area is refused.
        private static string Resolve(FileSystemPath path)
        {
            if (path.Path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            string slotRoot = SlotRoot(path);
            string full = Path.GetFullPath(Path.Combine(slotRoot, path.Path));
            if (!IsInside(slotRoot, full))
            {
                throw new PlatformErrorException(FileSystemErrorCode.UnauthorizedAccessException, $"\"{path.Path}\" lies outside the save area.");
            }
            return full;
        }

        private static bool IsInside(string root, string full)
        {
            string relative = Path.GetRelativePath(root, full);
            return relative == "." || (!relative.StartsWith("..", StringComparison.Ordinal) && !Path.IsPathRooted(relative));
        }

        // Writes beside the target and then moves over it, so a failed write never leaves half a file.
        private static void Write(string full, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            string temporary = full + ".tmp";
            File.WriteAllBytes(temporary, bytes ?? Array.Empty<byte>());
            File.Move(temporary, full, true);
        }

        private static UniTask Run(Action action, CancellationToken cancellationToken)
        {
            return Run(() =>
            {
                action();
                return true;
            }, cancellationToken);
        }

        private static UniTask<T> Run<T>(Func<T> function, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return UniTask.FromCanceled<T>(cancellationToken);
            }
            try
            {
                return UniTask.FromResult(function());
            }
            catch (Exception e)
            {
                return UniTask.FromException<T>(e);
            }
        }
    }
}
