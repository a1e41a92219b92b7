// Stand-in for Microsoft.Maui.Controls' bindable object model (BindableObject, BindableProperty, Element, bindings,
// name scopes and the XAML markup-extension types): values, BindingContext inheritance and one-way path bindings.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Microsoft.Maui.Controls
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object? oldValue, object? newValue);

        internal Func<BindableObject, object?>? DefaultValueCreator;

        BindableProperty(string name, Type returnType, Type declaringType, object? defaultValue, BindingPropertyChangedDelegate? changed)
        {
            PropertyName = name; ReturnType = returnType; DeclaringType = declaringType; DefaultValue = defaultValue; PropertyChanged = changed;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object? DefaultValue { get; }
        internal BindingPropertyChangedDelegate? PropertyChanged { get; }

        /// <summary>
        /// The defaultBindingMode and validateValue arguments are ignored here, so a value that
        /// fails validation is still stored. In MAUI, a false validateValue makes SetValue throw
        /// ArgumentException.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object? defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, Func<BindableObject, object?, bool>? validateValue = null,
            BindingPropertyChangedDelegate? propertyChanged = null)
            => new(propertyName, returnType, declaringType, defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null), propertyChanged);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object? defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, Func<BindableObject, object?, bool>? validateValue = null,
            BindingPropertyChangedDelegate? propertyChanged = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged);

        internal static BindableProperty Create(string name, Type returnType, Type declaringType, Func<BindableObject, object?> creator)
            => new(name, returnType, declaringType, null, null) { DefaultValueCreator = creator };

        internal object? Coerce(object? value)
        {
            if (value is null || ReturnType.IsInstanceOfType(value)) return value;
            var target = Nullable.GetUnderlyingType(ReturnType) ?? ReturnType;
            if (target.IsEnum && value is string s) return Enum.Parse(target, s);
            return value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) ? Convert.ChangeType(value, target, CultureInfo.InvariantCulture) : value;
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public IValueConverter? Converter { get; set; }
    }

    /// <summary>A path binding read from the BindingContext (or Source), one way.</summary>
    public class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path) => Path = path;
        public string Path { get; set; } = ".";
        public object? Source { get; set; }

        /// <summary>
        /// The converter always gets typeof(object) as its target type and a null parameter. In
        /// MAUI it gets the target property's type and the binding's ConverterParameter.
        /// </summary>
        internal object? Read(object? context)
        {
            object? value = Source ?? context;
            if (Path != "." && !string.IsNullOrEmpty(Path))
                foreach (var part in Path.Split('.'))
                    value = value?.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance)?.GetValue(value);
            return Converter is null ? value : Converter.Convert(value, typeof(object), null, CultureInfo.CurrentCulture);
        }
    }

    public interface IValueConverter
    {
        object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture);
        object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture);
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object?> _values = new();
        readonly Dictionary<BindableProperty, Binding> _bindings = new();
        internal readonly List<BindableObject> Inheritors = new();
        object? _context;
        bool _contextSetHere;

        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler? BindingContextChanged;

        public object? BindingContext
        {
            get => _context;
            set { _contextSetHere = value is not null; SetContext(value); }
        }

        internal void Inherit(object? context) { if (!_contextSetHere) SetContext(context); }

        void SetContext(object? context)
        {
            if (ReferenceEquals(context, _context)) return;
            if (_context is INotifyPropertyChanged old) old.PropertyChanged -= OnSourceChanged;
            _context = context;
            if (context is INotifyPropertyChanged now && _bindings.Count > 0) now.PropertyChanged += OnSourceChanged;
            foreach (var (p, b) in _bindings.ToArray()) SetValue(p, b.Read(context));
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
            foreach (var child in Inheritors.ToArray()) child.Inherit(_context);
            OnPropertyChanged(nameof(BindingContext));
        }

        void OnSourceChanged(object? sender, PropertyChangedEventArgs e)
        {
            foreach (var (p, b) in _bindings.ToArray())
                if (string.IsNullOrEmpty(e.PropertyName) || b.Path.Split('.')[0] == e.PropertyName)
                    SetValue(p, b.Read(_context));
        }

        /// <summary>
        /// A binding that is not a Binding, such as a MultiBinding, is dropped here with no effect,
        /// while MAUI applies it.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (binding is not Binding b) return;
            if (_bindings.Count == 0 && _context is INotifyPropertyChanged n) n.PropertyChanged += OnSourceChanged;
            _bindings[targetProperty] = b;
            if (_context is not null || b.Source is not null) SetValue(targetProperty, b.Read(_context));
        }

        public object? GetValue(BindableProperty property)
        {
            lock (_values)
            {
                if (_values.TryGetValue(property, out var v)) return v;
                if (property.DefaultValueCreator is null) return property.DefaultValue;
                return _values[property] = property.DefaultValueCreator(this);
            }
        }

        /// <summary>
        /// No PropertyChanging event is raised before the change, unlike MAUI's BindableObject.
        /// </summary>
        public void SetValue(BindableProperty property, object? value)
        {
            value = property.Coerce(value);
            object? old;
            lock (_values)
            {
                old = GetValue(property);
                if (Equals(old, value) && _values.ContainsKey(property)) return;
                _values[property] = value;
            }
            if (Equals(old, value)) return;
            property.PropertyChanged?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        protected virtual void OnPropertyChanged(string? propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class Element : BindableObject
    {
        readonly List<Element> _logicalChildren = new();

        public Element? Parent { get; private set; }
        public string? StyleId { get; set; }

        public void AddLogicalChild(Element element)
        {
            lock (_logicalChildren) _logicalChildren.Add(element);
            Inheritors.Add(element);
            element.SetParent(this);
        }

        public void RemoveLogicalChild(Element element)
        {
            lock (_logicalChildren) if (!_logicalChildren.Remove(element)) return;
            Inheritors.Remove(element);
            element.SetParent(null);
        }

        internal IReadOnlyList<Element> LogicalChildren { get { lock (_logicalChildren) return _logicalChildren.ToArray(); } }

        void SetParent(Element? parent)
        {
            Parent = parent;
            Inherit(parent?.BindingContext);
            OnParentSet();
        }

        protected virtual void OnParentSet() { }
    }
}

namespace Microsoft.Maui.Controls.Internals
{
    public interface INameScope
    {
        object? FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope));
        readonly Dictionary<string, object> _names = new();

        public object? FindByName(string name) => _names.GetValueOrDefault(name);
        /// <summary>
        /// A name that is already registered is silently replaced here, whereas MAUI's NameScope
        /// throws ArgumentException for a duplicate name.
        /// </summary>
        public void RegisterName(string name, object scopedElement) => _names[name] = scopedElement;
        public static INameScope? GetNameScope(BindableObject bindable) => (INameScope?)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }
}

namespace Microsoft.Maui.Controls.Xaml
{
    public interface IMarkupExtension { object? ProvideValue(IServiceProvider serviceProvider); }

    public interface IMarkupExtension<out T> : IMarkupExtension { new T ProvideValue(IServiceProvider serviceProvider); }

    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = ".";
        public IValueConverter? Converter { get; set; }
        /// <summary>
        /// Only Path and Converter carry over into the binding. Mode, Source and the other settings
        /// that MAUI's BindingExtension takes are absent.
        /// </summary>
        public BindingBase ProvideValue(IServiceProvider? serviceProvider) => new Binding(Path) { Converter = Converter };
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlFilePathAttribute(string filePath = "") : Attribute
    {
        public string FilePath { get; } = filePath;
    }
}
