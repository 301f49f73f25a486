using System;
using System.Diagnostics;
using System.Threading;

using NumericalData.Exceptions;
using NumericalData.SolvationMethods.Async;
using NumericalData.SolvationMethods.SupplementaryClasses;
using NumericalData.Systems;

namespace NumericalData.Base
{
    /// <summary>
    /// Base of the iteration methods: each step moves the approximation x against the residual
    /// A * x - b, in the way the concrete method defines.
    /// </summary>
    public abstract class TraceableIterationMethod : IAsyncSolvable<DiagnosticsAnswer>
    {
        /// <summary>
        /// Readable name of the method, shown in the method lists and the answers.
        /// </summary>
        internal abstract string Name { get; }

        public CancellationTokenSource AsyncSolve(SLAE system, double accuracy, bool startAtZero, int maxIterations,
            Action<DiagnosticsAnswer> onAnswer, Action<Exception> onException,
            Action<OperationCanceledException> onCanceled)
        {
            return AsyncRunner.Start(token => Solve(system, accuracy, startAtZero, maxIterations, token),
                                     onAnswer, onException, onCanceled);
        }

        /// <summary>
        /// Iterates from the zero vector or from the free terms until the residual norm is at most
        /// the accuracy or maxIterations steps are made, checking for cancellation before each
        /// step.
        /// </summary>
        /// <exception cref="MatrixCantBeSolvedException">The method cannot use the matrix, or the
        /// residual becomes infinite or NaN, or ends larger than it started</exception>
        internal DiagnosticsAnswer Solve(SLAE system, double accuracy, bool startAtZero, int maxIterations,
            CancellationToken token)
        {
            Stopwatch watch = Stopwatch.StartNew();
            SquareMatrix matrix = system.Matrix;
            Vector freeTerms = system.Vector;
            Action<double[], double[]> step = CreateStep(matrix);

            double[] x = new double[matrix.Dimention];
            if (!startAtZero)
            {
                for (int i = 0; i < x.Length; i++)
                {
                    x[i] = freeTerms[i];
                }
            }
            double[] residual = new double[matrix.Dimention];
            double startError = IterationOperations.Residual(matrix, x, freeTerms, residual);
            double error = startError;
            int iterations = 0;
            while (error > accuracy && double.IsFinite(error) && iterations < maxIterations)
            {
                token.ThrowIfCancellationRequested();
                step(x, residual);
                iterations++;
                error = IterationOperations.Residual(matrix, x, freeTerms, residual);
            }
            // The comparison is false for NaN as well.
            if (!(error <= startError))
            {
                throw new MatrixCantBeSolvedException(Name + " diverges on this system");
            }
            return new DiagnosticsAnswer(new Vector(x), Name, iterations, error, watch.Elapsed);
        }

        /// <summary>
        /// Checks that the method can use the matrix and returns its step, which changes x given
        /// the residual of x; the step may keep buffers of its own, so it serves one run only.
        /// </summary>
        /// <exception cref="MatrixCantBeSolvedException">The method cannot use the matrix</exception>
        internal abstract Action<double[], double[]> CreateStep(SquareMatrix matrix);
    }
}
