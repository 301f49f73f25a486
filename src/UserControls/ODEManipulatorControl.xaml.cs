using System.ComponentModel;
using NumericalData.DifferentialEquations.Data;
using NumericalData.DifferentialEquations.Methods;
using System.Windows.Controls;
using System;
using System.Windows;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for ODEManipulatorControl.xaml
    /// </summary>
    public partial class ODEManipulatorControl
    {
        #region Private Fields
        private CauchyProblemContainer _container;
        private IAsyncSolvable _asyncSolvable;
        private IAdaptiveAsyncSolvable _adaptiveAsyncSolvable;

        private BackgroundWorker _worker;

        private double _h;
        private double _epsilon;

        private ODEAnswer _answer;
        #endregion

        /// <summary>
        /// Solving starts as soon as the control is built. The given worker is reused, and this
        /// control attaches its handlers to it.
        /// </summary>
        public ODEManipulatorControl(double h, double epsilon, CauchyProblemContainer container, BackgroundWorker worker)
        {
            InitializeComponent();
            
            //copy equation params to temporary fields
            _h = h;
            _epsilon = epsilon;
            _container = container;

            InitializeGUIBindings();
            InitializeSolveMethod(container);
            InitializeWorker(worker);

            //depending on worker state, it executes one of two possible async operations
            if (container.IsAdaptive)
            {
                RunAsyncAdaptiveSolvation();
                return;
            }

            RunAsyncSolvation();
        }

        #region Solve Method
        private void InitializeSolveMethod(CauchyProblemContainer container)
        {
            SevenOrderFelbergMethod solvable = new SevenOrderFelbergMethod(container);
            _asyncSolvable = solvable;
            _adaptiveAsyncSolvable = solvable;
        }
        #endregion
        #region GUI
        private void InitializeGUIBindings()
        {
            SystemPresenter presenter = new SystemPresenter(_container);

            //bind listbox items with equations text
            systemListBox.ItemsSource = presenter.Equations;
        }
        #endregion
        #region Worker
        private void InitializeWorker(BackgroundWorker worker)
        {
            //initialize background worker
            _worker = worker;

            //assigning event handlers
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            _worker.ProgressChanged += WorkerProgressChanged;
            
        }
        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState must be a boxed double or the cast throws. Progress is only displayed in
            // adaptive mode, where the step panel is visible.
            currentStep.Text = ((double)e.UserState).ToString();
        }

        /// <summary>
        /// Worker completed method
        /// </summary>
        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both DoWork handlers catch every exception, so Error stays null. After a failure
            // Result is left null and no tabs are created.
            ODEAnswer answer = e.Result as ODEAnswer;

            // Detaches this control's handlers first, so a later run on the same worker runs and
            // reports only to its own control.
            ReNewWorker();

            if (answer != null && !e.Cancelled)
            {
                GotResult(answer);
            }
        }


        /// <summary>
        /// Worker simple async do method
        /// </summary>
        private void WorkerDoSimpleAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = _asyncSolvable.AsyncSolve(_h, _worker);
            }
            catch (Exception exc)
            {
                // e.Result is never set here, which is what makes the completion handler skip the
                // result.
                SupressCalculation(exc);
            }
        }

        private void WorkerDoAdaptiveAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = _adaptiveAsyncSolvable.AsyncAdaptiveSolve(_h, _worker, _epsilon);
            }
            catch (Exception exc)
            {
                SupressCalculation(exc);
            }
        }

        private void SupressCalculation(Exception exc)
        {
            MessageBox.Show("Operation failed:\n" + exc.Message, "An error occurred!",
                MessageBoxButton.OK, MessageBoxImage.Hand);

            _worker.CancelAsync();
            ReNewWorker();
        }

        private void ReNewWorker()
        {
             // Removing a handler that is not attached does nothing, so both can be removed
             // whichever mode ran. The result and progress handlers go too, so a later control on
             // the same worker is the only one that gets its reports.
             _worker.DoWork -= WorkerDoSimpleAsync;
             _worker.DoWork -= WorkerDoAdaptiveAsync;
             _worker.RunWorkerCompleted -= WorkerRunWorkerCompleted;
             _worker.ProgressChanged -= WorkerProgressChanged;
        }
        #endregion


        #region Async Calcs
        private void RunAsyncSolvation()
        {
            _worker.DoWork += WorkerDoSimpleAsync;
            _worker.RunWorkerAsync();
        }

        private void RunAsyncAdaptiveSolvation()
        {
            _worker.DoWork += WorkerDoAdaptiveAsync;
            _worker.RunWorkerAsync();
            // The current-step box is only meaningful for the adaptive solver, which reports its
            // step as progress.
            stepPanel.Visibility = Visibility.Visible;
        }
        #endregion
        private void GotResult(ODEAnswer answer)
        {
            _answer = answer;

            CreateCompareTabs(answer);   
           
        }

        /// <summary>
        /// Creates number of tabs bases on system dimentionality
        /// </summary>
        private void CreateCompareTabs(ODEAnswer answer)
        {
            // One tab per equation. Index i tells each tab which component of the answer to plot,
            // and the label numbers equations from y1.
            for (int i = 0; i < _container.Dimensionality; i++) //for each equation, creates new tabItem
            {
                TabItem tab = new TabItem {
                    Header = _container.Expressions[i],
                    Content = new ODESystemEquationManipulatorControl(
                        answer, i, _container.TimeIntervalStart, _container.TimeIntervalStop, "y" + (i + 1) + "' = " + _container.Expressions[i]
                    )
                };

                mainTabControl.Items.Add(tab);
            }
        }

    }
}
