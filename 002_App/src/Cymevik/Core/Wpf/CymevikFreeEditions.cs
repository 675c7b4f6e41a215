/*
 * Free edition choices, with None as the zero default value.
 */
namespace Cymevik.Core.Wpf;

public enum CymevikFreeEditions
{
	None = 0,
	CarnaticReader = 1,
	BackupLite = 2
}
