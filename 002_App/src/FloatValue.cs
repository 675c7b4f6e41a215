/*
 * Holds a single-precision value node. ValueObject exposes the value boxed and converts any
 * assigned object with Convert.ToSingle. AssignFrom copies another node's name, then picks the
 * source's concrete type from its reported kind and converts that value to Single.
 */
using System;

/// <summary>
/// A single-precision floating point value node.
/// </summary>
internal sealed partial class FloatValue {
    /// <summary>
    /// Gets or sets the value as an object.
    /// </summary>
    public override System.Object ValueObject {
        get {
            return (System.Object)this.GetValue();
        }
        set {
            // A boxed Int32 3 becomes 3f; if Convert throws, SetValue is never reached and the old
            // value stays.
            this.SetValue(Convert.ToSingle(value));
        }
    }

    /// <summary>
    /// Takes the name and the converted value of the specified node.
    /// </summary>
    /// <param name="source">The node to copy from.</param>
    /// <returns>This instance.</returns>
    public override INode AssignFrom(INode source) {
        // The name is copied before the kind is checked, so an unsupported source still changes
        // the name before the throw.
        this.SetName(source.GetName());
        // Each case casts source to the class matching its kind, so a node whose kind disagrees
        // with its class throws InvalidCastException.
        switch (source.GetKind()) {
            case NodeKind.Float:
                this.SetValue(((FloatValue)source).GetValue());
                break;
            case NodeKind.Int16:
                this.SetValue((Single)((Int16Value)source).GetValue());
                break;
            case NodeKind.Int16Box:
                this.SetValue((Single)((Int16ValueBox)source).GetValue());
                break;
            case NodeKind.Int:
                this.SetValue((Single)((IntVariant)source).GetValue());
                break;
            case NodeKind.Bool:
                this.SetValue((Single)((BoolValue)source).GetValue());
                break;
            case NodeKind.Char:
                this.SetValue((Single)((CharValue)source).GetValue());
                break;
            case NodeKind.Double:
                // Narrowing keeps only about seven significant digits, so 0.1 becomes the nearest
                // Single.
                this.SetValue((Single)((DoubleValue)source).GetValue());
                break;
            case NodeKind.CharVariant:
                this.SetValue((Single)((CharVariant)source).GetValue());
                break;
            case NodeKind.BooleanVariant:
                this.SetValue((Single)((BooleanVariant)source).GetValue());
                break;
            case NodeKind.Short:
                this.SetValue((Single)((ShortVariant)source).GetValue());
                break;
            case NodeKind.UInt:
                this.SetValue((Single)((UIntVariant)source).GetValue());
                break;
            case NodeKind.DateTime:
                this.SetValue(Convert.ToSingle((Object)((DateTimeValue)source).GetValue()));
                break;
            default:
                // Any kind without a case here is rejected.
                throw new ArgumentOutOfRangeException();
        }
        // Returning this lets calls chain.
        return this;
    }
}
