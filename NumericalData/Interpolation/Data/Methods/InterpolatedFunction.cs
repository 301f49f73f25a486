using GraphEntities;

namespace NumericalData.Interpolation.Data.Methods
{
    /// <summary>
    /// A function that approximates a gridded one between and beside its points.
    /// </summary>
    public abstract class InterpolatedFunction
    {
        public abstract double Invoke(double x);

        /// <summary>
        /// The points (x, Invoke(x)) for the given X values, in their order.
        /// </summary>
        public Points CalculateValues(double[] xValues)
        {
            var points = new Points();
            foreach (double x in xValues)
                points.Add(new Point(x, Invoke(x)));
            return points;
        }
    }
}
