/*
 * Awaits four tasks with different result types and returns their results as a tuple in argument
 * order.
 */
namespace renvaZa.Scanner.MobileApp.Extensions;

public static class TaskExtensions
{
    public static async Task<(T1, T2, T3, T4)> WhenAll<T1, T2, T3, T4>(this Task<T1> task1, Task<T2> task2, Task<T3> task3, Task<T4> task4)
    {
        await Task.WhenAll(task1, task2, task3, task4);

        // Every task has finished by this point, so Result does not block. If any task faulted,
        // the await above has already thrown.
        return (task1.Result, task2.Result, task3.Result, task4.Result);
    }
}
