/*
 * Treats two MusicCell values as equal when their CellType matches, and hashes by that type's
 * integer value.
 */
using RenneTo.MusicEditor.Core;
using System.Collections.Generic;

public sealed class MusicCellComparer : IEqualityComparer<MusicCell>
{
	public bool Equals(MusicCell x, MusicCell y)
	{
		return x.CellType == y.CellType;
	}

	public int GetHashCode(MusicCell obj)
	{
		if (obj == null)
		{
			return 0;
		}
		return (int)obj.CellType;
	}
}
