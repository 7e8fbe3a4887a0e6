/*
 * Runs asynchronous work on a dedicated STA background thread and hands its outcome back through a
 * TaskCompletionSource. The other two methods wrap this one, for tasks without a result and for
 * blocking callers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Sage.EdiPostFront.OAuthProviders.Helpers
{
    /// <summary>
    /// Runs a task on a new STA thread, which sign-in windows and COM callers need.
    /// </summary>
    public static class AsyncUtil
    {
        public static Task<T> StartSTATaskInvoke<T>(Func<Task<T>> func)
        {
            var tcs = new TaskCompletionSource<T>();
            var thread = new Thread(() =>
            {
                try
                {
                    // Blocks the new thread until the work ends; exceptions come back unwrapped
                    // and fault the returned task.
                    tcs.SetResult(func().GetAwaiter().GetResult());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            // This must come before Start, because setting the apartment afterwards throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return tcs.Task;
        }

        public static Task StartSTATaskInvoke(Func<Task> func)
        {
            return StartSTATaskInvoke<bool>(async () =>
            {
                await func();
                return true;
            });
        }

        public static T StartSTATaskResult<T>(Func<Task<T>> func)
        {
            return StartSTATaskInvoke(func).Result;
        }
    }
}
