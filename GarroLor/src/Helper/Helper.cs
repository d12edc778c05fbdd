/*
 * Provides two kinds of helpers: event helpers that raise a handler only when one is attached, and
 * string extensions that create, check, delete, save and load files in the app's local storage.
 * EventArgs<T> carries a single value, so an event can pass any payload without a dedicated args
 * class. Every storage method creates its own FileSystem and works on LocalStorage, so no state is
 * shared between calls. The file name is used as given, relative to that local storage folder.
 */
using System;
using System.IO;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Plugin.NetStandardStorage.Abstractions.Types;
using Plugin.NetStandardStorage.Implementations;

namespace GarroLor.Helper
{
    public class EventArgs<T> : EventArgs
    {
        #region Constructors

        public EventArgs(T value)
        {
            Value = value;
        }

        #endregion

        /// <summary>
        /// The private setter fixes the value once the constructor has stored it.
        /// </summary>
        public T Value { get; private set; }
    }

    public static class EventExtensions
    {
        #region Public Methods

        /// <summary>
        /// Wraps the value in a new EventArgs&lt;T&gt; on each call. When no handler is subscribed,
        /// nothing is allocated and nothing is raised.
        /// </summary>
        public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            if (handler != null)
            {
                handler(sender, new EventArgs<T>(value));
            }
        }

        #endregion

        /// <summary>
        /// Unlike Invoke, the caller builds the args, and the return value reports whether any
        /// handler ran.
        /// </summary>
        public static bool TryInvoke<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
                return true;
            }

            return false;
        }
    }

    public static class PCLStorageHelper
    {
        #region Public Methods

        public static bool IsFileExist(this string fileName)
        {
            var folder = new FileSystem().LocalStorage;
            return folder.CheckFileExists(fileName);
        }

        public static IFile CreateFile(this string filename)
        {
            var folder = new FileSystem().LocalStorage;
            // ReplaceExisting overwrites a file that already has this name instead of failing.
            return folder.CreateFile(filename, CreationCollisionOption.ReplaceExisting);
        }

        public static bool DeleteFile(this string fileName)
        {
            var folder = new FileSystem().LocalStorage;
            // A missing file is not an error: the method returns false and leaves storage
            // unchanged.
            if (IsFileExist(fileName))
            {
                folder.GetFile(fileName).Delete();
                return true;
            }

            return false;
        }

        public static void SaveImage(byte[] image, string fileName)
        {
            var folder = new FileSystem().LocalStorage;
            // The file is recreated on each save, so an old, longer image leaves no trailing
            // bytes.
            using (var stream = folder.CreateFile(fileName, CreationCollisionOption.ReplaceExisting)
                .Open(FileAccess.ReadWrite))
            {
                stream.Write(image, 0, image.Length);
            }
        }

        public static byte[] LoadImage(string fileName)
        {
            var folder = new FileSystem().LocalStorage;

            using (var stream = folder
                .GetFile(fileName).Open(FileAccess.ReadWrite))
            {
                var len = stream.Length;
                // The buffer is sized from the stream length so that the whole file is requested
                // in one Read call.
                var dataToRead = new byte[len];
                stream.Read(dataToRead, 0, (int) len);
                return dataToRead;
            }
        }

        #endregion
    }
}
