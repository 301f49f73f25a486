using System;

namespace NumericalData
{
    /// <summary>
    /// Random numbers for generated matrices and vectors; safe to use from several threads.
    /// </summary>
    internal static class RandomValues
    {
        /// <summary>
        /// A value uniformly distributed in (0, 2 * average], so its mean is the average and it
        /// is never zero.
        /// </summary>
        public static double Positive(double average)
        {
            return 2 * average * (1 - Random.Shared.NextDouble());
        }

        /// <summary>
        /// A value of random sign whose magnitude is Positive(average).
        /// </summary>
        public static double Signed(double average)
        {
            return Random.Shared.Next(2) == 0 ? Positive(average) : -Positive(average);
        }
    }
}
