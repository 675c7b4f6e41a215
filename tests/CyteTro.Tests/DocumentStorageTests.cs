using System;
using Cymevik.Core;
using ProtoBuf;
using Xunit;

public class DocumentStorageTests
{
    [Fact]
    public void ATwoDimensionalArrayRoundTripsThroughItsProtobufContainer()
    {
        string[,] cells = { { "a", "b", "c" }, { "d", "e", "f" } };

        ArrayContainer<string> container = ProtoArrayConverter.ToArrayContainer(cells);
        string[,] back = ProtoArrayConverter.To2DArray(Serializer.Deserialize<ArrayContainer<string>>(new System.IO.MemoryStream(ProtoArrayConverter.ToBytes(container))));

        Assert.Equal(new[] { 2, 3 }, container.Ints);
        Assert.Equal(cells, back);
        Assert.Null(ProtoArrayConverter.To2DArray<string>(null));
    }

    [Fact]
    public void TheDirtyCheckHashChangesOnlyWithTheContent()
    {
        byte[] first = HashedFileStore.ComputeHash(new CymevikProductCode("HMD-AB12-365"));

        Assert.Equal(first, HashedFileStore.ComputeHash(new CymevikProductCode("HMD-AB12-365")));
        Assert.NotEqual(first, HashedFileStore.ComputeHash(new CymevikProductCode("HMD-AB12-366")));
        Assert.Equal(16, first.Length);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    public void DocumentFilesNeedAPath(string path)
    {
        Assert.Throws<ArgumentException>(() => HashedFileStore.LoadFromFile<CymevikProductCode>(path));
        Assert.Throws<ArgumentException>(() => new CymevikProductCode("HMD-AB12-365").SaveToFile(path));
    }
}
