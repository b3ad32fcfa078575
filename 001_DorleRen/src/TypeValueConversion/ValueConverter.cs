/*
 * Converts a value to a target type. Null stays null, a Nullable<T> target becomes T, enum targets
 * are parsed from the value's trimmed text, and all other targets go through Convert.ChangeType.
 */
using System;

namespace TypeValueConversion
{
    internal partial class ValueConverter
    {
        /// <summary>
        /// For example, " Red " with an enum? target is unwrapped to the enum and parsed as "Red".
        /// Parsing is case-sensitive, and numeric text such as "2" is also accepted. For another
        /// example, "42" with an int? target gives 42 through Convert.ChangeType.
        /// </summary>
        public static object ConvertValue(object value, Type targetType)
        {
            if (value == null)
            {
                return null;
            }

            // Returns null for targets that are not Nullable<T>, and then targetType is kept as
            // given.
            Type underlyingType = Nullable.GetUnderlyingType(targetType);
            if (IsDifferentType(underlyingType, null))
            {
                targetType = underlyingType;
            }

            if (TypeFromHandle(typeof(Enum).TypeHandle).IsAssignableFrom(targetType))
            {
                return Enum.Parse(targetType, (string)TrimText(value.ToString()), false);
            }

            // Throws InvalidCastException if the value does not implement IConvertible.
            return ChangeValueType(value, targetType);
        }

        public ValueConverter()
        {
            InitializeBase();
        }

        internal static bool IsDifferentType(Type first, Type second)
        {
            return first != second;
        }

        internal static Type TypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        internal static object TrimText(object text)
        {
            return ((string)text).Trim();
        }

        internal static object ChangeValueType(object value, Type targetType)
        {
            return Convert.ChangeType(value, targetType);
        }

        internal static void InitializeBase()
        {
            Bootstrap.StartupHook.Touch();
        }
    }
}
