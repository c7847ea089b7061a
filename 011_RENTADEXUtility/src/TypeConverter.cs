using System;
using System.ComponentModel;

namespace RENTADEX.Utility
{
    /// <summary>
    /// Turns a configuration string into a value of the given type with the type's own converter,
    /// so colours ("Red", "#FF0000", "255, 0, 0"), enum names, numbers and booleans all parse.
    /// </summary>
    public static class TypeConverter
    {
        public static object ParseAndConvert(string value, Type type)
        {
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }
    }
}
