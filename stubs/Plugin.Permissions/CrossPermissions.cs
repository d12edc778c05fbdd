// Stand-in for Plugin.Permissions (Plugin.Permissions, Plugin.Permissions.Abstractions), which NuGet does not serve
// here. Every permission is granted unless a test sets Status.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; set; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        public PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() => Task.FromResult(Status);

        public Task<PermissionStatus> RequestPermissionAsync<T>() => Task.FromResult(Status);
    }

    public class LocationPermission { }
}

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Granted, Unknown }
}
