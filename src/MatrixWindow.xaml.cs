/*
 * Keeps the status bar label in step with the selected tab: each tab change rebinds the label's
 * content to the StatusString of the control on that tab. Three tabs, matched by name, have such a
 * control, and any other tab leaves the label unbound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPFSolution
{
    public partial class MatrixWindow : Window
    {
        public MatrixWindow()
        {
            InitializeComponent();
        }

        private void SwitchStatusBarBindings(TabItem selectedTab)
        {
            // Tabs are matched by their Name, so renaming a tab in XAML sends it to the default
            // branch.
            switch (selectedTab.Name)
            {
                case "StatisticsTabItem":
                    {
                        Binding newBinding = new Binding
                        {
                            Source = StatisticsControl,
                            Path = new PropertyPath("StatusString"),
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        };

                        // The old binding is cleared first so the label follows only the newly
                        // selected control.
                        BindingOperations.ClearBinding(StatusBarLabel, Label.ContentProperty);
                        StatusBarLabel.SetBinding(Label.ContentProperty, newBinding);

                        break;
                    }
                case "MatrixCalculatorTabItem":
                    {
                        Binding newBinding = new Binding
                        {
                            Source = MatrixManipulator,
                            Path = new PropertyPath("StatusString"),
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        };

                        BindingOperations.ClearBinding(StatusBarLabel, Label.ContentProperty);
                        StatusBarLabel.SetBinding(Label.ContentProperty, newBinding);

                        break;
                    }
                case "LargeDimentionTabItem":
                    {
                        Binding newBinding = new Binding
                        {
                            Source = largeDimentionMatrixSolver,
                            Path = new PropertyPath("StatusString"),
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        };

                        BindingOperations.ClearBinding(StatusBarLabel, Label.ContentProperty);
                        StatusBarLabel.SetBinding(Label.ContentProperty, newBinding);

                        break;
                    }
                default:
                    {
                        // Here the label only loses its binding and shows no status from any tab
                        // control.
                        BindingOperations.ClearBinding(StatusBarLabel, Label.ContentProperty);
                        break;
                    }
            }
        }
        private void mainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while InitializeComponent is still building the window,
            // before the named controls are assigned; checking one of them skips that early call.
            if (MatrixManipulator != null)
                SwitchStatusBarBindings((TabItem)mainTabControl.SelectedItem);
        }
    }
}
