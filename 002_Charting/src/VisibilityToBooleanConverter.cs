/*
 * Maps Visibility to bool and back for bindings. Visible becomes true, and Collapsed or Hidden
 * become false. Going back, true becomes Visible and false becomes Collapsed, so Hidden does not
 * survive a round trip.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Pelvira.Charting
{
	public class VisibilityToBooleanConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			switch((Visibility)value)
			{
				case Visibility.Collapsed:
					return false;
				case Visibility.Hidden:
					return false;
				case Visibility.Visible:
					return true;
			}
			// Reached only for values outside the three named members, which count as visible.
			return true;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if((bool) value)
				return Visibility.Visible;
			else
				return Visibility.Collapsed;
		}

		#endregion
	}
}
