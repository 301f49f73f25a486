using System;

namespace NumericalData.SolvationMethods.SupplementaryClasses
{
    /// <summary>
    /// Vector operations shared by the iteration methods: the residual, its norm, and the step
    /// against the residual.
    /// </summary>
    internal static class IterationOperations
    {
        /// <summary>
        /// Writes the residual A * x - b into residual and returns its norm.
        /// </summary>
        public static double Residual(SquareMatrix matrix, double[] x, Vector freeTerms, double[] residual)
        {
            matrix.Multiply(x, residual);
            for (int i = 0; i < residual.Length; i++)
            {
                residual[i] -= freeTerms[i];
            }
            return MaxNorm(residual);
        }

        /// <summary>
        /// Largest magnitude of the vector's entries; NaN if any entry is NaN.
        /// </summary>
        public static double MaxNorm(double[] vector)
        {
            double norm = 0;
            foreach (double value in vector)
            {
                double magnitude = Math.Abs(value);
                if (!(magnitude <= norm))
                {
                    norm = magnitude;
                }
            }
            return norm;
        }

        /// <summary>
        /// x = x - tau * residual.
        /// </summary>
        public static void StepAgainstResidual(double[] x, double tau, double[] residual)
        {
            for (int i = 0; i < x.Length; i++)
            {
                x[i] -= tau * residual[i];
            }
        }
    }
}
