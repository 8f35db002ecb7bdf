/*
 * Wraps one named enum member as a display name plus its integer value, so it can be used wherever
 * an IKeyValuePair is expected. The two static factories build a wrapper either from a reflected
 * enum field or from an enum value. Each returns null when its input is not a defined member, and
 * names the wrapper as the enum type name and the member joined by a dot. Equality compares only
 * the integer value, so a wrapper also equals a plain int with that value.
 */
using System;
using System.Reflection;

using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace PRITEDEX.Freedom.Domain
{
    public class EnumFieldWrapper : IKeyValuePair
    {
    #region Variables (3)

        private readonly string _name;
        private readonly int _value;
        private readonly bool _excludeForUsers;
    #endregion Variables

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return string.Format("Name: {0}, Value: {1}", _name, _value);
        }

    #region Constructors (1)

        public EnumFieldWrapper(string name, int value, bool excludeForUsers)
        {
            _excludeForUsers = excludeForUsers;
            _value = value;
            _name = name;
        }

    #endregion Constructors

    #region Properties (5)

        [NotNull]
        public string Name { get { return _name; } }
        /// <summary>
        /// Key and the IKeyValuePair value expose the display name and the boxed integer, e.g.
        /// "Color.Red" and 2.
        /// </summary>
        public string Key { get { return Name; } }
        object IKeyValuePair.Value { get { return Value; } }
        public int Value { get { return _value; } }
        public bool ExcludeForUsers { get { return _excludeForUsers; } }
    #endregion Properties

    #region Methods (4)

        [CanBeNull]
        internal static EnumFieldWrapper GenerateFieldWrapper([NotNull] Type enumType, [NotNull] FieldInfo fieldInfo)
        {
            // Enum types carry a special-name instance field that holds the underlying value; the
            // IsSpecialName check drops it, so only declared members produce wrappers.
            if (fieldInfo.IsSpecialName || !Enum.IsDefined(enumType, fieldInfo.Name))
            {
                return null;
            }

            // The exclude flag comes from looking up ExcludeOptionAttribute on the field, with
            // inherited attributes included.
            return new EnumFieldWrapper(string.Format("{0}.{1}", enumType.Name, fieldInfo.Name), (int)Enum.Parse(enumType, fieldInfo.Name), fieldInfo.GetCustomAttributes(typeof(ExcludeOptionAttribute), true).First() != null);
        }

        [CanBeNull]
        internal static EnumFieldWrapper GenerateFieldWrapper([NotNull] Type enumType, [NotNull] object value)
        {
            if (!Enum.IsDefined(enumType, value))
            {
                return null;
            }

            var convertedValue = Convert.ChangeType(value, enumType, System.Globalization.CultureInfo.CurrentCulture);
            // The name uses the value's own text, so an enum value gives "Color.Red" while a boxed
            // int 2 gives "Color.2"; wrappers from this path never exclude users.
            return new EnumFieldWrapper(string.Format("{0}.{1}", enumType.Name, value), (int)convertedValue, false);
        }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var other = obj as EnumFieldWrapper;
            if (other != null && other._value == _value) return true;
            try
            {
                // Reached when obj is not a wrapper with the same value: an int is compared
                // directly, a wrapper with another value gives false, and any other type fails the
                // cast and lands in the catch, which returns false.
                return obj is int ? ((int)obj) == _value : ((EnumFieldWrapper)obj).Value == _value;

            }
            catch { return false; }
        }
    #endregion Methods
    }
}
