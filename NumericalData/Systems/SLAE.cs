using NumericalData.Exceptions;

namespace NumericalData.Systems
{
    /// <summary>
    /// System of linear algebraic equations A * x = b.
    /// </summary>
    public class SLAE
    {
        /// <summary>
        /// Creates the system of the given matrix and free terms.
        /// </summary>
        /// <exception cref="DimentionsMismatchException">The vector's length differs from the matrix dimention</exception>
        public SLAE(SquareMatrix matrix, Vector vector)
        {
            if (vector.Length != matrix.Dimention)
            {
                throw new DimentionsMismatchException(
                    "Vector length " + vector.Length + " differs from matrix dimention " + matrix.Dimention);
            }
            Matrix = matrix;
            Vector = vector;
        }

        /// <summary>
        /// Matrix of coefficients A.
        /// </summary>
        internal SquareMatrix Matrix { get; private set; }

        /// <summary>
        /// Free terms b.
        /// </summary>
        internal Vector Vector { get; private set; }
    }
}
