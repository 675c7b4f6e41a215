using System.IO;
using Xunit;

public class StreamTests
{
    [Fact]
    public void AStreamOverASliceSeeksAndSizesFromTheSlicesStart()
    {
        BufferStream stream = new BufferStream(new byte[] { 9, 9, 1, 2, 3, 4 }, 2, 4, true);

        Assert.Equal(1, stream.Seek(1, SeekOrigin.Begin));
        Assert.Equal(2, stream.ReadByte());
        stream.SetLength(2);
        Assert.Equal(2, stream.Length);
        stream.SetPosition(0);
        Assert.Equal(0, stream.Position);
        Assert.Equal(new byte[] { 1, 2 }, stream.ToArray());

        ByteBufferStream other = new ByteBufferStream(new byte[] { 9, 9, 1, 2, 3, 4 }, 2, 4, true);
        Assert.Equal(3, other.Seek(-1, 2));
        Assert.Equal(3, other.GetStreamPosition());
    }
}
