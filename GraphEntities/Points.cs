using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GraphEntities
{
    /// <summary>
    /// An ordered list of chart points, enumerable so it can be a series' ItemsSource.
    /// </summary>
    public class Points : IEnumerable<Point>
    {
        public Points()
            : this(new List<Point>())
        {
        }

        public Points(List<Point> pointList)
        {
            PointList = pointList;
        }

        /// <summary>
        /// The list behind this collection, not a copy.
        /// </summary>
        public List<Point> PointList { get; private set; }

        public int Count
        {
            get { return PointList.Count; }
        }

        public Point this[int index]
        {
            get { return PointList[index]; }
        }

        public void Add(Point point)
        {
            PointList.Add(point);
        }

        public double[] GetXValues()
        {
            return PointList.Select(point => point.X).ToArray();
        }

        public IEnumerator<Point> GetEnumerator()
        {
            return PointList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
