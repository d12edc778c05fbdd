// Stand-in for Xamarin.Essentials (served, but off a device every call the app makes throws).
// The app's data folder: environment variable GARROLOR_DATA, default ~/.garrolor; read on every call, created if missing.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var pasta = Environment.GetEnvironmentVariable("GARROLOR_DATA");
                if (string.IsNullOrEmpty(pasta))
                    pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".garrolor");
                Directory.CreateDirectory(pasta);
                return pasta;
            }
        }
    }
}
