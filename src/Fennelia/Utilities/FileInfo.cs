/*
 * Holds a file's last write time and length together, as IFileUtility.GetFileInfo returns them.
 */
using System;

namespace Fennelia.Utilities
{
    public class FileInfo
    {
        public DateTime LastWriteTime { get; }
        public long Length { get; }

        public FileInfo(DateTime lastWriteTime, long length)
        {
            LastWriteTime = lastWriteTime;
            Length = length;
        }
    }
}
