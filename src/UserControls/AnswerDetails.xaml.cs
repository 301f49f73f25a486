/*
 * Shows a diagnostics answer as a column of read-only name/value rows, built by reflection from
 * the answer object. It can also show the answer vector as a row of small cells, one per
 * component, each tagged with its index.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using NumericalData;
using NumericalData.Reflection;
using NumericalData.Systems;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for AnswerDetails.xaml
    /// </summary>
    public partial class AnswerDetails : UserControl
    {
        public AnswerDetails()
        {
            InitializeComponent();
        }

        public void SetAnswer(DiagnosticsAnswer ans, bool showVector)
        {
            // Rows from a previous answer are removed first, so calling this again replaces the
            // display instead of appending to it.
            AnswerProperties.Children.Clear();
            Dictionary<string, string> answerValues = AnswersReflection.GetNameValuesDictionary(ans);
            foreach (KeyValuePair<string, string> kvp in answerValues)
            {
                DockPanel dock = new DockPanel();
                // Each row docks a fixed-width label holding the property name beside a disabled
                // text box holding its value, so the names line up in one column.
                Label l = new Label { Width = 130, Content = kvp.Key };
                TextBox t = new TextBox { Text = kvp.Value, IsEnabled = false };
                dock.Children.Add(l);
                dock.Children.Add(t);
                AnswerProperties.Children.Add(dock);
            }
            if (showVector)
            {
                VectorPart.Visibility = System.Windows.Visibility.Visible;
                FillAnswerVector(ans.AnswerVector);
            }
            else
            {
                VectorPart.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The tag and the tooltip both hold the label passed in, so hovering over a cell shows it.
        /// </summary>
        private TextBox CreateCell(string text, string tag)
        {
            return new TextBox
            {
                BorderThickness = new System.Windows.Thickness(2, 2, 2, 5),
                Padding = new System.Windows.Thickness(5, 5, 5, 5),
                Margin = new System.Windows.Thickness(10, 10, 10, 10),
                Width = 60,
                Tag = tag,
                Text = text,
                ToolTip = new ToolTip { Content = tag },
            };
        }

        private void FillAnswerVector(Vector vec)
        {
            if (AnswerVectorStackPanel != null)
            {
                AnswerVectorStackPanel.Children.Clear();
                System.GC.Collect();
                // Cells are added one per component in index order: a vector of length 3 gives
                // cells tagged "0", "1" and "2", and each cell's text is that value's ToString.
                for (int i = 0; i < vec.Length; i++)
                {
                    AnswerVectorStackPanel.Children.Add(CreateCell(vec[i].ToString(), i.ToString()));
                }
            }
        }
    }
}
