/*
 * Directory operations whose results come back through Async completions, so an implementation may
 * finish them after the call returns.
 */
using System.IO;

namespace Fennelia.Utilities
{
    public interface IDirectoryUtility
    {
        Async<bool> Create(string path);
        Async<string[]> GetFiles(string path, string searchPattern, SearchOption options);
        Async<bool> Exists(string path);
    }
}
