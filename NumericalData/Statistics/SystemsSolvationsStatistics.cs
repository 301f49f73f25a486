using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using GraphEntities;
using NumericalData.Base;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;

namespace NumericalData.Statistics
{
    /// <summary>
    /// Compares solvation methods on generated positive definite systems of a range of dimentions.
    /// </summary>
    public static class SystemsSolvationsStatistics
    {
        /// <summary>
        /// Average magnitude of the generated coefficients and free terms.
        /// </summary>
        private const double AverageElementValue = 10;

        /// <summary>
        /// The diagnostics that vary from run to run, by the name their charts carry.
        /// </summary>
        private static readonly Tuple<string, Func<DiagnosticsAnswer, double>>[] Parameters =
        {
            Tuple.Create("Iterations", (Func<DiagnosticsAnswer, double>)(answer => answer.Iterations)),
            Tuple.Create("Error", (Func<DiagnosticsAnswer, double>)(answer => answer.Error)),
            Tuple.Create("Time, ms", (Func<DiagnosticsAnswer, double>)(answer => answer.Time.TotalMilliseconds)),
        };

        /// <summary>
        /// Starts, on a background task, solving for each dimention from minDimention to
        /// maxDimention, repetitions times, one generated positive definite system (started at
        /// the zero vector) with every method. After each repetition onProgress is called from
        /// the background task with the dimention, the repetition's number (from 1) and
        /// progressContext. The result, one container per method in the given order, the
        /// exception (also for an empty method list) or the cancellation is reported through the
        /// matching callback on the caller's synchronization context, never before this call has
        /// returned.
        /// </summary>
        /// <param name="excludeUnconverged">True: leave out the runs that stopped at maxIterations
        /// without reaching the accuracy</param>
        /// <returns>Source that cancels the work</returns>
        public static CancellationTokenSource AsyncGetStatisticsForFunctions(int minDimention, int maxDimention,
            int repetitions, double accuracy, int maxIterations, bool excludeUnconverged,
            Action<int, int, object> onProgress, object progressContext, TraceableIterationMethod[] methods,
            Action<StatisticsContainer[]> onResult, Action<Exception> onException,
            Action<OperationCanceledException> onCanceled)
        {
            return AsyncRunner.Start(token =>
            {
                if (methods.Length == 0)
                {
                    throw new ArgumentException("No solvation method is chosen", "methods");
                }
                // runs[m] holds the dimention and the answer of every kept run of method m.
                List<Tuple<int, DiagnosticsAnswer>>[] runs =
                    methods.Select(method => new List<Tuple<int, DiagnosticsAnswer>>()).ToArray();
                for (int dimention = minDimention; dimention <= maxDimention; dimention++)
                {
                    for (int repetition = 1; repetition <= repetitions; repetition++)
                    {
                        token.ThrowIfCancellationRequested();
                        SLAE system = new SLAE(
                            MatrixGenerators<SquareMatrix>.GeneratePositiveDefinedMatrix(dimention, AverageElementValue, token),
                            Vector.Generate(dimention, AverageElementValue));
                        for (int m = 0; m < methods.Length; m++)
                        {
                            DiagnosticsAnswer answer = methods[m].Solve(system, accuracy, true, maxIterations, token);
                            if (!excludeUnconverged || answer.Error <= accuracy)
                            {
                                runs[m].Add(Tuple.Create(dimention, answer));
                            }
                        }
                        onProgress(dimention, repetition, progressContext);
                    }
                }
                return methods.Select((method, m) => new StatisticsContainer(method.Name,
                                          Parameters.Select(parameter => Summarize(parameter, runs[m])).ToList()))
                              .ToArray();
            }, onResult, onException, onCanceled);
        }

        /// <summary>
        /// Average and standard deviation of the parameter over the runs of each dimention, for
        /// the dimentions that have runs.
        /// </summary>
        private static Tuple<string, Points, Points> Summarize(Tuple<string, Func<DiagnosticsAnswer, double>> parameter,
            List<Tuple<int, DiagnosticsAnswer>> runs)
        {
            Points averages = new Points();
            Points deviations = new Points();
            foreach (IGrouping<int, Tuple<int, DiagnosticsAnswer>> dimentionRuns in runs.GroupBy(run => run.Item1))
            {
                double[] values = dimentionRuns.Select(run => parameter.Item2(run.Item2)).ToArray();
                double average = values.Average();
                double deviation = Math.Sqrt(values.Average(value => (value - average) * (value - average)));
                averages.Add(new Point(dimentionRuns.Key, average));
                deviations.Add(new Point(dimentionRuns.Key, deviation));
            }
            return Tuple.Create(parameter.Item1, averages, deviations);
        }
    }
}
