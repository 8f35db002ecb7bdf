/*
 * Marks fields or properties as excluded for a DeviceType condition; the subclass lets a class
 * name an option and a condition, several times over.
 */
using System;

namespace Garvelin.Components.Common
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ExcludeOptionAttribute : Attribute
    {
        /// <summary>
        /// With no argument the condition is DeviceType.Any.
        /// </summary>
        public ExcludeOptionAttribute()
                : this(DeviceType.Any)
        {
        }

        public ExcludeOptionAttribute(DeviceType deviceType)
        {
            Condition = deviceType;
        }

        /// <summary>
        /// The flag is ignored and Condition keeps its default value.
        /// </summary>
        [Obsolete]
        public ExcludeOptionAttribute(bool b)
        {
        }

        [Obsolete]
        public bool Exclude
        {
            // Always true whatever the constructor was given.
            get { return true; }
        }

        public DeviceType Condition { get; set; }
    }


    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class OverrideExcludeOptionAttribute : ExcludeOptionAttribute
    {
        public OverrideExcludeOptionAttribute(string option, DeviceType condition)
                : base(condition)
        {
            Option = option;
        }

        public string Option { get; set; }
    }
}
