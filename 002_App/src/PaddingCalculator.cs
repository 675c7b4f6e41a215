/*
 * Sizes, converts and transforms fixed-length blocks using ExtractionOptions. Configure must run
 * first, because it stores the options and derives both byte counts that the other methods rely
 * on. CreateBlock turns input bytes into a BigInteger, ComputeBlock calls a() with the options'
 * secondary and primary values, and WriteBlock writes the result back padded on the left with
 * zeros.
 */
using System;

internal sealed class PaddingCalculator
{
    private ExtractionOptions _param;
    private int _bitLength;
    private int _paddedBytes;
    private int _unpaddedBytes;

    public void Configure(bool forEncryption, ExtractionOptions parameters)
    {
        _param = parameters;
        _bitLength = _param.GetPrimary().rn();
        SetPaddedBytes(CalculatePaddedBytes(_bitLength, forEncryption));
        SetUnpaddedBytes(CalculateUnpaddedBytes(_bitLength, forEncryption));
    }

    public int GetPaddedBytes()
    {
        return _paddedBytes;
    }

    private void SetPaddedBytes(int value)
    {
        _paddedBytes = value;
    }

    public int GetUnpaddedBytes()
    {
        return _unpaddedBytes;
    }

    private void SetUnpaddedBytes(int value)
    {
        _unpaddedBytes = value;
    }

    /// <summary>
    /// With bitLength 1024, encryption gives 127 padded and 128 unpadded bytes, and decryption
    /// swaps these to 128 and 127.
    /// </summary>
    private static int CalculatePaddedBytes(int bitLength, bool forEncryption)
    {
        if (forEncryption)
        {
            return (bitLength - 1) / 8;
        }

        return (bitLength + 7) / 8;
    }

    private static int CalculateUnpaddedBytes(int bitLength, bool forEncryption)
    {
        if (forEncryption)
        {
            return (bitLength + 7) / 8;
        }

        return (bitLength - 1) / 8;
    }

    public BigInteger CreateBlock(byte[] data, int offset, int length)
    {
        return new BigInteger(1, data, offset, length);
    }

    public int WriteBlock(BigInteger value, byte[] output, int offset)
    {
        // Zeroing these leading bytes makes the output always span GetUnpaddedBytes() bytes.
        int padding = GetUnpaddedBytes() - value.d();
        Array.Clear(output, offset, padding);
        offset += padding;
        value.a(output, offset);
        return GetUnpaddedBytes();
    }

    public BigInteger ComputeBlock(BigInteger input)
    {
        return input.a(_param.GetSecondary(), _param.GetPrimary());
    }
}
