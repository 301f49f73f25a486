/*
 * A WPF user control that turns the typed expression, together with the interval, point count and
 * order properties, into ExpressionContainer objects. It keeps each valid container in a history
 * list box and reports results to its host. Pressing Return or the build button runs
 * OperateExpression, which picks or builds a container. Historiate then records or reselects it,
 * and LoadExpressionInfo shows its settings and makes it current. The _history dictionary and the
 * list items share one key, the container's hash code as a string, which is how double-clicks,
 * marking and lookups find each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NumericalData.Interpolation.Data;

namespace WPFSolution.UserControls
{
    /// <summary>
    /// Interaction logic for FunctionEvaluator.xaml
    /// </summary>
    public partial class FunctionEvaluator
    {
        #region delegates

        /// <summary>
        /// Used to notify that some expression has been evaluated
        /// </summary>
        /// <param name="container">evaluated expression</param>
        public delegate void ExpressionEvaluatedDelegate(ExpressionContainer container);

        /// <summary>
        /// Used to notify that someone from archive selected expression
        /// that is different from last 
        /// </summary>
        /// <param name="updated">updated container</param>
        public delegate void HistoryElementUpdatedGelegate(ExpressionContainer updated);

        /// <summary>
        /// Triggered when expression is evaluated
        /// </summary>
        public event ExpressionEvaluatedDelegate ExpressionEvaluated;

        /// <summary>
        /// Triggered when element from exoression set is reoperated
        /// </summary>
        public event HistoryElementUpdatedGelegate HistoryUpdated;

        #endregion

        /// <summary>
        /// Default contructor initialized components etc
        /// <see cref="System.Windows.Controls.UserControl"/>
        /// </summary>
        public FunctionEvaluator()
        {
            InitializeComponent();
        }

        #region dependency properties

        /// <summary>
        /// Each of these five properties defaults to 0, 0.0 or null. The interval, point count and
        /// order are read only when a new container is built from typed text.
        /// </summary>
        public static readonly DependencyProperty IntervalStartProperty =
            DependencyProperty.Register("IntervalStart", typeof (double), typeof (FunctionEvaluator),
                                        new PropertyMetadata(0.0));

        public static readonly DependencyProperty IntervalStopProperty =
            DependencyProperty.Register("IntervalStop", typeof (double), typeof (FunctionEvaluator),
                                        new PropertyMetadata(0.0));

        public static readonly DependencyProperty PointsNumberProperty =
            DependencyProperty.Register("PointsNumber", typeof (int), typeof (FunctionEvaluator),
                                        new PropertyMetadata(0));

        public static readonly DependencyProperty CurrentExpressionProperty =
            DependencyProperty.Register("CurrentExpression", typeof (ExpressionContainer), typeof (FunctionEvaluator),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty InterpolationOrderProperty =
            DependencyProperty.Register("InterpolationOrder", typeof (int), typeof (FunctionEvaluator),
                                        new PropertyMetadata(0));

        /// <summary>
        /// Start value of interval in which function should be computed  
        /// </summary>
        public double IntervalStart
        {
            get { return (double) GetValue(IntervalStartProperty); }
            set { SetValue(IntervalStartProperty, value); }
        }

        /// <summary>
        /// Top bound of interval in which function should be computed
        /// </summary>
        public double IntervalStop
        {
            get { return (double) GetValue(IntervalStopProperty); }
            set { SetValue(IntervalStopProperty, value); }
        }

        /// <summary>
        /// Number of points saved on function grid  
        /// </summary>
        public int PointsNumber
        {
            get { return (int) GetValue(PointsNumberProperty); }
            set { SetValue(PointsNumberProperty, value); }
        }

        /// <summary>
        /// Only this control sets it, through Historiate and LoadExpressionInfo. It stays null
        /// until the first valid expression is handled, which BuildGraphButton_Click checks before
        /// raising ExpressionEvaluated.
        /// </summary>
        public ExpressionContainer CurrentExpression
        {
            get { return (ExpressionContainer) GetValue(CurrentExpressionProperty); }
            private set { SetValue(CurrentExpressionProperty, value); }
        }

        /// <summary>
        /// Order of interpolation method
        /// </summary>
        public int InterpolationOrder
        {
            get { return (int) GetValue(InterpolationOrderProperty); }
            set { SetValue(InterpolationOrderProperty, value); }
        }

        #endregion

        #region History

        /// <summary>
        /// Maps the string form of a container's hash code to that container, and the same string
        /// is stored in the Tag of its list item. Entries are only ever added here.
        /// </summary>
        private Dictionary<string, ExpressionContainer> _history = new Dictionary<string, ExpressionContainer>();


        /// <summary>
        /// Invalid containers are ignored entirely. Otherwise the current item is unbolded first. A
        /// container whose key is unknown gets a new bold list item. A known key instead bolds the
        /// stored container's item, makes the stored instance current rather than exp, and raises
        /// HistoryUpdated with it.
        /// </summary>
        private void Historiate(ExpressionContainer exp)
        {
            if (!exp.IsValid) return;
            var cachedExpression = FindInHistory(exp.GetHashCode().ToString());
            UnmarkPreviousExpression(CurrentExpression); // there was something, so we want to unmark it
            if (cachedExpression == null)
            {
                CreateNewHistoryItem(exp);
                CurrentExpression = exp;
            }
            else
            {
                MarkExpression(cachedExpression);
                CurrentExpression = cachedExpression;
                if (HistoryUpdated != null)
                    HistoryUpdated(cachedExpression);
            }
        }

        /// <summary>
        /// Scans the dictionary entries one by one and returns null when no entry has the key.
        /// </summary>
        private ExpressionContainer FindInHistory(string key)
        {
            return (from container in _history
                    where container.Key == key
                    select container.Value).FirstOrDefault();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so this runs only after
        /// FindInHistory returned null for the same key. The item starts bold because it becomes
        /// the current expression, and its Tag carries the key back to the double-click handler.
        /// Example label: "sin(x) from: 0, to: 1, points: 10, order:3".
        /// </summary>
        private void CreateNewHistoryItem(ExpressionContainer exp)
        {
            string key = exp.GetHashCode().ToString();

            _history.Add(key, exp);
            var item = new ListBoxItem
                           {
                               Content =
                                   String.Format("{0} from: {1}, to: {2}, points: {3}, order:{4}",
                                                 exp.Expression,
                                                 exp.IntervalStart,
                                                 exp.IntervalStop,
                                                 exp.Grid.Count,
                                                 exp.MethodOrder),
                               Tag = key,
                               FontWeight = FontWeights.Bold
                           };
            item.MouseDoubleClick += historyItem_MouseDoubleClick;
            historyContainer.Items.Add(item);
        }

        #endregion

        #region Evaluate expression

        /// <summary>
        /// The Tag key is set only in CreateNewHistoryItem next to the dictionary entry, so the
        /// lookup finds the stored container. Historiate then treats it as a known entry, bolds it
        /// and raises HistoryUpdated. LoadExpressionInfo puts its text and settings back into the
        /// boxes.
        /// </summary>
        private void historyItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (ListBoxItem) sender;
            var container = FindInHistory(item.Tag.ToString());
            Historiate(container);
            LoadExpressionInfo(container);
        }


        /// <summary>
        /// Only Return triggers evaluation, and other keys reach the text box unchanged.
        /// </summary>
        private void expressionTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                OperateExpression();
        }

        private void OperateExpression()
        {
            ExpressionContainer expression;
            // A grid loaded from file stays current while the text box shows its name. Otherwise
            // the text is first built with the current interval, points and order; only if that is
            // invalid does a history entry with the same text stand in.
            // TryCreateExpressionFromText always assigns the out value, so the ref call never sees
            // null.
            if (CurrentExpression != null && CurrentExpression.LoadedFromFile &&
                CurrentExpression.Expression == expressionTextBox.Text)
                expression = CurrentExpression;
            else if (!TryCreateExpressionFromText(out expression))
                if (!TryLoadFromTextBox(ref expression))
                {
                    // error
                    resultTextBox.FontWeight = FontWeights.UltraBold;
                    // Reaching this point means no history entry matched the text. So expression
                    // is still the invalid container just built, and its Status explains the
                    // failure in bold.
                    resultTextBox.Text = String.Format("Expression: {0}\nStatus: {1}", expression.Expression,
                                                       expression.Status);
                    return;
                }
            Historiate(expression);
            LoadExpressionInfo(expression);
        }

        /// <summary>
        /// Returns true on the first history entry whose text equals the text box. Since only valid
        /// containers enter _history, such a match is valid, and its stored interval, points and
        /// order win over the current property values. With no match the container passed in is
        /// left unchanged and its own validity decides.
        /// </summary>
        private bool TryLoadFromTextBox(ref ExpressionContainer expression)
        {
            foreach (var exp in _history)
                if (exp.Value.Expression == expressionTextBox.Text)
                {
                    expression = exp.Value;
                    return expression.IsValid;
                }
            return expression.IsValid;
        }

        /// <summary>
        /// The variable name is fixed to "x". A new container is built on every call, even when the
        /// same text already sits in history.
        /// </summary>
        private bool TryCreateExpressionFromText(out ExpressionContainer exp)
        {
            exp = new ExpressionContainer
                      (
                      expressionTextBox.Text, "x",
                      IntervalStart, IntervalStop,
                      PointsNumber, InterpolationOrder
                      );
            return exp.IsValid;
        }

        /// <summary>
        /// Public entry for an already computed grid. The interval bounds are the first and last
        /// grid X values, so the grid needs at least one point, and the variable name is passed as
        /// "none". When the container is invalid, nothing in the view or history changes and false
        /// is returned.
        /// </summary>
        public bool TryLoadExpressionFromGrid(EquidistantPointsGrid grid, string text, int methodOrder)
        {
            double from = grid.Values[0].X;
            double to = grid.Values[grid.Count - 1].X;

            var exp = new ExpressionContainer(text, "none", from, to, grid, methodOrder) { LoadedFromFile = true };

            if (exp.IsValid)
            {
                Historiate(exp);
                LoadExpressionInfo(exp);
                // LoadExpressionInfo has just put the grid's name into the text box, so this pass
                // keeps the loaded grid current and refills the settings from it.
                OperateExpression();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the container's text and settings into the two boxes and makes it current. It
        /// does not touch history or list-item marks, so callers run Historiate first.
        /// </summary>
        private void LoadExpressionInfo(ExpressionContainer exp)
        {
            resultTextBox.FontWeight = FontWeights.Normal;
            expressionTextBox.Text = exp.Expression;
            resultTextBox.Text = String.Format("Current Expression {0}\nInterval start: {1}\nInterval stop: {2}\n" +
                                               "Number Of Points: {3}\nMethod Order: {4}",
                                               exp.Expression, exp.IntervalStart, exp.IntervalStop, exp.Grid.Count, exp.MethodOrder);
            CurrentExpression = exp;
        }

        #endregion

        #region Markers

        /// <summary>
        /// Looks up the list item by the container's key and skips a null container or one that has
        /// no item. This is the step that keeps a single item bold.
        /// </summary>
        private void UnmarkPreviousExpression(ExpressionContainer prev)
        {
            if (prev == null) return;
            var item = FindItemInHistoryBox(prev.GetHashCode().ToString());
            if (item == null)
                return;
            item.FontWeight = FontWeights.Normal;
        }

        /// <summary>
        /// Called only for a stored container chosen again, since new items are already created
        /// bold. A null container or a key with no list item is skipped.
        /// </summary>
        private void MarkExpression(ExpressionContainer exp)
        {
            if (exp == null) return;
            var item = FindItemInHistoryBox(exp.GetHashCode().ToString());
            if (item == null)
                return;
            item.FontWeight = FontWeights.Bold;
        }

        #endregion

        #region BuildGraph Button

        /// <summary>
        /// If evaluation fails, CurrentExpression keeps its previous value, and that earlier
        /// container is what the event passes. The event is raised only once some expression has
        /// been current and a handler is attached.
        /// </summary>
        private void BuildGraphButton_Click(object sender, RoutedEventArgs e)
        {
            OperateExpression();
            if (CurrentExpression != null && ExpressionEvaluated != null)
                ExpressionEvaluated(CurrentExpression);
        }

        #endregion

        /// <summary>
        /// Searches the list items in order by Tag and returns null when no item carries the key.
        /// </summary>
        private ListBoxItem FindItemInHistoryBox(string key)
        {
            foreach (ListBoxItem item in historyContainer.Items)
            {
                if (item.Tag.ToString() == key)
                    return item;
            }
            return null;
        }
    }
}
