using System;
using System.Globalization;
using System.IO;
using GraphEntities;

namespace NumericalData.Interpolation.Data
{
    /// <summary>
    /// The points of a function on a grid of X values, in order. Whether the X values are really
    /// equally spaced is checked by the <see cref="ExpressionContainer"/> built from the grid.
    /// </summary>
    public class EquidistantPointsGrid
    {
        /// <summary>
        /// Characters that may separate X from Y on a line of a grid file.
        /// </summary>
        private static readonly char[] FieldSeparators = { ';', ',', ' ', '\t' };

        public EquidistantPointsGrid(Points values)
        {
            Values = values;
        }

        public Points Values { get; private set; }

        public int Count
        {
            get { return Values.Count; }
        }

        /// <summary>
        /// Reads a grid from a text file holding one point per line: X then Y, separated by ';',
        /// ',' or white space, with '.' as the decimal point. Blank lines are skipped.
        /// </summary>
        /// <exception cref="FormatException">A line is not a pair of numbers, or the file holds
        /// fewer than two points.</exception>
        public static EquidistantPointsGrid ExecuteFromFile(string path)
        {
            var points = new Points();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split(FieldSeparators, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0)
                    continue;

                double x, y;
                if (fields.Length != 2 || !TryParseNumber(fields[0], out x) || !TryParseNumber(fields[1], out y))
                    throw new FormatException(string.Format(
                        "Line {0} is not a point \"X;Y\" with '.' as the decimal point: {1}", i + 1, lines[i]));
                points.Add(new Point(x, y));
            }

            if (points.Count < 2)
                throw new FormatException(string.Format(
                    "The file holds {0} point(s), a grid needs at least two", points.Count));
            return new EquidistantPointsGrid(points);
        }

        private static bool TryParseNumber(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
