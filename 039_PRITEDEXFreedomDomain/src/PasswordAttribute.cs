/*
 * A marker attribute with no data, placed at most once on a property or field.
 */
using System;

namespace PRITEDEX.Freedom.Domain
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class PasswordAttribute : Attribute
    {
    }
}
