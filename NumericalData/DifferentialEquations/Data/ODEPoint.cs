namespace NumericalData.DifferentialEquations.Data
{
    /// <summary>
    /// One point of the solution of a system: the time and the value of every equation's solution.
    /// </summary>
    public class ODEPoint
    {
        internal ODEPoint(double t, double[] y)
        {
            T = t;
            Y = y;
        }

        public double T { get; private set; }

        /// <summary>
        /// Y[i] is the value of y(i + 1) at T.
        /// </summary>
        public double[] Y { get; private set; }
    }
}
