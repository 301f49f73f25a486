using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using NumericalData.SolvationMethods.Async;
using NumericalData.Reflection;
using NumericalData.Systems;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for AsyncTraceableIterationMethodComboBox.xaml
    /// </summary>
    public partial class AsyncTraceableIterationMethodComboBox : UserControl
    {
        #region Fields

        /// <summary>
        /// Dictionary of Methods
        /// </summary>
        private Dictionary<string, IAsyncSolvable<DiagnosticsAnswer>> dict;

        #endregion //Fields

        #region Dependency Properties

        /// <summary>
        /// Defines SelectedMethod Dependency Property
        /// </summary>
        public static readonly DependencyProperty SelectedMethodProperty =
                        DependencyProperty.Register("SelectedMethod",
                        typeof(IAsyncSolvable<DiagnosticsAnswer>),
                        typeof(AsyncTraceableIterationMethodComboBox),
                        new PropertyMetadata(null));

        #endregion //Dependency Properties

        #region Properties

        /// <summary>
        /// Gets currently selected Method
        /// </summary>
        public IAsyncSolvable<DiagnosticsAnswer> SelectedMethod
        {
            get { return (IAsyncSolvable<DiagnosticsAnswer>)GetValue(SelectedMethodProperty); }
            private set { SetValue(SelectedMethodProperty, value); }
        }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Constructor which calls component intialization,
        /// takes all IAsyncSolvationMethods that implement
        /// ITraceableMethod and IIterationMethod (methods
        /// that can trace their progress by generating event
        /// if required and are iterational methods).
        /// Dictionary is generated and methods' names are put
        /// to Combobox for user to choose from
        /// </summary>
        public AsyncTraceableIterationMethodComboBox()
        {
            InitializeComponent();

            //takes all methods that are:
            //1. IAsyncSolvationMethod
            //2. IIterationMethod
            //3. ITraceableMethod (can raise OnProgress event)
            dict = SolvationMethodsReflection.GetAsyncableTraceableIterationMethodsDictionary();

            InitializeComboBox();
        }

        /// <summary>
        /// Generates Combobox's items
        /// </summary>
        private void InitializeComboBox()
        {
            foreach (KeyValuePair<string, IAsyncSolvable<DiagnosticsAnswer>> key_value in dict)
            {
                // The item content is the dictionary key itself, which is how the selection
                // handler maps an item back to its method.
                MethodsBox.Items.Add(new ListBoxItem() { Content = key_value.Key });
            }
        }
        #endregion //Constructors

        #region Event Handlers

        /// <summary>
        /// Handler for combobox selection changed event
        /// </summary>
        private void MethodsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is assumed to be non-null; until the first selection is made,
            // SelectedMethod stays null.
            string key = ((ListBoxItem)MethodsBox.SelectedItem).Content.ToString();
            SelectedMethod = dict[key];
        }

        #endregion //Event Handlers
    }
}
