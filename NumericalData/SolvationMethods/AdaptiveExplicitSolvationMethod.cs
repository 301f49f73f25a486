using System;

using NumericalData.Base;
using NumericalData.SolvationMethods.SupplementaryClasses;

namespace NumericalData.SolvationMethods
{
    /// <summary>
    /// Minimal residuals method: x = x - tau * r with r = A * x - b and tau = (A * r, r) / (A * r, A * r)
    /// chosen anew each iteration, which makes the next residual the smallest along A * r.
    /// Converges for a positive definite matrix.
    /// </summary>
    public class AdaptiveExplicitSolvationMethod : TraceableIterationMethod
    {
        internal override string Name
        {
            get { return "Adaptive Method"; }
        }

        internal override Action<double[], double[]> CreateStep(SquareMatrix matrix)
        {
            double[] product = new double[matrix.Dimention];
            return (x, residual) =>
            {
                matrix.Multiply(residual, product);
                double tau = Dot(product, residual) / Dot(product, product);
                IterationOperations.StepAgainstResidual(x, tau, residual);
            };
        }

        private static double Dot(double[] first, double[] second)
        {
            double sum = 0;
            for (int i = 0; i < first.Length; i++)
            {
                sum += first[i] * second[i];
            }
            return sum;
        }
    }
}
