/// <summary>
/// Kind is 0 for array, 1 for by-ref and 2 for pointer; Rank applies only to arrays.
/// </summary>
internal struct TypeModifier
{
    public int Kind;

    public int Rank;
}
