using System.Collections.Generic;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.UI.Drawing
{
	/// <summary>
	/// Reads the same layout as AlternativeHuffmanDecoder, but walks the tree one bit at a time
	/// instead of using 256-entry tables.
	/// </summary>
	unsafe internal sealed class HuffmanDecoder
	{
		private class LightHuffmanNode
		{
			public readonly short Symbol;
			[CanBeNull] public readonly LightHuffmanNode[] Branches;

			public LightHuffmanNode(LightHuffmanNode[] branches)
			{
				this.Branches = branches;
				Symbol = 0;
			}

			public LightHuffmanNode(short symbol)
			{
				Symbol = symbol;
				Branches = null;
			}

			public override string ToString()
			{
				if(Branches == null)
				{
					return string.Format("[{0}]", Symbol);
				}
				return string.Format("({0}, {1})", Branches[0], Branches[1]);
			}
		}

		private readonly byte[] _bytes;

		public HuffmanDecoder([NotNull] byte[] bytesToDecode)
		{
			_bytes = bytesToDecode;
		}

		public unsafe void Decode([NotNull] byte* uncompressedBytePtr)
		{
			Decode(_bytes, uncompressedBytePtr);
		}

		unsafe static void Decode(byte[] bytes, byte* uncompressedBytePtr)
		{
			fixed(byte* compressed = bytes)
			{
				var stages = *((int*)compressed);
				// The bit count sits straight after the tree, at offset 4 + tree length, and the
				// code words begin 4 bytes after it.
				var lengthBits = *((int*)(compressed + (4 + stages)));

				Decode(UnflattenTree(compressed + 4, stages), (short*)(compressed + 4 + stages + 4), lengthBits, (short*)uncompressedBytePtr);
			}
		}

		private static unsafe void Decode(LightHuffmanNode root, short* shortPtr, int lengthBits,
			short* uncompressedShortPtr)
		{
			// Each whole 16-bit word is unrolled bit by bit, most significant bit first. The bits
			// of a partly filled last word are handled after the loop. Example: 37 bits gives 2
			// whole words plus 5 bits of the third.
			var wholeWords = lengthBits >> 4;
			var current = root;

			// current carries over between words, so a code that spans a word boundary resumes
			// where it stopped.
			for(var i = 0; i < wholeWords; i++)
			{
				var val = *shortPtr++;
				// val is a signed short and >> 15 sign-extends, but & 1 keeps only the wanted bit.
				current = current.Branches[((val >> 15) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 14) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 13) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 12) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 11) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 10) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 9) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 8) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 7) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 6) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 5) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 4) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 3) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 2) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 1) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
				current = current.Branches[((val >> 0) & 1)];
				if(current.Branches == null)
				{
					// We've reached a leaf, let's record this one down.
					*uncompressedShortPtr++ = current.Symbol;
					current = root;
				}
			}
			if(lengthBits % 16 != 0)
			{
				var val = *shortPtr;
				// Only the top lengthBits % 16 bits of the last word are read; the lower bits are
				// padding.
				for(var i = 0; i < (lengthBits % 16); i++)
				{
					current = current.Branches[((val >> (15 - i)) & 1)];
					if(current.Branches == null)
					{
						// We've reached a leaf, let's record this one down.
						*uncompressedShortPtr++ = current.Symbol;
						current = root;
					}
				}
			}
		}

		/// <summary>
		/// Works in two passes. The first turns each pre-order record into a node (0x80 is
		/// internal, anything else is a 3-byte leaf). The second links the children in the same
		/// pre-order.
		/// </summary>
		private static unsafe LightHuffmanNode UnflattenTree([NotNull] byte* flattenedTree, int flattenedTreeLength)
		{
			var result = new List<LightHuffmanNode>();

			for(var i = 0; i < flattenedTreeLength; i++)
			{
				if(flattenedTree[i] == 0x80)
				{
					// Internal node
					result.Add(new LightHuffmanNode(new LightHuffmanNode[2]));
				}
				else
				{
					// The value is read first byte high, second byte low. Both increments step
					// past the leaf, so the loop resumes at the next record.
					result.Add(new LightHuffmanNode((short)((flattenedTree[++i] << 8) | flattenedTree[++i])));
				}
			}

			var root = result[0];

			var count = 0;
			UnflattenNode(root, result, ref count);

			return root;
		}

		/// <summary>
		/// index is shared across the recursion, so each node takes the next unused record and a
		/// left subtree is fully consumed before its right sibling.
		/// </summary>
		private static void UnflattenNode(LightHuffmanNode node, [NotNull] List<LightHuffmanNode> nodes, ref int index)
		{
			if(node.Branches != null)
			{
				node.Branches[0] = nodes[++index];
				UnflattenNode(node.Branches[0], nodes, ref index);
				node.Branches[1] = nodes[++index];
				UnflattenNode(node.Branches[1], nodes, ref index);
			}
		}
	}
}
