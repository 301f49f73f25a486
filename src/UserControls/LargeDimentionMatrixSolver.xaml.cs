/*
 * Runs a three-stage solve of a large generated linear system. The Solve click picks a solver from
 * the selected method item and starts asynchronous matrix generation. MatrixGenerated then builds
 * a vector and an SLAE and starts the asynchronous solve, and GotAnswer displays the result. Each
 * stage passes callbacks for success, exception and cancellation to its async call, and the
 * CancellationTokenSource it returns replaces the previous one in _cancelSource.
 * ToggleEnablenessParametersPanel switches the UI between ready and busy layouts, while
 * ChangeStatus drives the bound StatusString and IsBusy properties.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NumericalData;
using NumericalData.Systems;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;
using WPFSolution.CommonOperations;

namespace WPFSolution.UserControls
{
	/// <summary>
	/// Interaction logic for LargeDimentionMatrixSolver.xaml
	/// </summary>
	public partial class LargeDimentionMatrixSolver : UserControl
	{
		#region Private Members

		#region Async
		/// <summary>
		/// Refers to the stage started last, so CancelButton_Click stops generation before
		/// MatrixGenerated runs and the solver after it.
		/// </summary>
		private CancellationTokenSource _cancelSource;
		#endregion

		#region Calculation Parameters

		/// <summary>
		/// _dimention and _accur are captured on the Solve click; _avg is passed to both the matrix
		/// generator and Vector.Generate.
		/// </summary>
		private int _dimention;
		private double _accur;
		private double _avg = 10;

		#region System
		private SLAE _sys;
		private IAsyncSolvable<DiagnosticsAnswer> _solveMethod;
		#endregion

		#endregion

		#endregion

		#region Dependency Properties

		#region StatusString

		public static readonly DependencyProperty StatusStringProperty =
			DependencyProperty.Register("StatusString", typeof(string), typeof(LargeDimentionMatrixSolver),
										new PropertyMetadata(null));

		public string StatusString
		{
			get { return (string)GetValue(StatusStringProperty); }
			set { SetValue(StatusStringProperty, value); }
		}

		#endregion

		#region IsBusy

		public static readonly DependencyProperty IsBusyProperty =
			DependencyProperty.Register("IsBusy", typeof(bool), typeof(LargeDimentionMatrixSolver),
										new PropertyMetadata(false));

		public bool IsBusy
		{
			get { return (bool)GetValue(IsBusyProperty); }
			set { SetValue(IsBusyProperty, value); }
		}

		#endregion

		#endregion

		#region Construction

		public LargeDimentionMatrixSolver()
		{
			InitializeComponent();
			// An empty status means ready, so the control starts with IsBusy false and the ready
			// text.
			ChangeStatus("");
		}

		#endregion

		#region Private Methods

		#region UI

		/// <summary>
		/// последующая за решением системы, процедура вывода результата решения.
		/// </summary>
		/// <param name="ans">ответ с диагностикой решения.</param>
		private void GotAnswer(DiagnosticsAnswer ans)
		{
			AnswerGroupBox.SetAnswer(ans, false);
			ToggleEnablenessParametersPanel();
		}

		/// <summary>
		/// The exception's details are not shown; the panel is toggled back so the user can start
		/// again.
		/// </summary>
		private void GotException(Exception exc)
		{
			MessageBox.Show("Caught exception!", "An error occurred!", MessageBoxButton.OK,
							MessageBoxImage.Hand);
			ToggleEnablenessParametersPanel();
		}

		/// <summary>
		/// Does not toggle the panel, since CancelButton_Click already did; the message appears
		/// only while a token source is set.
		/// </summary>
		private void Canceled(OperationCanceledException exc)
		{
			if (_cancelSource != null)
				MessageBox.Show("Process Canceled!" + exc.Message, "Process Canceled!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		#region UI + Status

		private void SetCalculationStatus(string status)
		{
			ChangeStatus(status);
			CalculationStatusTextBlock.Text = status;
		}

		private void ChangeStatus(string newStatus)
		{
			// Any non-empty text marks the control busy, so when the panel re-enables
			// "Calculated!" is written first and the empty string after it.
			if (newStatus == "")
			{
				StatusString = "Large Matrix Solver Control Is Ready";
				IsBusy = false;
			}
			else
			{
				StatusString = newStatus;
				IsBusy = true;
			}
		}

		/// <summary>
		/// Chooses its direction from MatrixOptionsGroupBox.IsEnabled, so calls must alternate:
		/// Button_Click switches to busy, then GotAnswer, GotException or CancelButton_Click
		/// switches back.
		/// </summary>
		private void ToggleEnablenessParametersPanel()
		{
			if (MatrixOptionsGroupBox != null)
			{
				if (MatrixOptionsGroupBox.IsEnabled == false)
				{
					MatrixOptionsGroupBox.IsEnabled = true;
					// The text block keeps "Calculated!" while the ChangeStatus call below returns
					// the bound status to the ready text.
					SetCalculationStatus("Calculated!");
					ChangeStatus("");
					ProcessStatusGroupBox.Visibility = Visibility.Hidden;
					CancelButton.Visibility = Visibility.Hidden;
					SolveButton.Visibility = Visibility.Visible;
				}
				else
				{
					MatrixOptionsGroupBox.IsEnabled = false;
					ChangeStatus("Busy, Calculating");
					ProcessStatusGroupBox.Visibility = Visibility.Visible;
					CancelButton.Visibility = Visibility.Visible;
					SolveButton.Visibility = Visibility.Hidden;
				}
			}
		}

		#endregion

		#region Controls Values Related

		private int GetDimention()
		{
			return GUIManipulator.GetIntValue(DimentionsNumberTextBox, 1000, 10000, 1000);
		}

		private int GetMaximumIterations()
		{
			return GUIManipulator.GetIntValue(maximumIterationsTextBox, 10000, 100000, 1000);
		}

		private double GetAccuracy()
		{
			return GUIManipulator.GetDoubleValue(accuracyTextBox, 0.001, 0.01, 0.001);
		}

		#endregion

		#region Events

		/// <summary>
		/// Writes back the value GetAccuracy returns, so the box shows the accuracy the next solve
		/// will use.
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

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (MethodsComboBox != null)
			{
				_dimention = GetDimention();
				_accur = GetAccuracy();

				// A SelectedItem that is not a ListBoxItem fails the cast, and an unknown item
				// name throws; the Yakobi method gets a diagonally dominant matrix, the other two
				// a positive-defined one.
				switch (((ListBoxItem)MethodsComboBox.SelectedItem).Name)
				{
					case "YakobiMethodItem":
						_solveMethod = new YakobiImplicitMethod();
						_cancelSource = MatrixGenerators<SquareMatrix>.AsyncMatrixGenerate(_dimention, _avg,
								MatrixGenerators<SquareMatrix>.GenerateMatrixWithDiagonalDominance,
								MatrixGenerated, GotException, Canceled);
						break;
					case "SimpleMethodItem":
						_solveMethod = new SimpleExplicitSolvationMethod();
						_cancelSource = MatrixGenerators<SquareMatrix>.AsyncMatrixGenerate(_dimention, _avg,
								MatrixGenerators<SquareMatrix>.GeneratePositiveDefinedMatrix,
								MatrixGenerated, GotException, Canceled);
						break;
					case "AdaptiveMethodItem":
						_solveMethod = new AdaptiveExplicitSolvationMethod();
						_cancelSource = MatrixGenerators<SquareMatrix>.AsyncMatrixGenerate(_dimention, _avg,
								MatrixGenerators<SquareMatrix>.GeneratePositiveDefinedMatrix,
								MatrixGenerated, GotException, Canceled);
						break;
					default:
						throw new Exception("Unknown Method!");
				}

				// The toggle runs after the async generation starts, and SetCalculationStatus then
				// replaces its busy text with "Generating matrix".
				ToggleEnablenessParametersPanel();
				SetCalculationStatus("Generating matrix");
			}
		}

		#endregion

		#endregion

		#region Solve_by_Methods

		#region Generated_Coefs

		/// <summary>
		/// стадия, которая наступает по завершении генерации матрицы коэффициентов системы. Инициирует запуск процесса генерации вектора свободных членов и подачу их на симула-
		///тор.
		/// </summary>
		/// <param name="matr">сгенерированная матрица коэффициентов.</param>
		private void MatrixGenerated(SquareMatrix matr)
		{
			SetCalculationStatus("Matrix generated\nGenerating Vector");
			#region Create Vector

			var vect = NumericalData.Vector.Generate(_dimention, _avg);

			#endregion
			_sys = new SLAE(matr, vect);
			SetCalculationStatus("System generated\nCalculating Answer...");
			// The iteration limit is read from its text box here, once generation has finished,
			// not at the Solve click; the solve's token source replaces the generator's.
			_cancelSource = _solveMethod.AsyncSolve(_sys, _accur, false, GetMaximumIterations(),
				GotAnswer, GotException, Canceled);
		}

		#endregion

		#endregion

		#endregion

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// Cancels whichever stage is running and restores the ready layout directly.
			_cancelSource.Cancel();
			ToggleEnablenessParametersPanel();
		}
	}
}
