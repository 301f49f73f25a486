using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Media.Effects;
using System.Windows.Media.Animation;


using System.Windows.Controls.DataVisualization.Charting;

using NumericalData;
using NumericalData.Systems;
using NumericalData.SolvationMethods.Async;
using NumericalData.Reflection;

using WPFSolution.CommonOperations;
using NumericalData.SolvationMethods.SupplementaryClasses;

using Vector = NumericalData.Vector;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for MatrixCalculator.xaml
    /// </summary>
    public partial class MatrixCalculator : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Dependency Property for StatusString
        /// </summary>
        public static readonly DependencyProperty StatusStringProperty =
                        DependencyProperty.Register("StatusString",
                        typeof(string), typeof(MatrixCalculator),
                        new PropertyMetadata(null));

        /// <summary>
        /// Dependency Property for IsBusy
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
                        DependencyProperty.Register("IsBusy",
                        typeof(bool), typeof(MatrixCalculator),
                        new PropertyMetadata(false));
        #endregion //Dependency Properties

        #region Properties

        /// <summary>
        /// Gets or sets the text notifying user about current Calculator actions
        /// </summary>
        public string StatusString
        {
            get { return (string)GetValue(StatusStringProperty); }
            set { SetValue(StatusStringProperty, value); }
        }

        /// <summary>
        /// Gets or sets if Calculator is busy (True) or not busy (false)
        /// </summary>
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Constructor which calls component intialization and sets
        /// initial properties
        /// </summary>
        public MatrixCalculator()
        {
            InitializeComponent();
            // Cells are built from the slider value rather than the panels, so the grid starts at
            // the slider's XAML default of three rows when the control first loads.
            CreateEmptyCells(GetCurrentMatrixDimention());
            // An empty status is the "ready" signal: it sets the ready text and clears IsBusy.
            ChangeStatus("");
        }
        #endregion //Constructors

        #region Change UI, Create Cells

        /// <summary>
        /// Changes Calculator Status and Busy value if
        /// neccessary
        /// </summary>
        /// <param name="newStatus">New Calculator Status</param>
        private void ChangeStatus(string newStatus)
        {
            // Any non-empty status marks the control busy, so every ChangeStatus with text needs a
            // later ChangeStatus("") or IsBusy stays true.
            if (newStatus == "")
            {
                StatusString = "Matrix Calculator Is Ready";
                IsBusy = false;
            }
            else
            {
                StatusString = newStatus;
                IsBusy = true;
            }
        }

        /// <summary>
        /// Creates single matrix editing cell
        /// </summary>
        /// <param name="text">Text to display</param>
        /// <param name="tag">Tag to identify</param>
        /// <returns>Matrix Element Editor</returns>
        private TextBox CreateCell(string text, string tag)
        {
            // The tag "i,j" for matrix cells or "i" for vector cells is also the tooltip, so a
            // user hovering a cell sees its row and column.
            return new TextBox()
            {
                BorderThickness = new Thickness(2,2,2,5),
                Padding = new Thickness(5,5,5,5),
                Margin = new Thickness(10,10,10,10),
                Width = 60,
                Tag = tag,
                Text = text,
                ToolTip = new ToolTip()
                {
                    Content = tag,
                }
            };
        }
        
        /// <summary>
        /// Fills cells with given matrix and vector, or without it if
        /// the hint is provided (controlled by optional parameter)
        /// </summary>
        /// <param name="matr">Matrix to place</param>
        /// <param name="vec">Vector to place</param>
        /// <param name="dimention">Dimention to create</param>
        /// <param name="empty">Hint, to reasign cells with default values or not</param>
        private void FillSystem(SquareMatrix matr, Vector vec, int dimention, bool empty)
        {
            // FillSystem can run before InitializeComponent has named every panel, for example
            // through the constructor path, so it does nothing while any of them is still null.
            if (DimentionsNumberTextBox != null
                && MatrixTemplatePanel != null
                && VectorTemplatePanel != null)
            {
                MatrixTemplatePanel.Children.Clear();
                VectorTemplatePanel.Children.Clear();
                // When empty is true, matr and vec are never indexed, so placeholder objects of
                // any size can be passed.
                GC.Collect();

                for (int i = 0; i < dimention; i++)
                {
                    StackPanel stack = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                    };
                    for (int j = 0; j < dimention; j++)
                    {
                        stack.Children.Add(
                            CreateCell(empty ? "" : matr[i, j].ToString(),
                                        i + "," + j));
                    }
                    MatrixTemplatePanel.Children.Add(stack);

                    VectorTemplatePanel.Children
                        .Add(CreateCell(empty ? "" : vec[i].ToString(), i.ToString()));
                }
            }
        }

        #endregion //Change UI, Create Cells

        #region Resize, Clear Cells

        /// <summary>
        /// Creates empty matrix and vector cells (none of default values
        /// are not assigned to elements)
        /// </summary>
        /// <param name="matrixDimention">Dimention of Matrix</param>
        private void CreateEmptyCells(int matrixDimention)
        {
            FillSystem(new SquareMatrix(), new Vector(), matrixDimention, true);
        }

        /// <summary>
        /// Gets current Dimention of SLAE
        /// </summary>
        /// <returns>SLAE Dimention</returns>
        private int GetSystemDimention()
        {
            if (MatrixTemplatePanel != null)
            {
                return MatrixTemplatePanel.Children.Count;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Changes dimention of SLAE to specified, if needed,
        /// removing or creating new cells
        /// </summary>
        /// <param name="newDimention"></param>
        private void ResizeSystem(int newDimention)
        {
            if (MatrixTemplatePanel != null
                && VectorTemplatePanel != null)
            {
                // The current size is the row count of the matrix panel, which assumes the vector
                // panel always has the same count.
                int dimention = GetSystemDimention();

                // Equal sizes take the remove branch with a count of zero, so RemoveRange removes
                // nothing and the grid is left unchanged.
                if (dimention < newDimention)
                {
                    AddNewCells(dimention, newDimention);
                }
                else //dimention >= newDimention
                {
                    RemoveOldCells(dimention, newDimention);
                }
            }
            GC.Collect();
        }

        /// <summary>
        /// Removes cells if dimention decreased
        /// </summary>
        /// <param name="currentDim">Current SLAE Dimention</param>
        /// <param name="newDimention">New Dimention</param>
        private void RemoveOldCells(int currentDim, int newDimention)
        {
            // Whole trailing rows and vector cells go first; only the rows that remain then have
            // their trailing columns trimmed. Example: going from 5 to 3 removes rows 3 and 4,
            // then columns 3 and 4 from rows 0 to 2.
            MatrixTemplatePanel.Children.RemoveRange(newDimention, currentDim - newDimention);
            VectorTemplatePanel.Children.RemoveRange(newDimention, currentDim - newDimention);

            for (int i = 0; i < newDimention; i++)
            {
                StackPanel st = (StackPanel)MatrixTemplatePanel.Children[i];
                st.Children.RemoveRange(newDimention, currentDim - newDimention);
            }
        }

        /// <summary>
        /// Adds Cells if dimention increased
        /// </summary>
        /// <param name="currentDim">Current SLAE Dimention</param>
        /// <param name="newDimention">New Dimention</param>
        private void AddNewCells(int currentDim, int newDimention)
        {
            // New rows are created at the full new width, while the old rows are widened in the
            // second loop. Example: going from 2 to 4 adds rows 2 and 3 with 4 cells each, then
            // cells 2 and 3 to rows 0 and 1.
            for (int i = 0; i < newDimention - currentDim; i++)
            {
                StackPanel st = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                };

                for (int j = 0; j < newDimention; j++)
                {
                    st.Children.Add(CreateCell("", (i + currentDim) + "," + j));
                }
                MatrixTemplatePanel.Children.Add(st);

                VectorTemplatePanel.Children
                           .Add(CreateCell("", (currentDim + i).ToString()));
            }

            //filling the rest:
            for (int i = 0; i < currentDim; i++)
            {
                StackPanel st = (StackPanel)MatrixTemplatePanel.Children[i];
                for (int j = currentDim; j < newDimention; j++)
                {
                    st.Children.Add(CreateCell("", i + "," + j));
                }
            }
        }

        #endregion//Resize, Clear Cells

        #region Get System Data From Templates

        /// <summary>
        /// Gets single cell value
        /// </summary>
        /// <param name="cell">Cell to get</param>
        /// <returns>Cell double value</returns>
        private double GetCellValue(TextBox cell)
        {
            if (cell != null)
            {
                // Text that fails to parse, including an empty cell, is read as 0, so a
                // half-filled grid still produces a full system.
                double val = 0;
                double.TryParse(cell.Text, out val);
                return val;
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Collects values from vector
        /// </summary>
        /// <returns>Vector of values from vector template</returns>
        private Vector GetVectorFromCells()
        {
            List<double> vect = new List<double>();
            // The vector and matrix are read in panel order, so the order of the children is the
            // row order of the system.
            foreach (TextBox cell in VectorTemplatePanel.Children)
            {
                vect.Add(GetCellValue(cell));
            }
            return new Vector(vect.ToArray());
        }

        /// <summary>
        /// Collects values from matrix
        /// </summary>
        /// <returns>Matrix of values from matrix template</returns>
        private SquareMatrix GetMatrixFromCells()
        {
            List<double[]> matr = new List<double[]>();
            foreach (StackPanel st in MatrixTemplatePanel.Children)
            {
                List<double> row = new List<double>();
                foreach (TextBox cell in st.Children)
                {
                    row.Add(GetCellValue(cell));
                }
                matr.Add(row.ToArray());
            }
            // Each row has as many entries as its panel has cells; ResizeSystem and FillSystem
            // keep every row at the same width as the row count.
            return new SquareMatrix(matr.ToArray());
        }
        #endregion //Get System Data From Templates

        #region Initialize Matrix, Vector And Obtain Solution

        /// <summary>
        /// Reads file with matrix and vector stored in
        /// two lines:
        /// separator is whitespace:
        /// 1.2  2.5 0.0
        /// 10.5 0.1 0.9
        /// 
        /// 15 22 1
        /// </summary>
        /// <param name="matr">Out matrix</param>
        /// <param name="vec">Out vector</param>
        /// <param name="dimention">General dimention</param>
        /// <returns>True - success. False - fail</returns>
        private bool GetSystemFromFile(ref SquareMatrix matr, ref Vector vec, ref int dimention)
        {
            using (System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog())
            {
                openFile.AutoUpgradeEnabled = true;
                openFile.CheckFileExists = true;
                openFile.CheckPathExists = true;
                openFile.Title = "Load File With System";
                openFile.DefaultExt = ".txt, .csv";
                openFile.Filter = "Text files|*.txt";

                System.Windows.Forms.DialogResult result = openFile.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // Any parse or IO failure is shown to the user and reported as false, so
                        // the caller can restore the ready status.
                        FileOperations.LoadMatrixAndVectorFromFile(openFile.FileName, ref matr, ref vec);
                        dimention = matr.Dimention;
                        // The slider is moved to match the loaded size so that later resizes start
                        // from the dimension the file actually has.
                        DimsAmountSlider.Value = matr.Dimention;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Operation failed:\n" + ex.Message,
                                "An error occurred!", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                }
            }
            return false;
        }

        #endregion//Initialize Matrix, Vector And Obtain Solution

        #region Get GUI Data

        /// <summary>
        /// Gets requested value from textbox parsing and default 
        /// values if fail.
        /// </summary>
        /// <returns>Average Value</returns>
        private double GetAverageMatrixElementValue()
        {
            // The meaning of the three numbers depends on GUIManipulator.GetDoubleValue; the same
            // pattern is used for accuracy and for the iteration limit.
            return GUIManipulator.GetDoubleValue(AverageMatrixElementValueTextBox,
                10.0, 10000.0, 0.1);
        }

        /// <summary>
        /// Parses accuracy value from UI
        /// </summary>
        /// <returns>Accuracy Value</returns>
        private double GetAccuracy()
        {
            return GUIManipulator.GetDoubleValue(AccuracyTextBox,
                0.001, 0.01, 0.000001);
        }

        /// <summary>
        /// Parses Max Iterations value from UI
        /// </summary>
        /// <returns>Max Iterations Value</returns>
        private int GetMaximumIterations()
        {
            return GUIManipulator.GetIntValue(MaximumIterationsTextBox,
                10000, 100000, 1000);
        }

        /// <summary>
        /// Gets Current Matrix Dimention
        /// </summary>
        /// <returns>Matrix Dimention</returns>
        private int GetCurrentMatrixDimention()
        {
            if (DimsAmountSlider != null)
            {
                // The slider snaps to whole ticks between 1 and 10, so this cast never truncates a
                // fractional value.
                return (int)DimsAmountSlider.Value;
            }
            else
            {
                // 3 matches the slider's XAML default, for calls made before the slider exists.
                return 3;
            }
        }

        #endregion //Get GUI Data

        #region Control's Handlers

        /// <summary>
        /// Handles user selection of Dimention of matrix
        /// </summary>
        private void DimsAmountSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (DimsAmountSlider != null)
            {
                // When the box is unchecked, the grid is rebuilt blank; when it is checked, cells
                // that fall inside the new size keep their text.
                if (!SaveElementsCheckBox.IsChecked.Value)
                {
                    CreateEmptyCells(GetCurrentMatrixDimention());
                }
                else
                {
                    ResizeSystem(GetCurrentMatrixDimention());
                }
            }
        }

        /// <summary>
        /// Handles user filling matrix element value
        /// </summary>
        private void AverageMatrixElementValueTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AverageMatrixElementValueTextBox != null)
            {
                // Writing the parsed value back makes the box show the number that will actually
                // be used.
                AverageMatrixElementValueTextBox.Text = GetAverageMatrixElementValue().ToString();
            }
        }

        /// <summary>
        /// Handles user entering accuracy
        /// </summary>
        private void AccuracyTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AccuracyTextBox != null)
            {
                AccuracyTextBox.Text = GetAccuracy().ToString();
            }
        }

        /// <summary>
        /// Handles user entering max amount of iterations
        /// </summary>
        private void MaximumIterationsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (MaximumIterationsTextBox != null)
            {
                MaximumIterationsTextBox.Text = GetMaximumIterations().ToString();
            }
        }

        /// <summary>
        /// Handles user fill matrix with random/identity/
        /// etc values
        /// </summary>
        private void MatrixFillButton_Click(object sender, RoutedEventArgs e)
        {
            if (MatrixFillButton != null && FillMethodComboBox != null)
            {
                // The vector is generated before the switch so that every generator pairs with a
                // random right-hand side; only the file branch replaces it.
                ChangeStatus("Filling Matrix");
                //formatting GUI:
                ListBoxItem filler = (ListBoxItem)FillMethodComboBox.SelectedItem;
                int dim = GetCurrentMatrixDimention();
                double avr = GetAverageMatrixElementValue();
                Vector vec = Vector.Generate(dim,avr);
                SquareMatrix matr = null;
                //determining operation:
                switch (filler.Name)
                {
                    case "DiagonalDominanceFiller":
                        matr = MatrixGenerators<SquareMatrix>.GenerateMatrixWithDiagonalDominance(dim, avr);
                        break;
                    case "IdentityFiller":
                        matr = MatrixGenerators<SquareMatrix>.IdentityMatrix(dim);
                        break;
                    case "SimpleFiller":
                        matr = MatrixGenerators<SquareMatrix>.GenerateSimpleMatrix(dim, avr);
                        break;
                    case "ZeroEnterFiller":
                        matr = MatrixGenerators<SquareMatrix>.GenerateZeroEnterMatrix(dim, avr);
                        break;
                    case "DiagonalZeroEnterFiller":
                        matr = MatrixGenerators<SquareMatrix>.GenerateZeroEnterOnDiagonalMatrix(dim, avr);
                        break;
                    case "DiagonalFiller":
                        matr = MatrixGenerators<SquareMatrix>.GenerateDiagonalMatrix(dim, avr);
                        break;
                    case "LinearFreeFiller":
                        matr = MatrixGenerators<SquareMatrix>.GenerateLinearFreeMatrix(dim, avr);
                        break;
                    case "PositiveDefinedFiller":
                        matr = MatrixGenerators<SquareMatrix>.GeneratePositiveDefinedMatrix(dim, avr);
                        break;
                    case "DiagonalDominateFiller":
                        matr = MatrixGenerators<SquareMatrix>.GenerateDiagonalDominateMatrix(dim, avr);
                        break;
                    case "PositiveDiagonalFiller":
                        matr = MatrixGenerators<SquareMatrix>.GeneratePositiveDiagonalMatrix(dim, avr);
                        break;
                    case "ImplicitDiagonalDominanceFiller":
                        matr = MatrixGenerators<SquareMatrix>.GenerateMatrixWithImplicitDiagonalDominance(dim, avr);
                        break;
                    case "FileContentFiller":
                        // dim is updated from the file, so the grid is rebuilt at the loaded size
                        // and not at the slider's earlier value.
                        if (!GetSystemFromFile(ref matr, ref vec, ref dim))
                        {
                            // A cancelled or failed load has to clear the busy status itself,
                            // because returning here skips the ChangeStatus at the end.
                            ChangeStatus("");
                            return;
                        }
                        break;
                }

                //filling cells with previously calculated data:
                FillSystem(matr, vec, dim, false);
                //GUI updating:
                ChangeStatus("");
            }
        }

        /// <summary>
        /// Handles user wish to solve SLAE requested
        /// </summary>
        private void SolveButton_Click(object sender, RoutedEventArgs e)
        {
            //getting system ready for solvation:
            SquareMatrix matr = new SquareMatrix(GetMatrixFromCells());
            Vector vect = new Vector(GetVectorFromCells());
            // The cell values are copied into the system on the UI thread, so edits made during
            // solving do not reach the solver.
            SLAE system = new SLAE(matr, vect);
            //formatting method's arguments:
            int iterations = GetMaximumIterations();
            bool startAtZero = StartVectorIsZeroCheckBox.IsChecked.GetValueOrDefault(false);

            IAsyncSolvable<DiagnosticsAnswer> method = MethodsComboBox.SelectedMethod;
            // With no method selected, nothing starts and the status stays as it is.
            if (method != null)
            {
                method.AsyncSolve(system, GetAccuracy(), startAtZero,
                               iterations, AnswerObtained, AnswerObtainingException,
                               CalculationCanceled);
                // The busy status is set after AsyncSolve returns; the callbacks each reset it
                // with ChangeStatus("").
                ChangeStatus("Calculating Result");
            }
        }

        /// <summary>
        /// Handles case when answer was obtained from solver
        /// </summary>
        /// <param name="answer">DiagnosticsAnswer from solver</param>
        private void AnswerObtained(DiagnosticsAnswer answer)
        {
            //changing GUI:
            ChangeStatus("");
            // Callbacks change UI elements, so they must be invoked on the UI thread.
            AnswerGroupBox.SetAnswer(answer, true);
            AnswerGroupBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Handles case when IAsyncSolvable thrown new Exception
        /// </summary>
        /// <param name="exc">Exception</param>
        private void AnswerObtainingException(Exception exc)
        {
            //updating GUI:
            ChangeStatus("");
            // The earlier answer is hidden so that a failed run does not leave an old result on
            // screen.
            AnswerGroupBox.Visibility = Visibility.Collapsed;
            MessageBox.Show("Requested Matrix Can't Be Solved Using Selected Method!\nTry Another Fill Method",
                    "An error occurred!", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Handles case when calculation of SLAE was canceled
        /// by user or application
        /// </summary>
        /// <param name="exc"></param>
        private void CalculationCanceled(OperationCanceledException exc)
        {
        }
        #endregion //Control's Handlers
    }
}
