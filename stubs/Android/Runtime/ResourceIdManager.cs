// Stand-in of Android.Runtime.ResourceIdManager (Xamarin.Android): the generated Resource class calls it from its
// static constructor; with no Android resource table here there are no ids to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
