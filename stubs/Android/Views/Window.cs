// Stand-in of Android.Views.Window and WindowManagerFlags: the activity's window keeps its flags
// (FLAG_SECURE is what a phone reads to keep the screen out of captures and the recents list).
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        None = 0,
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        Secure = 0x2000,
    }

    public class WindowManagerLayoutParams
    {
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) =>
            Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
    }
}
