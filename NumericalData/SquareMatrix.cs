namespace NumericalData
{
    /// <summary>
    /// A dense square matrix of doubles, stored row by row.
    /// </summary>
    public class SquareMatrix
    {
        private double[][] _rows;

        /// <summary>
        /// Creates an empty matrix of dimention zero.
        /// </summary>
        public SquareMatrix()
        {
            _rows = new double[0][];
        }

        /// <summary>
        /// Creates a matrix from a copy of the given rows; each row must be as long as the
        /// number of rows.
        /// </summary>
        public SquareMatrix(double[][] rows)
        {
            SetRows(CopyRows(rows));
        }

        /// <summary>
        /// Creates a copy of the given matrix.
        /// </summary>
        public SquareMatrix(SquareMatrix matrix)
        {
            SetRows(CopyRows(matrix._rows));
        }

        /// <summary>
        /// Number of rows (and of columns).
        /// </summary>
        public int Dimention
        {
            get { return _rows.Length; }
        }

        public double this[int row, int column]
        {
            get { return _rows[row][column]; }
        }

        /// <summary>
        /// Makes the given rows this matrix's content without copying them, so that a generated
        /// matrix of large dimention is held in memory only once.
        /// </summary>
        internal void SetRows(double[][] rows)
        {
            _rows = rows;
        }

        /// <summary>
        /// Writes the product of this matrix and the vector into result.
        /// </summary>
        internal void Multiply(double[] vector, double[] result)
        {
            for (int i = 0; i < _rows.Length; i++)
            {
                double[] row = _rows[i];
                double sum = 0;
                for (int j = 0; j < row.Length; j++)
                {
                    sum += row[j] * vector[j];
                }
                result[i] = sum;
            }
        }

        private static double[][] CopyRows(double[][] rows)
        {
            double[][] copy = new double[rows.Length][];
            for (int i = 0; i < rows.Length; i++)
            {
                copy[i] = (double[])rows[i].Clone();
            }
            return copy;
        }
    }
}
