/*
 * An 8-byte pair marking a span, with Start at offset 0 and Length at offset 4. End is exclusive,
 * so Start 10 with Length 5 gives End 15.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace Garvelin.Vector.Domain
{
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct ResourceIndex
    {
        [FieldOffset(0)] public readonly int Start;
        [FieldOffset(4)] public readonly int Length;

        public ResourceIndex(int start, int length) : this()
        {
            Start = start;
            Length = length;
        }

        public int End
        {
            get { return Start + Length; }
        }
    }
}
