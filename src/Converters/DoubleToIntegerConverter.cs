/*
 * Binding converter that turns a boxed double into an int and turns the bound value back into a
 * double.
 */
using System;
using System.Windows.Data;

namespace WPFSolution.Converters
{
	public class DoubleToIntegerConverter: IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2; a value that is
			// not a boxed double throws on unboxing.
			return (int)(double)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return System.Convert.ToDouble(value, culture);
		}

		#endregion
	}
}
