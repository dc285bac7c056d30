/*
 * Reads the DescriptionAttribute text of an enum member, or returns an empty string when the
 * member has none.
 */
namespace Common.Extensions
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    public static class EnumExtensions
    {
        /// <summary>
        /// Extension method to get a description from an enum
        /// </summary>
        public static string GetDescription(this Enum e)
        {
            // The field is found by the value's ToString name, so the value must match a single
            // declared member.
            if (Attribute.GetCustomAttribute(e.GetType().GetField(e.ToString()), typeof(DescriptionAttribute)) is DescriptionAttribute descriptionAttribute)
            {
                return descriptionAttribute.Description;
            }

            return string.Empty;
        }
    }
}
