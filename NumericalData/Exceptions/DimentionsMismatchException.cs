using System;

namespace NumericalData.Exceptions
{
    /// <summary>
    /// Thrown when objects that must have one dimention have different ones.
    /// </summary>
    public class DimentionsMismatchException : Exception
    {
        public DimentionsMismatchException(string message)
            : base(message)
        {
        }
    }
}
