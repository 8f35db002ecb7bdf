/*
 * Huffman-codes a byte array read as 16-bit big-endian values. GenerateTree counts each value and
 * merges nodes into a binary tree. BuildNodeLookupDictionary gives each leaf its bit path by
 * climbing Parent links, and EncodeBytes packs those paths most significant bit first into 16-bit
 * words. Encode lays out a four-byte tree length, the pre-order tree from FlattenTree, a four-byte
 * bit count and the code words.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.UI.Drawing
{
	sealed unsafe class HuffmanEncoder
	{
		enum HuffmanNodeType
		{
			Leaf = 0,
			Internal = 1,
		}

		/// <summary>
		/// Parent is set by the internal-node constructor, and PathFromRoot is filled only for
		/// leaves, by BuildNodeLookupDictionary.
		/// </summary>
		class HuffmanNode
		{
			public readonly HuffmanNodeType NodeType;
			public readonly short Symbol;
			public int Frequency;
			public HuffmanNode Parent;
			public List<bool> PathFromRoot;
			[CanBeNull]
			public readonly HuffmanNode[] Branches;

			public HuffmanNode(short symbol)
			{
				NodeType = HuffmanNodeType.Leaf;
				Symbol = symbol;
				Frequency = 1;
			}

			public HuffmanNode(int frequency, [NotNull] HuffmanNode left, [NotNull] HuffmanNode right)
			{
				NodeType = HuffmanNodeType.Internal;
				Frequency = frequency;
				left.Parent = right.Parent = this;
				Branches = new[] { left, right };
			}

			public override string ToString()
			{
				if(NodeType == HuffmanNodeType.Leaf)
				{
					return String.Format("[{0}]", Frequency);
				}
				return String.Format("({0}:{1},{2})", Frequency, Branches[0], Branches[1]);
			}

			[NotNull]
			public byte[] Flatten()
			{
				// Internal nodes flatten to one 0x80 byte, and leaves to a zero byte followed by
				// the low and then the high byte of the symbol.
				if(NodeType == HuffmanNodeType.Internal)
				{
					return new byte[] { 0x80 };
				}
				return new byte[] { 0x00, (byte)Symbol, (byte)(Symbol >> 8) };
			}
		}

		[NotNull]
		private readonly byte[] _bytes;

		public HuffmanEncoder(byte[] bytes)
		{
			this._bytes = bytes;
		}

		public byte[] Encode()
		{
			return Encode(this._bytes);
		}

		[NotNull]
		byte[] Encode([NotNull] byte[] bytes)
		{
			// An odd trailing byte is dropped.
			var shorts = new short[bytes.Length / 2];
			for(int i = 0; i < shorts.Length; i++)
			{
				shorts[i] = (short)((bytes[i * 2] << 8) | (bytes[i * 2 + 1]));
			}
			var rootNode = GenerateTree(shorts);
			int bitIndex;
			var bytesEncoded = EncodeBytes(rootNode, shorts, out bitIndex);
			var flattenedTree = new List<byte>();
			FlattenTree(flattenedTree, rootNode);
			// Twelve header bytes are reserved but only eight are written, so four zero bytes
			// follow the code words.
			var shortsToBytes = new byte[bytesEncoded.Length * 2 + flattenedTree.Count + 4 + 4 + 4];
			fixed(byte* final = shortsToBytes)
			{
				Marshal.Copy(new int[] { flattenedTree.Count }, 0, (IntPtr)final, 1);

				Marshal.Copy(flattenedTree.ToArray(), 0, (IntPtr)(final + 4), flattenedTree.Count);
				Marshal.Copy(new int[] { bitIndex }, 0, (IntPtr)(final + 4 + flattenedTree.Count), 1);
				Marshal.Copy(bytesEncoded, 0, (IntPtr)(final + 4 + flattenedTree.Count + 4), bytesEncoded.Length);
			}
			return shortsToBytes;
		}

		[NotNull]
		HuffmanNode GenerateTree([NotNull] short[] shorts)
		{
			int length = shorts.Length;

			// build map
			var map = new Dictionary<short, HuffmanNode>();
			fixed(short* ptr = shorts)
			{
				for(var i = 0; i < length; i++)
				{
					var val = ptr[i];
					if(map.ContainsKey(val))
					{
						map[val].Frequency++;
					}
					else
					{
						map.Add(val, new HuffmanNode(val));
					}
				}
			}

			var count = map.Count;
			var nodes = new HuffmanNode[map.Count];
			var x = 0;
			foreach(var node in map.Values)
			{
				nodes[x++] = node;
			}

			// Frequencies are positive and at most the value count, so the subtraction cannot
			// overflow.
			Array.Sort(nodes, (HuffmanNode node, HuffmanNode otherNode) =>
			{
				return node.Frequency - otherNode.Frequency;
			});

			HuffmanNode final = null;
			// Each pass merges the entries at i - 1 and i. It then slides entries left from
			// position 1 while they are lighter than the merge, and drops the merge into the first
			// slot that is not.
			for(var i = 1; i < count; i++)
			{
				// combine two lowest frequency nodes into a single tree
				var node = nodes[i - 1];
				var other = nodes[i];
				final = new HuffmanNode(node.Frequency + other.Frequency, node, other);

				var alreadyPlaced = false;
				for(var j = 1; j < count; j++)
				{
					if(final.Frequency > nodes[j].Frequency)
					{
						// move each of the nodes around
						nodes[j - 1] = nodes[j];
					}
					else
					{
						nodes[j - 1] = final;
						alreadyPlaced = true;
						break;
					}
				}
				if(!alreadyPlaced)
				{
					nodes[count - 1] = final;
				}
			}
			// A single distinct value gets a sibling of value + 1 so that its code is one bit
			// long. Empty input leaves the result null.
			if(final == null && count == 1)
			{
				final = new HuffmanNode(nodes[0].Frequency, nodes[0], new HuffmanNode((short)(nodes[0].Symbol + 1)));
			}

			return final;
		}

		short[] EncodeBytes([NotNull] HuffmanNode root, short[] shorts, out int bitIndex)
		{
			var length = shorts.Length;
			var result = new List<short>(length / 4);
			var huffCodes = new Dictionary<short, HuffmanNode>();
			BuildNodeLookupDictionary(root, huffCodes);

			bitIndex = 0;
			for(var i = 0; i < length; i++)
			{
				// for each short..
				var x = shorts[i];
				// Every value in shorts is in the dictionary, because the tree was built from the
				// same array.
				var list = huffCodes[x].PathFromRoot;
				for(var j = 0; j < list.Count; j++)
				{
					AddBit(result, bitIndex++, list[j]);
				}
			}
			return result.ToArray();
		}

		private void AddBit(List<short> shorts, int bitIndex, bool value)
		{
			// A new word starts every 16 bits. Bit 17, for example, is bit 14 of the second word,
			// with mask 0x4000.
			if(bitIndex % 16 == 0)
			{
				shorts.Add(0x00);
			}
			// leftmost bit = first bit
			if(bitIndex >= 16)
			{
				bitIndex %= 16;
			}
			var val = (byte)(value ? 1 : 0);
			shorts[shorts.Count - 1] |= (short)(val << (15 - bitIndex));
		}

		void BuildNodeLookupDictionary([NotNull] HuffmanNode node, Dictionary<short, HuffmanNode> dictionary)
		{
			if(node.NodeType == HuffmanNodeType.Internal)
			{
				BuildNodeLookupDictionary(node.Branches[0], dictionary);
				BuildNodeLookupDictionary(node.Branches[1], dictionary);
				return;
			}

			node.PathFromRoot = new List<bool>();
			var current = node;
			while(current != null)
			{
				var child = current;
				current = current.Parent;

				if(current != null)
				{
					// True means the right branch. The path is gathered from leaf to root, so a
					// leaf reached by right then left yields [false, true] before the reverse and
					// [true, false] after it.
					node.PathFromRoot.Add(current.Branches[1] == child);
				}
			}
			node.PathFromRoot.Reverse();
			dictionary.Add(node.Symbol, node);
		}

		private void SortByFrequency(HuffmanNode[] nodes, int length)
		{
			// Compares every ordered pair and swaps whenever the first is lower.
			for(var i = 0; i < length; i++)
			{
				for(var j = 0; j < length; j++)
				{
					if(i != j && nodes[i].Frequency < nodes[j].Frequency)
					{
						var x = nodes[i];
						nodes[i] = nodes[j];
						nodes[j] = x;
					}
				}
			}
		}

		/// <summary>
		/// Besides returning the answer, a match increments that node's frequency.
		/// </summary>
		private static bool IsSymbolInArray(short symbol, HuffmanNode[] nodes, int length)
		{
			for(var i = 0; i < length; i++)
			{
				if(nodes[i].Symbol == symbol)
				{
					nodes[i].Frequency++;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each node's bytes come before its left and then its right subtree, which is the order
		/// the decoders read back.
		/// </summary>
		private void FlattenTree(List<byte> flattenedTree, [NotNull] HuffmanNode root)
		{
			flattenedTree.AddRange(root.Flatten());
			if(root.NodeType != HuffmanNodeType.Leaf)
			{
				FlattenTree(flattenedTree, root.Branches[0]);
				FlattenTree(flattenedTree, root.Branches[1]);
			}
		}
	}
}
