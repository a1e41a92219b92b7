// Stand-in for the app's Android host (MainApplication/MainActivity): builds the app with MauiProgram.CreateMauiApp,
// creates App's window, raises its lifecycle events, then reads commands on stdin and hands them to what is on
// screen the way the bound controls would (see Help). Alerts and navigation print as they happen.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Maui.Stubs.Host;
using renvaZa.Scanner.MobileApp;
using ZXing.Net.Maui;

const string Help = """
    show                       the page on screen, its view model's values and commands, and the views it holds
    set Prop value             type in an entry / flip a switch: sets a bound property (string, bool, int, enum)
    run Command [param]        tap a button: runs a bound command (refused when disabled); List[i].Command: a row's button
    pick Index [List]          tap an item of a bound list: SelectedItem / SelectedItems, then the selection command
    tap Handler                tap a gesture recognizer: runs the page's Tapped handler that the XAML names
    answer yes|no              answer the alert on screen
    back                       the back button
    sleep | resume             the app goes to the background / comes back
    camera CODE [Format]       the camera sees a code (QrCode by default)
    sled CODE                  the Quantum sled reads a code
    wait N                     wait N ms
    quit
    """;

Host.Navigated += page => Console.WriteLine($"[page] {page.GetType().Name}");
Host.AlertShown += alert => Console.WriteLine($"[alert] {alert}  (answer yes|no)");
if (Environment.GetEnvironmentVariable("RENVAZA_CONFIGURATION_URL") is not { Length: > 0 })
    Console.WriteLine("[host] RENVAZA_CONFIGURATION_URL is not set: the app uses its own configuration URL");

var app = MauiProgram.CreateMauiApp(null);
Host.Start(app);
Console.WriteLine("[host] started; type help for the commands");

while (true)
{
    if (!Console.IsInputRedirected) Console.Write("> ");
    var line = Console.ReadLine();
    if (line is null) break;
    var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0) continue;
    var arg = parts.Length > 1 ? parts[1].Trim() : "";
    try
    {
        switch (parts[0].ToLowerInvariant())
        {
            case "help": Console.WriteLine(Help); break;
            case "show": Show(); break;
            case "set": Set(arg); break;
            case "run": Run(arg); break;
            case "pick": Pick(arg); break;
            case "tap": Tap(arg); break;
            case "answer": Answer(arg); break;
            case "back": if (!Host.Back()) Console.WriteLine("[host] nowhere to go back to"); break;
            case "sleep": Host.Sleep(); break;
            case "resume": Host.Resume(); break;
            case "camera":
                var cam = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var format = cam.Length > 1 ? Enum.Parse<BarcodeFormat>(cam[1], true) : BarcodeFormat.QrCode;
                if (!Host.Camera(cam[0], format)) Console.WriteLine("[host] no detecting camera on screen");
                break;
            case "sled": if (!Host.Sled(arg)) Console.WriteLine("[host] the sled is not connected"); break;
            case "wait": await Task.Delay(int.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "quit": Host.Raise(WindowEvent.Destroying); return 0;
            default: Console.WriteLine($"[host] unknown command {parts[0]}; type help"); break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine($"[host] {e.GetType().Name}: {e.Message}");
    }
}
return 0;

// The page's view model first, then those of the views it holds (device view, result view...).
static List<object> Models()
{
    var page = Host.CurrentPage ?? throw new InvalidOperationException("nothing on screen");
    var models = new List<object>();
    if (page.BindingContext is { } vm) models.Add(vm);
    foreach (var (_, view) in HeldViews(page))
        if (view.BindingContext is { } held && !models.Contains(held)) models.Add(held);
    return models;
}

// Only the Content of the page's ContentView-typed fields is reached here. A view model bound
// deeper in the visual tree, or on a view the page holds in no such field, is not found by show,
// set or run, although its bindings work on a real screen.
static IEnumerable<(string Name, Microsoft.Maui.Controls.BindableObject View)> HeldViews(Microsoft.Maui.Controls.Page page) =>
    page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
        .Where(f => typeof(Microsoft.Maui.Controls.ContentView).IsAssignableFrom(f.FieldType))
        .Select(f => (f.Name, Content: (f.GetValue(page) as Microsoft.Maui.Controls.ContentView)?.Content as Microsoft.Maui.Controls.BindableObject))
        .Where(v => v.Content is not null)
        .Select(v => (v.Name, v.Content!));

static void Show()
{
    var page = Host.CurrentPage ?? throw new InvalidOperationException("nothing on screen");
    Console.WriteLine($"page {page.GetType().Name}");
    foreach (var alert in Host.PendingAlerts) Console.WriteLine($"  alert {alert}");
    if (page.BindingContext is { } vm) Print(vm, "  ");
    foreach (var (name, view) in HeldViews(page))
    {
        Console.WriteLine($"  {name}: {view.GetType().Name}");
        if (view.BindingContext is { } held && held != page.BindingContext) Print(held, "    ");
    }
}

static void Print(object model, string indent)
{
    Console.WriteLine($"{indent}{model.GetType().Name}");
    var commands = new List<string>();
    foreach (var p in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
    {
        object? value;
        try { value = p.GetValue(model); } catch (Exception e) { value = $"<{e.GetBaseException().GetType().Name}>"; }
        if (value is ICommand command) { commands.Add(command.CanExecute(null) || IsGeneric(command) ? p.Name : p.Name + "(disabled)"); continue; }
        if (typeof(ICommand).IsAssignableFrom(p.PropertyType) || value is Microsoft.Maui.Controls.BindableObject) continue;
        if (value is IEnumerable items and not string)
        {
            var list = items.Cast<object?>().ToList();
            Console.WriteLine($"{indent}  {p.Name} [{list.Count}]");
            for (var i = 0; i < list.Count && i < 30; i++) Console.WriteLine($"{indent}    {i}: {Summary(list[i])}");
        }
        else Console.WriteLine($"{indent}  {p.Name} = {Format(value)}");
    }
    if (commands.Count > 0) Console.WriteLine($"{indent}  commands: {string.Join(", ", commands)}");
}

static bool Simple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
    || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || Nullable.GetUnderlyingType(t) is { } u && Simple(u);

static string Format(object? value) => value switch
{
    null => "null",
    string s => $"\"{s}\"",
    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
    _ => value.ToString() ?? "",
};

static string Summary(object? item)
{
    if (item is null || Simple(item.GetType())) return Format(item);
    var values = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
        .Where(p => Simple(p.PropertyType) && p.GetIndexParameters().Length == 0).Take(6)
        .Select(p => { try { return $"{p.Name}={Format(p.GetValue(item))}"; } catch { return $"{p.Name}=?"; } });
    return string.Join(", ", values);
}

static (object Model, PropertyInfo Property) Find(string name, Func<PropertyInfo, bool>? filter = null)
{
    foreach (var model in Models())
        if (model.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance) is { } p && (filter?.Invoke(p) ?? true))
            return (model, p);
    throw new InvalidOperationException($"no bound property {name} on screen");
}

static object? ConvertTo(string text, Type type)
{
    var target = Nullable.GetUnderlyingType(type) ?? type;
    if (target == typeof(string) || target == typeof(object)) return text;
    if (text == "null" && (!type.IsValueType || target != type)) return null;
    if (target.IsEnum) return Enum.Parse(target, text, true);
    return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
}

static void Set(string arg)
{
    var parts = arg.Split(' ', 2);
    var (model, property) = Find(parts[0], p => p.CanWrite && p.SetMethod!.IsPublic);
    var text = parts.Length > 1 ? parts[1] : "";
    if (text.Length >= 2 && text[0] == '"' && text[^1] == '"') text = text[1..^1];
    property.SetValue(model, ConvertTo(text, property.PropertyType));
}

static bool IsGeneric(ICommand command) => ParameterType(command) is not null;

static Type? ParameterType(ICommand command) => command.GetType().GetInterfaces()
    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition().FullName == "CommunityToolkit.Mvvm.Input.IRelayCommand`1")?.GetGenericArguments()[0];

static void Execute(ICommand command, object? parameter, string name)
{
    if (!command.CanExecute(parameter)) { Console.WriteLine($"[host] {name} is disabled"); return; }
    command.Execute(parameter);
}

static void Run(string arg)
{
    var parts = arg.Split(' ', 2);
    var path = parts[0].Split('.');
    var name = path[^1].EndsWith("Command", StringComparison.Ordinal) ? path[^1] : path[^1] + "Command";
    var (model, property) = path.Length == 1 ? Find(name, p => typeof(ICommand).IsAssignableFrom(p.PropertyType)) : Row(path[0], name);
    var command = (ICommand)property.GetValue(model)!;
    var parameter = parts.Length > 1 ? ConvertTo(parts[1], ParameterType(command) ?? typeof(string)) : null;
    Execute(command, parameter, name);
}

// "List[i]": the item of a bound list shown in row i, and its command (a button in the row's template).
static (object Model, PropertyInfo Property) Row(string row, string command)
{
    var list = row.TrimEnd(']').Split('[');
    var (model, property) = Find(list[0], p => typeof(IEnumerable).IsAssignableFrom(p.PropertyType));
    var item = ((IEnumerable)property.GetValue(model)!).Cast<object>().ElementAt(int.Parse(list[1], CultureInfo.InvariantCulture));
    return (item, item.GetType().GetProperty(command) ?? throw new InvalidOperationException($"no {command} on row {row}"));
}

// A CollectionView / Picker bound to a list of the view model: the item becomes the SelectedItem (or joins
// SelectedItems when the list selects several), then the selection command runs, given the item when it takes one.
static void Pick(string arg)
{
    var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var index = int.Parse(parts[0], CultureInfo.InvariantCulture);
    // Only the page's own BindingContext is searched for the list. A list bound inside a held view
    // cannot be picked here, although a device would let it be tapped.
    var vm = Host.CurrentPage?.BindingContext ?? throw new InvalidOperationException("nothing bound on screen");
    var props = vm.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
    var source = props.FirstOrDefault(p => parts.Length > 1 ? p.Name == parts[1]
                     : !p.Name.StartsWith("Selected", StringComparison.Ordinal) && p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType))
                 ?? throw new InvalidOperationException("no bound list on screen");
    var item = ((IEnumerable)source.GetValue(vm)!).Cast<object>().ElementAt(index);
    var mode = props.FirstOrDefault(p => p.Name == "SelectionMode")?.GetValue(vm)?.ToString();
    if (mode == "Multiple" && props.FirstOrDefault(p => p.Name == "SelectedItems")?.GetValue(vm) is IList selected)
    {
        if (selected.Contains(item)) selected.Remove(item); else selected.Add(item);
    }
    else
    {
        var singular = "Selected" + source.Name.TrimEnd('s');
        var target = props.Where(p => p.CanWrite && p.PropertyType.IsInstanceOfType(item) && p.Name.StartsWith("Selected", StringComparison.Ordinal) && p.Name != "SelectedItems")
            .OrderBy(p => p.Name == singular ? 0 : p.Name == "SelectedItem" ? 1 : 2).FirstOrDefault()
            ?? throw new InvalidOperationException($"nothing selects an item of {source.Name}");
        target.SetValue(vm, item);
    }
    var command = props.Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)
            && (p.Name == "SelectionChangedCommand" || p.Name.StartsWith("Select", StringComparison.Ordinal) && !p.Name.StartsWith("Selection", StringComparison.Ordinal)))
        .Select(p => (p.Name, Command: (ICommand?)p.GetValue(vm))).FirstOrDefault(c => c.Command is not null);
    // MAUI's CollectionView runs SelectionChangedCommand with its
    // SelectionChangedCommandParameter, not with the tapped item. Here the item itself is passed
    // whenever the command is a typed relay command, and null otherwise.
    if (command.Command is { } c) Execute(c, IsGeneric(c) ? item : null, command.Name);
}

// A TapGestureRecognizer's Tapped="Handler": the XAML wires it to the page's own method, which the generator leaves out.
static void Tap(string handler)
{
    var page = Host.CurrentPage ?? throw new InvalidOperationException("nothing on screen");
    var method = page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, [typeof(object), typeof(EventArgs)])
        ?? throw new InvalidOperationException($"no handler {handler} on {page.GetType().Name}");
    // MAUI raises Tapped with the view that carries the recognizer as sender and with a
    // TappedEventArgs. Here the page is the sender and the arguments are EventArgs.Empty. A
    // handler declared with a TappedEventArgs parameter does not match the lookup above, so it is
    // not found.
    method.Invoke(page, [page, EventArgs.Empty]);
}

static void Answer(string arg)
{
    var alert = Host.PendingAlerts.FirstOrDefault() ?? throw new InvalidOperationException("no alert on screen");
    alert.Answer(arg.Trim().ToLowerInvariant() is "yes" or "y" or "ok" or "true");
}
