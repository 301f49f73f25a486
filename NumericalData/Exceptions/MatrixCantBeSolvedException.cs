using System;

namespace NumericalData.Exceptions
{
    /// <summary>
    /// Thrown when the chosen method cannot solve the system: the method cannot use its matrix,
    /// or the iterations diverge.
    /// </summary>
    public class MatrixCantBeSolvedException : Exception
    {
        public MatrixCantBeSolvedException(string message)
            : base(message)
        {
        }
    }
}
