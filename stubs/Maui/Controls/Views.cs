// Stand-in for Microsoft.Maui.Controls' views, layouts, resources, styles, templates and animations: the types the app
// and its XAML name. Nothing draws; views keep their values, parent their content and raise their events.
using System.Collections;
using System.Collections.ObjectModel;

namespace Microsoft.Maui.Controls
{
    public interface IAnimatable { }

    public enum SelectionMode { None, Single, Multiple }

    public class VisualElement : Element, IView, IAnimatable
    {
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty BehaviorsProperty = BindableProperty.Create("Behaviors", typeof(IList<Behavior>), typeof(VisualElement),
            b => new BehaviorCollection((VisualElement)b));

        ResourceDictionary? _resources;

        public double Opacity { get => (double)GetValue(OpacityProperty)!; set => SetValue(OpacityProperty, value); }
        public bool IsFocused { get; private set; }
        public IElementHandler? Handler { get; set; }
        public ResourceDictionary Resources { get => _resources ??= new(); set => _resources = value; }

        public event EventHandler? Loaded;
        public event EventHandler? Unloaded;

        /// <summary>
        /// IsFocused becomes true and stays true, since nothing here ever clears it and Focus
        /// always reports success. MAUI sets it only when the platform grants focus and clears it
        /// on Unfocus.
        /// </summary>
        public bool Focus() => IsFocused = true;

        internal void SendLoaded(bool loaded) => (loaded ? Loaded : Unloaded)?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Only inserting and removing attach and detach behaviors. Clear is not overridden, so
        /// clearing the list detaches no behavior, unlike MAUI's behaviors collection.
        /// </summary>
        sealed class BehaviorCollection(VisualElement owner) : Collection<Behavior>
        {
            protected override void InsertItem(int index, Behavior item) { base.InsertItem(index, item); item.AttachTo(owner); }
            protected override void RemoveItem(int index) { this[index].DetachFrom(owner); base.RemoveItem(index); }
        }
    }

    public class View : VisualElement { }

    public class ContentView : View
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView),
            propertyChanged: (b, o, n) => Reparent((Element)b, o as Element, n as Element));

        public View? Content { get => (View?)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal static void Reparent(Element owner, Element? old, Element? now)
        {
            if (old is not null) owner.RemoveLogicalChild(old);
            if (now is not null) owner.AddLogicalChild(now);
        }
    }

    public abstract class Layout : View, IEnumerable<IView>
    {
        readonly List<IView> _children = new();

        public void Add(IView child)
        {
            _children.Add(child);
            if (child is Element e) AddLogicalChild(e);
        }

        public IEnumerator<IView> GetEnumerator() => _children.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Grid : Layout
    {
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid),
            _ => new RowDefinitionCollection());
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);

        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty)!; set => SetValue(RowDefinitionsProperty, value); }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public class RowDefinitionCollection : List<RowDefinition> { }

    public class Label : View
    {
        public string? Text { get; set; }
    }

    public class BoxView : View
    {
        public Color? Color { get; set; }
    }

    public class Button : View
    {
        public Color? TextColor { get; set; }
    }

    public class Entry : View, ITextInput
    {
        public string? Text { get; set; }
        public event EventHandler? Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class FontImageSource
    {
        public string? FontFamily { get; set; }
        public string? Glyph { get; set; }
        public Color? Color { get; set; }
    }

    public class ToolbarItem : Element
    {
        public string? Text { get; set; }
    }

    /// <summary>As RefreshView: when IsRefreshing turns true, its Command runs.</summary>
    public class RefreshView : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(RefreshView));
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(RefreshView), false,
            propertyChanged: (b, o, n) => { if (n is true) ((RefreshView)b).Command?.Execute(null); });

        public System.Windows.Input.ICommand? Command { get => (System.Windows.Input.ICommand?)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty)!; set => SetValue(IsRefreshingProperty, value); }
    }

    public abstract class Behavior : BindableObject
    {
        protected internal virtual void AttachTo(BindableObject bindable) { bindable.Inheritors.Add(this); Inherit(bindable.BindingContext); }
        protected internal virtual void DetachFrom(BindableObject bindable) => bindable.Inheritors.Remove(this);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected internal override void AttachTo(BindableObject bindable) { base.AttachTo(bindable); OnAttachedTo((T)bindable); }
        protected internal override void DetachFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.DetachFrom(bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    /// <summary>A plain style: its setters are not applied (nothing draws here).</summary>
    public class Style(Type targetType)
    {
        public Type TargetType { get; } = targetType;
    }

    public class DataTemplate
    {
        readonly Func<object>? _create;
        public DataTemplate() { }
        public DataTemplate(Type type) => Type = type;
        public DataTemplate(Func<object> loadTemplate) => _create = loadTemplate;
        internal Type? Type { get; }
        public object CreateContent() => _create?.Invoke() ?? Activator.CreateInstance(Type ?? throw new InvalidOperationException("Empty DataTemplate"))!;
    }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _values = new();

        /// <summary>
        /// Setting Source loads nothing here, so no key from that file is ever found. MAUI loads
        /// the XAML resource dictionary it names.
        /// </summary>
        public Uri? Source { get; set; }
        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new ObservableCollection<ResourceDictionary>();
        public ICollection<string> Keys => _values.Keys;

        public object this[string index]
        {
            get => TryGetValue(index, out var v) ? v! : throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            set => _values[index] = value;
        }

        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public void Add(string key, object value) => _values.Add(key, value);

        public bool TryGetValue(string key, out object? value)
        {
            if (_values.TryGetValue(key, out value)) return true;
            foreach (var merged in MergedDictionaries.Reverse())
                if (merged.TryGetValue(key, out value)) return true;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Animations finish at once: each step is set to its end value and the finished callbacks run.</summary>
    public class Animation
    {
        readonly List<Animation> _children = new();
        readonly Action<double>? _step;
        readonly double _end;
        readonly Action? _finished;

        public Animation() { }
        public Animation(Action<double> callback, double start = 0, double end = 1, Easing? easing = null, Action? finished = null)
        {
            _step = callback; _end = end; _finished = finished;
        }

        public Animation Add(double beginAt, double finishAt, Animation animation) { _children.Add(animation); return this; }

        /// <summary>
        /// Rate, length and easing are ignored and repeat is never called, so a repeating animation
        /// runs once. MAUI calls repeat after each cycle.
        /// </summary>
        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing? easing = null,
            Action<double, bool>? finished = null, Func<bool>? repeat = null)
        {
            Run();
            finished?.Invoke(1, false);
        }

        void Run()
        {
            _step?.Invoke(_end);
            foreach (var child in _children) child.Run();
            _finished?.Invoke();
        }
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// The task yields true, which in MAUI signals a canceled animation; a finished fade there
        /// yields false.
        /// </summary>
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing? easing = null)
        {
            view.Opacity = opacity;
            return Task.FromResult(true);
        }
    }
}
