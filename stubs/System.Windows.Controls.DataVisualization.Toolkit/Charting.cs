// Stand-in for the WPF Toolkit's charting package, which no registry here serves. A chart is a
// renderer: these classes hold the series, axes and styles they are given and draw nothing.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class Chart : Control
    {
        public Chart()
        {
            Series = new Collection<LineSeries>();
            Axes = new Collection<LinearAxis>();
        }

        public Collection<LineSeries> Series { get; private set; }

        public Collection<LinearAxis> Axes { get; private set; }

        public object Title { get; set; }

        public Style ChartAreaStyle { get; set; }
    }

    public class LineSeries
    {
        public IEnumerable ItemsSource { get; set; }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        public Binding IndependentValueBinding { get; set; }

        public Binding DependentValueBinding { get; set; }

        public object Title { get; set; }

        public Style DataPointStyle { get; set; }
    }

    /// <summary>
    /// One point of a line; a Control so that point styles can target it.
    /// </summary>
    public class LineDataPoint : Control
    {
    }

    public enum AxisOrientation
    {
        X,
        Y
    }

    public class LinearAxis
    {
        public AxisOrientation Orientation { get; set; }

        public object Title { get; set; }

        public bool ShowGridLines { get; set; }

        public Style AxisLabelStyle { get; set; }
    }
}
