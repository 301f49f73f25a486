/*
 * Equation row control that exposes LeftPart and Expression as dependency properties and gives
 * direct access to its right-hand text box.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace WPFSolution.UserControls
{
	public partial class ODESystemEquation : UserControl
	{
		public static readonly DependencyProperty ExpressionProperty = 
			DependencyProperty.Register("Expression", 
				typeof(String), typeof(ODESystemEquation));

		public static readonly DependencyProperty LeftPartProperty =
			DependencyProperty.Register("LeftPart",
				typeof(String), typeof(ODESystemEquation));

		public String Expression
		{
			get { return (String)GetValue(ExpressionProperty); }
			set { SetValue(ExpressionProperty, value); }
		}

		public String LeftPart
		{
			get { return (String)GetValue(LeftPartProperty); }
			set { SetValue(LeftPartProperty, value); }
		}

		public TextBox ExpressionTextBox
		{
			get
			{
				return this.rigthPart;
			}
		}

		public ODESystemEquation()
		{
			this.InitializeComponent();
			// The DataContext is set after InitializeComponent so that the XAML bindings inside
			// container resolve against this control's own properties.
			this.container.DataContext = this;
		}
	}

}
