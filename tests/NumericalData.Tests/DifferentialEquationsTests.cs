/*
 * Checks the Cauchy problem path as the window drives it. CauchyProblemContainer checks the right
 * parts, the start values and the interval, and reports the first reason it refuses.
 * SevenOrderFelbergMethod solves with a fixed step or, when IsAdaptive is set, an adaptive one,
 * reporting through a BackgroundWorker. The y1 column of an answer then becomes a grid for
 * ExpressionContainer and StirlingFunction. Expected values come from closed forms: exp(-t) for
 * decay, and sin t and cos t for the oscillator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NumericalData.DifferentialEquations.Data;
using NumericalData.DifferentialEquations.Methods;
using NumericalData.Interpolation.Data;
using NumericalData.Interpolation.Data.Methods;
using Xunit;

namespace NumericalData.Tests
{
    public class DifferentialEquationsTests
    {
        #region Helpers

        /// <summary>
        /// The worker as the window builds it. It is never started, so ReportProgress raises
        /// ProgressChanged synchronously, and each report is recorded.
        /// </summary>
        private static BackgroundWorker NewWorker(List<ProgressChangedEventArgs> reports)
        {
            // ReportProgress throws InvalidOperationException unless WorkerReportsProgress is
            // true. CancelAsync, used by the cancellation test, throws the same unless
            // WorkerSupportsCancellation is true.
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // Handlers run in the order they were added, so this recording one runs before any
            // handler a test adds later; the cancellation test relies on that to count exactly one
            // report.
            worker.ProgressChanged += (sender, e) => reports.Add(e);
            return worker;
        }

        private static CauchyProblemContainer DecayProblem(double to)
        {
            // y1' = -y1 with y1(0) = 1 on [0, to].
            return new CauchyProblemContainer(new List<string> { "-y1" }, new List<double> { 1 }, 0, to);
        }

        /// <summary>
        /// y1' = y2, y2' = -y1 with y1(0) = 0, y2(0) = 1: y1 = sin t, y2 = cos t.
        /// </summary>
        private static CauchyProblemContainer OscillatorProblem(double to)
        {
            return new CauchyProblemContainer(new List<string> { "y2", "-y1" }, new List<double> { 0, 1 }, 0, to);
        }

        private static void AssertProgressEndsAtHundred(List<ProgressChangedEventArgs> reports)
        {
            Assert.NotEmpty(reports);
            // Each report's UserState must unbox to a positive double; in the fixed-step test the
            // first one equals h.
            Assert.All(reports, e => Assert.True((double)e.UserState > 0));
            Assert.Equal(100, reports[reports.Count - 1].ProgressPercentage);
        }

        /// <summary>
        /// The container the value comparison builds from the solution of equation 1, as
        /// ODESystemEquationManipulatorControl does.
        /// </summary>
        private static ExpressionContainer ComparisonContainer(ODEAnswer answer, double from, double to)
        {
            GraphEntities.Points points = new GraphEntities.Points();
            foreach (ODEPoint point in answer.OdeValues)
            {
                points.Add(new GraphEntities.Point(point.T, point.Y[0]));
            }
            // Order 5; the grid supplies the values, so the label text is not evaluated as an
            // expression.
            return new ExpressionContainer("y1' = -y1", "t", from, to, new EquidistantPointsGrid(points), 5);
        }

        #endregion

        [Fact]
        public void SolveButton_AcceptsValidSystem_AndRefusesTheBuildersDefaultOne()
        {
            // Right parts may use t, other unknowns and functions such as sin, and From need not
            // be 0.
            CauchyProblemContainer container = new CauchyProblemContainer(
                new List<string> { "y2*t", "-sin(y1) + y3", "y1^2" }, new List<double> { 1, 0, 2 }, 0.5, 2);
            Assert.True(container.SystemIsValid, container.StateMessage);

            CauchyProblemContainer empty = new CauchyProblemContainer(
                new List<string> { "", "", "" }, new List<double> { 0, 0, 0 }, 0, 1);
            Assert.False(empty.SystemIsValid);
            // All three equations are empty, but the message names only the first one, y1'.
            Assert.Equal("Equation y1' is empty.", empty.StateMessage);
        }

        [Fact]
        public void FixedStepTab_ListsAndSolvesDecay()
        {
            CauchyProblemContainer container = DecayProblem(1);
            Assert.Equal(new List<string> { "y1' = -y1,   y1(0) = 1" }, new SystemPresenter(container).Equations);
            IAsyncSolvable solvable = new SevenOrderFelbergMethod(container);
            List<ProgressChangedEventArgs> reports = new List<ProgressChangedEventArgs>();
            // A step of 1/50 gives 50 steps from 0 to 1, so 51 points counting t = 0.
            double h = (1.0 - 0) / 50;

            ODEAnswer answer = solvable.AsyncSolve(h, NewWorker(reports));

            Assert.Equal(51, answer.OdeValues.Count);
            foreach (ODEPoint point in answer.OdeValues)
            {
                Assert.Equal(Math.Exp(-point.T), point.Y[0], 1e-12);
            }
            AssertProgressEndsAtHundred(reports);
            Assert.Equal(h, (double)reports[0].UserState, 1e-15);
        }

        [Fact]
        public void AdaptiveTab_SolvesOscillatorWithinEpsilon()
        {
            CauchyProblemContainer container = OscillatorProblem(50);
            container.IsAdaptive = true;
            // The same class also implements IAdaptiveAsyncSolvable; the adaptive path is chosen
            // on the container before the cast.
            IAdaptiveAsyncSolvable solvable = (IAdaptiveAsyncSolvable)new SevenOrderFelbergMethod(container);
            List<ProgressChangedEventArgs> reports = new List<ProgressChangedEventArgs>();

            // The window's start step, (50 - 0) / 50 points, is too long for epsilon: the first
            // steps are retried shorter.
            ODEAnswer answer = solvable.AsyncAdaptiveSolve((50.0 - 0) / 50, NewWorker(reports), 1e-8);

            // Even with varying steps, the first time is exactly From and the last exactly To.
            Assert.Equal(0, answer.OdeValues[0].T);
            Assert.Equal(50, answer.OdeValues[answer.OdeValues.Count - 1].T);
            foreach (ODEPoint point in answer.OdeValues)
            {
                // Epsilon is 1e-8 per step, while the check over 50 time units allows 1e-6 for
                // error gathered across the steps.
                Assert.Equal(Math.Sin(point.T), point.Y[0], 1e-6);
                Assert.Equal(Math.Cos(point.T), point.Y[1], 1e-6);
            }
            AssertProgressEndsAtHundred(reports);
        }

        [Fact]
        public void ValueComparison_InterpolatesFixedStepAnswer()
        {
            ODEAnswer answer = new SevenOrderFelbergMethod(DecayProblem(1)).AsyncSolve(0.02, NewWorker(new List<ProgressChangedEventArgs>()));

            ExpressionContainer container = ComparisonContainer(answer, 0, 1);

            Assert.True(container.IsValid, container.Status);
            // 0.537 lies between the nodes 0.52 and 0.54, so the value comes from interpolation,
            // not from a stored point.
            Assert.Equal(Math.Exp(-0.537), new StirlingFunction(container).Invoke(0.537), 1e-10);
        }

        [Fact]
        public void ValueComparison_RefusesAdaptiveAnswersUnequalSteps()
        {
            // Adaptive steps starting from 1 with epsilon 1e-8 come out unequal, so the grid built
            // from them is refused.
            ODEAnswer answer = new SevenOrderFelbergMethod(OscillatorProblem(10)).AsyncAdaptiveSolve(1, NewWorker(new List<ProgressChangedEventArgs>()), 1e-8);

            ExpressionContainer container = ComparisonContainer(answer, 0, 10);

            Assert.False(container.IsValid);
            Assert.Contains("not equally spaced", container.Status);
        }

        [Theory]
        [InlineData(new[] { "-y1", "y1" }, new[] { 1.0 }, 0.0, 1.0, "The system has 2 equations but 1 start values.")]
        [InlineData(new[] { "-y1" }, new[] { 1.0 }, 1.0, 1.0, "The interval from 1 to 1 is empty or reversed.")]
        [InlineData(new[] { "-y1" }, new[] { 1.0 }, 2.0, 1.0, "The interval from 2 to 1 is empty or reversed.")]
        [InlineData(new[] { "y2", "z*y1" }, new[] { 1.0, 2.0 }, 0.0, 1.0, "Equation y2' = z*y1 can't be evaluated at t = 0: No value associated with z")]
        [InlineData(new[] { "y2", "(y1" }, new[] { 1.0, 2.0 }, 0.0, 1.0, "Equation y2' = (y1 can't be evaluated at t = 0: Unbalanced parenthesis")]
        [InlineData(new[] { "1/t" }, new[] { 1.0 }, 0.0, 1.0, "Equation y1' = 1/t can't be evaluated at t = 0: it gives Infinity")]
        public void Container_RefusesSystem_WithReason(string[] rightParts, double[] startValues, double from, double to, string message)
        {
            // Each case breaks one rule: equation and start-value counts differ; From is not below
            // To (equal counts as empty); or a right part can't be evaluated at From with the
            // start values, either through a parser message carried into the text or through a
            // result of Infinity.
            CauchyProblemContainer container = new CauchyProblemContainer(new List<string>(rightParts), new List<double>(startValues), from, to);
            Assert.False(container.SystemIsValid);
            Assert.Equal(message, container.StateMessage);
        }

        /// <summary>
        /// Times are From + i·h and the last one is To: a step that does not divide the interval
        /// leaves a shorter last step, and one that divides it up to rounding adds no extra step.
        /// </summary>
        [Theory]
        [InlineData(1.0, 0.3, 5)]
        [InlineData(0.7, 0.7 / 89, 90)]
        public void FixedStep_TimesStayEvenAndEndOnTo(double to, double h, int count)
        {
            // With to = 1 and h = 0.3, the times are 0, 0.3, 0.6, 0.9 and 1: five points with a
            // last step of 0.1. With to = 0.7 and h = 0.7 / 89, 89 steps give 90 points, and
            // rounding in 89·h adds no tiny extra step.
            ODEAnswer answer = new SevenOrderFelbergMethod(DecayProblem(to)).AsyncSolve(h, NewWorker(new List<ProgressChangedEventArgs>()));

            Assert.Equal(count, answer.OdeValues.Count);
            for (int i = 0; i < count - 1; i++)
            {
                // Exact equality with i·h holds only if each time is computed from From and i;
                // adding h step by step would drift.
                Assert.Equal(0 + i * h, answer.OdeValues[i].T);
            }
            ODEPoint last = answer.OdeValues[count - 1];
            Assert.Equal(to, last.T);
            Assert.Equal(Math.Exp(-to), last.Y[0], 1e-9);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Solve_CancelledWhileRunning_ReturnsNull(bool adaptive)
        {
            SevenOrderFelbergMethod method = new SevenOrderFelbergMethod(OscillatorProblem(10));
            List<ProgressChangedEventArgs> reports = new List<ProgressChangedEventArgs>();
            BackgroundWorker worker = NewWorker(reports);
            // This handler cancels during the first report. ProgressChanged runs synchronously in
            // the solver's own thread, so CancellationPending is already set when the solver
            // continues.
            worker.ProgressChanged += (sender, e) => worker.CancelAsync();

            ODEAnswer answer = adaptive ? method.AsyncAdaptiveSolve(0.01, worker, 1e-6) : method.AsyncSolve(0.01, worker);

            Assert.Null(answer);
            // A single report means the solver checks for cancellation before it reports again; a
            // step of 0.01 over [0, 10] would otherwise give many reports.
            Assert.Single(reports);
        }

        [Fact]
        public void AdaptiveStep_ShrinkingToNothing_Throws()
        {
            // y' = y^2, y(0) = 1 gives y = 1 / (1 - t), which no step can follow past t = 1.
            CauchyProblemContainer container = new CauchyProblemContainer(new List<string> { "y1^2" }, new List<double> { 1 }, 0, 2);

            // The solution goes to infinity at t = 1, inside [0, 2], so the adaptive step keeps
            // shrinking and the solve ends in an ArithmeticException.
            Assert.Throws<ArithmeticException>(() =>
                new SevenOrderFelbergMethod(container).AsyncAdaptiveSolve(0.1, NewWorker(new List<ProgressChangedEventArgs>()), 1e-6));
        }
    }
}
