// Stand-in for nopCommerce 4.60 (Nop.Core): common helper.
using System.ComponentModel;
using System.Globalization;

namespace Nop.Core
{
    /// <summary>
    /// Represents a common helper
    /// </summary>
    public partial class CommonHelper
    {
        #region Methods

        /// <summary>
        /// Converts a value to a destination type (through type converters, with the invariant culture)
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="destinationType">The type to convert the value to</param>
        public static object To(object value, Type destinationType)
        {
            if (value == null)
                return null;

            var culture = CultureInfo.InvariantCulture;
            var sourceType = value.GetType();

            var destinationConverter = TypeDescriptor.GetConverter(destinationType);
            if (destinationConverter.CanConvertFrom(value.GetType()))
                return destinationConverter.ConvertFrom(null, culture, value);

            var sourceConverter = TypeDescriptor.GetConverter(sourceType);
            if (sourceConverter.CanConvertTo(destinationType))
                return sourceConverter.ConvertTo(null, culture, value, destinationType);

            if (destinationType.IsEnum && value is int intValue)
                return Enum.ToObject(destinationType, intValue);

            if (!destinationType.IsInstanceOfType(value))
                return Convert.ChangeType(value, destinationType, culture);

            return value;
        }

        /// <summary>
        /// Converts a value to a destination type
        /// </summary>
        /// <typeparam name="T">The type to convert the value to</typeparam>
        /// <param name="value">The value to convert</param>
        public static T To<T>(object value)
        {
            return (T)To(value, typeof(T));
        }

        #endregion
    }
}
