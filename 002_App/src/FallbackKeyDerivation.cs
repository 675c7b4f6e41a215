/*
 * Key derivation that prefers Rfc2898DeriveBytes and switches to ManagedKeyDerivation once the
 * standard one throws. The failure flag is static, so one failure in any instance sends every
 * later instance straight to the managed path.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

internal sealed class FallbackKeyDerivation : DeriveBytes
{
    /// <summary>
    /// Read and written through Volatile so that a failure recorded on one thread is seen by the
    /// others.
    /// </summary>
    private static bool standardFailed;
    private DeriveBytes inner;
    private readonly byte[] password;
    private readonly byte[] salt;
    private readonly int iterations;

    public FallbackKeyDerivation(byte[] password, byte[] salt, int iterations)
    {
        this.password = password;
        this.salt = salt;
        this.iterations = iterations;
        if (!Volatile.Read(ref standardFailed))
        {
            try
            {
                inner = new Rfc2898DeriveBytes(password, salt, iterations);
            }
            catch
            {
                Volatile.Write(ref standardFailed, true);
            }
        }
        if (inner == null)
        {
            inner = new ManagedKeyDerivation(password, salt, iterations);
        }
    }

    public override byte[] GetBytes(int count)
    {
        byte[] result = null;
        // A failure set by another instance also skips this block, so an instance that has already
        // produced standard bytes moves to a newly built managed derivation.
        if (!Volatile.Read(ref standardFailed))
        {
            try
            {
                result = inner.GetBytes(count);
            }
            catch
            {
                Volatile.Write(ref standardFailed, true);
            }
        }
        if (result == null)
        {
            // The managed derivation is made once, so later calls go on with its stream.
            if (!(inner is ManagedKeyDerivation))
            {
                inner = new ManagedKeyDerivation(password, salt, iterations);
            }
            result = inner.GetBytes(count);
        }
        return result;
    }

    public override void Reset()
    {
        throw new NotSupportedException();
    }
}
