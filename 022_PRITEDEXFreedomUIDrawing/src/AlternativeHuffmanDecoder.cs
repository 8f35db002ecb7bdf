/*
 * Rebuilds a binary code tree from a packed buffer and uses it to turn a bit stream back into
 * 16-bit values in the caller's buffer. The buffer holds a four-byte tree length, the tree in
 * pre-order, a four-byte count of code bits, then the bits in 16-bit words. CompactTree turns the
 * tree into 256-entry tables, so each lookup resolves up to eight bits.
 */
using System;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.UI.Drawing
{
	unsafe internal sealed class AlternativeHuffmanDecoder
	{
		private readonly byte[] _bytes;

		public AlternativeHuffmanDecoder([NotNull] byte[] bytesToDecode, int bytesToDecodeLength)
		{
			_bytes = bytesToDecode;
		}

		public unsafe void Decode([NotNull] byte* uncompressedBytePtr)
		{
			Decode(_bytes, uncompressedBytePtr);
		}

		/// <summary>
		/// Before compaction an internal node has two SubNodes indexed by one bit, and after it 256
		/// indexed by eight. UsedBits is the number of bits that the step into this node consumes.
		/// </summary>
		unsafe class Node
		{
			public const int BITS_PER_NODE = 8;

			public Node[] SubNodes;
			public short NodeValue;
			public int UsedBits;

			public override string ToString()
			{
				if(SubNodes != null)
				{
					return "Internal";
				}
				return NodeValue + ":" + UsedBits;
			}

			static Node GetNodes(ref byte* flattenedTree, ref int length)
			{
				var result = new Node();
				// 0x80 is a one-byte internal marker, and its left (bit 0) and right (bit 1)
				// subtrees follow at once in pre-order.
				if(flattenedTree[0] == 0x80)
				{
					result.SubNodes = new Node[2];
					result.UsedBits = 1;
					flattenedTree += 1;
					length -= 1;

					result.SubNodes[0] = GetNodes(ref flattenedTree, ref length);
					result.SubNodes[1] = GetNodes(ref flattenedTree, ref length);
				}
				else
				{
					// Any other first byte starts a three-byte leaf whose value takes byte one as
					// the high half and byte two as the low half.
					result = new Node()
					{
						SubNodes = null,
						NodeValue = (short)((flattenedTree[1] << 8) | flattenedTree[2]),
						UsedBits = 1,
					};
					flattenedTree += 3;
					length -= 3;
				}
				return result;
			}

			public static Node GetNodes(byte* flattenedTree, int length)
			{
				return CompactTree(GetNodes(ref flattenedTree, ref length));
			}

			/// <summary>
			/// Entry i follows the bits of i from the most significant down. If a leaf sits at path
			/// 01, entries 0x40 to 0x7F all hold that leaf with UsedBits 2. A code longer than
			/// eight bits gets a nested table.
			/// </summary>
			static Node CompactTree(Node nodes)
			{
				var result = new Node()
				{
					SubNodes = new Node[256],
				};
				for(var i = 0; i < result.SubNodes.Length; i++)
				{
					var node = nodes;
					int readUsedBits = 0;
					while(readUsedBits < BITS_PER_NODE && node.SubNodes != null)
					{
						node = node.SubNodes[((i >> (BITS_PER_NODE - ++readUsedBits)) & 1)];
					}
					if(node.SubNodes == null)
					{
						result.SubNodes[i] = new Node() { NodeValue = node.NodeValue };
					}
					else
					{
						result.SubNodes[i] = CompactTree(node);
					}
					result.SubNodes[i].UsedBits = readUsedBits;
				}
				return result;
			}

			public static int GetDepth(Node node)
			{
				if(node.SubNodes == null)
				{
					return 0;
				}
				int result = 0;
				for(var i = 0; i < node.SubNodes.Length; i++)
				{
					int subResult = GetDepth(node.SubNodes[i]);
					if(subResult > result)
					{
						result = subResult;
					}
				}
				return 1 + result;
			}
		}

		unsafe static void Decode(byte[] bytes, byte* uncompressedBytePtr)
		{
			fixed(byte* compressed = bytes)
			{
				var stages = *((int*)compressed);
				var lengthBits = Marshal.ReadInt32((IntPtr)(compressed + (4 + stages)));

				var root = Node.GetNodes(compressed + 4, stages);

				var shortPtr = (ushort*)(compressed + 4 + stages + 4);
				var uncompressedShortPtr = (short*)uncompressedBytePtr;

				Decode(root, shortPtr, lengthBits, uncompressedShortPtr);
			}
		}

		unsafe private static void Decode(Node root, ushort* shortPtr, int lengthBits, short* uncompressedShortPtr)
		{
			var offset = 0;
			var pos = (IntPtr)uncompressedShortPtr;
			var real = (IntPtr)shortPtr;
			for(var i = 0; i < lengthBits; )
			{
				var node = root;

				do
				{
					// Read in 2 bytes at a time, combine them, and treat them as a 32bit integer
					// Shift that by the number of unread bits on either side, then take the 8 left over
					var val = (uint)((Marshal.ReadInt16(real, ((i >> 4) * 2)) << 16) | ((ushort)Marshal.ReadInt16(real, ((i >> 4) + 1) * 2)));
					// For i = 21 the pair is words 1 and 2 and the shift is 24 - 5 = 19, so the
					// low byte holds stream bits 21 to 28.
					val >>= (24 - (i & 15));
					var idx = (int)val & 0xff;
					node = node.SubNodes[idx];
					// A leaf found early advances i only by the bits its code used, so the next
					// value starts right after it.
					i += node.UsedBits;
				} while(node.SubNodes != null);
				Marshal.WriteInt16(pos, offset, node.NodeValue);
				offset += 2;
			}
		}
	}
}
