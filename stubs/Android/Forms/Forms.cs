// Stand-in of Xamarin.Forms.Forms (Xamarin.Forms.Platform.Android): Init installs the Forms platform on the main
// thread (Looper.Prepare() must have run on it): platform services, device info, system resources, the app's
// [assembly: Dependency]/ExportFont registrations, device culture pt-BR, and the answers to
// Page.DisplayAlert / DisplayActionSheet, taken from queues a test fills (empty queue: the cancel button).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object s_subscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        /// <summary>Answers to DisplayAlert with two buttons: true = accept. Empty: cancel (false).</summary>
        public static ConcurrentQueue<bool> AlertAnswers { get; } = new ConcurrentQueue<bool>();

        /// <summary>Answers to DisplayActionSheet: the button text chosen. Empty: the cancel button.</summary>
        public static ConcurrentQueue<string> ActionSheetAnswers { get; } = new ConcurrentQueue<string>();

        /// <summary>Every alert shown, as "title | message".</summary>
        public static List<string> Alerts { get; } = new List<string>();

        /// <summary>Every action sheet shown, as "title | button1, button2...".</summary>
        public static List<string> ActionSheets { get; } = new List<string>();

        /// <summary>Every page shown (not the containers: NavigationPage, TabbedPage, MasterDetailPage).</summary>
        public static List<Page> ShownPages { get; } = new List<Page>();

        /// <summary>Uris opened with Device.OpenUri.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static void Init(Context activity, Bundle bundle)
        {
            if (Looper.MainLooper == null || !Looper.MainLooper.IsCurrentThread)
                throw new InvalidOperationException("Forms.Init must run on the main thread (Looper.Prepare()).");
            Context = activity;

            LoadReferences(activity.GetType().Assembly, new HashSet<string>());

            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Ticker.SetDefault(null); // the animation ticker of this main thread is made on first use
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(HandlerAttribute) });

            var culture = new CultureInfo("pt-BR");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            MessagingCenter.Unsubscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName, OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName, OnActionSheet);

            IsInitialized = true;
        }

        static void OnAlert(Page sender, AlertArguments arguments)
        {
            bool answer = arguments.Accept != null && AlertAnswers.TryDequeue(out var a) && a;
            lock (Alerts)
                Alerts.Add($"{arguments.Title} | {arguments.Message}");
            Console.WriteLine($"[alert] {arguments.Title} | {arguments.Message} -> {(answer ? arguments.Accept : arguments.Cancel)}");
            arguments.SetResult(answer);
        }

        static void OnActionSheet(Page sender, ActionSheetArguments arguments)
        {
            var answer = ActionSheetAnswers.TryDequeue(out var a) ? a : arguments.Cancel;
            lock (ActionSheets)
                ActionSheets.Add($"{arguments.Title} | {string.Join(", ", arguments.Buttons ?? Enumerable.Empty<string>())}");
            Console.WriteLine($"[actionsheet] {arguments.Title} | {string.Join(", ", arguments.Buttons ?? Enumerable.Empty<string>())} -> {answer}");
            arguments.SetResult(answer);
        }

        /// <summary>Loads the app's assemblies (the activity's and the non-framework ones it references), so that
        /// the assembly scans (Dependency, ExportFont, XmlnsDefinition) see them, as the APK's assemblies are on a phone.</summary>
        static void LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            if (!seen.Add(assembly.FullName))
                return;
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name == "netstandard" || name.Name == "mscorlib")
                    continue;
                try
                {
                    LoadReferences(Assembly.Load(name), seen);
                }
                catch (Exception)
                {
                    // a reference the app never loads on this host
                }
            }
        }
    }
}
