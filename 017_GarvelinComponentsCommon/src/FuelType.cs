/*
 * Fuel kinds as a flags enum, where every member is a separate bit so that several kinds can be
 * held in one value.
 */
namespace Garvelin.Components.Common
{
	using System;

	[Flags]
	public enum FuelType
	{
		/// <summary>
		/// Bits combine with OR: Avgas100LL | Mogas gives 1 | 4 = 5, and no member has the value 0.
		/// </summary>
		Avgas100LL = 1,
		Avtur = 1 << 1,
		Mogas = 1 << 2,

		[ExcludeOption]
		JetFuel = 1 << 3,
		[ExcludeOption]
		JetPropellant1 = 1 << 4,
		[ExcludeOption]
		JetPropellant4 = 1 << 5,
		[ExcludeOption]
		JetPropellant5 = 1 << 6,
		[ExcludeOption]
		JetPropellant6 = 1 << 7,
		[ExcludeOption]
		JetPropellant7 = 1 << 8,
		[ExcludeOption]
		JetPropellant8 = 1 << 9,


		[ExcludeOption]
		BlauGas = 1 << 10
	}
}
