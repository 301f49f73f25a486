using System;

using NumericalData.Base;
using NumericalData.Exceptions;

namespace NumericalData.SolvationMethods
{
    /// <summary>
    /// Yakobi (Jacobi) method: x_i = (b_i - sum over j != i of a_ij * x_j) / a_ii, which is
    /// x_i minus the residual's entry divided by a_ii. Converges when the matrix has strict
    /// diagonal dominance.
    /// </summary>
    public class YakobiImplicitMethod : TraceableIterationMethod
    {
        internal override string Name
        {
            get { return "Yakobi Method"; }
        }

        /// <exception cref="MatrixCantBeSolvedException">The diagonal has a zero</exception>
        internal override Action<double[], double[]> CreateStep(SquareMatrix matrix)
        {
            double[] diagonal = new double[matrix.Dimention];
            for (int i = 0; i < diagonal.Length; i++)
            {
                diagonal[i] = matrix[i, i];
                if (diagonal[i] == 0)
                {
                    throw new MatrixCantBeSolvedException(Name + " needs a diagonal without zeros");
                }
            }
            return (x, residual) =>
            {
                for (int i = 0; i < x.Length; i++)
                {
                    x[i] -= residual[i] / diagonal[i];
                }
            };
        }
    }
}
