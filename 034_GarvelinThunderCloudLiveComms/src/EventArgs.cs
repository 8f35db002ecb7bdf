/*
 * Generic event argument that carries one value of type T, fixed at construction.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms
{
    public class EventArgs<T> : EventArgs
    {
        public T Value { get; private set; }

        public EventArgs(T value)
        {
            Value = value;
        }
    }
}
