// Stand-in for Plugin.NetStandardStorage (its Abstractions.Interfaces, Abstractions.Types and Implementations
// namespaces), which NuGet does not serve here. Local storage is the app's data folder (Xamarin.Essentials
// stand-in FileSystem.AppDataDirectory); files are real files there.
using System.IO;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.NetStandardStorage.Abstractions.Types;

namespace Plugin.NetStandardStorage
{
    public static class CrossStorage
    {
        public static Implementations.FileSystem FileSystem => new Implementations.FileSystem();
    }
}

namespace Plugin.NetStandardStorage.Implementations
{
    public class FileSystem
    {
        public IFolder LocalStorage => new Folder(Xamarin.Essentials.FileSystem.AppDataDirectory);
    }

    public class Folder : IFolder
    {
        public Folder(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }

        public bool CheckFileExists(string name) => System.IO.File.Exists(Path.Combine(FullPath, name));

        // The app only ever replaces an existing file.
        public IFile CreateFile(string name, CreationCollisionOption option)
        {
            var caminho = Path.Combine(FullPath, name);
            // The option argument is not read. File.Create truncates any file already at that
            // path, which matches ReplaceExisting, and CreationCollisionOption has no other value
            // here.
            System.IO.File.Create(caminho).Dispose();
            return new File(caminho);
        }

        public IFile GetFile(string name)
        {
            var caminho = Path.Combine(FullPath, name);
            return System.IO.File.Exists(caminho) ? new File(caminho) : throw new FileNotFoundException(null, caminho);
        }
    }

    public class File : IFile
    {
        public File(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }

        public Stream Open(FileAccess fileAccess) => System.IO.File.Open(FullPath, FileMode.Open, fileAccess);

        public void Delete() => System.IO.File.Delete(FullPath);
    }
}

namespace Plugin.NetStandardStorage.Abstractions.Interfaces
{
    public interface IFolder
    {
        string FullPath { get; }
        bool CheckFileExists(string name);
        IFile CreateFile(string name, CreationCollisionOption option);
        IFile GetFile(string name);
    }

    public interface IFile
    {
        string FullPath { get; }
        Stream Open(FileAccess fileAccess);
        void Delete();
    }
}

namespace Plugin.NetStandardStorage.Abstractions.Types
{
    public enum CreationCollisionOption { ReplaceExisting }
}
