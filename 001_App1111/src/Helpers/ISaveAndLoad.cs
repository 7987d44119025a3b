/*
 * Declares text-file storage keyed by file name: async save and load, an existence check, and a
 * synchronous load.
 */
using System.Threading.Tasks;

namespace App1111.Helpers
{
    public interface ISaveAndLoad
    {
        Task SaveTextAsync(string filename, string text);
        Task<string> LoadTextAsync(string filename);
        bool FileExists(string filename);
        string LoadText(string filename);
    }
}
