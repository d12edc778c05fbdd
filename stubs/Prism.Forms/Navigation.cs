// Stands in for Prism.Forms (not served here): navigation parameters, the navigation/lifecycle interfaces and the
// page navigation service working on real Xamarin.Forms pages (names, app:/// roots, deep links, NavigationPage,
// MasterDetailPage detail, createTab/selectedTab, modal pushes, GoBack, GoBackToRoot, hardware back).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public enum NavigationMode { Back, New, Forward, Refresh }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        object this[string key] { get; }
        T GetValue<T>(string key);
    }

    /// <summary>Ordered key/value list (keys may repeat, e.g. createTab); missing keys read as null/default.</summary>
    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();
        internal NavigationMode? Mode;

        public NavigationParameters() { }

        /// <summary>From a query string "a=1&amp;b=2" (values unescaped strings).</summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                Add(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : null);
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));
        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);
        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;
        internal IEnumerable<object> All(string key) => _entries.Where(e => e.Key == key).Select(e => e.Value);

        public T GetValue<T>(string key)
        {
            var value = this[key];
            if (value == null) return default;
            if (value is T t) return t;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum) return (T)Enum.Parse(type, value.ToString(), true);
            return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NavigationParametersExtensions
    {
        /// <summary>New for a forward navigation, Back for GoBack/hardware back (null when the parameters came from elsewhere).</summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
            => (parameters as NavigationParameters)?.Mode ?? throw new ArgumentNullException(nameof(parameters), "The parameters hold no navigation mode.");
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware { }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(Uri uri);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name,
            INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => ((PageNavigationService)navigationService).Navigate(name, parameters, useModalNavigation, animated);

        public static Task<INavigationResult> GoBackToRootAsync(this INavigationService navigationService, INavigationParameters parameters = null)
            => ((PageNavigationService)navigationService).GoBackToRoot(parameters);
    }

    /// <summary>Navigation name -> page type (filled by RegisterForNavigation).</summary>
    public static class PageNavigationRegistry
    {
        static readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();
        public static void Register(string name, Type pageType) => _pages[name] = pageType;
        public static Type GetPageType(string name)
            => _pages.TryGetValue(name, out var t) ? t : throw new KeyNotFoundException($"No page is registered for navigation with the name '{name}'.");
        public static string GetPageName(Type pageType) => _pages.FirstOrDefault(p => p.Value == pageType).Key;
    }

    /// <summary>The INavigationService of one page (Page null: the application's, every navigation starts at the root).</summary>
    public class PageNavigationService : INavigationService, IPageAware
    {
        readonly IContainerProvider _container;
        internal static readonly HashSet<Page> OwnPops = new HashSet<Page>();   // pops that are not the hardware back button

        public PageNavigationService(IContainerProvider container) => _container = container;

        public Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name) => Navigate(name, null, null, true);
        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => Navigate(name, parameters, null, true);
        public Task<INavigationResult> NavigateAsync(Uri uri) => Navigate(uri.OriginalString, null, null, true);
        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => Navigate(uri.OriginalString, parameters, null, true);
        public Task<INavigationResult> GoBackAsync() => GoBack(null);
        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBack(parameters);

        static Application App => Application.Current;

        internal async Task<INavigationResult> Navigate(string target, INavigationParameters parameters, bool? useModal, bool animated)
        {
            try
            {
                var absolute = UriParsingHelper.IsAbsolute(target);
                await Process(absolute ? null : Page, UriParsingHelper.GetSegments(target), parameters, useModal, animated);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex) { return Fail(ex, target); }
        }

        static INavigationResult Fail(Exception ex, string what)
        {
            Console.Error.WriteLine($"[Prism] navigation '{what}' failed: {ex}");
            return new NavigationResult { Success = false, Exception = ex };
        }

        // One segment at a time; what lies behind a segment is built before the segment's page is notified (leaf first).
        async Task Process(Page current, Queue<string> segments, INavigationParameters parameters, bool? useModal, bool animated)
        {
            if (segments.Count == 0) return;
            var segment = segments.Dequeue();
            if (current == null) await ToRoot(segment, segments, parameters, useModal, animated);
            else if (current is FlyoutPage md) await ToDetail(md, segment, segments, parameters, useModal, animated);
            else if (current is NavigationPage nav) await IntoNavigationPage(nav, segment, segments, parameters, useModal, animated);
            else await Push(current, segment, segments, parameters, useModal, animated);
        }

        async Task ToRoot(string segment, Queue<string> segments, INavigationParameters parameters, bool? useModal, bool animated)
        {
            var page = CreatePage(segment);
            await Process(page, segments, parameters, useModal, animated);
            var old = App.MainPage;
            var oldModals = old?.Navigation.ModalStack.ToList() ?? new List<Page>();
            var from = PageUtilities.GetCurrentPage();
            App.MainPage = page;
            Notify(from, segment, page, parameters);
            foreach (var m in oldModals.AsEnumerable().Reverse()) PageUtilities.Destroy(m);
            if (old != null) PageUtilities.Destroy(old);
        }

        async Task ToDetail(FlyoutPage md, string segment, Queue<string> segments, INavigationParameters parameters, bool? useModal, bool animated)
        {
            var detail = md.Detail;
            if (detail != null && detail.GetType() == PageNavigationRegistry.GetPageType(UriParsingHelper.GetName(segment)))
            {
                await Process(detail, segments, parameters, useModal, animated);
                md.IsPresented = false;
                Notify(null, segment, detail, parameters);
                return;
            }
            var page = CreatePage(segment);
            await Process(page, segments, parameters, useModal, animated);
            md.Detail = page;
            md.IsPresented = false;
            Notify(detail == null ? null : PageUtilities.Unwrap(detail), segment, page, parameters);
            if (detail != null) PageUtilities.Destroy(detail);
        }

        // Descending into a NavigationPage: its stack is cleared to the root; a root of the wanted type is kept.
        async Task IntoNavigationPage(NavigationPage nav, string segment, Queue<string> segments, INavigationParameters parameters, bool? useModal, bool animated)
        {
            var stack = nav.Navigation.NavigationStack;
            if (stack.Count > 1)
            {
                var popped = stack.Skip(1).Reverse().ToList();
                await nav.PopToRootAsync(false);
                popped.ForEach(PageUtilities.Destroy);
            }
            var oldRoot = stack.FirstOrDefault();
            if (oldRoot != null && oldRoot.GetType() == PageNavigationRegistry.GetPageType(UriParsingHelper.GetName(segment)))
            {
                await Process(oldRoot, segments, parameters, useModal, animated);
                Notify(oldRoot, segment, oldRoot, parameters);
                return;
            }
            var page = CreatePage(segment);
            await nav.PushAsync(page, false);
            if (oldRoot != null) nav.Navigation.RemovePage(oldRoot);
            await Process(page, segments, parameters, useModal, animated);
            Notify(oldRoot, segment, page, parameters);
            if (oldRoot != null) PageUtilities.Destroy(oldRoot);
        }

        // From a page: push on its NavigationPage, or modally when it has none (or when asked to).
        async Task Push(Page current, string segment, Queue<string> segments, INavigationParameters parameters, bool? useModal, bool animated)
        {
            var page = CreatePage(segment);
            var nav = PageUtilities.GetNavigationPage(current);
            if (useModal ?? nav == null) await current.Navigation.PushModalAsync(page, animated && segments.Count == 0);
            else await nav.PushAsync(page, animated && segments.Count == 0);
            await Process(page, segments, parameters, useModal, animated);
            Notify(current, segment, page, parameters);
        }

        Page CreatePage(string segment)
        {
            var type = PageNavigationRegistry.GetPageType(UriParsingHelper.GetName(segment));
            Page page;
            // A page type with a parameterless constructor is created here with
            // Activator.CreateInstance and not through the container, unlike Prism.Forms, which
            // resolves every page from the container by its navigation name. Container
            // registrations and injections for such a page therefore have no effect in this stub.
            try { page = (Page)(type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : _container.Resolve(type)); }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (Mvvm.ViewModelLocator.GetAutowireViewModel(page) == null) Mvvm.ViewModelLocator.SetAutowireViewModel(page, true);
            PageUtilities.Attach(page);
            if (page is TabbedPage tabbed)
            {
                var query = new NavigationParameters(UriParsingHelper.GetQuery(segment));
                // Each createTab value is looked up as one registered name. Prism.Forms also
                // accepts the "NavigationPage|ViewA" form, which wraps the tab in a
                // NavigationPage. This stub does not split that form, so such a value fails the
                // registry lookup.
                foreach (var tab in query.All("createTab")) tabbed.Children.Add(CreatePage(tab.ToString()));
                var selected = query["selectedTab"]?.ToString();
                if (selected != null)
                {
                    var selectedType = PageNavigationRegistry.GetPageType(selected);
                    var tab = tabbed.Children.FirstOrDefault(c => PageUtilities.Unwrap(c).GetType() == selectedType);
                    if (tab != null) tabbed.CurrentPage = tab;
                }
            }
            return page;
        }

        static void Notify(Page from, string segment, Page to, INavigationParameters parameters)
        {
            var p = UriParsingHelper.GetSegmentParameters(segment, parameters);
            p.Mode = NavigationMode.New;
            if (from != null) PageUtilities.OnNavigatedFrom(from, p);
            PageUtilities.OnNavigatedTo(to, p);
        }

        static NavigationParameters BackParameters(INavigationParameters parameters)
        {
            var p = UriParsingHelper.GetSegmentParameters("", parameters);
            p.Mode = NavigationMode.Back;
            return p;
        }

        async Task<INavigationResult> GoBack(INavigationParameters parameters)
        {
            try
            {
                var page = Page ?? PageUtilities.GetCurrentPage();
                var nav = page == null ? null : PageUtilities.GetNavigationPage(page);
                Page popped, to;
                if (nav != null && nav.Navigation.NavigationStack.Count > 1)
                {
                    OwnPops.Add(nav.CurrentPage);
                    popped = await nav.PopAsync();
                    OwnPops.Remove(popped);
                    to = nav.CurrentPage;
                }
                else if (App.MainPage.Navigation.ModalStack.Count > 0)
                {
                    popped = await App.MainPage.Navigation.PopModalAsync();
                    to = PageUtilities.GetCurrentPage();
                }
                else throw new InvalidOperationException("There is no page to go back from: the page is the application's root.");
                var p = BackParameters(parameters);
                PageUtilities.OnNavigatedFrom(popped, p);
                PageUtilities.OnNavigatedTo(to, p);
                PageUtilities.Destroy(popped);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex) { return Fail(ex, "GoBack"); }
        }

        internal async Task<INavigationResult> GoBackToRoot(INavigationParameters parameters)
        {
            try
            {
                var page = Page ?? PageUtilities.GetCurrentPage();
                var nav = PageUtilities.GetNavigationPage(page) ?? throw new InvalidOperationException("The page is not in a NavigationPage.");
                var popped = nav.Navigation.NavigationStack.Skip(1).Reverse().ToList();
                await nav.PopToRootAsync();
                var p = BackParameters(parameters);
                foreach (var gone in popped) { PageUtilities.OnNavigatedFrom(gone, p); PageUtilities.Destroy(gone); }
                PageUtilities.OnNavigatedTo(nav.RootPage, p);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex) { return Fail(ex, "GoBackToRoot"); }
        }
    }
}

namespace Prism.Common
{
    using Prism.AppModel;
    using Prism.Navigation;

    /// <summary>Something bound to one page (the navigation service of that page).</summary>
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    /// <summary>Navigation strings: "app:///A/B?x=1", "/A/B", "A/B/C?createTab=T&amp;selectedTab=T".</summary>
    public static class UriParsingHelper
    {
        public static bool IsAbsolute(string uri) => uri.StartsWith("/") || uri.Contains("://");

        public static Queue<string> GetSegments(string uri)
        {
            var i = uri.IndexOf("://", StringComparison.Ordinal);
            if (i >= 0) uri = uri.Substring(i + 3);
            return new Queue<string>(uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public static string GetName(string segment) => segment.Split('?')[0];
        public static string GetQuery(string segment) => segment.Contains("?") ? segment.Substring(segment.IndexOf('?') + 1) : "";

        /// <summary>The segment's query parameters followed by the caller's.</summary>
        public static NavigationParameters GetSegmentParameters(string segment, INavigationParameters parameters)
        {
            var result = new NavigationParameters(GetQuery(segment));
            if (parameters != null) foreach (var kv in parameters) result.Add(kv.Key, kv.Value);
            return result;
        }
    }

    /// <summary>Walks Forms page trees and calls the Prism interfaces on a page and on its BindingContext.</summary>
    public static class PageUtilities
    {
        static readonly BindableProperty HookedProperty = BindableProperty.CreateAttached("PrismHooked", typeof(bool), typeof(PageUtilities), false);
        static readonly BindableProperty ActiveTabProperty = BindableProperty.CreateAttached("PrismActiveTab", typeof(Page), typeof(PageUtilities), null);

        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T v) action(v);
            // a BindingContext inherited from the parent (a container page without a view model of its own) is not this page's
            if (view is Element e && e.BindingContext is T vm && !ReferenceEquals(vm, view) && !ReferenceEquals(e.Parent?.BindingContext, vm)) action(vm);
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<INavigatedAware>(page, a => a.OnNavigatedFrom(parameters));
            if (page is TabbedPage t && t.CurrentPage != null) OnNavigatedFrom(t.CurrentPage, parameters);
        }

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<INavigatedAware>(page, a => a.OnNavigatedTo(parameters));
            if (page is TabbedPage t && t.CurrentPage != null) OnNavigatedTo(t.CurrentPage, parameters);
        }

        /// <summary>IDestructible on the page, the pages it holds, and their view models.</summary>
        public static void Destroy(Page page)
        {
            if (page == null) return;
            if (page is NavigationPage nav) foreach (var p in nav.Navigation.NavigationStack.Reverse().ToList()) Destroy(p);
            else if (page is MultiPage<Page> multi) foreach (var p in multi.Children.ToList()) Destroy(p);
            else if (page is FlyoutPage md) { Destroy(md.Detail); Destroy(md.Flyout); }
            InvokeViewAndViewModelAction<IDestructible>(page, d => d.Destroy());
        }

        /// <summary>The page shown: top modal, else MainPage, through MasterDetail details and NavigationPage tops.</summary>
        public static Page GetCurrentPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return null;
            return Unwrap(main.Navigation.ModalStack.LastOrDefault() ?? main);
        }

        public static Page Unwrap(Page page)
        {
            while (true)
            {
                if (page is FlyoutPage md && md.Detail != null) page = md.Detail;
                else if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
                else return page;
            }
        }

        /// <summary>The NavigationPage that holds the page (directly or through a TabbedPage), or null.</summary>
        public static NavigationPage GetNavigationPage(Page page)
        {
            for (var p = page; p?.Parent is Page parent; p = parent)
            {
                if (parent is NavigationPage nav) return nav;
                if (!(parent is MultiPage<Page>)) return null;
            }
            return null;
        }

        /// <summary>Once per page: appearing/disappearing to IPageLifecycleAware, tab changes to IActiveAware,
        /// hardware back (NavigationPage.Popped) to OnNavigatedFrom/OnNavigatedTo/Destroy.</summary>
        public static void Attach(Page page)
        {
            if ((bool)page.GetValue(HookedProperty)) return;
            page.SetValue(HookedProperty, true);
            page.Appearing += (s, e) => InvokeViewAndViewModelAction<IPageLifecycleAware>(page, a => a.OnAppearing());
            page.Disappearing += (s, e) => InvokeViewAndViewModelAction<IPageLifecycleAware>(page, a => a.OnDisappearing());
            if (page is NavigationPage nav)
                nav.Popped += (s, e) =>
                {
                    if (PageNavigationService.OwnPops.Remove(e.Page)) return;
                    var p = new NavigationParameters { Mode = NavigationMode.Back };
                    OnNavigatedFrom(e.Page, p);
                    if (nav.CurrentPage != null) OnNavigatedTo(nav.CurrentPage, p);
                    Destroy(e.Page);
                };
            if (page is TabbedPage tabbed)
            {
                void Select()
                {
                    var last = (Page)tabbed.GetValue(ActiveTabProperty);
                    if (last == tabbed.CurrentPage) return;
                    if (last != null) SetActive(last, false);
                    tabbed.SetValue(ActiveTabProperty, tabbed.CurrentPage);
                    if (tabbed.CurrentPage != null) SetActive(tabbed.CurrentPage, true);
                }
                tabbed.CurrentPageChanged += (s, e) => Select();
                tabbed.Appearing += (s, e) => { if (tabbed.CurrentPage != null) SetActive(tabbed.CurrentPage, true); };
                tabbed.Disappearing += (s, e) => { if (tabbed.CurrentPage != null) SetActive(tabbed.CurrentPage, false); };
                Select();
            }
        }

        static void SetActive(Page page, bool active)
            => InvokeViewAndViewModelAction<IActiveAware>(Unwrap(page), a => a.IsActive = active);
    }
}
