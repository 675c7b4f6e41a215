/*
 * Tiny static accessors: each one returns an array's length as nuint, returns a fixed
 * RuntimeTypeHandle, or converts an object to one specific type.
 */
using System;
using System.Reflection;
using System.Windows;

namespace temp {
    internal sealed class StringArrayLength {
        internal static nuint Get(string[] values) {
            // An array length is never negative, so the unchecked conversion to nuint keeps the
            // value unchanged; for example, 3 becomes 3.
            return unchecked((nuint)values.Length);
        }
    }

    internal sealed class HorizontalAlignmentTypeHandle {
        internal static RuntimeTypeHandle Get() {
            return typeof(HorizontalAlignment).TypeHandle;
        }
    }

    /// <summary>
    /// The "as" conversions here and in the next two classes return null when the object is of
    /// another type, rather than throwing.
    /// </summary>
    internal sealed class AssemblyCast {
        internal static Assembly Get(object value) {
            return value as Assembly;
        }
    }

    internal sealed class SolidColorBrushCast {
        internal static System.Windows.Media.SolidColorBrush Get(object value) {
            return value as System.Windows.Media.SolidColorBrush;
        }
    }

    internal sealed class FrameworkElementCast {
        internal static System.Windows.FrameworkElement Get(object value) {
            return value as System.Windows.FrameworkElement;
        }
    }

    /// <summary>
    /// A direct cast throws InvalidCastException on a type mismatch, while a null argument passes
    /// through as null.
    /// </summary>
    internal sealed class MenuItemCast {
        internal static System.Windows.Controls.MenuItem Get(object value) {
            return (System.Windows.Controls.MenuItem)value;
        }
    }

    internal sealed class MethodBaseCast {
        internal static MethodBase Get(object value) {
            return (MethodBase)value;
        }
    }

    internal sealed class HelperTypeHandle {
        internal static RuntimeTypeHandle Get() {
            return typeof(EMZ).TypeHandle;
        }
    }

    internal sealed class ComboBoxCast {
        internal static System.Windows.Controls.ComboBox Get(object value) {
            return (System.Windows.Controls.ComboBox)value;
        }
    }

    /// <summary>
    /// Like StringArrayLength, but with a checked-context conversion; the two agree because a
    /// length is never negative.
    /// </summary>
    internal sealed class MusicSectionArrayLength {
        internal static nuint Get(RenneTo.MusicEditor.Core.MusicSection[] sections) {
            return (nuint)sections.Length;
        }
    }
}
