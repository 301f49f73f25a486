/*
 * Checks the linear systems side: the defining property of each matrix generator, loading a system
 * from a file, the iterative methods found by reflection, and the asynchronous solve, generate and
 * statistics calls. RunLikeUi installs a QueueContext and calls the start action. It asserts that
 * no outcome has arrived yet, then runs the queued posts on the test thread until an Outcome field
 * is set, as a UI thread would. Failures and cancellations are expected through onException and
 * onCanceled, not as thrown exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using NumericalData.Base;
using NumericalData.Exceptions;
using NumericalData.Reflection;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;
using NumericalData.Statistics;
using NumericalData.Systems;
using WPFSolution.CommonOperations;
using Xunit;

namespace NumericalData.Tests
{
    public class LinearSystemsTests
    {
        #region Helpers

        // A synchronization context that queues posts until Pump runs them on the test thread, as a UI
        // thread runs them after the current handler returns.
        private sealed class QueueContext : SynchronizationContext
        {
            /// <summary>
            /// BlockingCollection lets background threads add posts while the test thread waits in
            /// TryTake with a timeout.
            /// </summary>
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                // Post only queues; nothing runs until Pump takes it. That is what lets RunLikeUi
                // see that no outcome came during start.
                _queue.Add(() => d(state));
            }

            public void Pump(Func<bool> finished)
            {
                while (!finished())
                {
                    Action action;
                    // Waiting 30 seconds with nothing queued fails the test instead of blocking
                    // it.
                    Assert.True(_queue.TryTake(out action, TimeSpan.FromSeconds(30)), "no callback came");
                    // finished is checked again after each action, so posts queued after the
                    // outcome are left unrun.
                    action();
                }
            }
        }

        // Outcome of an asynchronous call, filled by its three callbacks.
        private sealed class Outcome<T>
        {
            public T Result;
            public Exception Error;
            public OperationCanceledException Canceled;

            public void OnResult(T result) { Result = result; }
            public void OnError(Exception error) { Error = error; }
            public void OnCanceled(OperationCanceledException canceled) { Canceled = canceled; }

            public bool Done
            {
                // Any one of the three callbacks ends the wait.
                get { return Result != null || Error != null || Canceled != null; }
            }
        }

        // Runs start as a UI handler would, under a QueueContext, checks that no callback ran before it
        // returned, then runs the queued posts until the outcome arrives.
        private static void RunLikeUi<T>(Outcome<T> outcome, Action start)
        {
            // The previous context is restored in finally, so the test thread is left as it was
            // even when an assert fails.
            SynchronizationContext previous = SynchronizationContext.Current;
            QueueContext context = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                start();
                // Fails if start delivered any callback before it returned; every outcome must
                // come through a post.
                Assert.False(outcome.Done);
                context.Pump(() => outcome.Done);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static Outcome<DiagnosticsAnswer> Solve(IAsyncSolvable<DiagnosticsAnswer> method, SLAE system,
            double accuracy, bool startAtZero, int maxIterations)
        {
            var outcome = new Outcome<DiagnosticsAnswer>();
            RunLikeUi(outcome, () => method.AsyncSolve(system, accuracy, startAtZero, maxIterations,
                outcome.OnResult, outcome.OnError, outcome.OnCanceled));
            return outcome;
        }

        private static SLAE System2(double a11, double a12, double a21, double a22)
        {
            return new SLAE(new SquareMatrix(new[] { new[] { a11, a12 }, new[] { a21, a22 } }),
                            new Vector(new[] { 1.0, 1.0 }));
        }

        private static IEnumerable<double> Row(SquareMatrix m, int i)
        {
            return Enumerable.Range(0, m.Dimention).Select(j => m[i, j]);
        }

        private static double OthersSum(SquareMatrix m, int i, int column)
        {
            // Sum of the magnitudes in row i, leaving out one column; the dominance checks compare
            // that column's entry against it.
            return Row(m, i).Where((v, j) => j != column).Sum(Math.Abs);
        }

        // Determinant by Gaussian elimination with partial pivoting.
        private static double Determinant(SquareMatrix m)
        {
            int n = m.Dimention;
            double[][] a = Enumerable.Range(0, n).Select(i => Row(m, i).ToArray()).ToArray();
            double det = 1;
            for (int k = 0; k < n; k++)
            {
                // Row p holds the largest |a[i][k]| at or below row k.
                int p = Enumerable.Range(k, n - k).OrderByDescending(i => Math.Abs(a[i][k])).First();
                (a[k], a[p]) = (a[p], a[k]);
                // A swap flips the sign. For [[0, 1], [1, 0]], p = 1 and det becomes -1; the
                // remaining pivot 1 keeps it at -1.
                det *= p == k ? a[k][k] : -a[k][k];
                // j runs downward, so a[i][k], used in every multiplier, is overwritten last, at j
                // = k.
                for (int i = k + 1; i < n; i++)
                    for (int j = n - 1; j >= k; j--) a[i][j] -= a[i][k] / a[k][k] * a[k][j];
            }
            return det;
        }

        #endregion

        [Fact]
        public void Fill_EachGeneratorHasItsDefiningProperty()
        {
            const int n = 8;
            const double avg = 10;
            Assert.Equal(n, Vector.Generate(n, avg).Length);
            var range = Enumerable.Range(0, n).ToList();

            SquareMatrix m = MatrixGenerators<SquareMatrix>.IdentityMatrix(n);
            Assert.All(range, i => Assert.All(range, j => Assert.Equal(i == j ? 1 : 0, m[i, j])));

            m = MatrixGenerators<SquareMatrix>.GenerateSimpleMatrix(n, avg);
            // The average magnitude of all n² entries must lie within half of avg: from 5 to 15.
            Assert.InRange(range.SelectMany(i => Row(m, i)).Average(Math.Abs), avg / 2, avg * 3 / 2);

            m = MatrixGenerators<SquareMatrix>.GenerateZeroEnterMatrix(n, avg);
            // At least one entry is zero.
            Assert.Contains(range.SelectMany(i => Row(m, i)), v => v == 0);

            m = MatrixGenerators<SquareMatrix>.GenerateZeroEnterOnDiagonalMatrix(n, avg);
            Assert.All(range, i => Assert.Equal(0, m[i, i]));

            m = MatrixGenerators<SquareMatrix>.GenerateDiagonalMatrix(n, avg);
            // Only the diagonal is nonzero.
            Assert.All(range, i => Assert.Equal(new[] { i }, range.Where(j => m[i, j] != 0)));

            m = MatrixGenerators<SquareMatrix>.GeneratePositiveDiagonalMatrix(n, avg);
            Assert.All(range, i => Assert.Equal(new[] { i }, range.Where(j => m[i, j] > 0)));
            // Only the diagonal is positive, and it equals the row's sum of magnitudes, so every
            // other entry is zero.
            Assert.All(range, i => Assert.Equal(m[i, i], Row(m, i).Sum(Math.Abs)));

            m = MatrixGenerators<SquareMatrix>.GenerateLinearFreeMatrix(n, avg);
            // A nonzero determinant means the rows are linearly independent.
            Assert.NotEqual(0, Determinant(m));

            m = MatrixGenerators<SquareMatrix>.GeneratePositiveDefinedMatrix(n, avg);
            // Symmetric, with a positive diagonal strictly above the rest of its row's magnitudes;
            // this is enough for positive definiteness.
            Assert.All(range, i => Assert.All(range, j => Assert.Equal(m[i, j], m[j, i])));
            Assert.All(range, i => Assert.True(m[i, i] > OthersSum(m, i, i)));

            m = MatrixGenerators<SquareMatrix>.GenerateDiagonalDominateMatrix(n, avg);
            // Each diagonal entry equals its row's largest magnitude, so it is non-negative and
            // never exceeded; ties are allowed.
            Assert.All(range, i => Assert.Equal(m[i, i], Row(m, i).Max(Math.Abs)));

            m = MatrixGenerators<SquareMatrix>.GenerateMatrixWithDiagonalDominance(n, avg);
            // Strict dominance by magnitude, whatever the sign.
            Assert.All(range, i => Assert.True(Math.Abs(m[i, i]) > OthersSum(m, i, i)));

            // Each row has one dominant entry, and their columns are all different.
            m = MatrixGenerators<SquareMatrix>.GenerateMatrixWithImplicitDiagonalDominance(n, avg);
            // Single requires exactly one dominant column per row; once sorted, these columns must
            // be 0..n-1, a permutation.
            int[] dominant = range.Select(i => range.Single(j => Math.Abs(m[i, j]) > OthersSum(m, i, j))).ToArray();
            Assert.Equal(range, dominant.OrderBy(j => j));
        }

        [Fact]
        public void Load_ReadsSystemFromFile_AndRefusesShortVector()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Four matrix rows, a blank line, then the vector.
                File.WriteAllText(path, "5 7 9 0\n3 7 9 0\n1 2 3 0\n2 2 2 0\n\n1 2 3 4\n");
                SquareMatrix matr = null;
                Vector vec = null;
                FileOperations.LoadMatrixAndVectorFromFile(path, ref matr, ref vec);
                Assert.Equal(4, matr.Dimention);
                // Indexing is [row, column]: row 1, column 0 holds 3.
                Assert.Equal(3.0, matr[1, 0]);
                Assert.Equal(4.0, vec[3]);

                File.WriteAllText(path, "1 2\n3 4\n\n1\n");
                // A vector shorter than the matrix dimention is refused; any exception type
                // passes.
                Assert.ThrowsAny<Exception>(() => FileOperations.LoadMatrixAndVectorFromFile(path, ref matr, ref vec));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData("Yakobi Method", true)]
        [InlineData("Simple Method", false)]
        [InlineData("Adaptive Method", true)]
        public void Solve_EachMethodFindsKnownSolution(string name, bool startAtZero)
        {
            var methods = SolvationMethodsReflection.GetAsyncableTraceableIterationMethodsDictionary();
            // The dictionary lists the three methods in this order, keyed by their readable names.
            Assert.Equal(new[] { "Adaptive Method", "Simple Method", "Yakobi Method" }, methods.Keys);
            // Solution (1, 2, 3).
            var cells = new SquareMatrix(new[] { new[] { 4.0, 1, 0 }, new[] { 1.0, 5, 2 }, new[] { 0.0, 2, 6 } });
            // Wrapping in the copy constructors checks that the copies carry the same values.
            var system = new SLAE(new SquareMatrix(cells), new Vector(new Vector(new[] { 6.0, 17, 22 })));

            DiagnosticsAnswer answer = Solve(methods[name], system, 1e-6, startAtZero, 1000).Result;

            // A residual accuracy of 1e-6 has to give the solution to within 1e-5.
            Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(i + 1, answer.AnswerVector[i], 1e-5));
            Dictionary<string, string> shown = AnswersReflection.GetNameValuesDictionary(answer);
            // Reflection lists every public property except the vector, in declaration order.
            Assert.Equal(new[] { "MethodName", "Iterations", "Error", "Time" }, shown.Keys);
            Assert.Equal(name, shown["MethodName"]);
            Assert.True(answer.Iterations > 0 && answer.Error <= 1e-6);
        }

        [Fact]
        public void LargeDimention_GeneratesThenSolves()
        {
            const int n = 200;
            var outcome = new Outcome<DiagnosticsAnswer>();
            // AsyncMatrixGenerate builds the 200×200 matrix with the given generator and hands it
            // to the continuation, which starts the solve. The solve fills the outcome, and a
            // failure or cancellation during generation goes to the same outcome, so one pump
            // covers both calls.
            RunLikeUi(outcome, () => MatrixGenerators<SquareMatrix>.AsyncMatrixGenerate(n, 10,
                MatrixGenerators<SquareMatrix>.GeneratePositiveDefinedMatrix,
                matr => new SimpleExplicitSolvationMethod().AsyncSolve(new SLAE(matr, Vector.Generate(n, 10)),
                    0.001, false, 10000, outcome.OnResult, outcome.OnError, outcome.OnCanceled),
                outcome.OnError, outcome.OnCanceled));

            // Checked first, so a failure shows its exception rather than a null Result.
            Assert.Null(outcome.Error);
            Assert.Equal(n, outcome.Result.AnswerVector.Length);
            Assert.True(outcome.Result.Error <= 0.001);
        }

        [Fact]
        public void Statistics_SummarizesEachMethodPerDimention()
        {
            var outcome = new Outcome<StatisticsContainer[]>();
            var progress = new List<int>();
            CancellationTokenSource cancelSource = null;
            // Dimentions 3 to 5 with 2 repetitions give six progress calls. The current context is
            // passed as progressContext and must come back unchanged.
            RunLikeUi(outcome, () => cancelSource = SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions(
                3, 5, 2, 1e-6, 1000, false,
                (dim, repetition, context) =>
                {
                    // As in the UI, the progress callback relies on the source being assigned.
                    Assert.NotNull(cancelSource);
                    Assert.IsType<QueueContext>(context);
                    progress.Add(dim);
                },
                SynchronizationContext.Current,
                new TraceableIterationMethod[] { new YakobiImplicitMethod(), new AdaptiveExplicitSolvationMethod() },
                outcome.OnResult, outcome.OnError, outcome.OnCanceled));

            Assert.Null(outcome.Error);
            // Progress follows dimention order, once per repetition.
            Assert.Equal(new[] { 3, 3, 4, 4, 5, 5 }, progress);
            Assert.Equal(new[] { "Yakobi Method", "Adaptive Method" }, outcome.Result.Select(c => c.MethodName));
            StatisticsContainer adaptive = outcome.Result[1];
            // One chart per entry of Parameters, named in that order.
            Assert.Equal(new[] { "Iterations", "Error", "Time, ms" }, Enumerable.Range(0, adaptive.NumberOfParameters)
                .Select(p => StatisticsContainer.GetPropNameFromStatTuple(adaptive[p])));
            // Parameter 1 is Error. Its averages have one point per dimention (X = 3, 4, 5), and
            // the converged runs keep them at or below 1e-6.
            var errors = StatisticsContainer.GetAvgValuesFromStatTuple(adaptive[1]);
            Assert.Equal(new double[] { 3, 4, 5 }, errors.GetXValues());
            Assert.All(errors, point => Assert.InRange(point.Y, 0, 1e-6));
            Assert.Equal(3, StatisticsContainer.GetDispValuesFromStatTuple(adaptive[0]).Count);
        }

        [Fact]
        public void Statistics_ExcludingUnconverged_LeavesOutRunsStoppedAtLimit()
        {
            // With no iterations allowed, no run reaches the accuracy.
            var outcome = new Outcome<StatisticsContainer[]>();
            // With maxIterations 0, every Error stays above 1e-6. With excludeUnconverged set,
            // every run is dropped, and Summarize groups an empty list into an empty chart.
            RunLikeUi(outcome, () => SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions(3, 4, 2, 1e-6, 0, true,
                (dim, repetition, context) => { }, null, new TraceableIterationMethod[] { new YakobiImplicitMethod() },
                outcome.OnResult, outcome.OnError, outcome.OnCanceled));
            Assert.Empty(StatisticsContainer.GetAvgValuesFromStatTuple(outcome.Result[0][0]));
        }

        [Theory]
        [InlineData("Yakobi Method", 0, 1, 1, 0, 1000)]   // zero on the diagonal
        [InlineData("Yakobi Method", 1, 2, 2, 1, 10)]     // residual grows over the iterations
        [InlineData("Simple Method", 1, 0, 0, -1, 10000)] // residual overflows
        public void Solve_UnusableMatrixOrDivergence_ReachesOnException(string name,
            double a11, double a12, double a21, double a22, int maxIterations)
        {
            // Each case must end in MatrixCantBeSolvedException delivered to onException, not
            // thrown from AsyncSolve.
            var method = SolvationMethodsReflection.GetAsyncableTraceableIterationMethodsDictionary()[name];
            Assert.IsType<MatrixCantBeSolvedException>(
                Solve(method, System2(a11, a12, a21, a22), 1e-6, true, maxIterations).Error);
        }

        [Fact]
        public void Statistics_WithoutMethods_ReachesOnException()
        {
            var outcome = new Outcome<StatisticsContainer[]>();
            RunLikeUi(outcome, () => SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions(3, 4, 1, 0.001, 100, false,
                (dim, repetition, context) => { }, null, new TraceableIterationMethod[0],
                outcome.OnResult, outcome.OnError, outcome.OnCanceled));
            // The empty method list throws inside the background task, so the ArgumentException
            // arrives through onException.
            Assert.NotNull(outcome.Error);
        }

        [Fact]
        public void Cancel_DuringStatistics_StopsAtNextRepetition_AndReachesOnCanceled()
        {
            var outcome = new Outcome<StatisticsContainer[]>();
            int progressCalls = 0;
            CancellationTokenSource cancelSource = null;
            // Dimentions 3 to 20 with 5 repetitions would give 90 progress calls. Cancelling in
            // the first one stops the loop at the next repetition's token check.
            RunLikeUi(outcome, () => cancelSource = SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions(3, 20, 5, 0.001, 1000, false,
                (dim, repetition, context) => { progressCalls++; cancelSource.Cancel(); }, null,
                new TraceableIterationMethod[] { new YakobiImplicitMethod() },
                outcome.OnResult, outcome.OnError, outcome.OnCanceled));
            Assert.NotNull(outcome.Canceled);
            Assert.Equal(1, progressCalls);
        }

        [Fact]
        public void Cancel_BeforeSolveRuns_ReachesOnCanceled()
        {
            var outcome = new Outcome<DiagnosticsAnswer>();
            // Cancel is called on the returned source before any post is pumped, and the outcome
            // must be a cancellation, not a result.
            RunLikeUi(outcome, () => new AdaptiveExplicitSolvationMethod().AsyncSolve(System2(2, 0, 0, 2), 1e-6, true, 1000,
                outcome.OnResult, outcome.OnError, outcome.OnCanceled).Cancel());
            Assert.NotNull(outcome.Canceled);
        }

        [Fact]
        public void Slae_RefusesVectorOfOtherLength()
        {
            // A 3×3 matrix with a 2-element vector; the SLAE constructor itself throws.
            Assert.Throws<DimentionsMismatchException>(() =>
                new SLAE(MatrixGenerators<SquareMatrix>.IdentityMatrix(3), new Vector(new[] { 1.0, 2.0 })));
        }
    }
}
