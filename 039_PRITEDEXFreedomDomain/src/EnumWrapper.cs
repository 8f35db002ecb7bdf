using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// This Type is used to wrap Enum Types to provide additional functionality for purposes of UI interaction.  Not to be used outside of UI - purely help functions.  Base Type Functionality is not wrapped.
    /// </summary>
    public class EnumWrapper : List<EnumFieldWrapper>
    {
        private Type _wrappedEnumType;
        private bool _excludeNonUserOptions;

        private EnumWrapper() { }

        /// <summary>
        /// This Type is used to wrap Enum Types to provide additional functionality for purposes of UI interaction.  Not to be used outside of UI - purely help functions.  Base Type Functionality is not wrapped.
        /// </summary>
        /// <param name="wrappedEnumType">The EnumType to be wrapped</param>
        public EnumWrapper([NotNull]Type wrappedEnumType, bool excludeNonUserOptions)
        {
            _excludeNonUserOptions = excludeNonUserOptions;
            _wrappedEnumType = wrappedEnumType;

            // The check runs after the fields are stored, so a failed call still throws before
            // anything is added.
            if (!wrappedEnumType.IsEnum)
            {
                throw new ArgumentException("'wrappedEnumType' is not an Enum");
            }
            // GetFields also returns the enum's value__ field; a null result from
            // GenerateFieldWrapper skips entries that give no wrapper.
            foreach (FieldInfo fieldInfo in wrappedEnumType.GetFields())
            {
                EnumFieldWrapper efw = EnumFieldWrapper.GenerateFieldWrapper(wrappedEnumType, fieldInfo);
                if (efw != null)
                {
                    // excludeNonUserOptions drops fields marked ExcludeForUsers.
                    if (!excludeNonUserOptions || (!efw.ExcludeForUsers)) Add(efw);
                }
            }
        }

        /// <summary>
        /// Rebuilds from the enum type rather than copying the list, so items added to the source
        /// are not carried over.
        /// </summary>
        public EnumWrapper(EnumWrapper enumWrapper) : this(enumWrapper._wrappedEnumType, enumWrapper._excludeNonUserOptions) { }

        /// <summary>
        /// The Enum options listed in field order as a list of IKeyValuePairs with Enum string value as a key and the Enum value as the value.
        /// </summary>
        public IEnumerable<IKeyValuePair> AsKeyPairList
        {
            get
            {
                List<IKeyValuePair> list = new List<IKeyValuePair>();
                list.AddRange(this);
                return list;
            }
        }

        public Type EnumType { get { return _wrappedEnumType; } }

        [NotNull]
        public static EnumWrapper FromCollection<T>([NotNull]IEnumerable<T> items)
        {
            Type type = typeof(T);

            // EnumType stays null for a wrapper built this way.
            EnumWrapper wrapper = new EnumWrapper();

            foreach (T item in items)
            {
                EnumFieldWrapper efw = EnumFieldWrapper.GenerateFieldWrapper(type, item);
                // Duplicate items are skipped using EnumFieldWrapper's equality.
                if (efw != null && !wrapper.Contains(efw))
                {
                    wrapper.Add(efw);
                }
            }
            return wrapper;
        }
    }
}
