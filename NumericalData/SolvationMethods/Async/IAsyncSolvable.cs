using System;
using System.Threading;

using NumericalData.Systems;

namespace NumericalData.SolvationMethods.Async
{
    /// <summary>
    /// A solvation method that solves a system on a background task.
    /// </summary>
    /// <typeparam name="T">Type of the answer</typeparam>
    public interface IAsyncSolvable<T>
    {
        /// <summary>
        /// Starts solving the system and returns at once; the answer, the exception or the
        /// cancellation is reported through the matching callback on the caller's
        /// synchronization context, never before this call has returned.
        /// </summary>
        /// <param name="system">System to solve</param>
        /// <param name="accuracy">Residual norm at which the iterations stop</param>
        /// <param name="startAtZero">True: start from the zero vector; false: from the free terms</param>
        /// <param name="maxIterations">Iterations after which the method stops anyway</param>
        /// <returns>Source that cancels the solving</returns>
        CancellationTokenSource AsyncSolve(SLAE system, double accuracy, bool startAtZero, int maxIterations,
            Action<T> onAnswer, Action<Exception> onException, Action<OperationCanceledException> onCanceled);
    }
}
