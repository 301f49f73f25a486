/*
 * Edits the interval, grid size and method order used to build an interpolated function, and
 * passes the built function on to the host. Edits to the interval ends are parsed back into the
 * boxes and put in ascending order, and a fresh grid step follows; releasing the points slider
 * also recomputes the step. A grid loaded from a file goes through the evaluator with the current
 * method order. Whatever expression the evaluator settles on, from the file or from its history,
 * is copied back into the fields. When the evaluator finishes an expression, FunctionDataCreated
 * passes it on.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

using NumericalData.Interpolation.Data;

using WPFSolution.CommonOperations;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for InterpolationFunctionEditor.xaml
    /// </summary>
    public partial class InterpolationFunctionEditor : UserControl
    {
        /// <summary>
        /// The interval width is computed once at construction from the XAML defaults (-1, 1, 101
        /// points), giving 2 / 100.
        /// </summary>
        public InterpolationFunctionEditor()
        {
            // The bindings to the evaluator convert the boxes' text in this language, the one
            // GUIManipulator reads and writes them in.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // The boxes read by CalculateIntervalWidth exist only after InitializeComponent, so it
            // must run first.
            InitializeComponent();
            CalculateIntervalWidth();
            // Both evaluator events are wired once here, and the control never detaches them.
            funcEvaluator.HistoryUpdated += SetFieldsByFound;
            funcEvaluator.ExpressionEvaluated += GotExpressionContainer;
        }

        public delegate void FunctionDataCreatedDelegate(ExpressionContainer container);
        public event FunctionDataCreatedDelegate FunctionDataCreated;
        /// <summary>
        /// Forwards the evaluator's result unchanged; if there are no subscribers, it is dropped.
        /// </summary>
        private void GotExpressionContainer(ExpressionContainer container)
        {
            if (FunctionDataCreated != null)
                FunctionDataCreated(container);
        }

        /// <summary>
        /// Copies an expression's interval ends and grid size into the controls, then recomputes
        /// the step from what the controls now hold.
        /// </summary>
        private void SetFieldsByFound(ExpressionContainer exp)
        {
            fromTextBox.Text = exp.IntervalStart.ToString();
            toTextBox.Text = exp.IntervalStop.ToString();
            pointsNumberSlider.Value = exp.Grid.Count;
            CalculateIntervalWidth();
        }

        /// <summary>
        /// Each of the four getters reads its box's text at call time through GUIManipulator, using
        /// the bounds and fallbacks given here.
        /// </summary>
        public double GetIntStart()
        {
            return GUIManipulator.GetDoubleValue(fromTextBox, -1, 999999, -999999);
        }

        public double GetIntStop()
        {
            return GUIManipulator.GetDoubleValue(toTextBox, -1, 999999, -999999);
        }

        public int GetNumberOfPoints()
        {
            return GUIManipulator.GetIntValue(pointsNumberTextBox, 101, 10001, 101);
        }

        public int GetMethodOrder()
        {
            return GUIManipulator.GetIntValue(methodOrderTextBox, 10, 20, 3);
        }

        private void CalculateIntervalWidth()
        {
            double a = GetIntStart();
            double b = GetIntStop();
            int numberOfPoints = GetNumberOfPoints();

            // The grid's points - 1 gaps share the interval; with a = -1, b = 1 and 101 points the
            // width is 2 / 100 = 0.02.
            intervalWidthTextBox.Text = ((b - a) / (numberOfPoints - 1)).ToString();
        }

        /// <summary>
        /// If the ends are reversed they are swapped, so the interval keeps its width.
        /// </summary>
        private void NormalizeIntervalEnds()
        {
            double a = GetIntStart();
            double b = GetIntStop();

            // Example: from 3 and to 1 become from 1 and to 3, after which the next computed width
            // is positive.
            if (b < a)
            {
                // На случай, если пользователь ввел сдуру - нормализуем
                fromTextBox.Text = b.ToString();
                toTextBox.Text = a.ToString();
            }
        }

        private bool TryGetGridFromFile()
        {
            using (OpenFileDialog openFile = new OpenFileDialog())
            {
                openFile.AutoUpgradeEnabled = true;
                openFile.CheckFileExists = true;
                openFile.CheckPathExists = true;
                openFile.Title = "Load Grid From File";
                // DefaultExt is not unipue field, there are multiple default types, that are understandable by loading reader
                openFile.DefaultExt = ".txt, .csv"; // Default file extension
                openFile.Filter = "Text files|*.csv;*.txt"; // Filter files by extension
                DialogResult result = openFile.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // A rejected grid is turned into an exception so that it reaches the same
                    // error message as a file that fails to parse.
                    try
                    {
                        EquidistantPointsGrid grid = EquidistantPointsGrid.ExecuteFromFile(openFile.FileName);
                        string name = openFile.SafeFileName;
                        int methodOrder = GetMethodOrder();

                        if (!funcEvaluator.TryLoadExpressionFromGrid(grid, name, methodOrder))
                            throw new Exception("Can't load grid from file!");

                        // The fields are refreshed from the evaluator's current expression, the
                        // one it actually holds after loading.
                        SetFieldsByFound(funcEvaluator.CurrentExpression);
                        return true;
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show("Operation failed:\n" + exc.Message,
                            "An error occurred!",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Error);
                        return false;
                    }
                }
                // A cancelled dialog returns false without touching the fields.
                return false;
            }
        }

        private void IntervalPointTextChanged(object sender, RoutedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            // The box's text is first replaced by its parsed value; the ends are then ordered, and
            // only then is the width computed, so a reversed interval never yields a negative
            // step.
            box.Text = GUIManipulator.GetDoubleValue(box, -1, 999999, -999999).ToString();

            NormalizeIntervalEnds();

            CalculateIntervalWidth();
        }

        private void IntervalPointTextBoxMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a box with the mouse runs the same parse, order and recompute steps as a
            // text change.
            IntervalPointTextChanged(sender, e);
        }

        private void PointsNumberSliderPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The width is recomputed only on release, not on every move of the slider.
            CalculateIntervalWidth();
        }

        private void methodOrderTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The order box is rewritten with its parsed value, both here and on mouse leave.
            methodOrderTextBox.Text = GetMethodOrder().ToString();
        }

        private void methodOrderTextBox_MouseLeave(object sender, MouseEventArgs e)
        {
            methodOrderTextBox.Text = GetMethodOrder().ToString();
        }

        private void loadFromFileButton_Click(object sender, RoutedEventArgs e)
        {
            TryGetGridFromFile();
        }
    }
}
