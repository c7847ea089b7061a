using System.Reflection;

namespace RENTADEX.Utility
{
    /// <summary>
    /// Sets properties named in configuration files.
    /// </summary>
    public static class ReflectionHelper
    {
        public static void SetPropertyFromValue(object target, string propertyName, object value)
        {
            target.GetType().GetProperty(propertyName).SetValue(target, value, null);
        }

        /// <summary>
        /// The text is converted to the property's type first, as TypeConverter.ParseAndConvert does.
        /// </summary>
        public static void SetPropertyFromStringValue(object target, PropertyInfo property, string value)
        {
            property.SetValue(target, TypeConverter.ParseAndConvert(value, property.PropertyType), null);
        }
    }
}
