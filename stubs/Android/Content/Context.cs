// Stand-in of Android.Content.Context: base of Activity, what Forms.Init takes.
namespace Android.Content
{
    public abstract class Context
    {
    }
}
