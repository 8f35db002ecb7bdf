/*
 * Tags a property or field with an integer position, at most once per member; the value is read
 * back through Order.
 */
using System;

namespace PRITEDEX.Freedom.Domain
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple=false)]
    public class OrderAttribute : Attribute
    {
        public OrderAttribute(int order)
        {
            this.Order = order;
        }
        public int Order { get; private set; }
    }
}
