using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NumericalData.DifferentialEquations.Data;

namespace NumericalData.DifferentialEquations.Methods
{
    /// <summary>
    /// The Runge–Kutta–Fehlberg 7(8) method: each step advances with the 7th-order formula, and
    /// its difference from the embedded 8th-order one estimates the step's error.
    /// </summary>
    public class SevenOrderFelbergMethod : IAsyncSolvable, IAdaptiveAsyncSolvable
    {
        #region Coefficients

        /// <summary>
        /// Fehlberg's coefficients (NASA TR R-287, table X): stage i is evaluated at
        /// t + C[i]·h, y + h·Σ A[i][j]·k[j].
        /// </summary>
        private static readonly double[] C =
        {
            0, 2.0 / 27, 1.0 / 9, 1.0 / 6, 5.0 / 12, 1.0 / 2, 5.0 / 6, 1.0 / 6, 2.0 / 3, 1.0 / 3, 1, 0, 1
        };

        private static readonly double[][] A =
        {
            new double[] { },
            new double[] { 2.0 / 27 },
            new double[] { 1.0 / 36, 1.0 / 12 },
            new double[] { 1.0 / 24, 0, 1.0 / 8 },
            new double[] { 5.0 / 12, 0, -25.0 / 16, 25.0 / 16 },
            new double[] { 1.0 / 20, 0, 0, 1.0 / 4, 1.0 / 5 },
            new double[] { -25.0 / 108, 0, 0, 125.0 / 108, -65.0 / 27, 125.0 / 54 },
            new double[] { 31.0 / 300, 0, 0, 0, 61.0 / 225, -2.0 / 9, 13.0 / 900 },
            new double[] { 2, 0, 0, -53.0 / 6, 704.0 / 45, -107.0 / 9, 67.0 / 90, 3 },
            new double[] { -91.0 / 108, 0, 0, 23.0 / 108, -976.0 / 135, 311.0 / 54, -19.0 / 60, 17.0 / 6, -1.0 / 12 },
            new double[] { 2383.0 / 4100, 0, 0, -341.0 / 164, 4496.0 / 1025, -301.0 / 82, 2133.0 / 4100, 45.0 / 82, 45.0 / 164, 18.0 / 41 },
            new double[] { 3.0 / 205, 0, 0, 0, 0, -6.0 / 41, -3.0 / 205, -3.0 / 41, 3.0 / 41, 6.0 / 41, 0 },
            new double[] { -1777.0 / 4100, 0, 0, -341.0 / 164, 4496.0 / 1025, -289.0 / 82, 2193.0 / 4100, 51.0 / 82, 33.0 / 164, 12.0 / 41, 0, 1 }
        };

        /// <summary>
        /// The weights of the 7th-order formula, which advances the solution.
        /// </summary>
        private static readonly double[] B =
        {
            41.0 / 840, 0, 0, 0, 0, 34.0 / 105, 9.0 / 35, 9.0 / 35, 9.0 / 280, 9.0 / 280, 41.0 / 840, 0, 0
        };

        /// <summary>
        /// The 8th-order result differs from the 7th-order one by h·41/840·(k0 + k10 − k11 − k12).
        /// </summary>
        private const double ErrorWeight = 41.0 / 840;

        #endregion

        #region Step Control

        /// <summary>
        /// The local error of a 7th-order step grows as h^8, so the step that would just meet
        /// epsilon is h·(epsilon / error)^(1/8); a safety factor keeps the next step below it.
        /// </summary>
        private const double ErrorExponent = 1.0 / 8;

        private const double SafetyFactor = 0.9;

        /// <summary>
        /// Bounds on how much one step may shrink or grow the next, so that one freak estimate
        /// (an error of 0, say) does not throw the step far off.
        /// </summary>
        private const double MinStepFactor = 0.1;

        private const double MaxStepFactor = 5;

        /// <summary>
        /// A step shorter than this many rounding units of t is taken as nothing: t + h is
        /// rounded to a whole number of those units, so a retried step could stop getting shorter.
        /// </summary>
        private const double ShortestStepInRoundingUnits = 10;

        /// <summary>
        /// (To - From) / h is taken as a whole number of steps when it is within this of one, so
        /// rounding does not add a vanishing last step.
        /// </summary>
        private const double StepCountTolerance = 1e-9;

        #endregion

        private readonly CauchyProblemContainer _container;

        public SevenOrderFelbergMethod(CauchyProblemContainer container)
        {
            _container = container;
        }

        #region Solving

        /// <summary>
        /// Takes steps of h from From, the last one shortened to end on To. The answer holds the
        /// start point and the end of every step; the times are From + i·h, so they stay evenly
        /// spaced.
        /// </summary>
        public ODEAnswer AsyncSolve(double h, BackgroundWorker worker)
        {
            double from = _container.TimeIntervalStart;
            double to = _container.TimeIntervalStop;
            int steps = Math.Max(1, (int)Math.Ceiling((to - from) / h - StepCountTolerance));

            List<ODEPoint> values = ValuesFromStart();
            for (int i = 1; i <= steps; i++)
            {
                if (worker.CancellationPending)
                {
                    return null;
                }
                ODEPoint last = values[values.Count - 1];
                double next = i == steps ? to : from + i * h;
                double error;
                double[] y = Step(last.T, last.Y, next - last.T, out error);
                Record(values, next, y, worker);
            }
            return new ODEAnswer(values);
        }

        /// <summary>
        /// Starts with a step of h, keeps a step whose estimated error is within epsilon and
        /// retries a step that is not, taking each next step from the estimate; the last step is
        /// shortened to end on To. The answer holds the start point and every kept step.
        /// </summary>
        /// <exception cref="ArithmeticException">The step shrank to nothing before the error
        /// came within epsilon.</exception>
        public ODEAnswer AsyncAdaptiveSolve(double h, BackgroundWorker worker, double epsilon)
        {
            double to = _container.TimeIntervalStop;

            List<ODEPoint> values = ValuesFromStart();
            ODEPoint last = values[0];
            while (last.T < to)
            {
                if (worker.CancellationPending)
                {
                    return null;
                }
                if (!(h > ShortestStepInRoundingUnits * RoundingUnit(last.T)))
                {
                    throw new ArithmeticException(String.Format(
                        "The step shrank to nothing at t = {0}: the error can't be kept within {1}.", last.T, epsilon));
                }
                double next = last.T + h >= to ? to : last.T + h;
                double step = next - last.T;
                double error;
                double[] y = Step(last.T, last.Y, step, out error);
                if (error <= epsilon)
                {
                    Record(values, next, y, worker);
                    last = values[values.Count - 1];
                }
                double factor = SafetyFactor * Math.Pow(epsilon / error, ErrorExponent);
                // An estimate of 0 grows the step the most; one of NaN makes the factor NaN, which
                // fails the comparison and so shrinks the step the most.
                h = step * (factor > MinStepFactor ? Math.Min(factor, MaxStepFactor) : MinStepFactor);
            }
            return new ODEAnswer(values);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A list of solution points that holds the start point.
        /// </summary>
        private List<ODEPoint> ValuesFromStart()
        {
            return new List<ODEPoint> { new ODEPoint(_container.TimeIntervalStart, _container.StartValues.ToArray()) };
        }

        /// <summary>
        /// Adds the end of a step to the answer, and reports progress when the percent of the
        /// interval done has changed, with the step's length as the state.
        /// </summary>
        private void Record(List<ODEPoint> values, double t, double[] y, BackgroundWorker worker)
        {
            double previous = values[values.Count - 1].T;
            values.Add(new ODEPoint(t, y));
            int percent = PercentDone(t);
            if (percent != PercentDone(previous))
            {
                worker.ReportProgress(percent, t - previous);
            }
        }

        /// <summary>
        /// The distance from |t| to the next larger double.
        /// </summary>
        private static double RoundingUnit(double t)
        {
            return Math.BitIncrement(Math.Abs(t)) - Math.Abs(t);
        }

        private int PercentDone(double t)
        {
            return (int)(100 * (t - _container.TimeIntervalStart) / (_container.TimeIntervalStop - _container.TimeIntervalStart));
        }

        /// <summary>
        /// One step of length h from (t, y): returns the 7th-order result, and gives the largest
        /// estimated error over the components (NaN when a value is NaN).
        /// </summary>
        private double[] Step(double t, double[] y, double h, out double error)
        {
            double[][] k = new double[C.Length][];
            for (int stage = 0; stage < C.Length; stage++)
            {
                k[stage] = _container.Evaluate(t + C[stage] * h, Advance(y, h, A[stage], k));
            }
            error = 0;
            for (int i = 0; i < y.Length; i++)
            {
                error = Math.Max(error, Math.Abs(h * ErrorWeight * (k[0][i] + k[10][i] - k[11][i] - k[12][i])));
            }
            return Advance(y, h, B, k);
        }

        /// <summary>
        /// y + h·Σ weights[j]·k[j], over as many stages as there are weights.
        /// </summary>
        private static double[] Advance(double[] y, double h, double[] weights, double[][] k)
        {
            double[] result = new double[y.Length];
            for (int i = 0; i < y.Length; i++)
            {
                double sum = 0;
                for (int j = 0; j < weights.Length; j++)
                {
                    sum += weights[j] * k[j][i];
                }
                result[i] = y[i] + h * sum;
            }
            return result;
        }

        #endregion
    }
}
