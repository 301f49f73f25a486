using System;
using System.Linq;
using GraphEntities;

namespace NumericalData.Interpolation.Data.Methods
{
    /// <summary>
    /// Stirling's central-difference interpolation of the container's grid. The formula of order
    /// n uses differences up to the n-th, so it reproduces polynomials of degree up to n. It needs
    /// (n + 1) / 2 nodes on each side of its centre, the node nearest to x; near the ends of the
    /// grid the centre is moved inward until those nodes exist.
    /// </summary>
    public class StirlingFunction : InterpolatedFunction
    {
        private readonly double[] _values;
        private readonly double _start;
        private readonly double _step;
        private readonly int _order;

        /// <summary>
        /// Nodes taken on each side of the centre.
        /// </summary>
        private readonly int _halfWidth;

        /// <summary>
        /// Takes the grid of a valid container.
        /// </summary>
        public StirlingFunction(ExpressionContainer container)
        {
            Points grid = container.Grid.Values;
            _values = grid.Select(point => point.Y).ToArray();
            _start = grid[0].X;
            _step = (grid[grid.Count - 1].X - _start) / (grid.Count - 1);
            _order = container.MethodOrder;
            _halfWidth = (_order + 1) / 2;
        }

        /// <summary>
        /// With p = (x - x0) / h measured from the centre node x0 and the forward differences
        /// written D^j y(i) at node i:
        /// y(0) + p (D y(-1) + D y(0)) / 2 + p^2 / 2! D^2 y(-1)
        ///      + p (p^2 - 1) / 3! (D^3 y(-2) + D^3 y(-1)) / 2 + p^2 (p^2 - 1) / 4! D^4 y(-2) + ...
        /// </summary>
        public override double Invoke(double x)
        {
            double position = (x - _start) / _step;
            int centre = Math.Max(_halfWidth, Math.Min(_values.Length - 1 - _halfWidth, (int)Math.Round(position)));
            double p = position - centre;

            // Entry i starts as the value at node centre - halfWidth + i; after pass j it holds
            // the j-th forward difference there.
            var differences = new double[2 * _halfWidth + 1];
            Array.Copy(_values, centre - _halfWidth, differences, 0, differences.Length);

            double result = differences[_halfWidth];
            // p (p^2 - 1) (p^2 - 4) ... (p^2 - (r - 1)^2), shared by the terms of orders 2r - 1 and 2r.
            double product = p;
            double factorial = 1;
            for (int j = 1; j <= _order; j++)
            {
                for (int i = 0; i + j < differences.Length; i++)
                    differences[i] = differences[i + 1] - differences[i];
                factorial *= j;

                int r = (j + 1) / 2;
                // Index of D^j y(-r).
                int lowest = _halfWidth - r;
                if (j % 2 == 1)
                {
                    if (r > 1)
                        product *= p * p - (r - 1) * (r - 1);
                    result += product / factorial * (differences[lowest] + differences[lowest + 1]) / 2;
                }
                else
                {
                    result += product * p / factorial * differences[lowest];
                }
            }
            return result;
        }
    }
}
