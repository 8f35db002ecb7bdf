/*
 * Stores up to forty radio frequencies inline, with no heap references, so the value fits inside
 * AirfieldDefinition's explicit layout. The layout is forty 24-byte slots followed by a count at
 * byte 960, 964 bytes in all. Get and Set reach a slot by pointer arithmetic from the first slot
 * and reject ids outside 0–39. Add writes at the current count and then raises it, and readers
 * such as AirfieldWrapper read only the first Count slots.
 */
using System;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Airfields
{
	[StructLayout(LayoutKind.Explicit, Size = 964)]
	public struct Frequencies
	{
		/// <summary>
		/// Type is at byte 0, Value at 8 and CommUnit at 16. The two unused ints fill bytes 4–7 and
		/// 20–23, so each slot is exactly 24 bytes, matching the spacing of the slot offsets below.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 24)]
		private struct FrequencyStore
		{
			[FieldOffset(0)]
			public FrequencyType Type;

			[FieldOffset(4)]
			private int _unused0;

			[FieldOffset(8)]
			public double Value;

			[FieldOffset(16)]
			public FrequencyCommUnit CommUnit;

			[FieldOffset(20)]
			private int _unused1;
		}

		[FieldOffset(0)]
		private FrequencyStore _frequency00;

		[FieldOffset(24)]
		private FrequencyStore _frequency01;

		[FieldOffset(48)]
		private FrequencyStore _frequency02;

		[FieldOffset(72)]
		private FrequencyStore _frequency03;

		[FieldOffset(96)]
		private FrequencyStore _frequency04;

		[FieldOffset(120)]
		private FrequencyStore _frequency05;

		[FieldOffset(144)]
		private FrequencyStore _frequency06;

		[FieldOffset(168)]
		private FrequencyStore _frequency07;

		[FieldOffset(192)]
		private FrequencyStore _frequency08;

		[FieldOffset(216)]
		private FrequencyStore _frequency09;

		[FieldOffset(240)]
		private FrequencyStore _frequency10;

		[FieldOffset(264)]
		private FrequencyStore _frequency11;

		[FieldOffset(288)]
		private FrequencyStore _frequency12;

		[FieldOffset(312)]
		private FrequencyStore _frequency13;

		[FieldOffset(336)]
		private FrequencyStore _frequency14;

		[FieldOffset(360)]
		private FrequencyStore _frequency15;

		[FieldOffset(384)]
		private FrequencyStore _frequency16;

		[FieldOffset(408)]
		private FrequencyStore _frequency17;

		[FieldOffset(432)]
		private FrequencyStore _frequency18;

		[FieldOffset(456)]
		private FrequencyStore _frequency19;

		[FieldOffset(480)]
		private FrequencyStore _frequency20;

		[FieldOffset(504)]
		private FrequencyStore _frequency21;

		[FieldOffset(528)]
		private FrequencyStore _frequency22;

		[FieldOffset(552)]
		private FrequencyStore _frequency23;

		[FieldOffset(576)]
		private FrequencyStore _frequency24;

		[FieldOffset(600)]
		private FrequencyStore _frequency25;

		[FieldOffset(624)]
		private FrequencyStore _frequency26;

		[FieldOffset(648)]
		private FrequencyStore _frequency27;

		[FieldOffset(672)]
		private FrequencyStore _frequency28;

		[FieldOffset(696)]
		private FrequencyStore _frequency29;

		[FieldOffset(720)]
		private FrequencyStore _frequency30;

		[FieldOffset(744)]
		private FrequencyStore _frequency31;

		[FieldOffset(768)]
		private FrequencyStore _frequency32;

		[FieldOffset(792)]
		private FrequencyStore _frequency33;

		[FieldOffset(816)]
		private FrequencyStore _frequency34;

		[FieldOffset(840)]
		private FrequencyStore _frequency35;

		[FieldOffset(864)]
		private FrequencyStore _frequency36;

		[FieldOffset(888)]
		private FrequencyStore _frequency37;

		[FieldOffset(912)]
		private FrequencyStore _frequency38;

		[FieldOffset(936)]
		private FrequencyStore _frequency39;

		/// <summary>
		/// Sits directly after the last slot, which ends at byte 960.
		/// </summary>
		[FieldOffset(960)]
		private int _count;

		public int Count => _count;

		public unsafe Frequency Get(int id)
		{
			if (id < 0 || id > 39)
			{
				throw new IndexOutOfRangeException("Id supplied is outside permitted range.");
			}
			// Pointer arithmetic steps by the 24-byte slot size. For example, id 3 lands on byte
			// 72, which is _frequency03. This holds only while the slots stay contiguous and in
			// order from offset 0.
			fixed (FrequencyStore* frequency = &_frequency00)
			{
				FrequencyStore* ptr = frequency + id;
				// Returns a new Frequency built from the slot's three values.
				return new Frequency((*ptr).Type, (*ptr).Value, (*ptr).CommUnit);
			}
		}

		public unsafe void Set(Frequency item, int id)
		{
			if (id < 0 || id > 39)
			{
				throw new IndexOutOfRangeException("Id supplied is outside permitted range.");
			}
			fixed (FrequencyStore* frequency = &_frequency00)
			{
				FrequencyStore* ptr = frequency + id;
				(*ptr).Type = item.Type;
				(*ptr).Value = item.Value;
				(*ptr).CommUnit = item.CommUnit;
			}
		}

		public void Add(Frequency item)
		{
			// The argument _count++ is evaluated before Set runs. On a full store (count 40), Set
			// receives id 40 and throws after the count has already become 41.
			Set(item, _count++);
		}
	}
}
