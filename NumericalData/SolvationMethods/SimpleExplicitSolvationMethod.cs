using System;
using System.Linq;

using NumericalData.Base;
using NumericalData.SolvationMethods.SupplementaryClasses;

namespace NumericalData.SolvationMethods
{
    /// <summary>
    /// Simple iteration x = x - tau * (A * x - b) with tau = 1 / ||A||, where ||A|| is the largest
    /// row sum of magnitudes. No eigenvalue exceeds ||A||, so for a symmetric positive definite
    /// matrix every eigenvalue of tau * A lies in (0, 1] and the iterations converge.
    /// </summary>
    public class SimpleExplicitSolvationMethod : TraceableIterationMethod
    {
        internal override string Name
        {
            get { return "Simple Method"; }
        }

        internal override Action<double[], double[]> CreateStep(SquareMatrix matrix)
        {
            double norm = 0;
            for (int i = 0; i < matrix.Dimention; i++)
            {
                norm = Math.Max(norm, Enumerable.Range(0, matrix.Dimention).Sum(j => Math.Abs(matrix[i, j])));
            }
            double tau = 1 / norm;
            return (x, residual) => IterationOperations.StepAgainstResidual(x, tau, residual);
        }
    }
}
