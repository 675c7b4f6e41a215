/*
 * Immutable holder for an enabled flag and two BigInteger values, checked once in the constructor
 * and exposed only through getters.
 */
using System;

internal sealed class ExtractionOptions
{
    private readonly bool enabled;
    private readonly BigInteger primary;
    private readonly BigInteger secondary;

    public ExtractionOptions(bool enabled, BigInteger primary, BigInteger secondary)
    {
        // Both values must be non-null; the exception's parameter name is fetched from
        // StringResolver by a numeric key.
        if (primary == null)
        {
            throw new ArgumentNullException(StringResolver.GetString(1913261575));
        }
        if (secondary == null)
        {
            throw new ArgumentNullException(StringResolver.GetString(1913261585));
        }
        this.enabled = enabled;
        this.primary = primary;
        this.secondary = secondary;
    }

    public bool GetEnabled()
    {
        return enabled;
    }

    public BigInteger GetPrimary()
    {
        return primary;
    }

    public BigInteger GetSecondary()
    {
        return secondary;
    }
}
