/*
 * Runs a statistics comparison of the iterative solvers chosen in the list box over a range of
 * matrix dimensions, then draws one chart tab for each measured parameter.
 * ProcessCalculationResult reads and normalizes the inputs, switches the panel to busy, and starts
 * SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions with the UI SynchronizationContext.
 * While it runs, RefreshCalculationStatus updates the progress bar. Exactly one of
 * BuildChartsForResult, GotException or Canceled should end the run by toggling the panel back.
 * The panel toggle flips on its current enabled state, so busy and idle calls must alternate in
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.DataVisualization.Charting;
using WPFSolution.CommonOperations;
using NumericalData.Base;
using NumericalData.SolvationMethods;
using GraphEntities;
using System.Threading;
using NumericalData.Exceptions;
using NumericalData.Statistics;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for Statistics.xaml
    /// </summary>
    public partial class Statistics : UserControl
    {
        #region Enablenes And Read-Only Parameters
        /// <summary>
        /// Backing store for StatusString, registered on this control with a null default. The
        /// constructor replaces that default with the ready text.
        /// </summary>
        public static readonly DependencyProperty StatusStringProperty = DependencyProperty.Register(
            "StatusString",
            typeof (string),
            typeof (Statistics),
            new PropertyMetadata(null));

        /// <summary>
        /// Backing store for IsBusy, false by default. Only ChangeStatus writes it in this class.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy",
            typeof (bool),
            typeof (Statistics),
            new PropertyMetadata(false));


        public string StatusString
        {
            get { return (string) GetValue(StatusStringProperty); }
            set { SetValue(StatusStringProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool) GetValue(IsBusyProperty); }
            set
            {
                SetValue(IsBusyProperty, value);
            }
        }

        #endregion     

        #region Constructor
        public Statistics()
        {
            InitializeComponent();
            ChangeStatus("");
        }
        #endregion

        private CancellationTokenSource _cancelSource;

        #region Common Operations With GUI

        private void SetCalculationStatus(string status, int progress)
        {
            CalculationProgressBar.Value = progress;
            CalculationStatusTextBlock.Text = status;
        }

        /// <summary>
        /// An empty string stands for idle: it sets the ready text and clears IsBusy. Any other
        /// text becomes the status and marks the control busy.
        /// </summary>
        private void ChangeStatus(string newStatus)
        {
            if (newStatus == "")
            {
                StatusString = "Statistics Control Is Ready";
                IsBusy = false;
            }
            else
            {
                StatusString = newStatus;
                IsBusy = true;
            }
        }

        /// <summary>
        /// This switches between idle and busy. Going to idle re-enables the inputs, resets the
        /// status and progress, and collapses Cancel. Going to busy disables the inputs, sets a
        /// busy status and shows Cancel. It does nothing before the group box exists.
        /// </summary>
        private void ToggleEnablenessParametersPanel()
        {
            if (CompareOptionsGroupBox != null)
            {
                if (!CompareOptionsGroupBox.IsEnabled)
                {
                    CompareOptionsGroupBox.IsEnabled = true;
                    ChangeStatus("");
                    SetCalculationStatus("Calculated!", 0);
                    CancelButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    CompareOptionsGroupBox.IsEnabled = false;
                    ChangeStatus("Busy, Calculating");
                    CancelButton.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Progress callback handed to the statistics routine, which passes back the captured
        /// SynchronizationContext as context. A null context or a context of another type means no
        /// update is made.
        /// </summary>
        private void RefreshCalculationStatus(int currentDim, int currentIteration, object context)
        {
            if (context != null)
            {
                var sync = context as SynchronizationContext;

                // When no cancellation source is held, the thread that invoked this callback is
                // aborted instead of being reported.
                if (_cancelSource == null)
                {
                    Thread.CurrentThread.Abort();
                }

                // Send runs the delegate synchronously on the UI thread, because the progress bar
                // and text block can only be touched there. The calling thread waits until the
                // update is done.
                if (sync != null) sync.Send(d =>
                    {
                        double full = GetMaxDimention() - GetMinDimention();
                        double partial = currentDim - GetMinDimention();

                        // Progress is the share of the dimension range already passed. For
                        // example, with min 3, max 20 and current dimension 10: full = 17, partial
                        // = 7, and 700/17 truncates to 41%.
                        int progress = (int) (partial*100/full);

                        string status = "Calculating:" + "\t\n" +
                                        "Current Dimention:" + "\t" + currentDim + "\n" +
                                        "Current Iteration:" + "\t" + currentIteration + "\n" +
                                        "Current Progress:" + "\t" + progress + "%";
                        SetCalculationStatus(status, progress);
                    }, null);
            }
        }

        /// <summary>
        /// Every getter reads its text box through GUIManipulator with fixed numeric arguments, so
        /// all reads of a setting go through the same parsing.
        /// </summary>
        private double GetAccuracy()
        {
            return GUIManipulator.GetDoubleValue(accuracyTextBox, 0.001, 0.01, 0.000001);
        }

        private int GetMaximumIterations()
        {
            return GUIManipulator.GetIntValue(maximumIterationsTextBox, 10000, 100000, 1000);
        }

        private int GetMinDimention()
        {
            return GUIManipulator.GetIntValue(minDimentionTextBox, 3, 99, 3);
        }

        private int GetMaxDimention()
        {
            return GUIManipulator.GetIntValue(maxDimentionTextBox, 20, 100, 4);
        }

        private int GetIterationsPerDimention()
        {
            return GUIManipulator.GetIntValue(IterationsPerDimTextBox, 5, 20, 1);
        }

        #endregion

        #region GUI Control Event Handlers

        /// <summary>
        /// On leaving the box, its text is replaced by the value GetAccuracy produces, so the box
        /// shows what the calculation will actually use.
        /// </summary>
        private void AccuracyTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (accuracyTextBox != null)
                accuracyTextBox.Text = GetAccuracy().ToString();
        }

        private void MaximumIterationsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (maximumIterationsTextBox != null)
                maximumIterationsTextBox.Text = GetMaximumIterations().ToString();
        }

        /// <summary>
        /// The iteration count is read from IterationsPerDimTextBox, not from the slider itself.
        /// For example, 8 iterations with a maximum dimension of 40 resets the slider to 5 and
        /// shows a warning. With a maximum dimension of 30 or less, any count is kept.
        /// </summary>
        private void IterationsPerDimSlider_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IterationsPerDimSlider != null)
            {
                int dim = GetIterationsPerDimention();
                int maxDim = GetMaxDimention();
                if (dim > 5 && maxDim > 30)
                {
                    IterationsPerDimSlider.Value = 5;
                    MessageBox.Show("Computation On Matrices Of Large Dimension Can Lead To Large Delays." + "\n" +
                                    "Number Of Iterations Per Dimention Reduced",
                                    "Attention",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                }
            }
        }

        #endregion

        #region Processing Calculations

        private void BuldStatisticsButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessCalculationResult();
        }

        /// <summary>
        /// Only signals the token source returned by the last started run. It does nothing before
        /// any run has started.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (_cancelSource != null)
            {
                _cancelSource.Cancel();
            }
        }

        /// <summary>
        /// Each selected ListBoxItem is mapped by its x:Name to a new solver instance, in selection
        /// order. An empty selection yields an empty list rather than null. Null is returned only
        /// when the list box does not exist yet, and that stops the run.
        /// </summary>
        private List<TraceableIterationMethod> GetFunctionsListFromListBox()
        {
            if (MethodsListBox != null)
                return
                    MethodsListBox.SelectedItems.Cast<ListBoxItem>()
                                  .Select(item => GetFunctionByMethodName(item.Name))
                                  .ToList();
            return null;
        }

        /// <summary>
        /// The item names are matched exactly. An item with any other name throws, and because the
        /// list is built before the panel is toggled, nothing is started in that case.
        /// </summary>
        private static TraceableIterationMethod GetFunctionByMethodName(string name)
        {
            switch (name)
            {
                case "YakobiMethodItem":
                    return new YakobiImplicitMethod();
                case "SimpleMethodItem":
                    return new SimpleExplicitSolvationMethod();
                case "AdaptiveMethodItem":
                    return new AdaptiveExplicitSolvationMethod();
                default:
                    throw new Exception("Unknown Method!");
            }
        }


        /// <summary>
        /// All inputs are read on the UI thread before the panel is disabled.
        /// SynchronizationContext.Current is captured here so that progress can later be marshalled
        /// back to this thread.
        /// </summary>
        private void ProcessCalculationResult()
        {
            int minDimention = GetMinDimention();
            int maxDimention = GetMaxDimention();
            int iterationsPerDimention = GetIterationsPerDimention();
            int maxIterations = GetMaximumIterations();
            double accuracy = GetAccuracy();
            List<TraceableIterationMethod> functions = GetFunctionsListFromListBox();
            if (functions == null)
                return;

            // Switches to busy before the run starts. Each completion callback relies on this to
            // switch back to idle.
            ToggleEnablenessParametersPanel();
            _cancelSource =
              SystemsSolvationsStatistics.AsyncGetStatisticsForFunctions(minDimention,
                                                                           maxDimention,
                                                                           iterationsPerDimention,
                                                                           accuracy,
                                                                           maxIterations,
                                                                           /*toExcludeValid*/ false,
                                                                           RefreshCalculationStatus,
                                                                           SynchronizationContext.Current,
                                                                           functions.ToArray(),
                                                                           BuildChartsForResult,
                                                                           GotException,
                                                                           Canceled);
        }

        /// <summary>
        /// Shows only a generic error box, not the exception's text, and then restores the idle
        /// panel.
        /// </summary>
        private void GotException(Exception exc)
        {
            MessageBox.Show("Caught exception!", "An error occurred!", MessageBoxButton.OK, MessageBoxImage.Error);
            ToggleEnablenessParametersPanel();
        }

        /// <summary>
        /// The idle panel is restored only while a cancellation source is held. Otherwise the panel
        /// stays busy.
        /// </summary>
        private void Canceled(OperationCanceledException exc)
        {
            if (_cancelSource != null)
            {
                MessageBox.Show("Process Canceled!" + exc.Message, "Process Canceled!", MessageBoxButton.OK, MessageBoxImage.Information);
                ToggleEnablenessParametersPanel();
            }
        }

        /// <summary>
        /// Charts are built first. The panel is re-enabled and its status reset only after all tabs
        /// exist.
        /// </summary>
        private void BuildChartsForResult(StatisticsContainer[] allstats)
        {
            BuildGraphics(allstats);

            ToggleEnablenessParametersPanel();
        }

        #endregion

        #region Building Graphs

        /// <summary>
        /// The parameter count comes from the first container, so at least one method result is
        /// needed. Every container is assumed to hold the same parameters in the same order.
        /// </summary>
        private void BuildGraphics(StatisticsContainer[] allstats)
        {
            ClearAllCharts();
            int propLength = allstats[0].NumberOfParameters;

            for (int pInd = 0; pInd < propLength; pInd++)
            {
                var tab = BuildChartTab(allstats, pInd);
                StatisticsTabControl.Items.Add(tab);
            }
            // Tab 0 is the one kept by ClearAllCharts, so index 1 selects the first chart tab that
            // was just added.
            StatisticsTabControl.SelectedIndex = 1;
        }

        /// <summary>
        /// The tab header and chart title come from the first container's entry at this index. All
        /// containers then add their lines to that same chart.
        /// </summary>
        private TabItem BuildChartTab(StatisticsContainer[] allstats, int viewingPropertyIndex)
        {
            string propertyName = StatisticsContainer.GetPropNameFromStatTuple(allstats[0][viewingPropertyIndex]);

            TabItem tab = CreateNewTabWithChart(propertyName);
            var chart = tab.Content as Chart;

            FillChartWithStatistics(chart, allstats, viewingPropertyIndex);

            return tab;
        }

        /// <summary>
        /// Builds an empty chart with a dimension X axis and an averaged-value Y axis. The
        /// background, area style and label style are looked up by name, and series are added
        /// later.
        /// </summary>
        private TabItem CreateNewTabWithChart(string name)
        {
            var newTab = new TabItem();
            newTab.Header = name;

            var chart = new Chart();
            chart.Background = (System.Windows.Media.Brush)Resources.FindName("chartGraphBackGroundBrush");
            chart.ChartAreaStyle = (Style)FindName("chartAreaStyle");
            chart.Title = name + "/Dimention Dependence";
            chart.Axes.Add(
                new LinearAxis()
                    {
                        AxisLabelStyle = (Style)Resources.FindName("NumericAxisLabel"),
                        Orientation =
                            AxisOrientation.X,
                        Title = "Dimentions",
                        ShowGridLines = true

                    });
            chart.Axes.Add(
                new LinearAxis()
                    {
                        Orientation = AxisOrientation.Y,
                        ShowGridLines = true,
                        Title = "Average " + name
                    });

            newTab.Content = chart;

            return newTab;
        }

        /// <summary>
        /// Each method adds its own average line, plus its variance lines if enabled, so one chart
        /// compares all methods for a single parameter.
        /// </summary>
        private void FillChartWithStatistics(Chart chart, StatisticsContainer[] allstats, int viewingPropertyIndex)
        {
            foreach (StatisticsContainer statisticsContainer in allstats)
            {
                DrawLines(chart, statisticsContainer, viewingPropertyIndex);
            }
        }

        /// <summary>
        /// Removes every tab after the first, so the first tab survives a rebuild and earlier
        /// charts are discarded.
        /// </summary>
        private void ClearAllCharts()
        {
            while (StatisticsTabControl.Items.Count > 1)
            {
                StatisticsTabControl.Items.RemoveAt(1);
            }
        }

        /// <summary>
        /// Every method gets an average line whose legend is the method name.
        /// </summary>
        private void DrawLines(Chart chart, StatisticsContainer statisticsContainer, int viewingPropertyIndex)
        {
            Points avgValues = StatisticsContainer.GetAvgValuesFromStatTuple(statisticsContainer[viewingPropertyIndex]);

            AddLineToTheChart(chart, avgValues, statisticsContainer.MethodName);

            // IsChecked is a nullable bool, so an undetermined state counts as off. Only an
            // explicit true draws the variance band.
            if (ShowVarianceLines.IsChecked != null)
                if (ShowVarianceLines.IsChecked.Value)
                {
                    Points dispValues =
                        StatisticsContainer.GetDispValuesFromStatTuple(statisticsContainer[viewingPropertyIndex]);
                    AddVarianceLines(chart, avgValues, dispValues, statisticsContainer.MethodName);
                }
        }

        /// <summary>
        /// Draws the band as two separate lines, above and below the average. Both lines get the
        /// same legend text, the name followed by " Variance".
        /// </summary>
        private void AddVarianceLines(Chart chart, Points avgValues, Points dispValues, string propertyName)
        {
            var first = new Points();
            var second = new Points();

            // Every measured dimension gets a variance point. Each band point is the average plus or
            // minus the dispersion at the same index, which means dispValues must hold at least as
            // many points as avgValues.
            for (int i = 0; i < avgValues.Count; i++)
            {
                first.Add(new GraphEntities.Point(avgValues[i].X, avgValues[i].Y + dispValues[i].Y));
                second.Add(new GraphEntities.Point(avgValues[i].X, avgValues[i].Y - dispValues[i].Y));
            }

            AddLineToTheChart(chart, first, propertyName + " Variance");
            AddLineToTheChart(chart, second, propertyName + " Variance");
        }

        /// <summary>
        /// Each series binds the X and Y properties of the points, so the Points collection is used
        /// as the data source directly rather than copied into chart points.
        /// </summary>
        private void AddLineToTheChart(Chart chart, Points data, string legend)
        {
            var line = new LineSeries()
                           {
                               Title = legend,
                               IndependentValueBinding = new Binding("X"),
                               DependentValueBinding = new Binding("Y"),
                               ItemsSource = data
                           };

            chart.Series.Add(line);
        }
        #endregion

        #region Lasts

        /// <summary>
        /// Selecting more than one method unchecks the variance option. It can still be checked
        /// again by hand before building.
        /// </summary>
        private void MethodsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MethodsListBox.SelectedItems.Count > 1)
            {
                ShowVarianceLines.IsChecked = false;
            }
        }

        #endregion


    }
}
