/*
 * Wraps a delegate so that a burst of calls runs it only once, with the last argument, after a
 * quiet period. Each overload keeps its own token source in the closure, so every returned
 * delegate is a separate debouncer.
 */
namespace renvaZa.Scanner.MobileApp.Utilities;

public static class DebounceHelper
{
    public static Action<T> Debounce<T>(this Action<T> func, int milliseconds = 300)
    {
        // Shared by every call of the returned delegate; it holds the token of the wait still
        // pending, if there is one.
        CancellationTokenSource? cancelTokenSource = null;

        return arg =>
        {
            // Cancelling the earlier wait drops its call. With 300 ms, calls at 0, 100 and 250 ms
            // run the action once, at 550 ms, with the third argument.
            cancelTokenSource?.Cancel();
            cancelTokenSource = new CancellationTokenSource();

            Task.Delay(milliseconds, cancelTokenSource.Token)
                .ContinueWith(t =>
                {
                    // A cancelled delay ends as canceled, so only the wait that outlived later
                    // calls reaches func; func then runs on the thread pool, not on the caller's
                    // thread.
                    if (t.IsCompleted && !t.IsFaulted && !t.IsCanceled)
                        func(arg);
                }, TaskScheduler.Default);
        };
    }

    public static Func<T, Task> Debounce<T>(this Func<T, Task> func, int milliseconds = 300)
    {
        CancellationTokenSource? cancelTokenSource = null;

        return arg =>
        {
            cancelTokenSource?.Cancel();
            cancelTokenSource = new CancellationTokenSource();

            // A superseded call's task completes without running func, so a caller awaiting it is
            // not left pending.
            return Task.Delay(milliseconds, cancelTokenSource.Token)
                .ContinueWith(t =>
                    t.IsCompleted && !t.IsFaulted && !t.IsCanceled ? func(arg) : Task.CompletedTask, TaskScheduler.Default).Unwrap();
        };
    }

    public static Func<Task> Debounce(this Func<Task> func, int milliseconds = 300)
    {
        CancellationTokenSource? cancelTokenSource = null;

        return () =>
        {
            cancelTokenSource?.Cancel();
            cancelTokenSource = new CancellationTokenSource();

            return Task.Delay(milliseconds, cancelTokenSource.Token)
                .ContinueWith(t =>
                    t.IsCompleted && !t.IsFaulted && !t.IsCanceled ? func() : Task.CompletedTask, TaskScheduler.Default).Unwrap();
        };
    }
}
