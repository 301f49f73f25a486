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
				double value;
				// TryParse uses the current culture, so "1.5" may fail where the comma is the
				// decimal separator.
				// Both bounds are inclusive. A parse failure or a value outside them writes
				// errorValue back into the box, so the user sees what was used.
				if (!double.TryParse(source.Text, out value) || value > maxValue || value < minValue)
				{
					source.Text = errorValue.ToString();
					return errorValue;
				}
				else
				{
					return value;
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
				int value;
				if (!int.TryParse(source.Text, out value) || value > maxValue || value < minValue)
				{
					source.Text = errorValue.ToString();
					return errorValue;
				}
				else
				{
					return value;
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
