// Stand-in for Xamarin.Essentials Clipboard, Browser, Launcher, Share, Vibration and DeviceInfo (served, but off a
// device every call throws). Clipboard holds text in memory; browser, launcher, share sheet and vibrator keep what
// they were asked (public lists) and report success; the device is an Android phone.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Unlike Xamarin.Essentials, this Clipboard has no ClipboardContentChanged event, so setting
    /// text here raises nothing.
    /// </summary>
    public static class Clipboard
    {
        static string texto;

        public static bool HasText => !string.IsNullOrEmpty(texto);

        public static Task SetTextAsync(string text)
        {
            texto = text;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(texto);
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Opened.Add(uri);
            Console.WriteLine("[Browser] " + uri);
            return Task.FromResult(true);
        }
    }

    public static class Launcher
    {
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task<bool> TryOpenAsync(Uri uri)
        {
            Opened.Add(uri);
            Console.WriteLine("[Launcher] " + uri);
            return Task.FromResult(true);
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static List<ShareFileRequest> Requests { get; } = new List<ShareFileRequest>();

        public static Task RequestAsync(ShareFileRequest request)
        {
            Requests.Add(request);
            Console.WriteLine("[Share] " + request.Title + ": " + request.File?.FullPath);
            return Task.CompletedTask;
        }
    }

    public static class Vibration
    {
        public static List<TimeSpan> Durations { get; } = new List<TimeSpan>();

        public static void Vibrate(TimeSpan duration) => Durations.Add(duration);
    }

    /// <summary>
    /// Only Android is defined here; the Xamarin.Essentials struct also offers iOS, UWP, Unknown
    /// and other platforms, plus a Create method.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string nome;

        DevicePlatform(string nome) => this.nome = nome;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public bool Equals(DevicePlatform other) => nome == other.nome;
        public override bool Equals(object obj) => obj is DevicePlatform outra && Equals(outra);
        public override int GetHashCode() => nome?.GetHashCode() ?? 0;
        public override string ToString() => nome ?? string.Empty;
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
