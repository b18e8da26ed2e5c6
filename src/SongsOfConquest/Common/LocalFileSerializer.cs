/*
 * Stores string payloads on the primary user's file system. Each payload is wrapped in a
 * FileContainer with optional metadata, serialized to JSON and optionally compressed. Every public
 * operation first builds a path from directory, name and extension, then calls the file system
 * manager. Saving compresses with the "Fast" utility when one is injected and compression is
 * requested, and otherwise writes plain JSON text. Loading tries the fast utility, then the slow
 * one, then reads the bytes as text, so files in any of these forms can be read back, and parse
 * failures surface as PlatformErrorException wrapping the cause.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using Newtonsoft.Json;
using Zenject;

namespace SongsOfConquest.Common
{
    public class LocalFileSerializer : ILocalFileSerializer
    {
        private readonly IFileSystemManager _fileSystemManager;
        /// <summary>
        /// Both compression utilities are optional; with neither injected, files are written and
        /// read as plain JSON.
        /// </summary>
        private readonly ICompressionUtility _slowCompressionUtility;
        private readonly ICompressionUtility _fastCompressionUtility;
        private readonly IJsonSerializer _jsonSerializer;


        [Inject]
        public LocalFileSerializer(IFileSystemManager fileSystemManager,
            IJsonSerializer jsonSerializer,
            ICompressionUtility slowCompressionUtility = null,
            [Inject(Id = "Fast")] ICompressionUtility fastCompressionUtility = null) 
        {
            _fileSystemManager = fileSystemManager;
            _slowCompressionUtility = slowCompressionUtility;
            _fastCompressionUtility = fastCompressionUtility;
            _jsonSerializer = jsonSerializer;
        }

        private static FileSystemPath GetPath(string directoryName, string fileName, string fileEnding) 
        {
            // A null file name makes the path the directory itself, as List uses; otherwise
            // directory "Saves", name "slot1" and ending "sav" give "Saves/slot1.sav" joined with
            // the platform separator.
            string fullFileName = (fileName == null) ? directoryName : System.IO.Path.Combine(directoryName, fileName + "." + fileEnding);
            return FileSystemPath.ForPrimaryUser(fullFileName);
        } 
        
        public UniTask<bool> Exists(string directoryName, string fileName, string fileEnding,
            System.Threading.CancellationToken cancellationToken = default)
        {
            var fullPath = GetPath(directoryName, fileName, fileEnding);
            return _fileSystemManager.Exists(fullPath, cancellationToken);
        }

        /// <summary>
        /// Fills the caller's list rather than returning one, and a missing directory adds nothing.
        /// The default ending "*" becomes the pattern "*.*", and subdirectories are not searched.
        /// </summary>
        public async UniTask List(string directoryName, List<FileSystemPath> results, string fileEnding = "*", System.Threading.CancellationToken cancellationToken = default)
        {
            FileSystemPath path = GetPath(directoryName, null, null);
            if (await _fileSystemManager.Exists(path, cancellationToken))
            {
                await _fileSystemManager.GetFiles(path, results, $"*.{fileEnding}", System.IO.SearchOption.TopDirectoryOnly, cancellationToken);
            }
        }

        /// <summary>
        /// Two JSON passes: the first yields the FileContainer, and this one parses its File string
        /// as T. A missing file returns default(T) instead of throwing.
        /// </summary>
        public async UniTask<T> Load<T>(string directoryName, string fileName, string fileEnding,
            System.Threading.CancellationToken cancellationToken = default)
        {
            FileSystemPath path = GetPath(directoryName, fileName, fileEnding);
            var fileContainer = await Load(path, cancellationToken);
            if (fileContainer == null)
                return default;

            try
            {
                return _jsonSerializer.FromJson<T>(fileContainer.File);
            }
            catch (Exception e)
            {
                // Parse failures are rethrown under the UnauthorizedAccessException error code,
                // with the original exception kept as the cause.
                throw new PlatformErrorException(FileSystemErrorCode.UnauthorizedAccessException, e);
            }
        }

        public UniTask<bool> Delete(string directoryName, string fileName, string fileEnding,
            System.Threading.CancellationToken cancellationToken = default)
        {
            var fullPath = GetPath(directoryName, fileName, fileEnding);
            return _fileSystemManager.Delete(fullPath, cancellationToken);
        }
        
        public UniTask Save(string file, string directoryName, string fileName, string fileEnding,
            string metadata = null, System.Threading.CancellationToken cancellationToken = default)
        {
            return Save(file, directoryName, fileName, fileEnding, metadata, true, cancellationToken);
        }
        
        public UniTask SaveUncompressed(string file, string directoryName, string fileName, string fileEnding,
            string metadata = null, System.Threading.CancellationToken cancellationToken = default)
        {
            return Save(file, directoryName, fileName, fileEnding, metadata, false, cancellationToken);
        }

        private async UniTask Save(string file, string directoryName, string fileName, string fileEnding,
            string metadata, bool useCompression, System.Threading.CancellationToken cancellationToken)
        {
            FileSystemPath path = GetPath(directoryName, fileName, fileEnding);
            // useCompression is ignored when no fast utility is injected, so in that case both
            // save paths write JSON text.
            if (_fastCompressionUtility != null && useCompression)
            {
                var bytesToSave = SerializeAsByteArray(file, metadata);
                await _fileSystemManager.WriteBytes(path, bytesToSave, cancellationToken);    
            }
            else
            {
                var json = SerializeAsJson(file, metadata);
                await _fileSystemManager.WriteText(path, json, null, cancellationToken);
            }
        }

        public UniTask<FileContainer> LoadRaw(FileSystemPath fullPath,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return Load(fullPath, cancellationToken);
        }
        
        public UniTask<FileContainer> LoadRaw(string directoryName, string fileName, string fileEnding,
            System.Threading.CancellationToken cancellationToken = default)
        {
            FileSystemPath path = GetPath(directoryName, fileName, fileEnding);
            return Load(path, cancellationToken);
        }

        /// <summary>
        /// Produces the same bytes Save writes on its compressed path.
        /// </summary>
        public byte[] SerializeAsByteArray(string file, string metadata = null)
        {
            var json = SerializeAsJson(file, metadata);
            return _fastCompressionUtility.Compress(json);
        }

        private string SerializeAsJson(string file, string metadata = null)
        {
            var fileContainer = new FileContainer(file, metadata);
            return _jsonSerializer.ToJson(fileContainer);
        }

        /// <summary>
        /// Copies only the last write time and length into a new FileInfo.
        /// </summary>
        public async UniTask<Bitwave.Platform.FileInfo> GetFileInfo(FileSystemPath fileSystemPath, System.Threading.CancellationToken cancellationToken = default)
        {
            var fileInfo = await _fileSystemManager.GetFileInfo(fileSystemPath, cancellationToken);
            return new Bitwave.Platform.FileInfo(fileInfo.LastWriteTime, fileInfo.Length);
        }
        
        private async UniTask<FileContainer> Load(FileSystemPath path, System.Threading.CancellationToken cancellationToken = default) 
        {
            // Checked first so a missing file yields null to callers rather than a load failure.
            if (!await _fileSystemManager.Exists(path, cancellationToken))
                return null;
            
            string json = null;
            // The whole file is read as bytes even when it was written as text, so the same buffer
            // feeds every decoding attempt.
            byte[] rawData = await _fileSystemManager.LoadBytes(path, cancellationToken);

            // Order matters: the fast format is tried first because Save writes it, then the slow
            // one. Only if both yield nothing is the data treated as uncompressed text.
            if (_fastCompressionUtility != null)
                json = TryDecompress(_fastCompressionUtility, rawData);

            if (string.IsNullOrEmpty(json) && _slowCompressionUtility != null)
                json = TryDecompress(_slowCompressionUtility, rawData);
            
            try
            {
                if (string.IsNullOrEmpty(json))
                {
                    // If we have a empty string at this point - the file must be saved without compression
                    json = PlatformConstants.DEFAULT_ENCODING.GetString(rawData);
                }

                return _jsonSerializer.FromJson<FileContainer>(json);
            }
            catch (Exception e)
            {
                throw new PlatformErrorException(FileSystemErrorCode.UnauthorizedAccessException, e);
            }
        }

        /// <summary>
        /// Returns null when decompression throws, letting Load move on to the next format instead
        /// of failing.
        /// </summary>
        internal static string TryDecompress(ICompressionUtility compressionUtility, byte[] bytes) 
        {
            string json = null;
            try
            {
                // Note that if we have bytes that aren't in this compressed format, then we might get an exception
                json = compressionUtility.Decompress(bytes);
            }
            catch (Exception)
            {
                // ignored
            }

            return json;
        }

        /// <summary>
        /// Every saved file holds this envelope; Metadata stays null when callers pass none.
        /// </summary>
        [Serializable]
        public class FileContainer
        {
            public string File;
            public string Metadata;

            public FileContainer(string file, string metadata)
            {
                File = file;
                Metadata = metadata;
            }
        }
    }
}
