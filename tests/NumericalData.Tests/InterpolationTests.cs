/*
 * Checks interpolation by the Stirling formula. An ExpressionContainer samples an expression over
 * an interval, or takes a ready grid, together with a method order, and records in Status why it
 * refuses. StirlingMethod or StirlingFunction then interpolates the container. Charts are compared
 * after TrimEnds drops 2·order points at each end. Grid files are written to unique temporary
 * files and read back through EquidistantPointsGrid.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GraphEntities;
using NumericalData.Interpolation.Data;
using NumericalData.Interpolation.Data.Methods;
using Xunit;

namespace NumericalData.Tests
{
    public class InterpolationTests
    {
        [Fact]
        public void TypedFunction_GivesTheThreeCharts()
        {
            // 101 points over [-1, 1] give a step of 0.02, and the last node is exactly 1.
            var container = new ExpressionContainer("sin(x)+x^2", "x", -1, 1, 101, 3);
            Assert.True(container.IsValid, container.Status);
            Assert.Equal(101, container.Grid.Count);
            Assert.Equal(1.0, container.Grid.Values[100].X);
            InterpolatedFunction function = new StirlingMethod().ExecuteFunction(container);

            // By grid: the grid's own X values, less 2 * order points at each end.
            Points byGrid = function.CalculateValues(
                TrimEnds(container.Grid.Values, container.MethodOrder).GetXValues());
            // Order 3 drops 6 points at each end: 101 - 12 = 89.
            Assert.Equal(101 - 12, byGrid.Count);
            foreach (Point point in byGrid)
                Assert.Equal(Math.Sin(point.X) + point.X * point.X, point.Y, 1e-12);

            // Natural against interpolated on a five times finer grid, and the mistake between them.
            var finer = new ExpressionContainer(container.Expression, container.VariableName,
                                                container.IntervalStart, container.IntervalStop,
                                                container.Grid.Count * 5, container.MethodOrder);
            // The finer grid has 505 points. Trimming 30 at each end cuts about the same length of
            // interval (30 · 2/504 ≈ 0.119) as the coarse trim (6 · 0.02 = 0.12).
            Points natural = TrimEnds(finer.Grid.Values, container.MethodOrder * 5);
            Points interpolated = function.CalculateValues(natural.GetXValues());
            Assert.Equal(505 - 60, natural.Count);
            Assert.Equal(natural.GetXValues(), interpolated.GetXValues());
            double mistake = natural.Zip(interpolated, (a, b) => Math.Abs(a.Y - b.Y)).Max();
            // The lower bound needs some points between coarse nodes, where a small error must
            // appear; the upper bound keeps that error small.
            Assert.InRange(mistake, 1e-12, 1e-8);
        }

        [Fact]
        public void History_SameSettingsGiveEqualContainers()
        {
            var first = new ExpressionContainer("x^2", "x", -1, 1, 101, 3);
            var again = new ExpressionContainer("x^2", "x", -1, 1, 101, 3);
            // Equal settings give equal containers with equal hash codes; a single extra point
            // makes them differ.
            Assert.Equal(first, again);
            Assert.Equal(first.GetHashCode(), again.GetHashCode());
            Assert.NotEqual(first, new ExpressionContainer("x^2", "x", -1, 1, 102, 3));

            // Two files of the same name and interval are told apart by their points.
            var loaded = new ExpressionContainer("grid.csv", "none", -1, 1, first.Grid, 3);
            var other = new ExpressionContainer("grid.csv", "none", -1, 1,
                new ExpressionContainer("x^3", "x", -1, 1, 101, 3).Grid, 3);
            // The name, interval and order are the same, so equality and hashing must take in the
            // grid's values.
            Assert.NotEqual(loaded, other);
            Assert.NotEqual(loaded.GetHashCode(), other.GetHashCode());
        }

        [Fact]
        public void GridFromFile_GivesItsCharts()
        {
            string[] separators = { ";", ", ", "\t " };
            // Sixteen lines with x = i/10 and y = x³ for x from 0 to 1.5, cycling through the
            // separators ";", ", " and "\t ". The invariant culture keeps the decimal point a dot.
            string text = string.Join("\n", Enumerable.Range(0, 16).Select(i => string.Format(
                CultureInfo.InvariantCulture, "{0}{1}{2}", i / 10.0, separators[i % 3], Math.Pow(i / 10.0, 3))));
            EquidistantPointsGrid grid = ReadGridFile(text + "\n");
            Assert.Equal(16, grid.Count);

            // The interval is the grid's own first and last X.
            var container = new ExpressionContainer("grid.csv", "none", grid.Values[0].X,
                                                    grid.Values[grid.Count - 1].X, grid, 3) { LoadedFromFile = true };
            Assert.True(container.IsValid, container.Status);
            InterpolatedFunction function = new StirlingMethod().ExecuteFunction(container);
            Points natural = TrimEnds(container.Grid.Values, container.MethodOrder);
            Points interpolated = function.CalculateValues(natural.GetXValues());
            Assert.Equal(natural.Select(point => point.Y), interpolated.Select(point => point.Y),
                         (a, b) => Math.Abs(a - b) < 1e-12);
            // Order 3 reproduces a cubic, so a point between nodes matches to 12 decimal places.
            Assert.Equal(Math.Pow(0.55, 3), function.Invoke(0.55), 12);

            // The evaluator then reads the file name in the text box as an expression of x.
            var fromName = new ExpressionContainer("grid.csv", "x", 0, 1.5, 101, 3);
            // Without a grid, the container evaluates its text as an expression of x, and a file
            // name is not one.
            Assert.False(fromName.IsValid);
        }

        [Fact]
        public void OdeSolution_IsInterpolatedOnItsRoundedSteps()
        {
            // t is summed step by step, as a fixed-step solver does, so it drifts by rounding.
            var points = new Points();
            double t = 0;
            // Summing 0.1 thirty times ends slightly off 3.0, as the next assert confirms.
            for (int i = 0; i <= 30; i++, t += 0.1)
                points.Add(new Point(t, Math.Exp(-t)));
            Assert.NotEqual(3.0, points[30].X);

            // The grid still counts as equally spaced with the interval 0 to 3, so the spacing
            // check tolerates rounding drift of this size.
            var container = new ExpressionContainer("y1' = -y1", "t", 0, 3, new EquidistantPointsGrid(points), 5);
            Assert.True(container.IsValid, container.Status);
            var function = new StirlingFunction(container);
            Assert.Equal(Math.Exp(-1.23), function.Invoke(1.23), 7);
            Assert.Equal(Math.Exp(-2.95), function.Invoke(2.95), 7);
        }

        [Theory]
        [InlineData(3, new[] { -1.0, 1.0, -2.0, 1.0 })]
        [InlineData(4, new[] { 0.5, 1.0, 0.0, -3.0, 1.0 })]
        public void PolynomialUpToTheOrder_IsReproduced(int order, double[] coefficients)
        {
            // For order 3, the coefficients -1, 1, -2, 1 give "(-1)*x^0+(1)*x^1+(-2)*x^2+(1)*x^3".
            string expression = string.Join("+", coefficients.Select((c, k) => string.Format(
                CultureInfo.InvariantCulture, "({0})*x^{1}", c, k)));
            // 4·order + 1 points, 13 for order 3, which the container accepts; the 12-point case
            // among the refused settings fails.
            var container = new ExpressionContainer(expression, "x", -2, 3, 4 * order + 1, order);
            Assert.True(container.IsValid, container.Status);
            InterpolatedFunction function = new StirlingMethod().ExecuteFunction(container);

            // Inner points and both ends, where the formula's centre is moved inward.
            foreach (double x in new[] { -2, -1.97, 0.123, 1.5, 2.99, 3 })
            {
                // Horner's rule over the reversed coefficients; for x = 3 and order 3: ((1·3 -
                // 2)·3 + 1)·3 - 1 = 11.
                double exact = coefficients.Reverse().Aggregate(0.0, (sum, c) => sum * x + c);
                Assert.Equal(exact, function.Invoke(x), 9);
            }
        }

        [Theory]
        [InlineData("x", 1, -1, 101, 3, "reversed")]
        [InlineData("x", -1, 1, 12, 3, "more than 12")]
        [InlineData("x", -1, 1, 101, 0, "order")]
        [InlineData("sin(x", -1, 1, 101, 3, "evaluate")]
        [InlineData("1/x", 0, 1, 101, 3, "not finite")]
        public void BadExpressionSettings_AreRefusedWithTheReason(
            string expression, double start, double stop, int points, int order, string reason)
        {
            // The cases are: a reversed interval, 12 points for order 3 (more than 4·order are
            // needed), order 0, an unbalanced expression, and 1/x at the interval start 0.
            var container = new ExpressionContainer(expression, "x", start, stop, points, order);
            Assert.False(container.IsValid);
            Assert.Contains(reason, container.Status);
        }

        [Fact]
        public void UnevenGrid_IsRefused()
        {
            // Steps that grow, as an adaptive solver's do.
            var points = new Points(Enumerable.Range(0, 20).Select(i => new Point(i * i * 0.01, i)).ToList());
            // Nodes at i²/100 (0, 0.01, 0.04, up to 3.61) have steps that grow by 0.02 each.
            var container = new ExpressionContainer("y1' = y1", "t", 0, 3.61, new EquidistantPointsGrid(points), 3);
            Assert.False(container.IsValid);
            Assert.Contains("not equally spaced", container.Status);
        }

        [Theory]
        [InlineData("0;0\n0.1;abc\n0.2;0.04\n", "Line 2")]
        [InlineData("0;0\n0,5;0,25\n1;1\n", "Line 2")]
        [InlineData("\n0.5 0.25\n\n", "at least two")]
        public void UnreadableFile_ThrowsWithClearMessage(string text, string message)
        {
            var error = Assert.Throws<FormatException>(() => ReadGridFile(text));
            Assert.Contains(message, error.Message);
        }

        /// <summary>
        /// Leaves out 2 * order points at each end, as the charts do.
        /// </summary>
        private static Points TrimEnds(Points points, int order)
        {
            // GetRange starts after 2·order points and keeps Count - 4·order of them; for 101
            // points and order 3 that is GetRange(6, 89). Count must exceed 4·order.
            return new Points(points.PointList.GetRange(order * 2, points.Count - order * 4));
        }

        private static EquidistantPointsGrid ReadGridFile(string text)
        {
            // A fresh Guid name keeps tests that run together from sharing a file. The finally
            // block deletes the file even when reading throws, as the unreadable-file cases
            // expect.
            string path = Path.Combine(Path.GetTempPath(), "interp-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, text);
            try
            {
                return EquidistantPointsGrid.ExecuteFromFile(path);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
