using System;
using System.Linq;
using System.Threading;

using NumericalData.SolvationMethods.Async;

namespace NumericalData
{
    /// <summary>
    /// Generators of square matrices of a given kind, whose random entries have a given average
    /// magnitude, and the start of a generation on a background task.
    /// </summary>
    /// <typeparam name="T">Type of the generated matrices</typeparam>
    public static class MatrixGenerators<T> where T : SquareMatrix, new()
    {
        #region Asynchronous Generation

        /// <summary>
        /// Runs the generator on a background task; the matrix, the exception or the cancellation
        /// is reported through the matching callback on the caller's synchronization context.
        /// </summary>
        /// <returns>Source that cancels the generation</returns>
        public static CancellationTokenSource AsyncMatrixGenerate(int dimention, double average,
            Func<int, double, CancellationToken, T> generator,
            Action<T> onGenerated, Action<Exception> onException,
            Action<OperationCanceledException> onCanceled)
        {
            return AsyncRunner.Start(token => generator(dimention, average, token),
                                     onGenerated, onException, onCanceled);
        }

        #endregion //Asynchronous Generation

        #region Generators

        public static T IdentityMatrix(int dimention)
        {
            return Build(dimention, CancellationToken.None, (rows, i) => rows[i][i] = 1);
        }

        /// <summary>
        /// All entries random, of either sign.
        /// </summary>
        public static T GenerateSimpleMatrix(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            return Build(dimention, token, (rows, i) => FillRandom(rows[i], average));
        }

        /// <summary>
        /// Random entries, about half of which are zero.
        /// </summary>
        public static T GenerateZeroEnterMatrix(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            return Build(dimention, token, (rows, i) =>
            {
                for (int j = 0; j < dimention; j++)
                {
                    rows[i][j] = Random.Shared.Next(2) == 0 ? 0 : RandomValues.Signed(average);
                }
            });
        }

        /// <summary>
        /// Random entries with zeros on the diagonal.
        /// </summary>
        public static T GenerateZeroEnterOnDiagonalMatrix(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            return Build(dimention, token, (rows, i) =>
            {
                FillRandom(rows[i], average);
                rows[i][i] = 0;
            });
        }

        /// <summary>
        /// Random non-zero diagonal entries of either sign, zeros elsewhere.
        /// </summary>
        public static T GenerateDiagonalMatrix(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            return Build(dimention, token, (rows, i) => rows[i][i] = RandomValues.Signed(average));
        }

        /// <summary>
        /// Random positive diagonal entries, zeros elsewhere.
        /// </summary>
        public static T GeneratePositiveDiagonalMatrix(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            return Build(dimention, token, (rows, i) => rows[i][i] = RandomValues.Positive(average));
        }

        /// <summary>
        /// A matrix with linearly independent rows: the product L * U of a random unit lower
        /// triangular L and a random upper triangular U with a non-zero diagonal, whose
        /// determinant is the product of U's diagonal. Row i of the product is row i of U plus
        /// multiples of the rows of U above it.
        /// </summary>
        public static T GenerateLinearFreeMatrix(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            double[][] upper = new double[dimention][];
            return Build(dimention, token, (rows, i) =>
            {
                upper[i] = new double[dimention];
                for (int j = i; j < dimention; j++)
                {
                    upper[i][j] = RandomValues.Signed(average);
                }
                for (int k = 0; k <= i; k++)
                {
                    double factor = k == i ? 1 : 2 * Random.Shared.NextDouble() - 1;
                    for (int j = k; j < dimention; j++)
                    {
                        rows[i][j] += factor * upper[k][j];
                    }
                }
            });
        }

        /// <summary>
        /// A symmetric matrix with strict diagonal dominance and a positive diagonal, hence
        /// positive definite; every solvation method converges on it.
        /// </summary>
        public static T GeneratePositiveDefinedMatrix(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            return Build(dimention, token, (rows, i) =>
            {
                for (int j = 0; j < dimention; j++)
                {
                    // The entries left of the diagonal mirror the rows already built.
                    rows[i][j] = j < i ? rows[j][i] : RandomValues.Signed(average);
                }
                MakeEntryDominant(rows[i], i, average);
            });
        }

        /// <summary>
        /// Random entries where each diagonal entry is the largest of its row in magnitude.
        /// </summary>
        public static T GenerateDiagonalDominateMatrix(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            return Build(dimention, token, (rows, i) =>
            {
                FillRandom(rows[i], average);
                rows[i][i] = 0;
                rows[i][i] = rows[i].Max(Math.Abs) + RandomValues.Positive(average);
            });
        }

        /// <summary>
        /// Random entries with strict row diagonal dominance, which the Yakobi method needs.
        /// </summary>
        public static T GenerateMatrixWithDiagonalDominance(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            return GenerateDominantInColumns(Enumerable.Range(0, dimention).ToArray(), average, token);
        }

        /// <summary>
        /// A matrix with strict diagonal dominance whose rows are shuffled, so that the dominance
        /// is restored only by reordering the equations.
        /// </summary>
        public static T GenerateMatrixWithImplicitDiagonalDominance(int dimention, double average,
            CancellationToken token = default(CancellationToken))
        {
            int[] columns = Enumerable.Range(0, dimention).ToArray();
            Random.Shared.Shuffle(columns);
            return GenerateDominantInColumns(columns, average, token);
        }

        #endregion //Generators

        #region Building

        /// <summary>
        /// Creates a matrix of zeros and has fillRow set row i, which may read the rows before
        /// it; cancellation is checked before each row.
        /// </summary>
        private static T Build(int dimention, CancellationToken token, Action<double[][], int> fillRow)
        {
            double[][] rows = new double[dimention][];
            for (int i = 0; i < dimention; i++)
            {
                token.ThrowIfCancellationRequested();
                rows[i] = new double[dimention];
                fillRow(rows, i);
            }
            T matrix = new T();
            matrix.SetRows(rows);
            return matrix;
        }

        /// <summary>
        /// Random rows where the entry of row i in column dominantColumns[i] is larger than the
        /// sum of the magnitudes of the rest of the row.
        /// </summary>
        private static T GenerateDominantInColumns(int[] dominantColumns, double average, CancellationToken token)
        {
            return Build(dominantColumns.Length, token, (rows, i) =>
            {
                FillRandom(rows[i], average);
                MakeEntryDominant(rows[i], dominantColumns[i], average);
            });
        }

        /// <summary>
        /// Sets the entry to a positive value larger than the sum of the magnitudes of the other
        /// entries of the row.
        /// </summary>
        private static void MakeEntryDominant(double[] row, int column, double average)
        {
            row[column] = 0;
            row[column] = row.Sum(Math.Abs) + RandomValues.Positive(average);
        }

        private static void FillRandom(double[] row, double average)
        {
            for (int j = 0; j < row.Length; j++)
            {
                row[j] = RandomValues.Signed(average);
            }
        }

        #endregion //Building
    }
}
