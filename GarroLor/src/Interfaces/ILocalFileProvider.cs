/*
 * Declares asynchronously saving a Stream under a file name, yielding a string.
 */
using System.IO;
using System.Threading.Tasks;

namespace GarroLor.Interfaces
{
    public interface ILocalFileProvider
    {
        Task<string> SaveFileToDisk(Stream stream, string fileName);
    }
}
