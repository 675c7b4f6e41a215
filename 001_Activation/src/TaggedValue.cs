/// <summary>
/// Wraps an int with a readonly byte kind. Equality, hashing and text use only the value, so
/// instances whose kinds differ but whose values match compare equal and hash alike. Because this
/// is a struct, SetValue on a copy leaves the original unchanged.
/// </summary>
internal struct TaggedValue
{
    private int value;
    private readonly byte kind;

    public TaggedValue(int value, byte kind)
    {
        this.SetValue(value);
        this.kind = kind;
    }

    public int GetValue() => this.value;

    public void SetValue(int value) => this.value = value;

    public byte GetKind() => this.kind;

    public override bool Equals(object obj) => obj is TaggedValue other && this.IsSameAs(other);

    public bool IsSameAs(TaggedValue other) => other.GetValue() == this.GetValue();

    public static bool operator ==(TaggedValue left, TaggedValue right) => left.IsSameAs(right);

    public static bool operator !=(TaggedValue left, TaggedValue right) => !(left == right);

    public override int GetHashCode() => this.GetValue().GetHashCode();

    public override string ToString() => this.GetValue().ToString();
}
