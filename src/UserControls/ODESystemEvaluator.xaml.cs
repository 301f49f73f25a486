/*
 * Lets the user enter an ODE system as text equations, each paired with a starting value, and
 * hands both lists to the caller. Dimentionality tracks how many pairs the two panels hold.
 * Changing it appends or trims pairs at the end, so entry i of each panel belongs to y(i+1). A
 * text file of one to twenty lines loads one right part per line, after the system is resized.
 * Start values are reparsed when their box loses focus, which lets GetSystemStartValues parse them
 * directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for ODESystemEvaluator.xaml
    /// </summary>
    public partial class ODESystemEvaluator : UserControl
    {
        /// <summary>
        /// Starts at 0, the property default, before the constructor grows the system to three
        /// equations.
        /// </summary>
        public int Dimentionality
        {
            get => (int)GetValue(DimentionalityProperty);
            set => SetValue(DimentionalityProperty, value);
        }

        public static readonly DependencyProperty DimentionalityProperty =
            DependencyProperty.Register(nameof(Dimentionality), typeof(int), typeof(ODESystemEvaluator), new PropertyMetadata(default(int)));

        public ODESystemEvaluator()
        {
            InitializeComponent();
            ChangeSystemDimentionality(3);
        }

        public void ChangeSystemDimentionality(int newDim)
        {
            // Sizes of zero or less are ignored, and the system stays as it was.
            if (newDim > 0)
            {
                if (Dimentionality < newDim)
                {
                    // New equations are numbered upward from the old size: growing from 3 to 5
                    // adds y4 and y5.
                    for (int i = Dimentionality + 1; i <= newDim; i++)
                    {
                        AddNewEquation(i);
                    }
                }
                else if (Dimentionality > newDim)
                {
                    RemoveOther(newDim);
                }
                // The property is updated last, because the add loop and RemoveOther both read the
                // old size.
                Dimentionality = newDim;
            }
        }

        private void RemoveOther(int newDim)
        {
            // Removes from the end of both panels together: shrinking from 5 to 2 removes indices
            // 4, 3 and 2, which leaves y1 and y2.
            for (int i = Dimentionality - 1; i > newDim - 1; i--)
            {
                equationsPanel.Children.RemoveAt(i);
                startValuesPanel.Children.RemoveAt(i);
            }
        }

        private void AddNewEquation(int number)
        {
            ODESystemEquation expression = new ODESystemEquation
            {
                Expression = "", LeftPart = "y" + number + "' = "
            };
            equationsPanel.Children.Add(expression);
            ODESystemEquation startVal = new ODESystemEquation
            {
                Expression = "0", LeftPart = "y" + number + "(t0) = "
            };
            // Only the start-value box is reparsed when it loses focus; the equation right parts
            // stay free text.
            startVal.ExpressionTextBox.LostFocus += ExpressionTextBox_LostFocus;
            startValuesPanel.Children.Add(startVal);
        }

        private void FillEquationsWithExpressions(List<string> expressions)
        {
            // Expects at least Dimentionality expressions; the file loader first resizes to the
            // line count, so the counts match.
            for (int i = 1; i <= Dimentionality; i++)
            {
                (equationsPanel.Children[i - 1] as ODESystemEquation).Expression = expressions[i - 1];
            }
        }

        public List<string> GetSystemRightPartsList()
        {
            List<string> list = new List<string>(equationsPanel.Children.Count);
            foreach (var item in equationsPanel.Children)
            {
                // Right parts come back in panel order, with y1 first.
                list.Add((item as ODESystemEquation).Expression);
            }
            return list;
        }
        public List<double> GetSystemStartValues()
        {
            List<double> list = new List<double>(equationsPanel.Children.Count);
            foreach (var item in startValuesPanel.Children)
            {
                // Start values are parsed directly: on losing focus, text that isn't a number was
                // already rewritten as 0 and pushed to Expression.
                list.Add(double.Parse((item as ODESystemEquation).Expression));
            }
            return list;
        }

        private void ExpressionTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            box.Text = CommonOperations.GUIManipulator.GetDoubleValue(box, 0, double.MaxValue, double.MinValue).ToString();
            // The binding has already updated Expression from the old text on this LostFocus.
            box.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void loadSystemFromFile_Click(object sender, RoutedEventArgs e)
        {
            LoadSystemFromFile();
        }

        private void LoadSystemFromFile()
        {
            using (var openFile = new OpenFileDialog())
            {
                openFile.AutoUpgradeEnabled = true;
                openFile.CheckFileExists = true;
                openFile.CheckPathExists = true;
                openFile.Title = "Load System From File";
                openFile.DefaultExt = ".txt"; // Default file extension
                openFile.Filter = "Text files|*.txt"; // Filter files by extension
                var result = openFile.ShowDialog();
                if (result == DialogResult.OK)
                {
                    try
                    {
                        List<string> answer = new List<string>();
                        using (StreamReader sr = new StreamReader(openFile.OpenFile()))
                        {
                            while (!sr.EndOfStream)
                            {
                                // Every line, blank ones included, becomes one equation.
                                answer.Add(sr.ReadLine());
                            }
                        }
                        // An empty file, or one with more than twenty lines, is rejected before
                        // the system is touched.
                        if (answer.Count > 20 || answer.Count < 1)
                        {
                            throw new System.Exception("Wrong system dimentionality:\nMinimum 1, Maximum 20");
                        }

                        ChangeSystemDimentionality(answer.Count);
                        FillEquationsWithExpressions(answer);
                    }
                    catch (System.Exception exc)
                    {
                        // Read errors and size errors both end here as a message, and the system
                        // stays unchanged when either of them occurs.
                        System.Windows.MessageBox.Show("Operation failed:\n" + exc.Message,
                            "An error occurred!",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Error);
                        return;
                    }
                }
            }
        }
    }
}
