/*
 * Reads attributes from the field that declares an enum value, using reflection on the value's
 * name.
 */
using System;
using System.ComponentModel;

namespace Garvelin.Components.Common.Extensions
{
    public static class EnumExtensions
    {
        public static bool HasAttributeOfType<TAttribute>(this Enum enumVal) where TAttribute : Attribute
        {
            // Finds the member by its ToString() name, so the value must match a single named
            // member for the lookup to find one.
            return enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(TAttribute), false).Length > 0;
        }

        public static string GetEnumDescription(this Enum enumValue)
        {
            var descriptions = (DescriptionAttribute[])enumValue.GetType()
                .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Without a DescriptionAttribute, the member name itself is returned.
            return descriptions == null || descriptions.Length == 0 ? enumValue.ToString() : descriptions[0].Description;
        }
    }
}
