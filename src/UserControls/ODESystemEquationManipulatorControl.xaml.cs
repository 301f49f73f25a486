/*
 * Shows one component of a solved ODE system on a chart and lets the user compare it with a typed
 * expression. The constructor keeps the (t, Y[k]) pairs of the chosen component as points and
 * draws them as the first chart series. One tab compares the whole curve with an expression
 * evaluated at the same t values; that curve is drawn as a second series that replaces any earlier
 * one. Another tab compares single values at a chosen t, using an interpolation function over the
 * solution points that is built on the first request.
 */
namespace WPFSolution.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Media;
    using GraphEntities;
    using NumericalData.DifferentialEquations.Data;
    using NumericalData.Interpolation.Data;
    using NumericalData.Interpolation.Data.Methods;

    /// <summary>
    /// Interaction logic for ODESystemEquationManipulatorControl.xaml
    /// </summary>
    public partial class ODESystemEquationManipulatorControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Method order passed to the expression container when the interpolation function for
        /// single-point comparisons is built.
        /// </summary>
        private const int STIRLING_FUNCTION_METHOD_ORDER = 5;

        /// <summary>
        /// Solution points of the selected equation, in the order of answer.OdeValues. They are
        /// filled once in the constructor and reused for the solution line, the comparison x values
        /// and the interpolation grid.
        /// </summary>
        private GraphEntities.Points _systemPoints;

        /// <summary>
        /// Points of the current comparison line. This field is non-null exactly while a compare
        /// series sits on the chart after the solution series, and ClearPreviousGraph relies on
        /// that.
        /// </summary>
        private GraphEntities.Points _comparePoints;

        private Style _solvationPointStyle;

        private Style _comparePointStyle;

        /// <summary>
        /// Built on the first value-comparison click and kept afterwards. It stays null when the
        /// container built from EquationString is invalid.
        /// </summary>
        private StirlingFunction _interpolFunc;

        #endregion

        #region Properties

        #region Dependency Properties

        /// <summary>
        /// These properties are registered without change callbacks, so setting them only updates
        /// bindings and never redraws the chart.
        /// </summary>
        public static readonly DependencyProperty EquationStringProperty =
            DependencyProperty.Register(
            "EquationString",
            typeof(string),
            typeof(ODESystemEquationManipulatorControl),
            new PropertyMetadata(default(string)));

        public static readonly DependencyProperty EquationIndexProperty =
            DependencyProperty.Register(
            "EquationIndex",
            typeof(int),
            typeof(ODESystemEquationManipulatorControl),
            new PropertyMetadata(default(int)));

        public static readonly DependencyProperty TimeIntervalStartProperty =
            DependencyProperty.Register(
            "TimeIntervalStart",
            typeof(double),
            typeof(ODESystemEquationManipulatorControl),
            new PropertyMetadata(default(double)));

        public static readonly DependencyProperty TimeIntervalStopProperty =
            DependencyProperty.Register(
            "TimeIntervalStop",
            typeof(double),
            typeof(ODESystemEquationManipulatorControl),
            new PropertyMetadata(default(double)));

        #endregion
        #region Wrappers for System Dependency properties

        /// <summary>
        /// Gets or sets the  Differential  equation.
        /// </summary>
        /// <value>
        /// The equation.
        /// </value>
        /// <seealso cref="ExpressionEvaluator"/>
        public string EquationString
        {
            get { return (string)GetValue(EquationStringProperty); }
            set { SetValue(EquationStringProperty, value); }
        }

        /// <summary>
        /// Gets or sets the  Differential  system equation index
        /// </summary>
        /// <value>
        /// The equation index.
        /// </value>
        public int EquationIndex
        {
            get { return (int)GetValue(EquationIndexProperty); }
            set { SetValue(EquationIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets the time interval start.
        /// </summary>
        /// <value>
        /// The time interval start.
        /// </value>
        public double TimeIntervalStart
        {
            get { return (double)GetValue(TimeIntervalStartProperty); }
            set { SetValue(TimeIntervalStartProperty, value); }
        }

        /// <summary>
        /// Gets or sets the time interval stop.
        /// </summary>
        /// <value>
        /// The time interval stop.
        /// </value>
        public double TimeIntervalStop
        {
            get { return (double)GetValue(TimeIntervalStopProperty); }
            set { SetValue(TimeIntervalStopProperty, value); }
        }

        #endregion
        #endregion

        #region Constructors and Ojbect Life Control

        /// <summary>
        /// equationIndex is a zero-based index into each answer row's Y array; timeStart and
        /// timeStop bound the comparison point and the interpolation interval.
        /// </summary>
        public ODESystemEquationManipulatorControl(
            ODEAnswer answer,
            int equationIndex,
            double timeStart,
            double timeStop,
            string initialEquation)
        {
            InitializeComponent();
            // Fields must be set before the graph is drawn, because BuildSolvationGraph reads
            // _systemPoints, _solvationPointStyle and EquationString.
            InitializeFieldsAndProperties(answer, equationIndex, timeStart, timeStop, initialEquation);
            // The tab control binds to this control's dependency properties, which the previous
            // call has already filled.
            mainTabControl.DataContext = this;
            BuildSolvationGraph();
        }

        #endregion

        #region Methods

        #region NonPublic

        private void BuildSolvationGraph()
        {
            // Added first, so the solution line is series 0 of compareChart.
            CommonOperations.GUIManipulator.AddLineToGraph(compareChart, _systemPoints, EquationString + "\nSolvation", _solvationPointStyle);
        }

        #region Initialization

        private void InitializeFieldsAndProperties(
            ODEAnswer answer,
            int equationIndex,
            double timeStart,
            double timeStop,
            string initialEquation)
        {
            // Runs before FillPoints because FillPoints reads EquationIndex to pick the Y
            // component.
            InitializeEquationIndex(equationIndex);
            InitializeLinesStyles();
            FillPoints(answer);
            EquationString = initialEquation;
            TimeIntervalStart = timeStart;
            TimeIntervalStop = timeStop;
        }

        private void InitializeEquationIndex(int equationIndex)
        {
            // Stored one-based for display: equationIndex 0 gives EquationIndex 1 and the prefix
            // "Y1(t) = ", and FillPoints converts back with EquationIndex - 1 to read Y[0].
            EquationIndex = equationIndex + 1;
            var equationName = "Y" + EquationIndex + "(t) = ";
            intervalComparatorExpressionEvaluator.ExpressionPrefix = equationName;
            valueComparatorExpressionEvaluator.ExpressionPrefix = equationName;
        }

        private void InitializeLinesStyles()
        {
            // Both styles derive from this shared resource and differ only in background brush:
            // green for the solution, red for the comparison. FindResource throws if the key is
            // not found.
            var defaultPointStyle = (Style)FindResource("chartLineDataEmptyPoint");
            _solvationPointStyle = new Style(typeof(LineDataPoint), defaultPointStyle);
            _solvationPointStyle.Setters.Add(new Setter(BackgroundProperty, Brushes.Green));

            _comparePointStyle = new Style(typeof(LineDataPoint), defaultPointStyle);
            _comparePointStyle.Setters.Add(new Setter(BackgroundProperty, Brushes.Red));

        }

        private void FillPoints(ODEAnswer answer)
        {
            _systemPoints = new GraphEntities.Points();
            // Each answer entry yields one point, with its time T as x and the selected component
            // of its Y vector as y; an empty answer gives an empty point set.
            for (var i = 0; i < answer.OdeValues.Count; i++)
            {
                double x = answer.OdeValues[i].T;
                double y = answer.OdeValues[i].Y[EquationIndex - 1];
                _systemPoints.Add(new GraphEntities.Point(x, y));
            }
        }

        #endregion

        /// <summary>
        /// Reads the value of a <see cref="comparePointValue"/> <see cref="TextBox"/>
        /// and converts it to a number within the time interval,
        /// falling back to <see cref="TimeIntervalStart"/>.
        /// </summary>
        /// <returns></returns>
        private double GetComparationPointValue()
        {
            return CommonOperations.GUIManipulator.GetDoubleValue(comparePointValue, TimeIntervalStart, TimeIntervalStop, TimeIntervalStart);
        }

        /// <summary>
        /// The value convertation is handled in the 'GetComparationPointValue' method, which is invoked below.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void comparePointValue_LostFocus(object sender, RoutedEventArgs e)
        {
            // Rewriting the text box shows the user the number the comparison will actually use.
            comparePointValue.Text = GetComparationPointValue().ToString();
        }

        /// <summary>
        /// The value convertation is handled in the 'GetComparationPointValue' method, which is invoked below.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void comparePointValue_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Applies the same normalisation as on LostFocus, so the text is corrected even while
            // focus stays in the box.
            comparePointValue.Text = GetComparationPointValue().ToString();
        }

        private void compareWithValueButton_Click(object sender, RoutedEventArgs e)
        {
            // A successfully built function is reused. After a failed attempt the build is tried
            // again on the next click, but by then the tab has been disabled.
            if (_interpolFunc == null)
            {
                TryCreateInterpolationFunction();
            }
            try
            {
                if (_interpolFunc != null)
                {
                    // The same x value feeds both the interpolated solution and the expression, so
                    // the text boxes describe one point.
                    var xValue = GetComparationPointValue();
                    comparePointTextBox.Text = xValue.ToString();
                    solutionValueTextBox.Text = _interpolFunc.Invoke(xValue).ToString();
                    var exprValue = valueComparatorExpressionEvaluator.Evaluate(xValue);
                    // Evaluate returns a nullable value, and a missing value is shown as "NAN"
                    // instead of raising an error.
                    expressionValueTextBox.Text = exprValue.HasValue
                        ? exprValue.Value.ToString()
                        : "NAN";
                }
            }
            catch (Exception ex)
            {
                // Any exception from interpolating or evaluating is reported in a dialog, and text
                // boxes set before the failure keep their new values.
                MessageBox.Show("Operation failed:\n" + ex.Message, "An error occurred!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void TryCreateInterpolationFunction()
        {
            // The container describes the equation in the variable "t" over the time interval,
            // with the solution points as its grid and STIRLING_FUNCTION_METHOD_ORDER as its
            // order.
            var container = new ExpressionContainer(
                                EquationString,
                                "t",
                                TimeIntervalStart,
                                TimeIntervalStop,
                                new EquidistantPointsGrid(_systemPoints),
                                STIRLING_FUNCTION_METHOD_ORDER);
            // For an invalid container, the tab header shows the status text and the tab is
            // disabled, so no further value comparison can start from it.
            if (!container.IsValid)
            {
                valuesComparatorTabItem.Header = container.Status;
                valuesComparatorTabItem.IsEnabled = false;
                return;
            }
            _interpolFunc = new StirlingFunction(container);
        }

        private void compareWithExpressionButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps the chart at no more than one comparison line beside the
            // solution.
            ClearPreviousGraph();
            // A null result, caused by any t where the expression has no value, leaves only the
            // solution line on the chart.
            _comparePoints = CreateCompareGraphPoints();
            BuildCompareGraph();
        }

        private void BuildCompareGraph()
        {
            if(_comparePoints != null)
            {
                CommonOperations.GUIManipulator.AddLineToGraph(
                    compareChart, 
                    _comparePoints, 
                    intervalComparatorExpressionEvaluator.Expression, 
                    _comparePointStyle);
            }
        }

        private GraphEntities.Points CreateCompareGraphPoints()
        {
            var points = new GraphEntities.Points();
            // The expression is evaluated at the solution's own t values, so both lines share x
            // coordinates; e.g. solution points at t = 0, 0.5 and 1 give comparison points at the
            // same three t.
            foreach (var point in _systemPoints)
            {
                var value = intervalComparatorExpressionEvaluator.Evaluate(point.X);
                if (!value.HasValue)
                {
                    // One undefined value discards the whole line rather than drawing it with
                    // gaps.
                    return null;
                }
                points.Add(new GraphEntities.Point(point.X, value.Value));                                           
            }
            return points;
        }

        private void ClearPreviousGraph()
        {
            if (_comparePoints == null)
            {
                return;
            }
            // Reset before the removal so that the field matches the chart on the next call.
            _comparePoints = null;
            compareChart.Series.RemoveAt(1); // 1 - to remove the compare series, 0 - to remove the solution series
        }
        #endregion

        #endregion
    }
}
