/*
 * Attribute for enums that takes a message but does not store it.
 */
using System;

namespace Garvelin.Components.Common
{
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public class IgnoreFlagsAttribute : Attribute
    {
        public IgnoreFlagsAttribute(string message)
        {
        }
    }
}
