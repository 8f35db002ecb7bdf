/*
 * Defines a marker attribute that carries no data and may decorate only properties.
 */
using System;

namespace Garvelin.Components.Common
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DeveloperSettingAttribute : Attribute
    {
        public DeveloperSettingAttribute()
        {
        }
    }
}
