namespace WPFSolution.CommonOperations
{
    using System;
    using NumericalData;
    using System.Collections.Generic;
    using System.IO;
    using System.Globalization;

    public class FileOperations
    {
        /// <summary>
        /// No thousands separators or surrounding whitespace; parsing uses the current culture's
        /// decimal point.
        /// </summary>
        private static NumberStyles DoubleStyle =
            NumberStyles.AllowLeadingSign |
            NumberStyles.AllowParentheses |
            NumberStyles.AllowDecimalPoint |
            NumberStyles.AllowExponent;

        /// <summary>
        /// Loads the matrix and vector from file.
        /// 
        /// The file representation is following:
        /// - first goes the Matrix followed by an empty line. Each row represents one of the Matrix's rows,
        /// each of the row's values are splitted by ' ', ';' or /t symbols.
        /// - after the empty line goes a Vector in one line, in the very same format as a Matrix row.
        /// 
        /// Example of a file:
        /// 
        /// 5.0 7.0 9.0 0.0   
        /// 3.0 7.0 9.0 0.0   
        /// 1.0 2.0 3.0 0.0   
        /// 2.0 2.0 2.0 0.0   
        /// 
        /// 1.0 2.0 3.0 4.0  
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="matr">The matr.</param>
        /// <param name="vec">The vec.</param>
        public static void LoadMatrixAndVectorFromFile(string path,
            ref SquareMatrix matr, ref Vector vec)
        {
            using (var reader = File.OpenText(path))
            {
                var separators = new[] { " ", "\t", ";" };
                int matrixDimention;
                int vectorDimention;
                var matrixRows = ReadMatrixFromFile(reader, separators, out matrixDimention);
                // Skips the single blank line between matrix and vector without checking that it
                // is blank.
                reader.ReadLine();
                var vectorRows = ReadVectorFromFile(reader, separators, out vectorDimention);

                // The vector length must equal the matrix dimension, e.g. a 4x4 matrix needs
                // exactly 4 vector values.
                if (vectorDimention != matrixDimention)
                {
                    throw new Exception("Objects Have Different Dimentions");
                }

                matr = new SquareMatrix(matrixRows);
                vec = new Vector(vectorRows);
            }
        }

        /// <summary>
        /// Reads the matrix from file. The number of values in the first row
        /// defines the dimention of the matrix.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="separators">The separators.</param>
        /// <param name="dimention">The dimention of the matrix.</param>
        /// <returns></returns>
        private static double[][] ReadMatrixFromFile(StreamReader stream, string[] separators, out int dimention)
        {
            // The count of values in the first row fixes the row count as well, making the matrix
            // square; a missing line makes ReadLine return null and Split throw.
            var firstRow = stream.ReadLine().Split(separators, StringSplitOptions.RemoveEmptyEntries);
            dimention = firstRow.Length;
            var retVal = new List<double[]>(dimention) { ConvertValues(firstRow) };
            for (var i = 1; i < dimention; i++)
            {
                var values = stream.ReadLine().Split(separators, StringSplitOptions.RemoveEmptyEntries);

                // Each further row must have exactly as many values as the first row.
                if (values.Length != dimention)
                {
                    throw new Exception("Objects Have Different Dimentions");
                }

                retVal.Add(ConvertValues(values));
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Reads the vector from file.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="separators">The separators.</param>
        /// <param name="dimention">The dimention of the vector.</param>
        /// <returns></returns>
        private static double[] ReadVectorFromFile(StreamReader stream, string[] separators, out int dimention)
        {
            // Only one line is read; values after it are ignored.
            var values = stream.ReadLine().Split(separators, StringSplitOptions.RemoveEmptyEntries);
            dimention = values.Length;
            return ConvertValues(values);
        }

        /// <summary>
        /// Converts the row values to doubles.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        private static double[] ConvertValues(string[] values)
        {
            var convertedValues = new List<double>(values.Length);
            foreach (var value in values)
            {
                convertedValues.Add(ParseStringToDouble(value));
            }
            return convertedValues.ToArray();
        }

        /// <summary>
        /// Parses the string to double.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        private static double ParseStringToDouble(string input)
        {
            // Parentheses are accepted as a negative sign, so "(2.5)" parses as -2.5.
            return double.Parse(input, DoubleStyle);
        }
    }
}
