/*
 * Event arguments carrying a single value fixed at construction.
 */
using System;

namespace Garvelin.Common
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
