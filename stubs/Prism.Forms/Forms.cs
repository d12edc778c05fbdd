// Stands in for Prism.Forms (not served here): container interfaces, PrismApplicationBase (bootstrap),
// ViewModelLocator (autowiring), EventToCommandBehavior, IPageDialogService and IPageLifecycleAware.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        /// <summary>Resolves with the given instances used for constructor parameters of those types.</summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    /// <summary>
    /// Only these four registration members exist here. Prism's IContainerRegistry also has named
    /// registrations, which the app cannot call against this one.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry Register(Type from, Type to);
        bool IsRegistered(Type type);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

    public static class IContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
        public static IContainerRegistry Register<T>(this IContainerRegistry r) => r.Register(typeof(T), typeof(T));
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry r) where TTo : TFrom => r.Register(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry r) => r.RegisterSingleton(typeof(T), typeof(T));
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry r) where TTo : TFrom => r.RegisterSingleton(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry r, T instance) => r.RegisterInstance(typeof(T), instance);

        /// <summary>Registers the page under `name` (default: its class name) for navigation.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry r, string name = null) where TView : Page
            => PageNavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView));

        /// <summary>As above, and the page's view model is TViewModel instead of the naming convention's.</summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry r, string name = null) where TView : Page where TViewModel : class
        {
            r.RegisterForNavigation<TView>(name);
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }
    }
}

namespace Prism
{
    /// <summary>Bootstrap: container, platform and app registrations, then OnInitialized (all inside the constructor).</summary>
    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase(IPlatformInitializer platformInitializer = null)
        {
            var container = CreateContainerExtension();
            Container = container;
            // Only these three services are registered before the app's own types. Prism.Forms
            // also registers others, such as IEventAggregator and IDeviceService. Here those
            // resolve only if the platform or the app registers them.
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.Register(typeof(INavigationService), typeof(PageNavigationService));
            container.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            ViewModelLocator.Factory = (view, type) => view is Page page
                ? container.Resolve(type, (typeof(INavigationService), CreateNavigationService(page)))
                : container.Resolve(type);
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = CreateNavigationService(null);
            // No module step runs here. In Prism.Forms, the module catalog is configured and its
            // IModule entries are registered and initialised before OnInitialized. Here an
            // IModule's RegisterTypes and OnInitialized are never called.
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        /// <summary>The application's navigation service (bound to no page: navigates from the root).</summary>
        protected INavigationService NavigationService { get; set; }

        protected abstract IContainerExtension CreateContainerExtension();
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
        protected abstract void OnInitialized();

        INavigationService CreateNavigationService(Page page)
        {
            var service = Container.Resolve<INavigationService>();
            if (service is IPageAware aware) aware.Page = page;
            return service;
        }
    }
}

namespace Prism.Mvvm
{
    /// <summary>AutowireViewModel: GarroLor.Views.XPage gets GarroLor.ViewModels.XPageViewModel (or the registered one).</summary>
    public static class ViewModelLocator
    {
        static readonly System.Collections.Generic.Dictionary<Type, Type> _registered = new System.Collections.Generic.Dictionary<Type, Type>();
        internal static Func<object, Type, object> Factory = (view, type) => Activator.CreateInstance(type);
        internal static void Register(Type view, Type viewModel) => _registered[view] = viewModel;

        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: (b, o, n) => { if ((bool?)n == true) Autowire(b); });

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);
        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        static void Autowire(BindableObject view)
        {
            if (view is Page page) PageUtilities.Attach(page);
            var viewType = view.GetType();
            if (!_registered.TryGetValue(viewType, out var vmType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                vmType = viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
            }
            if (vmType != null) view.BindingContext = Factory(view, vmType);
        }
    }
}

namespace Prism.AppModel
{
    /// <summary>Told when its page appears and disappears.</summary>
    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }
}

namespace Prism.Services
{
    /// <summary>
    /// Only these three dialog members exist here. Prism's IPageDialogService also has
    /// DisplayActionSheetAsync overloads that take IActionSheetButton instances.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>Shows the dialogs on the page currently shown (Page.DisplayAlert / DisplayActionSheet).</summary>
    public class PageDialogService : IPageDialogService
    {
        static Page Current => PageUtilities.GetCurrentPage() ?? throw new InvalidOperationException("No page is shown.");
        public Task DisplayAlertAsync(string title, string message, string cancelButton) => Current.DisplayAlert(title, message, cancelButton);
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
            => Current.DisplayAlert(title, message, acceptButton, cancelButton);
        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
            => Current.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
    }
}

namespace Prism.Behaviors
{
    /// <summary>Runs Command when the associated element raises EventName. Parameter: CommandParameter, else the
    /// EventArgsParameterPath value of the event args, else the EventArgsConverter result, else the event args.</summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior),
            propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Subscribe());
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterParameterProperty = BindableProperty.Create(nameof(EventArgsConverterParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsParameterPathProperty = BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }
        public object EventArgsConverterParameter { get => GetValue(EventArgsConverterParameterProperty); set => SetValue(EventArgsConverterParameterProperty, value); }
        public string EventArgsParameterPath { get => (string)GetValue(EventArgsParameterPathProperty); set => SetValue(EventArgsParameterPathProperty, value); }

        public VisualElement AssociatedObject { get; private set; }
        EventInfo _event;
        Delegate _handler;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnContextChanged;
            Subscribe();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unsubscribe();
            bindable.BindingContextChanged -= OnContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnContextChanged(object sender, EventArgs e) => BindingContext = AssociatedObject.BindingContext;

        void Subscribe()
        {
            Unsubscribe();
            if (AssociatedObject == null || string.IsNullOrEmpty(EventName)) return;
            _event = AssociatedObject.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}' on {AssociatedObject.GetType().Name}");
            _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised)).CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(AssociatedObject, _handler);
        }

        void Unsubscribe()
        {
            if (_event != null && AssociatedObject != null) _event.RemoveEventHandler(AssociatedObject, _handler);
            _event = null;
        }

        void OnEventRaised(object sender, EventArgs eventArgs)
        {
            if (Command == null) return;
            var parameter = CommandParameter;
            if (parameter == null && eventArgs != null && !string.IsNullOrEmpty(EventArgsParameterPath))
            {
                object value = eventArgs;
                foreach (var name in EventArgsParameterPath.Split('.'))
                    value = value?.GetType().GetRuntimeProperty(name)?.GetValue(value);
                parameter = value;
            }
            if (parameter == null && eventArgs != null && EventArgsConverter != null)
                parameter = EventArgsConverter.Convert(eventArgs, typeof(object), EventArgsConverterParameter, CultureInfo.CurrentUICulture);
            if (parameter == null && EventArgsConverter == null && string.IsNullOrEmpty(EventArgsParameterPath)) parameter = eventArgs;
            if (Command.CanExecute(parameter)) Command.Execute(parameter);
        }
    }
}
