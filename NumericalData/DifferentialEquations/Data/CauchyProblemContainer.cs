using System;
using System.Collections.Generic;
using System.Globalization;
using info.lundin.math;

namespace NumericalData.DifferentialEquations.Data
{
    /// <summary>
    /// A Cauchy problem y' = f(t, y), y(From) = start values, on the interval [From, To]. Each
    /// right-hand side is an expression in t and y1 … yn, where yi is the solution of equation i.
    /// The system is checked when it is built: SystemIsValid and StateMessage tell the outcome.
    /// </summary>
    public class CauchyProblemContainer
    {
        private const string TimeVariableName = "t";

        /// <summary>
        /// Parses every right-hand side; the values below belong to its variables, so setting
        /// them changes what the next Parse of any expression sees.
        /// </summary>
        private readonly ExpressionParser _parser = new ExpressionParser();

        private readonly DoubleValue _time;

        private readonly DoubleValue[] _solution;

        public CauchyProblemContainer(List<string> rightParts, List<double> startValues, double timeIntervalStart, double timeIntervalStop)
        {
            Expressions = rightParts;
            StartValues = startValues;
            TimeIntervalStart = timeIntervalStart;
            TimeIntervalStop = timeIntervalStop;

            _parser.Values.Add(TimeVariableName, 0.0);
            _time = (DoubleValue)_parser.Values[TimeVariableName];
            _solution = new DoubleValue[Dimensionality];
            for (int i = 0; i < Dimensionality; i++)
            {
                _parser.Values.Add(VariableName(i), 0.0);
                _solution[i] = (DoubleValue)_parser.Values[VariableName(i)];
            }

            StateMessage = Validate();
            SystemIsValid = StateMessage == null;
            if (SystemIsValid)
            {
                StateMessage = "The system is valid.";
            }
        }

        #region Properties

        /// <summary>
        /// The right-hand sides, equation i being yi' = Expressions[i - 1].
        /// </summary>
        public List<string> Expressions { get; private set; }

        /// <summary>
        /// The values of y1 … yn at TimeIntervalStart.
        /// </summary>
        internal List<double> StartValues { get; private set; }

        public double TimeIntervalStart { get; private set; }

        public double TimeIntervalStop { get; private set; }

        public int Dimensionality
        {
            get { return Expressions.Count; }
        }

        /// <summary>
        /// Whether the system is to be solved with an adaptive step.
        /// </summary>
        public bool IsAdaptive { get; set; }

        public bool SystemIsValid { get; private set; }

        /// <summary>
        /// Why the system is not valid, naming the equation at fault when there is one.
        /// </summary>
        public string StateMessage { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The name of the solution of the equation with the given zero-based index: y1, y2, …
        /// </summary>
        internal static string VariableName(int index)
        {
            return "y" + (index + 1);
        }

        /// <summary>
        /// The right-hand sides f(t, y), one value per equation. Not thread-safe: the values are
        /// passed to the expressions through the shared parser.
        /// </summary>
        internal double[] Evaluate(double t, double[] y)
        {
            SetVariables(t, y);
            double[] derivatives = new double[Dimensionality];
            for (int i = 0; i < Dimensionality; i++)
            {
                derivatives[i] = _parser.Parse(Expressions[i]);
            }
            return derivatives;
        }

        private void SetVariables(double t, IList<double> y)
        {
            _time.Value = t;
            for (int i = 0; i < Dimensionality; i++)
            {
                _solution[i].Value = y[i];
            }
        }

        /// <summary>
        /// Returns what is wrong with the system, or null when it can be solved: every equation
        /// must give a finite value at the start point.
        /// </summary>
        private string Validate()
        {
            if (Expressions.Count != StartValues.Count)
            {
                return String.Format("The system has {0} equations but {1} start values.", Expressions.Count, StartValues.Count);
            }
            // Written as "not greater" so that a NaN end is refused too.
            if (!(TimeIntervalStop > TimeIntervalStart))
            {
                return String.Format("The interval from {0} to {1} is empty or reversed.", TimeIntervalStart, TimeIntervalStop);
            }
            SetVariables(TimeIntervalStart, StartValues);
            for (int i = 0; i < Dimensionality; i++)
            {
                string equation = VariableName(i) + "'";
                if (String.IsNullOrWhiteSpace(Expressions[i]))
                {
                    return String.Format("Equation {0} is empty.", equation);
                }
                string reason = EvaluationFailure(Expressions[i]);
                if (reason != null)
                {
                    return String.Format("Equation {0} = {1} can't be evaluated at t = {2}: {3}", equation, Expressions[i], TimeIntervalStart, reason);
                }
            }
            return null;
        }

        /// <summary>
        /// Evaluates the expression with the variables as they are set, and returns why that
        /// gives no finite value, or null when it does.
        /// </summary>
        private string EvaluationFailure(string expression)
        {
            try
            {
                double value = _parser.Parse(expression);
                // NaN and Infinity are spelled the same in every culture.
                return Double.IsFinite(value) ? null : "it gives " + value.ToString(CultureInfo.InvariantCulture);
            }
            catch (ParserException e)
            {
                return e.Message;
            }
        }

        #endregion
    }
}
