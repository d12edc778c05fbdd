// Stand-in for Syncfusion.Licensing, which NuGet does not serve here. The licence check stays in force: no key is
// valid here (none is made), so RegisterLicense only records and prints that the licence is not valid; like the
// library it neither throws nor stops the app.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static bool IsLicenseValid { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            IsLicenseValid = false;
            Console.WriteLine("[Syncfusion] licence key not valid");
        }
    }
}
