using System;
using System.Text;
using CyteTro;
using ObreliaSoftware.Utilities;
using Xunit;

public class EditorRulesTests
{
    [Fact]
    public void TheUndoHistoryKeepsOnlyTheNewestRecords()
    {
        FixedSizeStack<int> records = new FixedSizeStack<int>(3, new[] { 1, 2 });
        records.Push(3);
        records.Push(4);

        Assert.Equal(3, records.Count);
        Assert.Equal(4, records.Pop());
        Assert.Equal(3, records.Pop());
        Assert.Equal(2, records.Pop());
        Assert.Throws<InvalidOperationException>(() => records.Pop());
    }

    [Fact]
    public void CellsOnTheClipboardReadBackOnlyWithTheWindowsKey()
    {
        byte[] cells = Encoding.UTF8.GetBytes("[{\"Text\":\"sa ri\"}]");

        string clipboardText = ClipboardCodec.Encode(cells, "window key");

        Assert.Equal(cells, ClipboardCodec.Decode(clipboardText, "window key"));
        Assert.NotEqual(cells, ClipboardCodec.Decode(clipboardText, "other key"));
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(127, true)]
    [InlineData(128, false)]
    [InlineData(-1, false)]
    public void AnInstrumentIsOneOfTheMidiPrograms(int program, bool valid)
    {
        Assert.Equal(valid, ((MidiInstrument)program).IsValid());
        if (valid)
        {
            Assert.Equal(MidiInstrumentExtensions.InstrumentNames[program], ((MidiInstrument)program).GetName());
        }
        else
        {
            Assert.Equal("instrument", Assert.Throws<ArgumentOutOfRangeException>(() => ((MidiInstrument)program).GetName()).ParamName);
        }
    }
}
