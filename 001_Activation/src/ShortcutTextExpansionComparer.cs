/*
 * Treats two text expansions as equal when their Shortcut strings match by ordinal comparison
 * ignoring case. GetHashCode uses the same case-insensitive rule, so equal items hash alike in
 * sets and dictionaries.
 */
using RenneTo.MusicEditor.Core;
using System;
using System.Collections.Generic;

#nullable enable

public sealed class ShortcutTextExpansionComparer : IEqualityComparer<ShortcutTextExpansion>
{
    public bool Equals(ShortcutTextExpansion? a, ShortcutTextExpansion? b)
    {
        if (object.ReferenceEquals(a, b))
        {
            return true;
        }

        if (a == null || b == null)
        {
            return false;
        }

        return a.Shortcut.Equals(b.Shortcut, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(ShortcutTextExpansion? a)
    {
        return a == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(a.Shortcut);
    }
}
