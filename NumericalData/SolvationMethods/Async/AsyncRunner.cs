using System;
using System.Threading;
using System.Threading.Tasks;

namespace NumericalData.SolvationMethods.Async
{
    /// <summary>
    /// Runs work on a background task and reports its outcome on the synchronization context of
    /// the starting call (the UI thread, whose controls the callbacks touch), or on the thread
    /// pool where there is none.
    /// </summary>
    internal static class AsyncRunner
    {
        /// <summary>
        /// Starts the work and returns the source that cancels it. With a synchronization context
        /// both the start of the work and the callbacks are posted to it, so no callback, nor any
        /// progress report made by the work, runs before the starting call has returned. A
        /// cancellation requested before the outcome is delivered is reported through onCanceled.
        /// </summary>
        public static CancellationTokenSource Start<TResult>(Func<CancellationToken, TResult> work,
            Action<TResult> onResult, Action<Exception> onException,
            Action<OperationCanceledException> onCanceled)
        {
            CancellationTokenSource cancelSource = new CancellationTokenSource();
            CancellationToken token = cancelSource.Token;
            SynchronizationContext context = SynchronizationContext.Current;
            Action<Action> dispatch = action =>
            {
                if (context == null)
                {
                    action();
                }
                else
                {
                    context.Post(state => action(), null);
                }
            };

            dispatch(() => Task.Run(() =>
            {
                Action report;
                try
                {
                    TResult result = work(token);
                    report = () => onResult(result);
                }
                catch (Exception exception)
                {
                    report = () => onException(exception);
                }
                dispatch(() =>
                {
                    if (token.IsCancellationRequested)
                    {
                        onCanceled(new OperationCanceledException(token));
                    }
                    else
                    {
                        report();
                    }
                });
            }));
            return cancelSource;
        }
    }
}
