using System;
using System.Collections.Generic;
using System.Linq;
using GraphEntities;
using info.lundin.math;

namespace NumericalData.Interpolation.Data
{
    /// <summary>
    /// A function given on an equally spaced grid, ready to be interpolated: either an expression
    /// evaluated on the grid, or a grid given as it is (loaded from a file or solved numerically).
    /// Bad input never throws: it makes the container invalid, and <see cref="Status"/> says why.
    /// </summary>
    public class ExpressionContainer
    {
        private const string ValidStatus = "OK";

        /// <summary>
        /// How far, as a share of the step, a grid X may lie from its place on an even grid. Grids
        /// computed as start + i * step are off only by rounding, far less than this.
        /// </summary>
        private const double SpacingTolerance = 1e-6;

        #region Constructors

        /// <summary>
        /// Evaluates the expression in the named variable at <paramref name="pointsNumber"/>
        /// equally spaced points from start to stop, both ends included.
        /// </summary>
        public ExpressionContainer(string expression, string variableName, double intervalStart,
                                   double intervalStop, int pointsNumber, int methodOrder)
            : this(expression, variableName, intervalStart, intervalStop, methodOrder)
        {
            Grid = new EquidistantPointsGrid(new Points());
            Status = CheckSettings(pointsNumber) ?? EvaluateGrid(pointsNumber) ?? CheckGrid() ?? ValidStatus;
        }

        /// <summary>
        /// Keeps the grid as given; the expression is then only a name and is never evaluated.
        /// </summary>
        public ExpressionContainer(string expression, string variableName, double intervalStart,
                                   double intervalStop, EquidistantPointsGrid grid, int methodOrder)
            : this(expression, variableName, intervalStart, intervalStop, methodOrder)
        {
            Grid = grid;
            Status = CheckSettings(grid.Count) ?? CheckGrid() ?? ValidStatus;
        }

        private ExpressionContainer(string expression, string variableName, double intervalStart,
                                    double intervalStop, int methodOrder)
        {
            Expression = expression;
            VariableName = variableName;
            IntervalStart = intervalStart;
            IntervalStop = intervalStop;
            MethodOrder = methodOrder;
        }

        #endregion

        #region Properties

        public string Expression { get; private set; }

        public string VariableName { get; private set; }

        public double IntervalStart { get; private set; }

        public double IntervalStop { get; private set; }

        /// <summary>
        /// The function's points; empty when the expression could not be evaluated on them.
        /// </summary>
        public EquidistantPointsGrid Grid { get; private set; }

        public int MethodOrder { get; private set; }

        /// <summary>
        /// True when the grid came from a file, so there is no expression to compare it with.
        /// </summary>
        public bool LoadedFromFile { get; set; }

        /// <summary>
        /// "OK", or why the container can't be interpolated.
        /// </summary>
        public string Status { get; private set; }

        public bool IsValid
        {
            get { return Status == ValidStatus; }
        }

        #endregion

        #region Checks

        // Each check returns null when it passes, or the reason for refusing the container.

        private string CheckSettings(int pointsNumber)
        {
            if (!(IntervalStart < IntervalStop))
                return string.Format("Interval from {0} to {1} is empty or reversed", IntervalStart, IntervalStop);
            if (MethodOrder < 1)
                return string.Format("Method order {0} is less than 1", MethodOrder);
            // The interpolated charts leave out 2 * order points at each end of the grid, so
            // at least one must be left between them.
            if (pointsNumber <= 4 * MethodOrder)
                return string.Format("Grid has {0} points, method order {1} needs more than {2}",
                                     pointsNumber, MethodOrder, 4 * MethodOrder);
            return null;
        }

        private string EvaluateGrid(int pointsNumber)
        {
            var points = new Points();
            double step = (IntervalStop - IntervalStart) / (pointsNumber - 1);
            try
            {
                var parser = new ExpressionParser();
                parser.Values.Add(VariableName, IntervalStart);
                // The parser caches the parsed text, so the variable's value is changed in place.
                var variable = (DoubleValue)parser.Values[VariableName];
                for (int i = 0; i < pointsNumber; i++)
                {
                    double x = i == pointsNumber - 1 ? IntervalStop : IntervalStart + i * step;
                    variable.Value = x;
                    points.Add(new Point(x, parser.Parse(Expression)));
                }
            }
            catch (ParserException e)
            {
                return "Can't evaluate the expression: " + e.Message;
            }
            Grid = new EquidistantPointsGrid(points);
            return null;
        }

        private string CheckGrid()
        {
            Points points = Grid.Values;
            double first = points[0].X;
            double step = (points[points.Count - 1].X - first) / (points.Count - 1);
            for (int i = 0; i < points.Count; i++)
            {
                if (double.IsNaN(points[i].Y) || double.IsInfinity(points[i].Y))
                    return string.Format("Value at {0} is not finite", points[i].X);
                // Written so that a step that is not positive, or not a number, fails too.
                if (!(Math.Abs(points[i].X - (first + i * step)) < SpacingTolerance * step))
                    return string.Format("Grid X values are not equally spaced: point {0} is at {1}",
                                         i + 1, points[i].X);
            }
            return null;
        }

        #endregion

        #region Equality

        /// <summary>
        /// Containers are equal when built from the same expression, variable, interval, order
        /// and grid points; whether the grid came from a file does not count.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ExpressionContainer;
            return other != null &&
                   Expression == other.Expression &&
                   VariableName == other.VariableName &&
                   IntervalStart.Equals(other.IntervalStart) &&
                   IntervalStop.Equals(other.IntervalStop) &&
                   MethodOrder == other.MethodOrder &&
                   GridCoordinates().SequenceEqual(other.GridCoordinates());
        }

        /// <summary>
        /// Takes in the grid points too, so grids loaded under the same file name and interval
        /// get different codes.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(Expression);
            hash.Add(VariableName);
            hash.Add(IntervalStart);
            hash.Add(IntervalStop);
            hash.Add(MethodOrder);
            foreach (var coordinates in GridCoordinates())
                hash.Add(coordinates);
            return hash.ToHashCode();
        }

        private IEnumerable<(double X, double Y)> GridCoordinates()
        {
            return Grid.Values.Select(point => (point.X, point.Y));
        }

        #endregion
    }
}
