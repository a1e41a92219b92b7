// Stand-in for Microsoft.Maui.Controls' pages, Shell navigation, Application and Window. Shell creates route pages
// through the app's service provider, hands query parameters to IQueryAttributable, raises Appearing/Disappearing.
using Maui.Stubs.Host;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui.Controls
{
    public interface IQueryAttributable
    {
        void ApplyQueryAttributes(IDictionary<string, object> query);
    }

    public class Page : VisualElement
    {
        public IList<ToolbarItem> ToolbarItems { get; }

        public Page()
        {
            var items = new System.Collections.ObjectModel.ObservableCollection<ToolbarItem>();
            items.CollectionChanged += (_, e) =>
            {
                foreach (Element o in e.OldItems ?? Array.Empty<Element>()) RemoveLogicalChild(o);
                foreach (Element n in e.NewItems ?? Array.Empty<Element>()) AddLogicalChild(n);
            };
            ToolbarItems = items;
        }

        public event EventHandler? Appearing;
        public event EventHandler? Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        internal bool SendBackButtonPressed() => OnBackButtonPressed();
        internal void SendAppearing() { OnAppearing(); Appearing?.Invoke(this, EventArgs.Empty); }
        internal void SendDisappearing() { OnDisappearing(); Disappearing?.Invoke(this, EventArgs.Empty); }

        public Task DisplayAlert(string title, string message, string cancel) => Host.ShowAlert(title, message, null, cancel);
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Host.ShowAlert(title, message, accept, cancel);
    }

    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage),
            propertyChanged: (b, o, n) => ContentView.Reparent((Element)b, o as Element, n as Element));

        public View? Content { get => (View?)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public static class Routing
    {
        internal static readonly Dictionary<string, Type> Routes = new();
        public static void RegisterRoute(string route, Type type) { lock (Routes) Routes[route] = type; }
    }

    public class ShellNavigationState
    {
        public ShellNavigationState(string location) => Location = new Uri(location, UriKind.RelativeOrAbsolute);
        public Uri Location { get; }
        public static implicit operator ShellNavigationState(string location) => new(location);
        public override string ToString() => Location.OriginalString;
    }

    public class ShellContent : BindableObject
    {
        internal Page? Page;
        public string? Route { get; set; }
        public string? Title { get; set; }
        public DataTemplate? ContentTemplate { get; set; }
    }

    /// <summary>Shell navigation: a root page per ShellContent, and a stack of pages pushed by route.</summary>
    public class Shell : Page
    {
        readonly List<Page> _stack = new();
        readonly object _gate = new();

        public static Shell? Current => Application.Current?.MainPage as Shell;

        public IList<ShellContent> Items { get; } = new List<ShellContent>();

        public Page? CurrentPage { get { lock (_gate) return _stack.LastOrDefault(); } }

        public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, new Dictionary<string, object>());

        public Task GoToAsync(ShellNavigationState state, IDictionary<string, object> parameters)
        {
            try { Navigate(state.ToString(), parameters); return Task.CompletedTask; }
            catch (Exception e) { return Task.FromException(e); }
        }

        internal void ShowFirst() => Navigate("//" + Items[0].Route, new Dictionary<string, object>());

        /// <summary>
        /// Only the path is read. A query string such as ?id=1 stays in the last segment, which
        /// then matches no route and throws, whereas MAUI parses it into query parameters.
        /// </summary>
        internal void Navigate(string location, IDictionary<string, object> parameters)
        {
            Page? left, shown;
            lock (_gate)
            {
                left = _stack.LastOrDefault();
                var popped = new List<Page>();
                var parts = location.Split('/', StringSplitOptions.RemoveEmptyEntries);
                var index = 0;
                if (location.StartsWith("//"))
                {
                    var content = Items.FirstOrDefault(c => c.Route == parts[0]) ?? throw new ArgumentException($"unable to figure out route for: {location}");
                    popped.AddRange(_stack);
                    _stack.Clear();
                    _stack.Add(content.Page ??= Create(content.ContentTemplate!));
                    index = 1;
                }
                for (; index < parts.Length; index++)
                {
                    if (parts[index] == "..")
                    {
                        if (_stack.Count < 2) throw new InvalidOperationException("There is no page to go back to.");
                        popped.Add(_stack[^1]);
                        _stack.RemoveAt(_stack.Count - 1);
                        continue;
                    }
                    Type? type;
                    lock (Routing.Routes) type = Routing.Routes.GetValueOrDefault(parts[index]);
                    if (type is null)
                    {
                        var content = Items.FirstOrDefault(c => c.Route == parts[index]) ?? throw new ArgumentException($"unable to figure out route for: {location}");
                        popped.AddRange(_stack);
                        _stack.Clear();
                        _stack.Add(content.Page ??= Create(content.ContentTemplate!));
                        continue;
                    }
                    _stack.Add(Create(new DataTemplate(type)));
                }
                shown = _stack.Last();
                foreach (var page in popped) if (!_stack.Contains(page)) RemoveLogicalChild(page);
                if (shown.Parent is null) AddLogicalChild(shown);
                // Parameters reach only the page's BindingContext. MAUI also passes them to the
                // page itself when it implements IQueryAttributable, and it honors QueryProperty
                // attributes.
                if (shown.BindingContext is IQueryAttributable query && parameters.Count > 0)
                    query.ApplyQueryAttributes(parameters);
            }
            if (ReferenceEquals(left, shown)) return;
            if (left is not null) { left.SendDisappearing(); if (left.Parent is null) left.SendLoaded(false); }
            shown.SendLoaded(true);
            shown.SendAppearing();
            Host.OnNavigated(shown);
        }

        static Page Create(DataTemplate template) => template.Type is { } type
            ? (Page)ActivatorUtilities.GetServiceOrCreateInstance(Host.Services ?? throw new InvalidOperationException("No MauiApp was built"), type)
            : (Page)template.CreateContent();
    }

    public class Application : Element, IApplication
    {
        static Application? _current;
        Page? _mainPage;

        public Application() => _current = this;

        public static Application? Current => _current;

        public AppTheme UserAppTheme { get; set; }
        public ResourceDictionary Resources { get; set; } = new();
        /// <summary>
        /// Assigning MainPage after OpenWindow does not change the open Window, whose Page is fixed
        /// when it is built. In MAUI the setter replaces the window's page.
        /// </summary>
        public Page? MainPage { get => _mainPage ?? Window?.Page; set => _mainPage = value; }
        internal Window? Window { get; private set; }

        protected virtual Window CreateWindow(IActivationState? activationState) => new(MainPage ?? throw new InvalidOperationException("No MainPage"));

        internal Window OpenWindow()
        {
            Window = CreateWindow(null);
            AddLogicalChild(Window);
            return Window;
        }
    }

    public class BackgroundingEventArgs : EventArgs { }

    public class Window : Element
    {
        public Window(Page page) { Page = page; AddLogicalChild(page); }

        public Page Page { get; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        public event EventHandler? Activated;
        public event EventHandler? Created;
        public event EventHandler<BackgroundingEventArgs>? Backgrounding;
        public event EventHandler? Deactivated;
        public event EventHandler? Destroying;
        public event EventHandler? Resumed;
        public event EventHandler? Stopped;

        internal void Raise(WindowEvent e)
        {
            if (e == WindowEvent.Backgrounding) { Backgrounding?.Invoke(this, new BackgroundingEventArgs()); return; }
            var handler = e switch
            {
                WindowEvent.Activated => Activated, WindowEvent.Created => Created, WindowEvent.Deactivated => Deactivated,
                WindowEvent.Destroying => Destroying, WindowEvent.Resumed => Resumed, _ => Stopped,
            };
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
