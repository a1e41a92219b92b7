// Stand-in for CommunityToolkit.Maui: its registration call, EventToCommandBehavior (runs the bound command when the
// named event fires on the element it is attached to), the converters App.xaml names, and the extensions the app calls.
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged; the toolkit's own call registers its handlers and
        /// services.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Views
{
    // The app imports this namespace; nothing of it is used.
    static class Namespace { }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        static readonly MethodInfo OnEventMethod = typeof(EventToCommandBehavior).GetMethod(nameof(OnTriggerHandled), BindingFlags.Instance | BindingFlags.NonPublic)!;
        EventInfo? _event;
        Delegate? _handler;

        public string? EventName { get => (string?)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand? Command { get => (ICommand?)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object? CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            _event = bindable.GetType().GetEvent(EventName ?? "") ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: Couldn't resolve the event.", nameof(EventName));
            _handler = OnEventMethod.CreateDelegate(_event.EventHandlerType!, this);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable) => _event?.RemoveEventHandler(bindable, _handler);

        protected virtual object? ResolveParameter(EventArgs eventArgs) => CommandParameter;

        void OnTriggerHandled(object? sender, EventArgs eventArgs)
        {
            var parameter = ResolveParameter(eventArgs);
            if (Command?.CanExecute(parameter) ?? false) Command.Execute(parameter);
        }
    }

    public class EventToCommandBehavior<TType> : EventToCommandBehavior
    {
        protected override object? ResolveParameter(EventArgs eventArgs) => base.ResolveParameter(eventArgs) ?? (eventArgs is TType t ? t : default);
    }
}

namespace CommunityToolkit.Maui.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        /// <summary>
        /// Any value other than true, null included, gives true here; the toolkit's converter
        /// rejects a value that is not a bool.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;
    }

    public class BoolToObjectConverter : IValueConverter
    {
        public object? TrueObject { get; set; }
        public object? FalseObject { get; set; }
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is true ? TrueObject : FalseObject;
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => Equals(value, TrueObject);
    }

    public class IsStringNullOrWhiteSpaceConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => string.IsNullOrWhiteSpace(value as string);
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ColorConversionExtensions
    {
        public static Color WithRed(this Color baseColor, double newR) => new((float)newR, baseColor.Green, baseColor.Blue, baseColor.Alpha);
        public static Color WithGreen(this Color baseColor, double newG) => new(baseColor.Red, (float)newG, baseColor.Blue, baseColor.Alpha);
        public static Color WithBlue(this Color baseColor, double newB) => new(baseColor.Red, baseColor.Green, (float)newB, baseColor.Alpha);
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        /// <summary>No soft keyboard here: there is nothing to hide.</summary>
        public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token) => Task.FromResult(true);
    }
}
