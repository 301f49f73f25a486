namespace NumericalData
{
    /// <summary>
    /// A vector of doubles: the free terms of a system or its solution.
    /// </summary>
    public class Vector
    {
        private readonly double[] _values;

        /// <summary>
        /// Creates an empty vector of length zero.
        /// </summary>
        public Vector()
        {
            _values = new double[0];
        }

        /// <summary>
        /// Creates a vector from a copy of the given values.
        /// </summary>
        public Vector(double[] values)
        {
            _values = (double[])values.Clone();
        }

        /// <summary>
        /// Creates a copy of the given vector.
        /// </summary>
        public Vector(Vector vector)
            : this(vector._values)
        {
        }

        public int Length
        {
            get { return _values.Length; }
        }

        public double this[int index]
        {
            get { return _values[index]; }
        }

        /// <summary>
        /// Creates a vector of random values of either sign whose average magnitude is the
        /// given one.
        /// </summary>
        public static Vector Generate(int length, double average)
        {
            double[] values = new double[length];
            for (int i = 0; i < length; i++)
            {
                values[i] = RandomValues.Signed(average);
            }
            return new Vector(values);
        }
    }
}
