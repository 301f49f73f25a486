namespace GraphEntities
{
    /// <summary>
    /// A point of a chart line; the chart series bind to the X and Y property names.
    /// </summary>
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
