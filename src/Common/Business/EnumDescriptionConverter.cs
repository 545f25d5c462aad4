/*
 * WPF value converter that shows an enum value as the text EnumHelper.GetDescription returns for
 * it. Converting back always yields an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;//for dekstop applications only

namespace EtiqPro.Common.Business
{
    public sealed class EnumDescriptionConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return EnumHelper.GetDescription((Enum)value);
            }
            catch (Exception)
            {
                // Any failure, such as a value that is not an Enum, shows as empty text instead of
                // breaking the binding.
                return string.Empty;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }

        #endregion
    }
}
