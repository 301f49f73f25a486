using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Collections;
using System.Windows;

namespace WPFSolution.CommonOperations
{
	public class GUIManipulator
	{
		/// <summary>
		/// Возвращает double число в указанном текстбоксе, 
		/// если значение не является числом двойной точноости 
		/// или значение выходит за идикаторы maxValue и minValue, 
		/// то меняет значение на errorValue
		/// </summary>
		public static double GetDoubleValue(TextBox source, double errorValue, double maxValue, double minValue)
		{
			if (source != null)
			{
				double d;
				// TryParse uses the current culture, so "1.5" may fail where the comma is the
				// decimal separator.
				bool b = double.TryParse(source.Text, out d);
				// Both bounds are inclusive. A parse failure or a value outside them writes
				// errorValue back into the box, so the user sees what was used.
				if (b == false || d > maxValue || d < minValue)
				{
					source.Text = errorValue.ToString();
					return errorValue;
				}
				else
				{
					return d;
				}
			}
			else
			{
				// A null box yields errorValue without any side effect.
				return errorValue;
			}
		}

		/// <summary>
		/// Возвращает int число в указанном текстбоксе, 
		/// если значение не является целым числом 
		/// или значение выходит за идикаторы maxValue и minValue, 
		/// то меняет значение на errorValue
		/// </summary>
		public static int GetIntValue(TextBox source, int errorValue, int maxValue, int minValue)
		{
			if (source != null)
			{
				int d;
				bool b = int.TryParse(source.Text, out d);
				if (b == false || d > maxValue || d < minValue)
				{
					source.Text = errorValue.ToString();
					return errorValue;
				}
				else
				{
					return d;
				}
			}
			else
			{
				return errorValue;
			}
		}

		/// <summary>
		/// Every item in points must expose X and Y properties, since the series binds to those
		/// names.
		/// </summary>
		public static void AddLineToGraph(Chart chart, IEnumerable points, String legend, Style pointStyle)
		{
			LineSeries line = new LineSeries()
			{
				ItemsSource = points,
				DependentValuePath = "Y",
				IndependentValuePath = "X",
				Title = legend,
				DataPointStyle = pointStyle
			};
			chart.Series.Add(line);
		}
	}
}
