/*
 * Maps a boolean flag to element visibility for bindings, and back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WPFSolution.Converters
{
	/// <summary>
	/// Interaction logic for BusyStatusToVisibilityConverter.cs
	/// </summary>
	class BusyStatusToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// False yields Collapsed, so the element takes no layout space.
			return (bool)value ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Both Hidden and Collapsed convert back to false.
			return (Visibility)value == Visibility.Visible;
		}
	}
}
