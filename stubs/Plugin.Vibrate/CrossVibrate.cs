// Stand-in for Xam.Plugins.Vibrate (Plugin.Vibrate, Plugin.Vibrate.Abstractions), which NuGet does not serve here.
// Nothing vibrates: each request is kept in Durations.
using System;
using System.Collections.Generic;
using Plugin.Vibrate.Abstractions;

namespace Plugin.Vibrate
{
    public static class CrossVibrate
    {
        public static VibrateImplementation Current { get; set; } = new VibrateImplementation();
    }

    public class VibrateImplementation : IVibrate
    {
        public List<TimeSpan> Durations { get; } = new List<TimeSpan>();

        public void Vibration(TimeSpan vibrateSpan) => Durations.Add(vibrateSpan);
    }
}

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration(TimeSpan vibrateSpan);
    }
}
