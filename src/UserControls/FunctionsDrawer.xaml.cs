using System.Windows.Media;
using NumericalData.Interpolation.Data;
using NumericalData.Interpolation.Data.Methods;
using WPFSolution.CommonOperations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using GraphEntities;
using Point = GraphEntities.Point;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for FunctionsDrawer.xaml
    /// </summary>
    public partial class FunctionsDrawer
    {
        private ExpressionContainer _innerExpression;
        private InterpolatedFunction _function;
        private InterpolationMethod _method;

        private Style _natDataPointStyle;
        private Style _interpolDataPointStyle;

        #region Dependency Properties
        public string ExpressionName
        {
            get { return (string)GetValue(ExpressionNameProperty); }
            set { SetValue(ExpressionNameProperty, value); }
        }

        public static readonly DependencyProperty ExpressionNameProperty =
            DependencyProperty.Register("ExpressionName", typeof(string), typeof(FunctionsDrawer), new PropertyMetadata(null));


        public EquidistantPointsGrid ValuesGrid
        {
            get { return (EquidistantPointsGrid)GetValue(ValuesGridProperty); }
            set { SetValue(ValuesGridProperty, value); }
        }

        public static readonly DependencyProperty ValuesGridProperty =
            DependencyProperty.Register("ValuesGrid", typeof(EquidistantPointsGrid), typeof(FunctionsDrawer), new PropertyMetadata(null));
        #endregion
        /// <summary>
        /// Without an expression and a grid, only a placeholder name is shown and no chart is
        /// built, so _method and _function stay null.
        /// </summary>
        public FunctionsDrawer(ExpressionContainer exp, InterpolationMethod method)
        {
            InitializeComponent();
            InitializeLinesStyles();

            if (exp != null && exp.Grid != null)
            {
                _method = method;
                _function = _method.ExecuteFunction(exp);

                BuildGraphics(exp);
            }
            else
            {
                ValuesGrid = null;
                ExpressionName = "No Data To Show";
            }
        }
        /// <summary>
        /// Initialize line styles on the base of SpecificLineDataEmptyPoint
        /// </summary>
        private void InitializeLinesStyles()
        {
            //get base style
            Style linePointEmpty = (Style) FindResource("chartLineDataEmptyPoint"); 

            //adjust style for NaturalData points line OR SPECIFIC DATAPOINT LINE
            _natDataPointStyle = new Style(typeof(LineDataPoint), linePointEmpty);
            // Both styles derive from the "chartLineDataEmptyPoint" resource; FindResource throws
            // if it cannot be found. Green marks exact values.
            _natDataPointStyle.Setters.Add(new Setter(ContentControl.BackgroundProperty, Brushes.Green));

            //adjust style for Interpolateted points line OR SPECIFIC DATAPOINT LINE
            _interpolDataPointStyle = new Style(typeof(LineDataPoint), linePointEmpty);
            // Red marks interpolated values, and the mistake chart reuses this style too.
            _interpolDataPointStyle.Setters.Add(new Setter(ContentControl.BackgroundProperty, Brushes.Red));
        }
        private void BuildGraphics(ExpressionContainer exp)
        {
            _innerExpression = exp;

            ValuesGrid = exp.Grid;
            
            ExpressionName = exp.Expression;

            BuildInterpolatedByGrid(exp);
            // The comparison charts sample five times as many points as the grid holds.
            BuildExpandedGraphic(exp, 5);
        }

        private void BuildInterpolatedByGrid(ExpressionContainer exp) 
        {  
            Points initialPoints = GetCalculateablePointsList(exp.Grid.Values.PointList, exp.MethodOrder);

            //set the Y values
            Points calculatedValues = _function.CalculateValues(initialPoints.GetXValues());
            
            //enough to buildlinefromlist
            GUIManipulator.AddLineToGraph(graphByPoints, calculatedValues, "Interpolated " + exp.Expression, _interpolDataPointStyle);

        }

        /// <summary>
        /// Builds graphic bases on extracting more points from initial grid.
        /// Next points are calculated by current function, and displayed,
        /// thus we can evaluate the accurity of interpolation
        /// </summary>
        private void BuildExpandedGraphic(ExpressionContainer exp, int additionalPointsNumber) 
        {
            //calc the exact points based on cached expression (need to create additional instance with more points inside)
            Points naturalPoints, interpolationPoints;

            //calculate expanded points 
            GetExpandedPoints(exp, additionalPointsNumber, out naturalPoints, out interpolationPoints);

            //building graphics
            GUIManipulator.AddLineToGraph(naturalGraphic, naturalPoints, exp.Expression, _natDataPointStyle);
            GUIManipulator.AddLineToGraph(naturalGraphic, interpolationPoints, "Interpolated " + exp.Expression, _interpolDataPointStyle);

            //adding mistake graphic
            if (exp.LoadedFromFile)
            {
                // Data loaded from a file gives no separate exact values to compare against, so
                // the mistake tab is removed from the control rather than left empty.
                tabsControl.Items.Remove(mistakeGraphItem);
                return;
            }

            BuildMistakeGraphic(naturalPoints, interpolationPoints);
        }

        /// <summary>
        /// Extracts more points from different container
        /// </summary>
        /// <param name="initialContainer"></param>
        /// <param name="additionalPointsNumber"></param>
        /// <param name="naturalPoints"></param>
        /// <param name="interpolationPoints"></param>
        private void GetExpandedPoints(ExpressionContainer initialContainer, int additionalPointsNumber, out Points naturalPoints, out Points interpolationPoints) 
        {
            if (!initialContainer.LoadedFromFile) //if points were given by hand, must recalculate them
            {
                // The same interval is resampled with Count * 5 points. The trim is also scaled by
                // 5, so the same share of each edge is cut off. For example, 20 points of order 2
                // lose 4 at each end (20%), and the 100-point grid loses 20 at each end (20%).
                ExpressionContainer temporaryContainer = new ExpressionContainer(
                    initialContainer.Expression, initialContainer.VariableName, 
                    initialContainer.IntervalStart, initialContainer.IntervalStop,
                    initialContainer.Grid.Count * additionalPointsNumber, initialContainer.MethodOrder);

                //get calculatable points
                naturalPoints = GetCalculateablePointsList(temporaryContainer.Grid.Values.PointList, initialContainer.MethodOrder * additionalPointsNumber);
                interpolationPoints = _function.CalculateValues(naturalPoints.GetXValues());
            }
            else //if points were loaded from file, no need to recalculate them
            {
                naturalPoints = GetCalculateablePointsList(initialContainer.Grid.Values.PointList, initialContainer.MethodOrder);
                interpolationPoints = _function.CalculateValues(naturalPoints.GetXValues());
            }
        }

        private void BuildMistakeGraphic(Points naturalValues, Points interpolValues)
        {
            Points graphic = new Points();

            // interpolValues is computed from the X values of naturalValues, so entry i of both
            // lists has the same X and the counts match.
            for (int i = 0; i < naturalValues.Count; i++)
            {
                double X = naturalValues[i].X;
                double Y = System.Math.Abs(naturalValues[i].Y - interpolValues[i].Y);

                graphic.Add(new Point(X, Y));
            }

            GUIManipulator.AddLineToGraph(mistakeGraphic, graphic, "Mistake", _interpolDataPointStyle);
        }

        private Points GetCalculateablePointsList(System.Collections.Generic.List<Point> points, int order)
        {
            //we extract points for evaluating by interpolation polynomial
            //using method order
            int removed = points.Count - order * 4;

            // Drops order * 2 points from each end, where the interpolation polynomial lacks
            // neighbours. For example, 20 points of order 2 keep indices 4..15. If Count < 4 *
            // order, the count goes negative and GetRange throws.
            return new Points(points.GetRange(order * 2, removed));
        }
    }
}
