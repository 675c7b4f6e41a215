/// <summary>
/// Reports block and key sizes and transforms an input byte range into an output buffer.
/// </summary>
internal interface ICodec
{
    int GetBlockSize();

    int GetKeySize();

    int Transform(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
}
