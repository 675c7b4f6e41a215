/*
 * Maps each MidiInstrument value to a display name in a 128-entry table, which is filled from
 * StringTable lookups when the class is first used. GetName calls Validate, and Validate calls
 * IsValid, so the table is read only after the value is known to be an index inside it. Any other
 * value raises ArgumentOutOfRangeException, naming the parameter, rather than letting the array
 * indexer throw IndexOutOfRangeException.
 */
using System;
using RenneTo.MusicEditor.Core;

public static class MidiInstrumentExtensions {
	/// <summary>
	/// Position n holds the name for the instrument whose integer value is n, so valid values run
	/// from 0 to 127. The array's length, not a separate constant, sets the upper bound that
	/// IsValid checks, so the table and the check cannot drift apart.
	/// </summary>
	public static readonly string[] InstrumentNames = new string[128]
	{
		StringTable.Get(-2074877641),
		StringTable.Get(-2074877742),
		StringTable.Get(-2074877698),
		StringTable.Get(-2074877799),
		StringTable.Get(-2074877824),
		StringTable.Get(-2074877769),
		StringTable.Get(-2074877858),
		StringTable.Get(-2074877888),
		StringTable.Get(-2074877825),
		StringTable.Get(-2074877843),
		StringTable.Get(-2074877936),
		StringTable.Get(-2074877952),
		StringTable.Get(-2074877903),
		StringTable.Get(-2074877905),
		StringTable.Get(-2074876961),
		StringTable.Get(-2074876989),
		StringTable.Get(-2074876942),
		StringTable.Get(-2074876954),
		StringTable.Get(-2074877043),
		StringTable.Get(-2074876994),
		StringTable.Get(-2074877023),
		StringTable.Get(-2074877102),
		StringTable.Get(-2074877118),
		StringTable.Get(-2074877070),
		StringTable.Get(-2074877160),
		StringTable.Get(-2074877178),
		StringTable.Get(-2074877148),
		StringTable.Get(-2074877247),
		StringTable.Get(-2074877201),
		StringTable.Get(-2074877299),
		StringTable.Get(-2074877259),
		StringTable.Get(-2074877347),
		StringTable.Get(-2074877372),
		StringTable.Get(-2074877336),
		StringTable.Get(-2074877419),
		StringTable.Get(-2074877392),
		StringTable.Get(-2074877404),
		StringTable.Get(-2074876458),
		StringTable.Get(-2074876424),
		StringTable.Get(-2074876437),
		StringTable.Get(-2074876514),
		StringTable.Get(-2074876533),
		StringTable.Get(-2074876537),
		StringTable.Get(-2074876493),
		StringTable.Get(-2074876508),
		StringTable.Get(-2074876598),
		StringTable.Get(-2074876558),
		StringTable.Get(-2074876648),
		StringTable.Get(-2074876650),
		StringTable.Get(-2074876610),
		StringTable.Get(-2074876634),
		StringTable.Get(-2074876724),
		StringTable.Get(-2074876686),
		StringTable.Get(-2074876701),
		StringTable.Get(-2074876780),
		StringTable.Get(-2074876794),
		StringTable.Get(-2074876758),
		StringTable.Get(-2074876840),
		StringTable.Get(-2074876841),
		StringTable.Get(-2074876862),
		StringTable.Get(-2074876810),
		StringTable.Get(-2074876904),
		StringTable.Get(-2074876916),
		StringTable.Get(-2074876880),
		StringTable.Get(-2074876892),
		StringTable.Get(-2074875946),
		StringTable.Get(-2074875963),
		StringTable.Get(-2074875915),
		StringTable.Get(-2074876008),
		StringTable.Get(-2074876013),
		StringTable.Get(-2074876026),
		StringTable.Get(-2074875980),
		StringTable.Get(-2074875997),
		StringTable.Get(-2074876079),
		StringTable.Get(-2074876083),
		StringTable.Get(-2074876036),
		StringTable.Get(-2074876052),
		StringTable.Get(-2074876129),
		StringTable.Get(-2074876160),
		StringTable.Get(-2074876098),
		StringTable.Get(-2074876116),
		StringTable.Get(-2074876206),
		StringTable.Get(-2074876166),
		StringTable.Get(-2074876190),
		StringTable.Get(-2074876265),
		StringTable.Get(-2074876226),
		StringTable.Get(-2074876253),
		StringTable.Get(-2074876343),
		StringTable.Get(-2074876300),
		StringTable.Get(-2074876390),
		StringTable.Get(-2074876403),
		StringTable.Get(-2074876363),
		StringTable.Get(-2074875431),
		StringTable.Get(-2074875443),
		StringTable.Get(-2074875404),
		StringTable.Get(-2074875417),
		StringTable.Get(-2074875509),
		StringTable.Get(-2074875459),
		StringTable.Get(-2074875483),
		StringTable.Get(-2074875574),
		StringTable.Get(-2074875534),
		StringTable.Get(-2074875622),
		StringTable.Get(-2074875633),
		StringTable.Get(-2074875597),
		StringTable.Get(-2074875609),
		StringTable.Get(-2074875693),
		StringTable.Get(-2074875697),
		StringTable.Get(-2074875650),
		StringTable.Get(-2074875671),
		StringTable.Get(-2074875673),
		StringTable.Get(-2074875754),
		StringTable.Get(-2074875773),
		StringTable.Get(-2074875728),
		StringTable.Get(-2074875742),
		StringTable.Get(-2074875810),
		StringTable.Get(-2074875840),
		StringTable.Get(-2074875792),
		StringTable.Get(-2074875807),
		StringTable.Get(-2074875885),
		StringTable.Get(-2074875900),
		StringTable.Get(-2074875863),
		StringTable.Get(-2074874927),
		StringTable.Get(-2074874940),
		StringTable.Get(-2074874893),
		StringTable.Get(-2074874908),
		StringTable.Get(-2074874999),
		StringTable.Get(-2074874950),
		StringTable.Get(-2074874967)
	};

	/// <summary>
	/// An enum variable can hold any value of its underlying type, including ones cast from plain
	/// integers, so the range is checked against the table rather than assumed from the enum's
	/// declared members.
	/// </summary>
	public static bool IsValid(this MidiInstrument instrument)
	{
		// Negative values fail here and fall through to return false; for example, a value of -1
		// never reaches the upper-bound test.
		if ((int)instrument >= 0)
		{
			// The upper bound is exclusive: 127 passes and 128 fails, because the table has 128
			// entries.
			return (int)instrument < InstrumentNames.Length;
		}
		return false;
	}

	/// <summary>
	/// Guard used before any table access. It returns without effect for values 0 to 127 and throws
	/// for everything else.
	/// </summary>
	public static void Validate(this MidiInstrument instrument)
	{
		if (!instrument.IsValid())
		{
			// The exception carries the parameter name and the rejected value, together with a
			// message looked up from StringTable.
			throw new ArgumentOutOfRangeException(nameof(instrument), instrument, StringTable.Get(-2074874969));
		}
	}

	/// <summary>
	/// The result is the table entry at the instrument's integer value; for example, value 0 yields
	/// InstrumentNames[0]. An out-of-range value throws from Validate before the array is indexed.
	/// </summary>
	public static string GetName(this MidiInstrument instrument)
	{
		instrument.Validate();
		return InstrumentNames[(int)instrument];
	}
}
