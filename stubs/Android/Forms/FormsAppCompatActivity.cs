// Stand-in of Xamarin.Forms.Platform.Android.FormsAppCompatActivity and its Platform: LoadApplication makes the
// Application current and shows its MainPage as a phone would, without renderers: pages get Appearing/Disappearing
// when they come to the screen or leave it (main page changes, NavigationPage push/pop, tab changes, master-detail
// detail changes, modal pages), and each page shown is printed ("[page] Full.Type.Name").
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application _application;
        AndroidPlatform _platform;
        bool _started;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            // This platform only tracks pages and raises their Appearing and Disappearing events,
            // so the activity's window shows nothing; the Xamarin.Forms Android platform builds a
            // renderer and native views for each page instead.
            _platform = new AndroidPlatform(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        /// <summary>The back key: the top page handles it (a NavigationPage pops), else a modal page is closed,
        /// else the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (_platform != null && _platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }

    /// <summary>The screen of the app: its main page with the modal pages over it.</summary>
    internal class AndroidPlatform : INavigation
    {
        readonly Application _application;
        readonly List<Page> _modals = new List<Page>();
        readonly HashSet<Page> _hooked = new HashSet<Page>();
        Page _mainPage;

        public AndroidPlatform(Application application)
        {
            _application = application;
            application.PageAppearing += OnPageAppearing;
            application.PageDisappearing += OnPageDisappearing;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.NavigationProxy.Inner = this;
            SetPage(application.MainPage);
        }

        Page Top => _modals.Count > 0 ? _modals[_modals.Count - 1] : _mainPage;

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                SetPage(_application.MainPage);
        }

        void SetPage(Page page)
        {
            if (page == _mainPage)
                return;
            foreach (var modal in _modals.AsEnumerable().Reverse())
                Disappear(modal);
            _modals.Clear();
            Disappear(_mainPage);
            _mainPage = page;
            Appear(page);
        }

        static void Appear(Page page)
        {
            if (page != null)
                ((IPageController)page).SendAppearing();
        }

        static void Disappear(Page page)
        {
            if (page == null)
                return;
            ((IPageController)page).SendDisappearing();
            // A main page taken off the application tells it nothing: its detail and menu leave the screen here.
            if (page is FlyoutPage masterDetailPage)
                DisappearParts(masterDetailPage);
        }

        static void DisappearParts(FlyoutPage masterDetailPage)
        {
            Disappear(masterDetailPage.Detail);
            Disappear(masterDetailPage.Flyout);
        }

        void OnPageAppearing(object sender, Page page)
        {
            // A page on screen has its (here absent) renderer: Forms then sends its alerts and action sheets
            page.IsPlatformEnabled = true;
            switch (page)
            {
                case NavigationPage navigationPage:
                    if (_hooked.Add(page))
                    {
                        navigationPage.Pushed += (s, e) => Switch(navigationPage, navigationPage.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault(), e.Page);
                        navigationPage.Popped += (s, e) => Switch(navigationPage, e.Page, navigationPage.CurrentPage);
                        navigationPage.PoppedToRoot += (s, e) =>
                        {
                            foreach (var popped in ((PoppedToRootEventArgs)e).PoppedPages)
                                Disappear(popped);
                            Switch(navigationPage, null, navigationPage.RootPage);
                        };
                    }
                    break;
                case TabbedPage tabbedPage:
                    if (_hooked.Add(page))
                    {
                        Page current = tabbedPage.CurrentPage;
                        tabbedPage.CurrentPageChanged += (s, e) =>
                        {
                            Switch(tabbedPage, current, tabbedPage.CurrentPage);
                            current = tabbedPage.CurrentPage;
                        };
                    }
                    break;
                case FlyoutPage masterDetailPage:
                    Appear(masterDetailPage.Flyout);
                    Appear(masterDetailPage.Detail);
                    if (_hooked.Add(page))
                    {
                        Page detail = masterDetailPage.Detail;
                        masterDetailPage.PropertyChanged += (s, e) =>
                        {
                            if (e.PropertyName != nameof(FlyoutPage.Detail) || masterDetailPage.Detail == detail)
                                return;
                            Switch(masterDetailPage, detail, masterDetailPage.Detail);
                            detail = masterDetailPage.Detail;
                        };
                    }
                    break;
                default:
                    if (!(page is IPageContainer<Page>))
                    {
                        lock (Forms.ShownPages)
                            Forms.ShownPages.Add(page);
                        Console.WriteLine($"[page] {page.GetType().FullName}");
                    }
                    break;
            }
        }

        void OnPageDisappearing(object sender, Page page)
        {
            if (page is FlyoutPage masterDetailPage)
                DisappearParts(masterDetailPage);
        }

        /// <summary>Inside a container on screen, the page shown changes from one to the other.</summary>
        void Switch(Page container, Page from, Page to)
        {
            if (!IsOnScreen(container))
                return;
            Disappear(from);
            Appear(to);
        }

        bool IsOnScreen(Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
            {
                if (e == Top)
                    return true;
                if (e.Parent is Page parent && !IsShownChild(parent, e))
                    return false;
            }
            return false;
        }

        static bool IsShownChild(Page parent, Element child)
        {
            switch (parent)
            {
                case NavigationPage n: return n.CurrentPage == child;
                case TabbedPage t: return t.CurrentPage == child;
                case FlyoutPage m: return m.Detail == child || m.Flyout == child;
                default: return true;
            }
        }

        public bool SendBackButtonPressed()
        {
            var top = Top;
            if (top == null)
                return false;
            if (top.SendBackButtonPressed())
                return true;
            if (_modals.Count > 0)
            {
                _application.NavigationProxy.PopModalAsync();
                return true;
            }
            return false;
        }

        #region INavigation (modal pages; Android has no global push without a NavigationPage)

        public IReadOnlyList<Page> ModalStack => _modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        /// <summary>
        /// The animated argument is ignored and the returned task is already complete, while the
        /// Xamarin.Forms Android platform can animate a modal page onto the screen.
        /// </summary>
        public Task PushModalAsync(Page modal, bool animated)
        {
            var previous = Top;
            _modals.Add(modal);
            Disappear(previous);
            Appear(modal);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        /// <summary>
        /// The animated argument is ignored here too, and the popped page is returned at once,
        /// while the Android platform can animate the modal page off the screen.
        /// </summary>
        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0)
                throw new InvalidOperationException("No modal page to pop.");
            var modal = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Disappear(modal);
            Appear(Top);
            return Task.FromResult(modal);
        }

        public void InsertPageBefore(Page page, Page before) => throw NoNavigationPage();

        public Task<Page> PopAsync() => throw NoNavigationPage();

        public Task<Page> PopAsync(bool animated) => throw NoNavigationPage();

        public Task PopToRootAsync() => throw NoNavigationPage();

        public Task PopToRootAsync(bool animated) => throw NoNavigationPage();

        public Task PushAsync(Page page) => throw NoNavigationPage();

        public Task PushAsync(Page page, bool animated) => throw NoNavigationPage();

        public void RemovePage(Page page) => throw NoNavigationPage();

        static Exception NoNavigationPage() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        #endregion
    }
}
