// The host's side of the MAUI stand-in (no MAUI counterpart): what the Android host and the user do to the app here.
// Start the app's window, read the current page, answer alerts, raise window lifecycle events, go back, and hand a
// code to the camera view or to the Quantum sled. Used by stubs/MauiHost and by the tests.
using Microsoft.Maui.Hosting;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace Maui.Stubs.Host
{
    public enum WindowEvent { Created, Activated, Deactivated, Stopped, Resumed, Backgrounding, Destroying }

    /// <summary>An alert on screen (Page.DisplayAlert); the DisplayAlert task waits for <see cref="Answer"/>.</summary>
    public sealed class Alert(string title, string message, string? accept, string cancel)
    {
        readonly TaskCompletionSource<bool> _answer = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public string Title { get; } = title;
        public string Message { get; } = message;
        public string? Accept { get; } = accept;
        public string Cancel { get; } = cancel;
        public Task<bool> Answered => _answer.Task;
        /// <summary>true taps Accept, false taps Cancel.</summary>
        public void Answer(bool accept) { if (_answer.TrySetResult(accept && Accept is not null)) lock (Host.Pending) Host.Pending.Remove(this); }
        public override string ToString() => $"{Title}: {Message} [{(Accept is null ? "" : Accept + " / ")}{Cancel}]";
    }

    public static class Host
    {
        internal static readonly List<Alert> Pending = new();
        static Window? _window;

        /// <summary>Where the stand-ins print (PhoneDialer). Console by default.</summary>
        public static Action<string> Output { get; set; } = Console.WriteLine;

        /// <summary>The services of the last MauiApp built: Shell creates pages through them.</summary>
        public static IServiceProvider? Services { get; internal set; }

        /// <summary>How many times a sound was played.</summary>
        public static int Plays { get; internal set; }

        /// <summary>Does as the Android host: resolves the app, creates its window, raises Created, shows the Shell's
        /// first page (Appearing) and raises Activated.</summary>
        public static Window Start(MauiApp app)
        {
            Services = app.Services;
            var application = (Application)app.Services.GetService(typeof(IApplication))!;
            _window = application.OpenWindow();
            _window.Raise(WindowEvent.Created);
            if (_window.Page is Shell shell) shell.ShowFirst();
            _window.Raise(WindowEvent.Activated);
            return _window;
        }

        public static Window? Window => _window;

        public static Page? CurrentPage => Shell.Current?.CurrentPage ?? Application.Current?.MainPage;

        /// <summary>Raised after the Shell shows a page.</summary>
        public static event Action<Page>? Navigated;
        internal static void OnNavigated(Page page) => Navigated?.Invoke(page);

        /// <summary>Waits until a page of type T is on screen.</summary>
        public static async Task<T> WaitForPage<T>(int timeoutMs = 10000) where T : Page
        {
            for (var waited = 0; ; waited += 20)
            {
                if (CurrentPage is T page) return page;
                if (waited > timeoutMs) throw new TimeoutException($"{typeof(T).Name} not shown; on screen: {CurrentPage?.GetType().Name}");
                await Task.Delay(20);
            }
        }

        /// <summary>Shows an alert: by default it waits, pending, for an answer. Replace it to answer alerts another way.</summary>
        public static Func<Alert, Task<bool>> AlertHandler { get; set; } = alert =>
        {
            lock (Pending) Pending.Add(alert);
            return alert.Answered;
        };

        public static event Action<Alert>? AlertShown;

        /// <summary>The alerts on screen, oldest first.</summary>
        public static IReadOnlyList<Alert> PendingAlerts { get { lock (Pending) return Pending.ToArray(); } }

        /// <summary>Waits for the oldest alert that is still unanswered.</summary>
        public static async Task<Alert> NextAlert(int timeoutMs = 10000)
        {
            for (var waited = 0; ; waited += 20)
            {
                if (PendingAlerts.FirstOrDefault() is { } alert) return alert;
                if (waited > timeoutMs) throw new TimeoutException("No alert shown");
                await Task.Delay(20);
            }
        }

        internal static Task<bool> ShowAlert(string title, string message, string? accept, string cancel)
        {
            var alert = new Alert(title, message, accept, cancel);
            var answer = AlertHandler(alert);
            AlertShown?.Invoke(alert);
            return answer;
        }

        public static void Raise(WindowEvent e) => (_window ?? throw new InvalidOperationException("Not started")).Raise(e);

        /// <summary>The app goes to the background (Deactivated, Stopped).</summary>
        public static void Sleep() { Raise(WindowEvent.Deactivated); Raise(WindowEvent.Stopped); }

        /// <summary>The app comes back (Resumed, Activated).</summary>
        public static void Resume() { Raise(WindowEvent.Resumed); Raise(WindowEvent.Activated); }

        /// <summary>The back button: the page may handle it, otherwise the Shell goes back. False when there was nowhere to go.</summary>
        public static bool Back()
        {
            if (CurrentPage is not { } page || page.SendBackButtonPressed()) return true;
            if (Shell.Current is not { } shell) return false;
            try { shell.Navigate("..", new Dictionary<string, object>()); return true; }
            catch (InvalidOperationException) { return false; }
        }

        /// <summary>The camera of the page on screen sees a code. False when no detecting camera is on screen.</summary>
        public static bool Camera(string code, BarcodeFormat format = BarcodeFormat.QrCode)
        {
            CameraBarcodeReaderView[] cameras;
            lock (CameraBarcodeReaderView.Instances)
            {
                CameraBarcodeReaderView.Instances.RemoveAll(w => !w.TryGetTarget(out _));
                cameras = CameraBarcodeReaderView.Instances.Select(w => w.TryGetTarget(out var c) ? c : null).OfType<CameraBarcodeReaderView>().ToArray();
            }
            return cameras.Where(OnScreen).Aggregate(false, (seen, camera) => camera.See(code, format) || seen);
        }

        static bool OnScreen(Element element)
        {
            var page = CurrentPage;
            for (Element? e = element; e is not null; e = e.Parent) if (ReferenceEquals(e, page)) return true;
            return false;
        }

        /// <summary>Whether a Quantum sled is attached to the device.</summary>
        public static bool SledAttached { get; set; } = true;

        /// <summary>The sled read a code: the app's sled wrapper listens to this while connected.</summary>
        public static event Action<string>? SledRead;

        /// <summary>The sled reads a code. False when nothing listens (the app is not connected to it).</summary>
        public static bool Sled(string code)
        {
            if (!SledAttached || SledRead is not { } read) return false;
            read(code);
            return true;
        }
    }
}
