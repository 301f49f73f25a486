using System;
using System.Windows.Controls;
using System.Windows;

namespace WPFSolution.UserControls
{
	public partial class ExpressionEvaluator : UserControl
	{
		public static readonly DependencyProperty ExpressionPrefixProperty =
			DependencyProperty.Register("ExpressionPrefix",
				typeof(String), typeof(ExpressionEvaluator));

		public static readonly DependencyProperty ExpressionProperty =
			DependencyProperty.Register("Expression",
				typeof(String), typeof(ExpressionEvaluator));

		private info.lundin.math.ExpressionParser _parser = new info.lundin.math.ExpressionParser();

		public String ExpressionPrefix
		{
			get { return (String)GetValue(ExpressionPrefixProperty); }
			set { SetValue(ExpressionPrefixProperty, value); }
		}

		public String Expression
		{
			get
			{
				return (String)GetValue(ExpressionProperty);
			}
			set
			{
				SetValue(ExpressionProperty, value);
			}
		}

		public String VariableName { get; set; }

		public ExpressionEvaluator()
		{
			InitializeComponent();
			this.mainPanel.DataContext = this;
		}

		/// <summary>
		/// Returns null on any parse or evaluation failure and shows the message below the
		/// expression. A success clears the message.
		/// </summary>
		public Double? Evaluate(double varValue)
		{
			try
			{
				// The variable is passed as a number; its value object is kept and updated, since the
				// parser caches parsed texts with the values they were parsed with. A null
				// VariableName makes the lookup throw, which the catch reports as an error.
				if (!_parser.Values.ContainsKey(VariableName)) _parser.Values.Add(VariableName, varValue);
				((info.lundin.math.DoubleValue)_parser.Values[VariableName]).Value = varValue;
				double result = _parser.Parse(this.expressionTextBox.Text);
				// NaN is turned into an error so callers get null and not a silently invalid
				// number.
				if (Double.IsNaN(result))
				{
					throw new Exception("Got NAN as a value!");
				}
				this.expressionParseErrorTextBox.Text = "";
				return result;
			}
			catch (Exception e)
			{
				this.expressionParseErrorTextBox.Text = e.Message;
				return null;
			}
		}
	}
}
