namespace WPFSolution.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// A Wpf Charting Axis Label Converter class provides to draw axis labels
    /// only with the values being the integers. (Labels of 1, 2, 3 and so on).
    /// </summary>
	class NumericAxisLabelConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Round-trips through the value's string form, so the parse follows the current
			// culture.
			var number = double.Parse(value.ToString());
			// A remainder of zero marks a whole number; 2.5 gets an empty label and 3.0 is
			// labelled 3.
			if ((number % 1) != 0)
			{
				return string.Empty;
			}
			return number;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}

    internal class NumberOfPointsToOrderRangeConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses as int, so a non-integer input throws instead of reaching the remainder
            // check.
            var number = int.Parse(value.ToString());
            // Any int modulo 1 is 0, so this branch is never taken.
            if ((number % 1) > 0)
            {
                return string.Empty;
            }
            return number;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
