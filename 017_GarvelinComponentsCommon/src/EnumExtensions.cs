/*
 * Reads attributes placed on enum members, looking up the member by the name that ToString
 * returns.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Garvelin.Components.Common
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Requires a value that matches exactly one named member; a combined flags value or an
        /// undefined number gives no member to index.
        /// </summary>
        public static bool HasAttributeOfType<TAttribute>(this Enum enumVal)
            where TAttribute : Attribute
        {
            // ReSharper disable PossibleNullReferenceException
            return enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(TAttribute), false).Length > 0;
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Returns the first DescriptionAttribute text, or the member name when there is none, e.g.
        /// a member without the attribute returns its own name.
        /// </summary>
        public static string GetEnumDescription(this Enum enumValue)
        {
            // ReSharper disable PossibleNullReferenceException
            var attributes = (DescriptionAttribute[])enumValue.GetType().GetField(enumValue.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // ReSharper restore PossibleNullReferenceException

            return attributes != null && attributes.Length > 0 ? attributes[0].Description : enumValue.ToString();
        }
    }
}
