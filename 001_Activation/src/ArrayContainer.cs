/*
 * Protobuf-serializable pair of arrays: member 1 holds integers, member 2 holds items of type T.
 */
using ProtoBuf;

[ProtoContract]
internal sealed class ArrayContainer<T>
{
    private int[] ints;
    private T[] items;

    [ProtoMember(1)]
    public int[] Ints { get { return this.ints; } set { this.ints = value; } }

    [ProtoMember(2)]
    public T[] Items { get { return this.items; } set { this.items = value; } }
}
