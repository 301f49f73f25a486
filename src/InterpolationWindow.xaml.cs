/*
 * Opens a tab for each function description that the editor control raises. The handler wraps the
 * container in a chart control that uses the Stirling method and places it in a closeable tab, and
 * each tab removes itself from the tab control when it raises CloseTab.
 */
namespace WPFSolution
{
    using System.Windows;
    using WPFSolution.UserControls;
    using NumericalData.Interpolation.Data;
    using NumericalData.Interpolation.Data.Methods;

    /// <summary>
    /// Interaction logic for InterpolationWindow.xaml
    /// </summary>
    public partial class InterpolationWindow
    {
        public InterpolationWindow()
        {
            InitializeComponent();
            // With this subscription, every container the editor produces adds one new tab, and no
            // existing tab is replaced.
            funcEditor.FunctionDataCreated += CreateGraphTabsByExpression;
        }

        public void CreateGraphTabsByExpression(ExpressionContainer container)
        {
            busyIndic.IsBusy = true;
            // The header packs four lines; e.g. expression "sin(x)", interval 0 to 1, 11 grid
            // points and order 5 give "sin(x)\n0 : 1\npts:11,ordr:5".
            var cti = new CloseableTabItem
                          {
                              Content =
                                  new FunctionsDrawer(container, new StirlingMethod()),
                              Header =
                                  string.Format(
                                        "{0}\n{1} : {2}\npts:{3},ordr:{4}",
                                        container.Expression,
                                        container.IntervalStart,
                                        container.IntervalStop,
                                        container.Grid.Count,
                                        container.MethodOrder)
                          };
            cti.CloseTab += CloseableTabClose;
            mainTabControl.Items.Add(cti);
            busyIndic.IsBusy = false;
        }

        public void CloseableTabClose(object sender, RoutedEventArgs e)
        {
            // The sender is the tab whose CloseTab fired, because this handler is attached only in
            // CreateGraphTabsByExpression.
            var cti = (CloseableTabItem)sender;
            mainTabControl.Items.Remove(cti);
        }
    }
}
