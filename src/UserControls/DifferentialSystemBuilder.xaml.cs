/*
 * Collects the settings of an ODE system, namely interval ends, point count, adaptive-step flag
 * and tolerance, and turns them into a CauchyProblemContainer built from the nested system
 * evaluator's equations and start values. Interval text boxes are clamped through GUIManipulator
 * on edit or mouse leave, reversed ends are swapped, and StartStep is then recomputed as interval
 * width divided by point count. Epsilon is mirrored between its dependency property and its text
 * box.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NumericalData.DifferentialEquations.Data;
using WPFSolution.CommonOperations;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for DifferentialSystemBuilder.xaml
    /// </summary>
    public partial class DifferentialSystemBuilder
    {
        #region Dependency Properties

        public bool AdaptiveStepUsed
        {
            get { return (bool)GetValue(AdaptiveStepUsedProperty); }
            set { SetValue(AdaptiveStepUsedProperty, value); }
        }

        public static readonly DependencyProperty AdaptiveStepUsedProperty =
            DependencyProperty.Register("AdaptiveStepUsed", typeof(bool), typeof(DifferentialSystemBuilder), new PropertyMetadata(false));

        public double StartStep
        {
            get { return (double)GetValue(StartStepProperty); }
            set { SetValue(StartStepProperty, value); }
        }

        public static readonly DependencyProperty StartStepProperty =
            DependencyProperty.Register("StartStep", typeof(double), typeof(DifferentialSystemBuilder), new PropertyMetadata(0.0));
        
        public double Epsilon
        {
            get { return (double)GetValue(EpsilonProperty); }
            set 
            {
                // Only assignments through this CLR wrapper refresh the text box; WPF bindings and
                // direct SetValue calls skip it.
                epsilonTextBox.Text = value.ToString();
                SetValue(EpsilonProperty, value); 
            }
        }
        
        public static readonly DependencyProperty EpsilonProperty =
            DependencyProperty.Register("Epsilon", typeof(double), typeof(DifferentialSystemBuilder), new PropertyMetadata(0.0));
        
        #endregion

        public DifferentialSystemBuilder()
        {
            InitializeComponent();
            // Binding the grid to the control itself lets the XAML bindings reach StartStep,
            // Epsilon and AdaptiveStepUsed.
            this.rootGrid.DataContext = this;
            this.intervalWidthTextBox.DataContext = this;
            // The slider binds to the evaluator so that its value follows the evaluator's
            // properties rather than this control's.
            this.dimentionalitySlider.DataContext = this.systemEvaluator;
            // Runs once after the components exist, so StartStep matches the default text box
            // values before any edit.
            CalculateIntervalWidth();
            // Goes through the wrapper so the text box shows 0.1 as well.
            Epsilon = 0.1;
        }

        private void dimentionalitySlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Applied on mouse release, so the evaluator is rebuilt once per drag rather than for
            // each intermediate value; the cast truncates the slider's double.
            this.systemEvaluator.ChangeSystemDimentionality((int)dimentionalitySlider.Value);
        }
      
        #region Getters
        public double GetIntStart()
        {
            return GUIManipulator.GetDoubleValue(fromTextBox, 0, 999999, 0);
        }

        public double GetIntStop()
        {
            return GUIManipulator.GetDoubleValue(toTextBox, 0, 999999, 0);
        }

        public int GetNumberOfPoints()
        {
            return GUIManipulator.GetIntValue(pointsNumberTextBox, 50, 1000, 50);
        }
        #endregion

        #region Interval Operations
        private void CalculateIntervalWidth()
        {
            double intStart = GetIntStart();
            double intStop = GetIntStop();
            
            int pointsNum = GetNumberOfPoints();

            // For example, from 0 to 10 with 50 points gives a step of 0.2.
            StartStep = (intStop - intStart) / pointsNum;
        }

        private void NormalizeIntervalEnds()
        {
            double intStart = GetIntStart();
            double intStop = GetIntStop();

            // Swaps reversed ends, so the interval keeps its width and the step stays positive.
            if (intStop < intStart)
            {
                fromTextBox.Text = intStop.ToString();
                toTextBox.Text = intStart.ToString();
            }
        }

        /// <summary>
        /// Matches interval point value to check interval restrictions (instead of event -  for code-reusability)
        /// </summary>
        private void IntervalPointTextChanged(object sender, RoutedEventArgs e)
        {
            //check restrictions, and if broken - fix
            TextBox textBox = (TextBox)sender;
            textBox.Text = GUIManipulator.GetDoubleValue(textBox, -1, 999999, -999999).ToString();

            // Normalizing first means the width below is taken from the swapped ends, so the step
            // is not negative.
            NormalizeIntervalEnds();
            CalculateIntervalWidth();
        }

        private void IntervalPointTextBoxMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the box with the mouse triggers the same clamp, swap and step recalculation
            // as a text change.
            IntervalPointTextChanged(sender, e);
        }
        #endregion

        private void PointsNumberSliderPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            CalculateIntervalWidth();
        }

        private void EpsilonTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            epsilonTextBox.Text = GUIManipulator.GetDoubleValue(epsilonTextBox, 0.001, 0.1, 0.000001).ToString();
            // Parsing the clamped text keeps the property equal to what is displayed.
            Epsilon = double.Parse(epsilonTextBox.Text);
        }
      
        public CauchyProblemContainer GetCauchyProblemContainer()
        {
            List<string> equations = systemEvaluator.GetSystemRightPartsList();
            List<double> startPoints = systemEvaluator.GetSystemStartValues();

            // Step, tolerance and the adaptive flag are not included here; callers read them from
            // this control's properties.
            return new CauchyProblemContainer(equations, startPoints, GetIntStart(), GetIntStop());
        }


    }
}
