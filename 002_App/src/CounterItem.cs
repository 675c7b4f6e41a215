/// <summary>
/// A ByteSource whose ReadByte always returns 1. It holds two integers, each read and set through a
/// pair of same-named methods; nothing in the class links the two values.
/// </summary>
internal sealed class CounterItem : ByteSource
{
    [System.Runtime.CompilerServices.SpecialName]
    public override byte ReadByte()
    {
        return 1;
    }

    private int firstValue;

    public int FirstValue()
    {
        return this.firstValue;
    }

    public void FirstValue(int value)
    {
        this.firstValue = value;
    }

    private int secondValue;

    public int SecondValue()
    {
        return this.secondValue;
    }

    public void SecondValue(int value)
    {
        this.secondValue = value;
    }


}
